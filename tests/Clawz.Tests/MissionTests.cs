using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Missions (issue 16): the sequence, its rewards, a prerequisite interrupting it, and its saving.
public class MissionTests
{
	private Game game;

	// the value of a visible text on `screen` (null if none)
	private string text(string name)
	{
		// the screen puts each visible text on a line of its own, indented two spaces, so a split
		// on '\n' walks them one by one
		foreach (string line in game.command("screen").Split('\n'))
		{
			// the two leading spaces and the ": " anchor the whole name, so "MissionText" never
			// matches the line of "NextMissionText"
			if (line.StartsWith("  " + name + ": "))
			{
				// this skips the two spaces, the name and ": ". For "  MissionText: Win an item"
				// that is 2 + 11 + 2 = 15 characters, leaving "Win an item".
				return line.Substring(name.Length + 4);
			}
		}
		return null;
	}

	private static int coins()
	{
		return Player.get_instance().get_current_bonus_currency();
	}

	// the first mission ("Win an item") done with an item dropped into the PrizeBox, its OK tapped
	private void win_an_item()
	{
		GameObject coin = ((GameClawz)GameBase.get_instance()).create_coin(false);
		coin.transform.position = ((GameClawz)GameBase.get_instance()).get_prize_box_transform().position;
		game.command("wait 2");
		// an empty answer means the tap found its control, so the completion panel was up after
		// the 2 s wait
		Assert.Equal("", game.command("tap MissionCompleteOkButton"));
		game.command("wait 1");
	}

