/*
 * Drives the shop through the game's text commands (tap, wait, swipe, screen) and checks the
 * outcome on Player's coins and grabs, the screen dump and PrizeClawManager. open_shop and
 * reach_level bring a fresh machine to the right panel or level before a purchase, and state reads
 * a toggle's current StateName from the live scene. Every test ends by asserting that Host.Errors
 * stayed empty, so any error logged along the way fails it.
 */
using System;
using UnityEngine;
using Xunit;

// The shop (issue 13): coin purchases and their refusals, unlockables, real-money items.
public class ShopTests
{
	/// <summary>
	/// Opens the shop from the machine's HUD and optionally switches to a tab; an empty reply to a
	/// tap means the named control was found, so a missing ShopButton or tab fails here.
	/// </summary>
	private static void open_shop(Game game, string tab = null)
	{
		game.command("tap HUDButton");
		Assert.Equal("", game.command("tap ShopButton"));
		if (tab != null)
		{
			Assert.Equal("", game.command("tap " + tab));
		}
	}

	// the player reaches that level (the level-up help tips dismissed)
	private static void reach_level(Game game, int level)
	{
		// Adds 50 XP per pass until the level is reached, so a larger jump simply loops more
		// times; an already reached level adds nothing.
		while (Player.get_instance().get_current_level() < level)
		{
			Player.get_instance().gain_xp(50, false);
		}
		Play.dismiss_tips(game);
	}

	[Fact]
	public void out_of_grabs_the_shop_comes_in_and_a_grab_pack_is_bought_with_coins()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		// Removes the whole current count, leaving zero grabs, so the grab tap below brings up the
		// grabs panel of the shop instead of grabbing.
		player.decrement_current_consumable(player.get_current_consumable_count());
		game.command("tap GrabButton");
		game.command("wait 1");
		string screen = game.command("screen");
		Assert.Contains("GameUIManager: ShopPanelGrabs", screen);
		Assert.Contains("ShopCoinsText: 30", screen);

		// cancelled: nothing spent
		game.command("tap Buy4Grabs");
		// The doubled backslashes match a literal \n in the screen dump, which prints line breaks
		// escaped.
		Assert.Contains("ConfirmText: Are you sure you want\\nto spend coins on \\n4 Grabs?", game.command("screen"));
		game.command("tap ConfirmNoButton");
		Assert.Equal(30, player.get_current_bonus_currency());
		Assert.DoesNotContain("ConfirmYesButton", game.command("screen"));

		// confirmed: the cost spent, the pack given, the success screen shown
		game.command("tap Buy4Grabs");
		game.command("tap ConfirmYesButton");
		game.command("wait 1");
		// 30 coins before, 5 after: the 4-grab pack costs 25 coins, and the grab count goes from 0
		// to 4.
		Assert.Equal(5, player.get_current_bonus_currency());
		Assert.Equal(4, player.get_current_consumable_count());
		screen = game.command("screen");
		Assert.Contains("PurchaseSuccessText: You have successfully\\npurchased\\n4 Grabs", screen);
		Assert.Contains("ShopCoinsText: 5", screen);

