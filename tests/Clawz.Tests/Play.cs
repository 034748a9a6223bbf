using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Starts the game as the start does, each time in a data folder of its own.
public static class Play
{
	public static string new_data_dir()
	{
		// a fresh GUID per call ("N": 32 hex digits, no hyphens) keeps each game's saved data
		// apart from every other test's
		string dir = Path.Combine(Path.GetTempPath(), "clawz-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// the start, going from "Loading" to the scene named (as LoadingScreen reads it), after a second
	public static Game start(string scene, string data_dir = null)
	{
		Game game = new Game(data_dir ?? new_data_dir());
		// LoadingScreen reads this key to pick the scene; it has to be set before the wait that
		// lets the loading run
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", scene);
		game.command("wait 1");
		Assert.Equal(scene, Application.loadedLevelName);
		return game;
	}

	// a machine, its mission pop-up dismissed, ready to play
	public static Game machine(string scene = "Bedroom", string data_dir = null)
	{
		Game game = start(scene, data_dir);
		Assert.Equal("", game.command("tap MissionInfoOkButton"));
		game.command("wait 3");
		return game;
	}

	// taps each help tip away until none comes for 3 s (each waits 2 s)
	public static void dismiss_tips(Game game)
	{
		for (int quiet = 0; quiet < 6; quiet++)
		{
			game.command("wait 0.5");
			if (game.command("tap HelpTipOkButton") == "")
			{
				// -1 becomes 0 at the loop's increment, so the count of quiet polls starts over
				// after each tip; six quiet half-seconds make the 3 s
				quiet = -1;
			}
		}
	}

	// whether the SoundManager is playing that sound now (its own state, read as it is kept)
	public static bool sound_playing(SoundItem.SoundEnum sound)
	{
		SoundManager manager = SoundManager.get_instance();
		var playing = (Dictionary<SoundItem, float>)typeof(SoundManager)
			.GetField("m_playing_sounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
		foreach (KeyValuePair<SoundItem, float> sound_item in playing)
		{
			// the value is the time the sound ends, so it counts as playing only while Time.time
			// is still before it
			if (sound_item.Key.get_sound() == sound && Time.time < sound_item.Value)
			{
				return true;
			}
		}
		return false;
	}
}
