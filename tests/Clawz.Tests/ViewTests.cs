/*
 * Checks the machine scene's view and layout through text commands: rotation and its buttons, the
 * in-game menu and back key, the return to the main menu with its saved values, the ad banner, the
 * timed bonus timers, and where the HUD bar sits for a given screen size. controls narrows the
 * screen dump to its control list, and admob looks the banner's adapter up by name, which fails
 * once removing the ads has destroyed it. The layout theory builds its own Game at a chosen
 * resolution and captures the error stream to see the aspect-ratio fallback message.
 */
using System;
using UnityEngine;
using Xunit;

// Issues 18 and 19: the view's rotation, the in-game menu and the back key, back to the main menu, the banner,
// the timed bonuses' timers, and the layout fitted to the screen.
public class ViewTests
{
	/// <summary>
	/// Cuts the screen dump down to the part starting at "controls:", so a name appearing elsewhere
	/// in the dump does not satisfy the checks.
	/// </summary>
	private static string controls(Game game)
	{
		string s = game.command("screen");
		return s.Substring(s.IndexOf("controls:"));
	}

	private static AdMobAndroidAdapter admob()
	{
		return GameObject.Find("AdMobAndroidManager").GetComponent<AdMobAndroidAdapter>();
	}

	[Fact]
	public void rotating_left_and_right_shows_the_arrows_that_can_still_turn_and_refuses_a_grab_meanwhile()
	{
		Game game = Play.machine();
		int grabs = Player.get_instance().get_current_consumable_display_count();
		Assert.Equal("", game.command("tap RotateLeftButton"));
		game.command("wait 0.3");
		// 0.3 s into the turn the machine glass is not found; 1.5 s later it is back, and the grab
		// count is unchanged, so the grab tapped mid-turn was refused.
		Assert.Null(GameObject.Find("MachineGlass"));
		game.command("tap GrabButton");
		game.command("wait 1.5");
		Assert.NotNull(GameObject.Find("MachineGlass"));
		Assert.Equal(grabs, Player.get_instance().get_current_consumable_display_count());
		string after_left = controls(game);
		Assert.DoesNotContain("RotateLeftButton", after_left);
		Assert.Contains("RotateRightButton", after_left);
		// A button hidden at the end of its turn is gone from the controls, so tapping it gets the
		// not-found reply.
		Assert.Equal("no control named RotateLeftButton", game.command("tap RotateLeftButton"));

		// One turn right from the left end restores the centre, with both arrows back; a second
		// turn reaches the right end.
		game.command("tap RotateRightButton");
		game.command("wait 1.5");
		string normal = controls(game);
		Assert.Contains("RotateLeftButton", normal);
		Assert.Contains("RotateRightButton", normal);
		game.command("tap RotateRightButton");
		game.command("wait 1.5");
		string after_right = controls(game);
		Assert.Contains("RotateLeftButton", after_right);
		Assert.DoesNotContain("RotateRightButton", after_right);
		Assert.Equal("no control named RotateRightButton", game.command("tap RotateRightButton"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_back_key_toggles_the_menu_and_quit_to_main_saves_and_ends_on_the_main_menu()
	{
		Game game = Play.machine();
		game.command("tap HUDButton");
		game.command("tap MenuButton");
		Assert.Contains("GameUIManager: MenuPanel", game.command("screen"));
		// Escape closes the open menu back to the main panel, and a second escape opens it again.
		game.command("key escape");
		Assert.Contains("GameUIManager: MainPanel", game.command("screen"));
		game.command("key escape");
		Assert.Contains("GameUIManager: MenuPanel", game.command("screen"));
		game.command("tap OfferWallButton");
		Assert.Equal(1, GameObject.Find("TapjoyAndroidManager").GetComponent<TapjoyAndroidManager>().show_count);

		int coins = Player.get_instance().get_current_bonus_currency();
		Assert.Equal("", game.command("tap QuitToMainButton"));
		game.command("wait 3");
		string screen = game.command("screen");
		Assert.Contains("scene: MainScreen", screen);
		Assert.Contains("Menu: (none)", screen);
		// The default of -1 makes a missing key fail; the saved coins must equal the live balance,
		// and machine 0 is recorded as the last one played.
		Assert.Equal(coins, PlayerPrefs.GetInt("Player::bonus_currency", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("Main::last_machine_played", -1));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_banner_shows_on_the_main_and_shop_panels_hides_on_prizes_and_help_and_goes_for_good_once_paid()
	{
		string dir = Play.new_data_dir();
		Game game = Play.machine("Bedroom", dir);
		game.command("wait 1");
		Assert.False(admob().banner_hidden);
		game.command("tap HUDButton");
		game.command("tap PrizesButton");
		Assert.True(admob().banner_hidden);
		game.command("tap PrizesBackButton");
		Assert.False(admob().banner_hidden);
		game.command("tap HUDButton");
		game.command("tap HelpButton");
		Assert.True(admob().banner_hidden);
		game.command("tap HelpBackButton");
		game.command("tap HUDButton");
		game.command("tap ShopButton");
		Assert.False(admob().banner_hidden);

		// removing the ads (paid): the banner goes, the HUD bar moves up, and so it stays after a restart
		IABAndroid.test_make_next_purchase_paid("s_remove_ads");
		game.command("tap ShopTabPremium");
		game.command("tap BuyRemoveAds");
		game.command("wait 0.5");
		Assert.Null(GameObject.Find("AdMobAndroidManager"));
		Assert.Equal(3.9f, MachineUI.hud_top.transform.localPosition.y, 3);
		game.command("quit");
		Play.start("Bedroom", dir);
		Assert.Null(GameObject.Find("AdMobAndroidManager"));
		Assert.Null(GameObject.Find("AdBanner"));
		Assert.Equal(3.9f, MachineUI.hud_top.transform.localPosition.y, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void a_white_gems_timer_shows_its_time_left_merges_and_goes_when_it_runs_out()
	{
		Game game = Play.machine();
		BonusManager.get_instance().activate_bonus(BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_WHITE, false);
		game.command("wait 0.1");
		Assert.Contains("TimerName: Fast Claw\n  TimerTime: 00:30", game.command("screen"));
		BonusManager.get_instance().activate_bonus(BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_WHITE, false);
		game.command("wait 0.1");
		string screen = game.command("screen");
		Assert.Contains("TimerTime: 01:00", screen);
		// Splitting on TimerName gives 2 pieces for one occurrence: the second activation extended
		// the same timer to 01:00 instead of adding another.
		Assert.Equal(2, screen.Split("TimerName").Length);
		// the help tips at 30 s and 45 s stop the game's time while they are up
		game.command("wait 35");
		Assert.Equal("", game.command("tap HelpTipOkButton"));
		game.command("wait 20");
		// If the clock kept running through the tips, 60 - 35 - 20 would leave under 5 s and
		// "00:1" would not match; with time stopped at the tips about 15 s are left.
		Assert.Contains("TimerTime: 00:1", game.command("screen"));
		Assert.Equal("", game.command("tap HelpTipOkButton"));
		game.command("wait 20");
		Assert.DoesNotContain("TimerName", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	// the HUD bar's Change puts it at y 3.9 on 480x854, 3.75 on 600x1024; elsewhere it stays at 3.6; an odd screen logs the fallback
	[Theory]
	[InlineData(480, 800, 3.6f, false)]
	[InlineData(480, 854, 3.9f, false)]
	[InlineData(600, 1024, 3.75f, false)]
	[InlineData(1000, 1000, 3.6f, true)]
	public void the_hud_moves_only_on_the_screen_its_resize_list_names(int width, int height, float hud_y, bool fallback)
	{
		// The error stream is swapped for a buffer so the fallback message can be checked, and
		// restored in finally even if setup throws.
		System.IO.TextWriter stderr = Console.Error;
		System.IO.StringWriter log = new System.IO.StringWriter();
		Console.SetError(log);
		try
		{
			Game game = new Game(Play.new_data_dir(), width, height);
			// Names Bedroom as the scene the loading screen loads, and the one-second wait lets
			// that load happen before the checks.
			PlayerPrefs.SetString("LoadingScreen::SceneToLoad", "Bedroom");
			game.command("wait 1");
		}
		finally
		{
			Console.SetError(stderr);
		}
		Assert.Equal("Bedroom", Application.loadedLevelName);
		Assert.Equal(hud_y, MachineUI.hud_top.transform.localPosition.y, 3);
		// Only the 1000x1000 case expects the message; 480x800 also stays at 3.6 but without
		// logging it.
		Assert.Equal(fallback, log.ToString().Contains("No matching aspect ratio found, Resolution: 1000x1000"));
		Assert.Empty(Host.Errors);
	}
}
