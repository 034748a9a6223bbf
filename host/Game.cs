// The start's game: the stand-in Unity player's part. It registers the four scenes, loads "Loading"
// first, and carries out the input commands (one a line) by running frames and feeding input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds a fresh engine session, then turns each command line into engine calls. The constructor
/// resets the host, points it at the data directory, registers the four scenes and boots "Loading".
/// `command` splits a line into words and hands it to `run`, which checks each command's word count
/// and dispatches it. `tap` and `swipe` find an enabled control by object name and call its
/// `OnInput` directly. `drag` and `touch` instead feed touches through `Input`. Every input is
/// followed by `Host.Step`, so a frame runs and sees it before the command returns.
/// </summary>
public class Game
{
	public const string COMMANDS = "wait SECONDS, tap NAME, swipe NAME DX DY, drag DX DY SECONDS, touch NAME, key escape, pause, resume, screen, quit";

	// resets the engine, registers the scenes and loads "Loading" with its prefs read from data_dir
	public Game(string data_dir, int screen_width = 480, int screen_height = 800)
	{
		Directory.CreateDirectory(data_dir);
		Host.Reset();
		Host.DataPath = data_dir;
		Screen.host_set_size(screen_width, screen_height);
		// "Bedroom" and "Space" share one builder and differ only in the scene number passed, 0 or
		// 1.
		Host.RegisterScene("Loading", LoadingScene.build);
		Host.RegisterScene("MainScreen", MainScreenScene.build);
		Host.RegisterScene("Bedroom", () => MachineScene.build(0));
		Host.RegisterScene("Space", () => MachineScene.build(1));
		// Booting comes last, so every scene is registered before "Loading" asks for one.
		Host.Boot("Loading");
	}

	public bool has_quit
	{
		get { return Host.HasQuit; }
	}