		// a swipe to the right goes back to the machine
		game.command("tap PurchaseSuccessOkButton");
		// A swipe of 100 along x and 0 along y, that is to the right.
		game.command("swipe ShopScrollList 100 0");
		Assert.Contains("GameUIManager: MainPanel", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void too_few_coins_too_low_a_level_or_trade_in_level_each_refuse_with_their_message()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		open_shop(game);
		game.command("tap Buy15Grabs");   // 80 coins, 30 held
		Assert.Contains("CannotAffordText: You don't have\\nenough coins.", game.command("screen"));
		game.command("tap CannotAffordOkButton");
		Assert.DoesNotContain("CannotAffordText", game.command("screen"));
		game.command("tap Buy35Grabs");   // level 2
		Assert.Contains("CannotAffordText: You need a higher\\nlevel for this item.", game.command("screen"));
		game.command("tap CannotAffordOkButton");
		// Still the starting 15 grabs: neither refused purchase changed anything.
		Assert.Equal(15, player.get_current_consumable_count());

		// at level 3 the gold background still waits for the first set's trade-in
		game.command("tap ShopBackButton");
		// Level 3 clears the level requirement, so the only refusal left for the gold background
		// is the trade-in one.
		reach_level(game, 3);
		open_shop(game, "ShopTabUnlocks");
		// Read after reach_level, so the final comparison covers only the refused tap.
		int coins = player.get_current_bonus_currency();
		game.command("tap BuyGoldBackground");
		Assert.Contains("CannotAffordText: Trade in more prizes\\nto unlock this item.", game.command("screen"));
		Assert.Equal(coins, player.get_current_bonus_currency());
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Returns the StateName of the first active scene object with that name; inactive copies are
	/// skipped, and null means none is active.
	/// </summary>
	private static string state(string toggle)
	{
		foreach (GameObject go in Host.SceneObjects)
		{
			if (go.name == toggle && go.active)
			{
				return go.GetComponent<ShopItemUnlocked>().StateName;
			}
		}
		return null;
	}

	[Fact]
	public void a_claw_bought_is_equipped_one_at_a_time_and_kept_after_a_restart()
	{
		// The same data directory is reused for the restart below, so what was saved in the first
		// run is what the second run loads.
		string dir = Play.new_data_dir();
		Game game = Play.machine("Bedroom", dir);
		Player player = Player.get_instance();
		PrizeClawManager claws = PrizeClawManager.get_instance();
		reach_level(game, 3);
		player.change_current_bonus_currency(100, false, false);
		int coins = player.get_current_bonus_currency();
		open_shop(game, "ShopTabUnlocks");
		game.command("tap BuyGoldenClaw");
		game.command("tap ConfirmYesButton");
		// 100 coins were added first, so the claw's cost of 60 is affordable whatever the starting
		// balance.
		Assert.Equal(coins - 60, player.get_current_bonus_currency());
		// bought: it turns into its toggle, equipped
		string screen = game.command("screen");
		Assert.DoesNotContain("BuyGoldenClaw", screen);
		Assert.Contains("GoldenClaw", screen);
		Assert.Equal(0, claws.get_current_claw_idx());
		Assert.Equal("GoldenClaw(Clone)", claws.get_current_prize_claw().name);

		// one at a time in its group
		game.command("tap ClawDefault");
		// Index -1 is the default claw and 0 the golden one, as the taps here show.
		Assert.Equal(-1, claws.get_current_claw_idx());
		Assert.Equal("true", state("ClawDefault"));
		Assert.Equal("false", state("GoldenClaw"));
		game.command("tap GoldenClaw");
		Assert.Equal(0, claws.get_current_claw_idx());
		Assert.Equal("false", state("ClawDefault"));
		Assert.Equal("true", state("GoldenClaw"));
		game.command("wait 3");
		game.command("quit");

		// after a restart: still bought and equipped, and a tap still takes it off
		game = Play.machine("Bedroom", dir);
		// Fetched again after the restart rather than reusing the earlier reference.
		claws = PrizeClawManager.get_instance();
		Assert.Equal(0, claws.get_current_claw_idx());
		Assert.Equal("GoldenClaw(Clone)", claws.get_current_prize_claw().name);
		open_shop(game, "ShopTabUnlocks");
		screen = game.command("screen");
		Assert.DoesNotContain("BuyGoldenClaw", screen);
		game.command("tap GoldenClaw");
		Assert.Equal(-1, claws.get_current_claw_idx());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void a_real_money_item_gives_nothing_unless_billing_answers_paid()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		open_shop(game, "ShopTabPremium");
		game.command("tap BuyGrabs25");
		game.command("wait 1");
		// Without a paid answer from billing nothing changes: still the starting 15 grabs and 30
		// coins.
		Assert.Equal(15, player.get_current_consumable_count());
		Assert.Equal(30, player.get_current_bonus_currency());

		// Only the next purchase of this product id is answered as paid; 15 + 25 = 40 grabs, and
		// coins stay at 30.
		IABAndroid.test_make_next_purchase_paid("s_grabs_25");
		game.command("tap BuyGrabs25");
		game.command("wait 1");
		Assert.Equal(40, player.get_current_consumable_count());
		Assert.Equal(30, player.get_current_bonus_currency());
		Assert.Empty(Host.Errors);
	}
}
