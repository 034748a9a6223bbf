// Stand-in for the EZ GUI library (Above and Beyond Software): the controls (UIButton, UIActionBtn,
// UIBtnChangePanel, UIStateToggleBtn, UIProgressBar). A control gets a pointer event through
// OnInput(ref POINTER_INFO): when enabled, its input delegates run, then on a TAP its action,
// then the panel it sits in hears the event.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public abstract class AutoSpriteControlBase : SpriteBase, IUIObject
{
	[SerializeField] protected bool m_controlIsEnabled = true;
	[System.NonSerialized] protected EZInputDelegate inputDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!POINTER_INFO.run_delegates(this, inputDelegate, ref ptr))
		{
			return;
		}
		if (!controlIsEnabled) // a delegate may have disabled it
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			OnTap();
		}
		UIPanelBase panel = UIPanelBase.PanelOf(transform);
		if (panel)
		{
			panel.OnInput(ref ptr);
		}
	}

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }

	// the control's action on a tap
	protected virtual void OnTap() { }

	// Calls the parameterless method of that name on that script (private ones too), as EZ GUI's
	// controls invoke their methodToInvoke; a coroutine method is started as a coroutine.
	protected static void CallMethod(MonoBehaviour script, string method)
	{
		if (!script || string.IsNullOrEmpty(method))
		{
			return;
		}
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
				| BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null)
			{
				continue;
			}
			try
			{
				IEnumerator routine = m.Invoke(script, null) as IEnumerator;
				if (routine != null)
				{
					script.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			return;
		}
		Debug.LogError("Trying to Invoke method: " + script.GetType().Name + "." + method + " couldn't be called.");
	}
}

public class UIButton : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	protected int m_state;

	public void SetState(int state) { m_state = state; }

	protected override void OnTap() { CallMethod(scriptWithMethodToInvoke, methodToInvoke); }
}

// EZ GUI's action button: a button whose action is its method.
public class UIActionBtn : UIButton
{
}

// A button that changes the panel shown by a panel manager (its own panelManager, or the nearest one
// above it), then runs its input delegates and calls its method.
public class UIBtnChangePanel : UIButton
{
	public enum ChangeType { BringIn, BringInImmediate, Dismiss, DismissImmediate, Toggle, Forward, Back, MANAGER }

	public UIPanelManager panelManager;
	public string panel = "";
	public ChangeType changeType = ChangeType.BringIn;

	// a tap changes the panel first, so what its input delegates do to the panel's controls holds
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ChangePanel();
		}
		base.OnInput(ref ptr);
	}

	private void ChangePanel()
	{
		UIPanelManager manager = panelManager;
		for (Transform t = transform.parent; !manager && t; t = t.parent)
		{
			manager = t.GetComponent<UIPanelManager>();
		}
		if (!manager)
		{
			Debug.LogWarning("UIBtnChangePanel " + name + ": no panel manager");
		}
		else
		{
			switch (changeType)
			{
				case ChangeType.BringIn:
				case ChangeType.BringInImmediate:
				case ChangeType.MANAGER:
					manager.BringIn(panel);
					break;
				case ChangeType.Dismiss:
					manager.Dismiss();
					break;
				case ChangeType.DismissImmediate:
					manager.DismissImmediate();
					break;
				case ChangeType.Toggle:
					if (manager.CurrentPanel && manager.CurrentPanel.name == panel) manager.Dismiss();
					else manager.BringIn(panel);
					break;
				case ChangeType.Forward:
					manager.MoveForward();
					break;
				case ChangeType.Back:
					manager.MoveBack();
					break;
			}
		}
	}
}

// A button with named states: a tap goes to the next state (wrapping), then its input delegates run, then its method.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "true", "false" };
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	protected int curStateIndex;

	public string StateName { get { return states != null && curStateIndex < states.Length ? states[curStateIndex] : null; } }

	public void SetToggleState(int state)
	{
		if (states != null && states.Length > 0)
		{
			curStateIndex = Mathf.Clamp(state, 0, states.Length - 1);
		}
	}

	public void SetToggleState(string state)
	{
		int index = states == null ? -1 : Array.IndexOf(states, state);
		if (index < 0)
		{
			Debug.LogWarning("UIStateToggleBtn " + name + ": no state named " + state);
			return;
		}
		SetToggleState(index);
	}

	public int ToggleState()
	{
		if (states != null && states.Length > 0)
		{
			curStateIndex = (curStateIndex + 1) % states.Length;
		}
		return curStateIndex;
	}

	// as EZ GUI's toggle: a tap changes the state first, so the input delegates and the method see the new state
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ToggleState();
		}
		base.OnInput(ref ptr);
	}

	protected override void OnTap()
	{
		CallMethod(scriptWithMethodToInvoke, methodToInvoke);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField] protected float m_value;

	// how full the bar is, 0..1
	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}