	// carries out one command; returns what it prints (empty if nothing), without a last newline
	public string command(string line)
	{
		// A null separator splits on any whitespace and empty entries are dropped, so "  tap   X "
		// gives ["tap", "X"]. A blank line returns nothing before the quit check, even after
		// quitting.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return string.Empty;
		}
		if (Host.HasQuit)
		{
			return "the game has quit";
		}
		// Only `FormatException`, raised by `number`, is turned into a message, so "wait abc"
		// prints "bad number in: wait abc". Any other exception propagates to the caller.
		try
		{
			return run(words);
		}
		catch (FormatException)
		{
			return "bad number in: " + line.Trim();
		}
	}

	private string run(string[] w)
	{
		switch (w[0])
		{
		case "wait":
			if (w.Length != 2)
			{
				return "usage: wait SECONDS";
			}
			Host.Run(number(w[1]));
			return string.Empty;
		case "tap":
			if (w.Length != 2)
			{
				return "usage: tap NAME";
			}
			return tap(w[1]);
		case "swipe":
			if (w.Length != 4)
			{
				return "usage: swipe NAME DX DY";
			}
			return swipe(w[1], number(w[2]), number(w[3]));
		case "drag":
			if (w.Length != 4)
			{
				return "usage: drag DX DY SECONDS";
			}
			drag(number(w[1]), number(w[2]), number(w[3]));
			return string.Empty;
		case "touch":
			if (w.Length != 2)
			{
				return "usage: touch NAME";
			}
			return touch(w[1]);
		case "key":
			// Only the key name is case-insensitive ("ESCAPE" works); command words are matched
			// exactly.
			if (w.Length != 2 || w[1].ToLowerInvariant() != "escape")
			{
				return "usage: key escape";
			}
			Input.host_key(KeyCode.Escape);
			Host.Step();
			return string.Empty;
		case "pause":
			Host.Pause(true);
			return string.Empty;
		case "resume":
			Host.Pause(false);
			return string.Empty;
		case "screen":
			return screen();
		case "quit":
			Host.Quit();
			return string.Empty;
		default:
			return "unknown command " + w[0] + " (commands: " + COMMANDS + ")";
		}
	}

	private static float number(string s)
	{
		// The invariant culture makes "0.5" parse the same under any locale. Thousands separators
		// are not allowed, so "1,5" throws.
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	// the first active object of that name
	private static GameObject find(string name)
	{
		foreach (GameObject go in Host.SceneObjects)
		{
			if (go && go.active && go.name == name)
			{
				return go;
			}
		}
		return null;
	}

	private static IUIObject control_of(GameObject go)
	{
		foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
		{
			IUIObject c = b as IUIObject;
			// `b &&` skips a component that has been destroyed but is still listed. Only a control
			// whose `controlIsEnabled` is true counts.
			if (c != null && b && c.controlIsEnabled)
			{
				return c;
			}
		}
		return null;
	}

	// the active, enabled control on an active object of that name
	private static IUIObject find_control(string name)
	{
		// Unlike `find`, this keeps scanning after a same-named object that has no enabled
		// control, so an earlier disabled "X" does not hide a later enabled one.
		foreach (GameObject go in Host.SceneObjects)
		{
			if (go && go.active && go.name == name)
			{
				IUIObject c = control_of(go);
				if (c != null)
				{
					return c;
				}
			}
		}
		return null;
	}

	private static POINTER_INFO pointer(IUIObject control, POINTER_INFO.INPUT_EVENT evt, Vector3 delta)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = control;
		ptr.active = true;
		ptr.inputDelta = delta;
		// The pointer is placed where the camera shows the control, or at the screen centre when
		// there is no camera.
		ptr.devicePos = screen_point(control.gameObject);
		return ptr;
	}

	private string tap(string name)
	{
		IUIObject control = find_control(name);
		if (control == null)
		{
			return "no control named " + name;
		}
		POINTER_INFO ptr = pointer(control, POINTER_INFO.INPUT_EVENT.TAP, Vector3.zero);
		control.OnInput(ref ptr);
		Host.Step();
		return string.Empty;
	}

	private string swipe(string name, float dx, float dy)
	{
		IUIObject control = find_control(name);
		if (control == null)
		{
			return "no control named " + name;
		}
		// A swipe is a DRAG carrying the whole delta in one frame, then a RELEASE in the next.
		POINTER_INFO ptr = pointer(control, POINTER_INFO.INPUT_EVENT.DRAG, new Vector3(dx, dy, 0));
		control.OnInput(ref ptr);
		Host.Step();
		ptr = pointer(control, POINTER_INFO.INPUT_EVENT.RELEASE, Vector3.zero);
		control.OnInput(ref ptr);
		Host.Step();
		return string.Empty;
	}

	// a finger at the screen centre: Began, moving dx, dy pixels over the seconds, Ended, then lifted
	private void drag(float dx, float dy, float seconds)
	{
		Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 end = start + new Vector2(dx, dy);
		// Rounded to whole frames, with at least one: with a frame time of 1/30 s, 0.5 s gives 15
		// Moved frames, and 0 s still gives 1.
		int frames = Math.Max(1, (int)Math.Round(seconds / Host.FrameTime));
		Input.host_touch(start, TouchPhase.Began);
		Host.Step();
		for (int i = 1; i <= frames; i++)
		{
			// Counting from 1 means the first Moved frame is already a step along, and the last
			// one lands exactly on the end point.
			Input.host_touch(Vector2.Lerp(start, end, i / (float)frames), TouchPhase.Moved);
			Host.Step();
		}
		Input.host_touch(end, TouchPhase.Ended);
		Host.Step();
		// Releasing after the Ended frame leaves no touch for the next frame to see.
		Input.host_release();
	}

	// where the main camera shows the object (the screen centre without a camera)
	private static Vector3 screen_point(GameObject go)
	{
		Camera camera = Camera.main;
		if (!camera)
		{
			return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}
		return camera.WorldToScreenPoint(go.transform.position);
	}

	private string touch(string name)
	{
		GameObject go = find(name);
		if (!go)
		{
			return "no object named " + name;
		}
		// This is checked even though `screen_point` has a fallback, so `touch` reports a missing
		// camera instead of touching the screen centre.
		if (!Camera.main)
		{
			return "no main camera";
		}
		Vector3 p = screen_point(go);
		Vector2 at = new Vector2(p.x, p.y);
		Input.host_touch(at, TouchPhase.Began);
		Host.Step();
		Input.host_touch(at, TouchPhase.Ended);
		Host.Step();
		Input.host_release();
		return string.Empty;
	}

	// the scene's name, each panel manager's current panel, the visible texts and the active, enabled controls (a toggle with its state)
	public string screen()
	{
		StringBuilder panels = new StringBuilder();
		StringBuilder texts = new StringBuilder();
		StringBuilder controls = new StringBuilder();
		foreach (GameObject go in Host.SceneObjects)
		{
			if (!go || !go.active)
			{
				continue;
			}
			foreach (UIPanelManager manager in go.GetComponents<UIPanelManager>())
			{
				UIPanelBase current = manager.CurrentPanel;
				panels.Append("  " + go.name + ": " + (current ? current.name : "(none)") + "\n");
			}
			TextMesh text = go.GetComponent<TextMesh>();
			if (text && go.renderer && go.renderer.enabled)
			{
				// Newlines are escaped so that each text stays on one output line.
				texts.Append("  " + go.name + ": " + (text.text ?? string.Empty).Replace("\n", "\\n") + "\n");
			}
			if (control_of(go) != null)
			{
				UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
				controls.Append("  " + go.name + (toggle ? ": " + toggle.StateName : "") + "\n");
			}
		}
		// Only the last section is trimmed, which gives the result no final newline; an empty
		// section prints just its header.
		return "scene: " + Application.loadedLevelName + "\n"
			+ "panels:\n" + panels
			+ "texts:\n" + texts
			+ "controls:\n" + controls.ToString().TrimEnd('\n');
	}
}
