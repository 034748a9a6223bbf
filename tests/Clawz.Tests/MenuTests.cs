using System;
using UnityEngine;
using Xunit;

// The main menu (machines, the locked machine, the daily streak and bonus, quitting), levels, grabs back while
// away, and the rules of the game's own helpers they rest on.
public class MenuTests
{
	// moves a saved moment (two PlayerPrefs ints, as TimeHelper keeps it) back, as if that much time had passed
	private static void move_back(string key, double hours)
	{
		// A moment is its ticks split over two ints. The low one goes through uint so a set top
		// bit is not sign-extended over the high half: a low int of -1 adds 4294967295, not -1.
		long ticks = ((long)PlayerPrefs.GetInt(key + "_top") << 32) | (uint)PlayerPrefs.GetInt(key + "_bot");
		// Two hours are 72,000,000,000 ticks.
		ticks -= (long)(hours * TimeSpan.TicksPerHour);
		PlayerPrefs.SetInt(key + "_top", (int)(ticks >> 32));
		// The int cast keeps the low 32 bits.
		PlayerPrefs.SetInt(key + "_bot", (int)ticks);
		// Written out so the next Game reads the moved moment.
		PlayerPrefs.Save();
	}

	private static string text(Game game, string name)
	{
		foreach (string line in game.command("screen").Split('\n'))
		{
			if (line.StartsWith("  " + name + ": "))
			{
				// Skips the two-space indent and ": ", e.g. "  LevelText: 4" gives "4". A control
				// not on screen gives null.
				return line.Substring(name.Length + 4);
			}
		}
		return null;
	}

