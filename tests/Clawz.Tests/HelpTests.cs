/*
 * Tests the help screen's paging, the idle help tips and the options toggles by sending the game
 * text commands and reading its screen dump. Each test starts a machine through `Play`, drives it
 * with tap, wait and swipe, and finally checks that `Host.Errors` stayed empty. The help-page
 * checks wait 1.5 s after each page change, so the page has settled before the screen is read.
 */
using System;
using UnityEngine;
using Xunit;

// Issue 17: the help screen's pages, the help tips, and the options kept across a restart.
public class HelpTests
{
	private const string PAGE_1 = "HelpText: Drag your finger across the screen\\nto move the claw over the bin.";
	private const string PAGE_4 = "HelpText: Win one prize of each kind";
	private const string PAGE_5 = "HelpText: Mana pays for the powers:\\ntap a power's button to use it.";

	/// <summary>
	/// Returns the screen dump from its "controls:" section onward, so toggle checks cannot match
	/// text elsewhere; if that section is missing, `IndexOf` gives -1 and `Substring` throws.
	/// </summary>
	private static string controls(Game game)
	{
		string s = game.command("screen");
		return s.Substring(s.IndexOf("controls:"));
	}

	[Fact]
	public void help_pages_stop_at_both_ends_with_their_arrows_hidden_and_a_swipe_goes_back()
	{
		Game game = Play.machine();
		game.command("tap HUDButton");
		// An empty reply means the tap was accepted; a control that is not shown answers "no
		// control named …".
		Assert.Equal("", game.command("tap HelpButton"));
		string first = game.command("screen");
		Assert.Contains("GameUIManager: HelpPanel", first);
		Assert.Contains(PAGE_1, first);
		Assert.DoesNotContain("HelpPrevButton", first);
		Assert.Equal("no control named HelpPrevButton", game.command("tap HelpPrevButton"));
		// Called directly because the previous button is hidden on page 1; the page must stay on
		// page 1.
		MachineUI.help_screen.prev_help_item();
		game.command("wait 1.5");
		Assert.Contains(PAGE_1, game.command("screen"));

		// a tap while the page still moves is refused
		game.command("tap HelpNextButton");
		// Since the second tap is refused, the two taps move just one page, to page 2.
		game.command("tap HelpNextButton");
		game.command("wait 1.5");
		Assert.Contains("HelpText: Tap GRAB to drop the claw.", game.command("screen"));
		// Three more pages take it from page 2 to page 5, the last.
		for (int i = 0; i < 3; i++)
		{
			game.command("tap HelpNextButton");
			game.command("wait 1.5");
		}
		string last = game.command("screen");
		Assert.Contains(PAGE_5, last);
		Assert.DoesNotContain("HelpNextButton", last);
		Assert.DoesNotContain("HelpNextText", last);
		// On the last page a direct call must also leave page 5 in place.
		MachineUI.help_screen.next_help_item();
		game.command("wait 1.5");
		Assert.Contains(PAGE_5, game.command("screen"));

		game.command("tap HelpPrevButton");
		game.command("wait 1.5");
		string back = game.command("screen");
		Assert.Contains(PAGE_4, back);
		Assert.Contains("HelpPrevButton", back);
		Assert.Contains("HelpNextButton", back);

		// A horizontal swipe of -300 on a help page leaves help for the main panel.
		game.command("swipe HelpPage4 -300 0");
		Assert.Contains("GameUIManager: MainPanel", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void help_tips_come_one_at_a_time_after_30_s_not_moved_and_wait_for_the_one_shown()
	{
		Game game = Play.machine();
		// 20 s is under the 30 s idle limit; the next 15 s pass it.
		game.command("wait 20");
		Assert.DoesNotContain("HelpTipText", game.command("screen"));
		game.command("wait 15");
		string moved = game.command("screen");
		Assert.Contains("PopUpPanelManager: HelpTip_NOT_MOVED", moved);
		Assert.Contains("HelpTipText: Drag your finger across the screen\\nto move the claw.", moved);

		// another tip asked for meanwhile waits until this one is dismissed
		GameUIManager.get_instance().display_no_internet_connection_message();
		game.command("wait 5");
		Assert.Contains("PopUpPanelManager: HelpTip_NOT_MOVED", game.command("screen"));
		Assert.Equal("", game.command("tap HelpTipOkButton"));
		Assert.True(Play.sound_playing(SoundItem.SoundEnum.SOUND_OK));
		string dismissed = game.command("screen");
		Assert.Contains("PopUpPanelManager: (none)", dismissed);
		Assert.DoesNotContain("HelpTipText", dismissed);
		// The queued tip appears only after a short delay, not at once.
		game.command("wait 2.5");
		Assert.Contains("HelpTipText: No internet connection.\\nPlease try again later.", game.command("screen"));
		game.command("tap HelpTipOkButton");
		Assert.DoesNotContain("HelpTipText", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void options_toggles_show_and_switch_the_sound_and_the_setting_holds_after_a_restart()
	{
		// Both starts share this folder, so the saved sound setting carries over.
		string dir = Play.new_data_dir();
		Game game = Play.machine("Bedroom", dir);
		game.command("tap HUDButton");
		Assert.Equal("", game.command("tap OptionsButton"));
		string options = controls(game);
		Assert.Contains("MusicToggle: true", options);
		Assert.Contains("SoundToggle: true", options);
		game.command("tap SoundToggle");
		Assert.Contains("SoundToggle: false", controls(game));
		Assert.False(SoundManager.get_instance().is_sound_on());
		game.command("tap OptionsDoneButton");
		Assert.Contains("PopUpPanelManager: (none)", game.command("screen"));
		game.command("quit");

		game = Play.start("Bedroom", dir);
		Assert.False(SoundManager.get_instance().is_sound_on());
		game.command("tap HUDButton");
		game.command("tap OptionsButton");
		options = controls(game);
		// The music toggle was never tapped, so it must still be on.
		Assert.Contains("MusicToggle: true", options);
		Assert.Contains("SoundToggle: false", options);
		Assert.Empty(Host.Errors);
	}
}