	[Fact]
	public void a_mission_completed_gives_its_reward_and_brings_in_the_next()
	{
		game = Play.start("Bedroom");
		Assert.Contains("PopUpPanelManager: MissionInfoPanel", game.command("screen"));
		// the line breaks of a text come out as \n on the screen, which keeps the whole text on
		// one line for text()
		Assert.Equal("Drag to move the claw,\\nthen tap the grab button\\nto win any item.", text("MissionInfoText"));
		// the reward shown on the info pop-up, paid at OK as the +10 coins checked below
		Assert.Equal("x10", text("InfoRewardCoins"));
		game.command("tap MissionInfoOkButton");
		game.command("wait 3");
		Assert.Equal("Win an item", text("MissionText"));
		Assert.Equal("0/1", text("MissionProgressText"));

		GameObject coin = ((GameClawz)GameBase.get_instance()).create_coin(false);
		coin.transform.position = ((GameClawz)GameBase.get_instance()).get_prize_box_transform().position;
		game.command("wait 2");
		Assert.Contains("PopUpPanelManager: MissionCompletePanel", game.command("screen"));
		Assert.Equal("x10", text("CurrentRewardCoins"));
		Assert.Equal("Win 5 coins from the bin.", text("NextMissionText"));

		// OK gives the reward (10 coins, and no item: the bin holds as many as before) and starts the next mission
		int before = coins();
		// the spawn count is taken before OK; unchanged after it, it shows that the reward put no
		// item into the bin
		int spawned = Spawner.get_instance().get_number_of_spawns();
		game.command("tap MissionCompleteOkButton");
		game.command("wait 1");
		Assert.Equal(before + 10, coins());
		Assert.Equal(spawned, Spawner.get_instance().get_number_of_spawns());
		Assert.Equal("Win 5 coins", text("MissionText"));
		Assert.Equal("0/5", text("MissionProgressText"));

		// it progresses from the coins won
		Player.get_instance().change_current_bonus_currency(2, false, true);
		game.command("wait 1");
		Assert.Equal("2/5", text("MissionProgressText"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void a_prerequisite_interrupts_the_sequence_and_it_resumes_after_a_restart()
	{
		string dir = Play.new_data_dir();
		game = Play.machine("Bedroom", dir);
		win_an_item();
		Player.get_instance().change_current_bonus_currency(2, false, true);

		// 150 coins meet "Spend your coins": at the next check (every 20 s) it interrupts "Win 5 coins", its text
		// animated; the prizes opened meanwhile end the animation
		Player.get_instance().change_current_bonus_currency(150, false, false);
		game.command("wait 14");
		Assert.Equal("Spend your coins", text("MissionText"));
		Assert.True(GameObject.Find("NewMissionSprite").renderer.enabled);
		game.command("tap HUDButton");
		game.command("tap PrizesButton");
		game.command("tap PrizesBackButton");
		game.command("wait 7");
		Assert.False(GameObject.Find("NewMissionSprite").renderer.enabled);

		// it is saved as the current mission, with the sequence's paused under it
		game.command("quit");
		game = Play.start("Bedroom", dir);
		game.command("tap MissionInfoOkButton");
		game.command("wait 3");
		Assert.Equal("Spend your coins", text("MissionText"));

		// buying grabs completes it; OK gives its reward and resumes "Win 5 coins" where it was
		if (game.command("tap ShopButton") != "")
		{
			game.command("tap HUDButton");
			Assert.Equal("", game.command("tap ShopButton"));
		}
		game.command("tap Buy4Grabs");
		game.command("tap ConfirmYesButton");
		game.command("wait 1");
		game.command("tap PurchaseSuccessOkButton");
		game.command("tap ShopBackButton");
		game.command("wait 2");
		Assert.Contains("PopUpPanelManager: MissionCompletePanel", game.command("screen"));
		Assert.Equal("x10", text("CurrentRewardXP"));
		int level = Player.get_instance().get_current_level();
		// the reward's 10 XP are added ahead. For example, at 15 XP with 20 to the next level, 25
		// reaches it, so the level goes up by one and 5 XP remain.
		float xp = Player.get_instance().get_current_xp() + 10;
		float to_next = LevelManager.get_instance().get_xp_to_next(level);
		game.command("tap MissionCompleteOkButton");
		game.command("wait 1");
		Assert.Equal(xp >= to_next ? xp - to_next : xp, Player.get_instance().get_current_xp());
		Assert.Equal(xp >= to_next ? level + 1 : level, Player.get_instance().get_current_level());
		Assert.Equal("Win 5 coins", text("MissionText"));
		Assert.Equal("2/5", text("MissionProgressText"));
		Assert.Empty(Host.Errors);
	}

	// the state-change handlers registered on a mission (the MissionManager's, once per start)
	private static int handlers(Mission mission)
	{
		// the private field is read by name, so renaming m_state_change_handler breaks this
		// helper; a null delegate means no handler is registered
		Delegate handler = (Delegate)typeof(Mission).GetField("m_state_change_handler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mission);
		// each registration adds one entry to the delegate's invocation list, so its length is the
		// number of handlers
		return handler == null ? 0 : handler.GetInvocationList().Length;
	}

	[Fact]
	public void a_reward_that_levels_up_starts_use_the_magnet_once_and_only_the_magnet_completes_it()
	{
		game = Play.machine();
		win_an_item();
		Player.get_instance().change_current_bonus_currency(5, false, true);
		game.command("wait 2");
		game.command("tap MissionCompleteOkButton");
		game.command("wait 1");
		Player.get_instance().gain_xp(5, false);   // level 2
		Play.dismiss_tips(game);

		// "Turn the view" done; its 10 XP reach level 3, where the magnet claw's mission interrupts
		game.command("tap RotateLeftButton");
		game.command("wait 3");
		game.command("tap RotateRightButton");
		game.command("wait 3");
		Assert.Equal("", game.command("tap MissionCompleteOkButton"));
		Play.dismiss_tips(game);
		Mission magnet = MissionManager.get_instance().get_current_mission();
		Assert.Equal(3, Player.get_instance().get_current_level());
		Assert.Equal("Use the magnet", text("MissionText"));
		// exactly one: started by a level-up, the mission still has the manager's handler
		// registered only once
		Assert.Equal(1, handlers(magnet));

		// a plain grab is no use of the magnet
		game.command("drag 150 0 1");
		game.command("tap GrabButton");
		// long enough for the claw to finish its grab, so a grab that counted would show by now
		game.command("wait 15");
		Assert.Equal("0%", text("MissionProgressText"));

		// the magnet claw completes it once; OK pays its 10 mana and leaves nothing registered on it
		Assert.Equal("", game.command("tap PowerMagnetClaw"));
		game.command("wait 2");
		Assert.Contains("PopUpPanelManager: MissionCompletePanel", game.command("screen"));
		Assert.Equal("100%", text("MissionProgressText"));
		// the display mana is read before OK, so the +10 below is the reward alone
		int mana = BonusManager.get_instance().get_current_display_mana();
		game.command("tap MissionCompleteOkButton");
		game.command("wait 2");
		Assert.Equal(mana + 10, BonusManager.get_instance().get_current_display_mana());
		Assert.NotEqual(magnet, MissionManager.get_instance().get_current_mission());
		// completing it removes the manager's handler, so the finished mission holds none
		Assert.Equal(0, handlers(magnet));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void mission_progress_and_completion_survive_a_restart()
	{
		// the first mission (a global one, the machine's sequence paused under it) is still current after a restart
		string dir = Play.new_data_dir();
		game = Play.machine("Bedroom", dir);
		// quitting at once, before any mission is done, leaves the start state as the one saved
		game.command("quit");
		game = Play.machine("Bedroom", dir);
		Assert.Equal("Win an item", text("MissionText"));

		// once done, it is not given again; the next mission's progress is restored
		win_an_item();
		Player.get_instance().change_current_bonus_currency(3, false, true);
		game.command("wait 1");
		game.command("quit");
		game = Play.machine("Bedroom", dir);
		Assert.Equal("Win 5 coins", text("MissionText"));
		Assert.Equal("3/5", text("MissionProgressText"));
		Assert.Empty(Host.Errors);
	}
}