	[Fact]
	public void winning_an_item_passes_levels_and_the_level_text_follows()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		Assert.Equal(1, player.get_current_level());
		// The grab takes whatever lies under the claw; only a level passed is checked.
		game.command("drag 40 40 0.5");
		game.command("tap GrabButton");
		game.command("wait 9");
		int level = player.get_current_level();
		Assert.True(level > 1);
		Assert.True(player.get_current_bonus_currency() >= 40);	// level 1's reward: 10 coins
		game.command("wait 20");
		Assert.Equal("" + level, text(game, "LevelText"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void level_rewards_follow_the_table_xp_doubles_and_stops_at_the_cap()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		BonusManager bonus = BonusManager.get_instance();
		int coins = player.get_current_bonus_currency();
		int grabs = player.get_current_consumable_count();
		int mana = bonus.get_current_display_mana();

		// XP to pass a level: 5, then 10, then 20, each level starting again from 0.
		player.gain_xp(5, false);		// level 1 -> 2: 10 coins
		Assert.Equal(2, player.get_current_level());
		Assert.Equal(coins + 10, player.get_current_bonus_currency());
		player.gain_xp(10, false);		// 2 -> 3: 5 grabs
		Assert.Equal(grabs + 5, player.get_current_consumable_count());
		player.gain_xp(20, false);		// 3 -> 4: 10 mana
		Assert.Equal(4, player.get_current_level());
		Assert.True(Play.sound_playing(SoundItem.SoundEnum.SOUND_LEVEL_UP));
		// Two seconds for the mana shown to catch up.
		game.command("wait 2");
		Assert.Equal(mana + 10, bonus.get_current_display_mana());

		Assert.True(bonus.activate_bonus(BonusManager.BonusTypes.BONUS_X2_MONEY_AND_XP, false));
		player.gain_xp(5, true);
		// Level 4 began at 0 XP, and the doubling bonus turns 5 into 10.
		Assert.Equal(10, player.get_current_xp());

		player.gain_xp(100000, false);
		// Level 10 is the cap: further XP changes neither level nor XP.
		Assert.Equal(10, player.get_current_level());
		Assert.Equal(55, bonus.get_max_display_mana());	// level 5's reward: 5 more maximum mana
		player.gain_xp(100, false);
		Assert.Equal(10, player.get_current_level());
		Assert.Equal(130, player.get_current_xp());	// the cap shows the last level's full bar
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void grabs_come_back_while_away_up_to_the_maximum_and_the_sound_setting_stays()
	{
		string dir = Play.new_data_dir();
		Game game = Play.machine("Bedroom", dir);
		Player player = Player.get_instance();
		Assert.Equal(15, player.get_current_consumable_count());
		game.command("tap HUDButton");
		game.command("tap OptionsButton");
		game.command("tap SoundToggle");
		game.command("tap OptionsDoneButton");
		Assert.False(SoundManager.get_instance().is_sound_on());

		// back from the background two hours later: 8 grabs, capped at 20, to the live player; in the background
		// the game itself does not run (no mana regenerated)
		int mana = BonusManager.get_instance().get_current_display_mana();
		game.command("pause");
		game.command("wait 40");
		// Moved while paused, so the resume sees two hours away. The 40 s waited paused must
		// regenerate no mana.
		move_back("scene0::last_logoff", 2);
		game.command("resume");
		// 15 plus 8 is 23, capped at 20.
		Assert.Equal(20, player.get_current_consumable_count());
		Assert.Equal(mana, BonusManager.get_instance().get_current_display_mana());
		// 20 less 15 leaves 5; two hours away add 8, giving 13.
		player.decrement_current_consumable(15);
		game.command("quit");

		// a start two hours later: the welcome screen adds 8
		move_back("scene0::last_logoff", 2);
		game = Play.start("MainScreen", dir);
		Assert.Equal("13/20", text(game, "WelcomeGrabsText"));
		Assert.Equal("20", text(game, "WelcomeMaxGrabsText"));
		game.command("tap WelcomeOkButton");
		game.command("tap PlayMachineOneButton");
		game.command("wait 2");
		Assert.Equal("Bedroom", Application.loadedLevelName);
		Assert.Equal(13, Player.get_instance().get_current_consumable_count());
		Assert.False(SoundManager.get_instance().is_sound_on());
		Assert.True(SoundManager.get_instance().is_music_on());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_welcome_screen_adds_grabs_at_the_rate_it_shows_and_counts_an_unplayed_machine_from_none()
	{
		string dir = Play.new_data_dir();
		Game game = Play.machine("Bedroom", dir);
		Player player = Player.get_instance();
		player.gain_xp(65, false);							// level 5 unlocks the Space machine
		player.decrement_current_consumable(15);
		// 15 plus level 3's 5 grabs, less 15.
		Assert.Equal(5, player.get_current_consumable_count());
		game.command("quit");

		// a grab every 30 minutes offline, two hours away: 4 grabs to the Bedroom, none counted for Space
		PlayerPrefs.SetFloat("scene_0::consumable_offline_regen_rate", 30);
		move_back("scene0::last_logoff", 2);
		game = Play.start("MainScreen", dir);
		Assert.Equal("Not: 1 grab every 30 minutes", text(game, "WelcomeOfflineRateText"));
		// Two hours at one grab every 30 minutes give 4: 5 plus 4 is 9, out of 20 for each of the
		// two machines.
		Assert.Equal("9/40", text(game, "WelcomeGrabsText"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_daily_streak_counts_days_in_a_row_and_pays_each_days_bonus()
	{
		string dir = Play.new_data_dir();
		Play.machine("Bedroom", dir).command("quit");
		Game game = Play.start("MainScreen", dir);			// first visit: no bonus
		Assert.Null(text(game, "DailyBonusText"));
		game.command("quit");
		game = Play.start("MainScreen", dir);				// same day: no bonus
		Assert.Null(text(game, "DailyBonusText"));
		game.command("quit");

		// A day back on the stored midnight makes this start fall on the next day.
		move_back("midnight", 24);							// the next day: day 1, 10 coins
		game = Play.start("MainScreen", dir);
		Assert.Equal("x 10", text(game, "DailyBonusText"));
		Assert.True(GameObject.Find("DailyBonusCoinsIcon").renderer.enabled);
		game.command("tap HideDailyBonusButton");
		Assert.Null(text(game, "DailyBonusText"));
		game.command("tap WelcomeOkButton");
		game.command("tap PlayMachineOneButton");
		game.command("wait 2");
		// 30 at the start plus day 1's 10.
		Assert.Equal(40, Player.get_instance().get_current_bonus_currency());
		game.command("quit");

		move_back("midnight", 24);							// day 2: 5 grabs
		game = Play.start("MainScreen", dir);
		Assert.Equal("x 5", text(game, "DailyBonusText"));
		Assert.True(GameObject.Find("DailyBonusGrabsIcon").renderer.enabled);
		Assert.False(GameObject.Find("DailyBonusCoinsIcon").renderer.enabled);
		game.command("tap WelcomeOkButton");
		game.command("tap PlayMachineOneButton");
		game.command("wait 2");
		// 15 plus day 2's 5.
		Assert.Equal(20, Player.get_instance().get_current_consumable_count());
		game.command("quit");

		move_back("midnight", 24 * 3);						// a gap: the streak starts again
		game = Play.start("MainScreen", dir);
		Assert.Null(text(game, "DailyBonusText"));
		game.command("quit");
		move_back("midnight", 24);
		game = Play.start("MainScreen", dir);
		Assert.Equal("x 10", text(game, "DailyBonusText"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_experience_bonus_reaches_the_player_on_the_next_machine_start()
	{
		string dir = Play.new_data_dir();
		Play.machine("Bedroom", dir).command("quit");
		Play.start("MainScreen", dir).command("quit");
		// Four days already, so the next is day 5.
		PlayerPrefs.SetInt("days_in_a_row", 4);
		move_back("midnight", 24);							// day 5: 50 XP
		Game game = Play.start("MainScreen", dir);
		Assert.Equal("x 50", text(game, "DailyBonusText"));
		Assert.True(GameObject.Find("DailyBonusXPIcon").renderer.enabled);
		game.command("tap WelcomeOkButton");
		game.command("tap PlayMachineOneButton");
		game.command("wait 2");
		Assert.Equal(4, Player.get_instance().get_current_level());	// 5 + 10 + 20 XP, 15 over
		Assert.Equal(15, Player.get_instance().get_current_xp());
		game.command("tap MissionInfoOkButton");
		game.command("wait 21");
		Assert.Equal("4", text(game, "LevelText"));
		Assert.Equal("Visit the shop", text(game, "MissionText"));	// level 4's mission interrupts
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void the_locked_machine_stays_locked_until_a_purchase_is_paid()
	{
		Game game = Play.start("MainScreen");
		game.command("tap WelcomeOkButton");
		Assert.Equal("Locked", text(game, "MachineTwoLockedText"));
		game.command("tap PlayMachineTwoButton");
		game.command("tap BuyMachineButton");
		game.command("wait 0.5");						// billing answers unpaid: the panel goes, nothing unlocks
		Assert.Contains("Menu: (none)", game.command("screen"));
		game.command("tap PlayMachineTwoButton");
		Assert.Contains("Menu: LockedMessage", game.command("screen"));
		Assert.Equal("MainScreen", Application.loadedLevelName);

		// Only the next purchase is paid.
		IABAndroid.test_make_next_purchase_paid("space_machine");
		game.command("tap BuyMachineButton");
		game.command("wait 0.5");
		Assert.Null(text(game, "MachineTwoLockedText"));
		Assert.Contains("Menu: (none)", game.command("screen"));

		game.command("key escape");						// the back key asks to quit, again dismisses
		Assert.Contains("Menu: QuitGameMessage", game.command("screen"));
		game.command("key escape");
		Assert.Contains("Menu: (none)", game.command("screen"));

		game.command("tap PlayMachineTwoButton");
		game.command("wait 2");
		Assert.Equal("Space", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void time_bounds_and_flag_rules()
	{
		// TimeHelper: a moment's two halves (the low one may have its top bit set) and whole seconds until now
		Assert.Equal(0, TimeHelper.get_time_difference_in_seconds(TimeHelper.get_current_time_struct()));
		long past = DateTime.UtcNow.Ticks - 2 * TimeSpan.TicksPerHour;
		// Sets the low half's top bit, so as an int it is negative. Clearing the low 32 bits moves
		// the moment back up to 2^32 ticks more, about seven minutes.
		past = (past & ~0xFFFFFFFFL) | 0x80000000L;
		TimeHelper.TimeStruct moment = new TimeHelper.TimeStruct();
		moment.top_half = (int)(past >> 32);
		moment.bottom_half = (int)past;
		// Whole seconds from the same ticks; the range of ±1 covers the clock moving between the
		// reads.
		int seconds = (int)((DateTime.UtcNow.Ticks - past) / TimeSpan.TicksPerSecond);
		Assert.InRange(TimeHelper.get_time_difference_in_seconds(moment), seconds - 1, seconds + 1);
		// Tomorrow's midnight is ahead by at most a day, so the difference lies between -86400 and
		// 0.
		Assert.InRange(TimeHelper.get_time_difference_in_seconds(TimeHelper.get_midnight_tomorrow()), -24 * 3600, 0);

		// within: min inclusive, max exclusive
		Assert.True(MathHelper.within(0, 0, 3));
		Assert.True(MathHelper.within(2, 0, 3));
		Assert.False(MathHelper.within(3, 0, 3));
		Assert.False(MathHelper.within(-1, 0, 3));

		// uint128: each flag in its own word and bit
		uint128 flags = new uint128();
		foreach (int i in new[] { 0, 31, 32, 63, 64, 127 })
		{
			flags.set_index(i, true);
		}
		// Word i / 32, bit i % 32. 0 and 31 give 0x80000001 in word 0, 32 and 63 the same in word
		// 1, 64 bit 0 of word 2, 127 bit 31 of word 3.
		Assert.Equal(new uint[] { 0x80000001u, 0x80000001u, 1u, 0x80000000u }, flags.value_array);
		flags.set_index(31, false);
		Assert.False(flags.get_index(31));
		Assert.True(flags.get_index(32));
		Assert.False(flags.get_index(1));
		// Indices outside 0 to 127 set nothing, throw nothing, and read as false.
		flags.set_index(128, true);
		Assert.False(flags.get_index(128));
		Assert.False(flags.get_index(-1));
	}
}
