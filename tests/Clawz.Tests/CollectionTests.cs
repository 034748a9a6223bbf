using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

// Prize collections, their trade-in, and the puzzle (issue 15).
public class CollectionTests
{
	/// <summary>
	/// Kept in a field because play and win_a_puzzle_piece run commands on it.
	/// </summary>
	private Game game;

	private static CollectionSet set(int id)
	{
		// The set at that position in the list; these tests use set 0.
		return CollectionSetManager.get_instance().get_collection_sets()[id];
	}

	// the prizes won of a set, counted as an item in the PrizeBox counts them
	private static void win(int set_id, params int[] rarities)
	{
		foreach (int r in rarities)
		{
			// Counted straight into the set, with no claw or item involved.
			CollectionSetManager.get_instance().increment_prize(set_id, (CollectionSetManager.RarityTypes)r, 1);
		}
	}

	// runs a second at a time, dismissing the help tips and mission pop-ups; returns every screen seen
	private string play(int seconds)
	{
		StringBuilder seen = new StringBuilder();
		for (int i = 0; i < seconds; i++)
		{
			game.command("wait 1");
			seen.Append(game.command("screen"));
			// A tap on a control not on screen only gets a reply, so these taps do nothing when no
			// pop-up is up.
			game.command("tap HelpTipOkButton");
			game.command("tap MissionCompleteOkButton");
		}
		return seen.ToString();
	}

	// how many lines of `screen` read so
	private static int count(string screen, string line)
	{
		// Screen lines are indented two spaces and compared whole, so "x1" does not also match
		// "x10".
		return Array.FindAll(screen.Split('\n'), l => l == "  " + line).Length;
	}

	[Fact]
	public void a_set_won_once_more_raises_its_tier_and_brings_in_the_prizes_panel()
	{
		game = Play.machine();
		// Rarities 0 to 3 only: without the fifth the set stays at tier 0.
		win(0, 0, 1, 2, 3);
		Assert.Equal(0, set(0).current_tier());
		Assert.DoesNotContain("Collection bonus!", play(5));

		// the last prize, won into the PrizeBox: tier 1, the first time's tip, the collection bonus, then the prizes
		// panel, its trade button on
		GameObject prize = Spawner.get_instance().spawn_prize(0, CollectionSetManager.RarityTypes.VERY_RARE, false);
		// Moved onto the PrizeBox so it is counted as won.
		prize.transform.position = ((GameClawz)GameBase.get_instance()).get_prize_box_transform().position;
		game.command("wait 1");
		Assert.Equal(1, set(0).current_tier());
		string seen = play(8);
		Assert.Contains("HelpTip_NOT_SPEND_FIRST_PRIZELINE", seen);
		Assert.Contains("MessageText: Collection bonus!", seen);
		string screen = game.command("screen");
		Assert.Contains("GameUIManager: PrizesPanel", screen);
		// All five prizes of the set, once each.
		Assert.Equal(5, count(screen, "PrizeCountText(Clone): x1"));
		Assert.Equal(1, count(screen, "TradeButton(Clone)"));

		// every prize once more: tier 2, without the tip this time
		game.command("tap PrizesBackButton");
		win(0, 0, 1, 2, 3);
		// Four of five won a second time leave the tier at 1; the fifth raises it.
		Assert.Equal(1, set(0).current_tier());
		win(0, 4);
		Assert.Equal(2, set(0).current_tier());
		seen = play(8);
		Assert.DoesNotContain("HelpTip_NOT_SPEND_FIRST_PRIZELINE", seen);
		Assert.Contains("MessageText: Collection bonus!", seen);
		Assert.Contains("GameUIManager: PrizesPanel", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void trading_in_a_set_takes_one_of_each_gives_its_reward_and_is_saved()
	{
		string dir = Play.new_data_dir();
		game = Play.machine("Bedroom", dir);
		win(0, 0, 1, 2, 3, 4);
		// Rarity 2 twice, so after the trade-in it alone stays at x1.
		win(0, 2);
		play(8);
		Assert.Contains("GameUIManager: PrizesPanel", game.command("screen"));

		// a set not complete can't be traded in: its dialog offers no Trade button
		Assert.Equal("", game.command("tap TradeButtonLocked(Clone)"));
		string refusal = game.command("screen");
		Assert.Contains("TradeConfirmText: Can't trade in Sweets\\n5 grabs.", refusal);
		Assert.Equal(0, count(refusal, "TradeConfirmButton"));
		game.command("tap TradeCancelButton");

		// the Toys: confirm shows the reward of its first trade-in level, then gives it
		Assert.Equal("", game.command("tap TradeButton(Clone)"));
		Assert.Contains("TradeConfirmText: Trade in Toys\\n25 coins?", game.command("screen"));
		int coins = Player.get_instance().get_current_bonus_currency();
		Assert.Equal("", game.command("tap TradeConfirmButton"));
		game.command("wait 1");
		Assert.Equal(coins + 25, Player.get_instance().get_current_bonus_currency());
		string screen = game.command("screen");
		// The panel also lists 10 prizes of other sets at x0; the four of set 0 come on top of
		// those.
		Assert.Equal(4, count(screen, "PrizeCountText(Clone): x0") - 10);
		Assert.Equal(1, count(screen, "PrizeCountText(Clone): x1"));
		Assert.Equal(1, count(screen, "TierText: 1/2"));
		Assert.Equal(0, count(screen, "TradeButton(Clone)"));
		Assert.Equal(1, set(0).current_trade_in_level());

		// after a restart: the counts and level are back; the next trade-in gives the next level's reward, the last level
		game.command("quit");
		game = Play.machine("Bedroom", dir);
		// Taking one of each leaves the set incomplete, so its tier is back to 0 while the
		// trade-in level is kept.
		Assert.Equal(0, set(0).current_tier());
		Assert.Equal(1, set(0).find_prize_with_rarity(CollectionSetManager.RarityTypes.UNCOMMON).get_num_collected());
		Assert.Equal(1, set(0).current_trade_in_level());
		// With the leftover rarity 2 these complete the set again.
		win(0, 0, 1, 3, 4);
		play(10);
		Assert.Equal("", game.command("tap TradeButton(Clone)"));
		Assert.Contains("TradeConfirmText: Trade in Toys\\n50 coins and 10 XP?", game.command("screen"));
		coins = Player.get_instance().get_current_bonus_currency();
		game.command("tap TradeConfirmButton");
		game.command("wait 1");
		Assert.True(Player.get_instance().get_current_bonus_currency() >= coins + 50);     // (and a level's reward, from the XP)
		Assert.Equal(2, set(0).current_trade_in_level());
		Assert.Contains("MaxTierLabel: MAX", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	// a puzzle piece spawned in the bin (after its spiral down) and dropped into the PrizeBox; its identifier
	private int win_a_puzzle_piece()
	{
		GameObject piece = PuzzleManager.get_instance().spawn_puzzle_piece(false);
		// Six seconds for the spiral down into the bin.
		game.command("wait 6");
		piece.transform.position = ((GameClawz)GameBase.get_instance()).get_prize_box_transform().position;
		// Read before the one-second wait in which the piece is won.
		int id = piece.GetComponent<ItemBase>().get_item_identifier();
		game.command("wait 1");
		return id;
	}

	[Fact]
	public void a_puzzle_piece_won_shows_on_the_puzzle_page_counts_on_the_main_menu_and_is_not_spawned_again()
	{
		string dir = Play.new_data_dir();
		game = Play.machine("Bedroom", dir);
		int first = win_a_puzzle_piece();
		Assert.Contains("GameUIManager: PrizesPanel", game.command("screen"));
		// Two digits, e.g. 3 gives "Piece03".
		GameObject shown = GameObject.Find("Piece" + first.ToString("00"));
		Assert.True(shown.renderer.enabled);
		game.command("wait 5");
		// Five seconds later the piece rests exactly on its marker.
		Assert.Equal(GameObject.Find(shown.name + "-Marker").transform.position, shown.transform.position);
		Assert.Equal(1, PuzzleManager.get_instance().get_num_pieces_collected());
		game.command("tap MissionCompleteOkButton");     // the piece was also the first mission's item

		// the second: "2 puzzle pieces collected!"
		int second = win_a_puzzle_piece();
		Assert.Contains("MessageCount: 2", play(6));

		game.command("quit");
		game = Play.start("MainScreen", dir);
		Assert.Contains("MachineOnePrizesText: 2/19", game.command("screen"));

		// after a restart both are still on the page, and only the other 17 can be spawned
		game = Play.machine("Bedroom", dir);
		Assert.Equal(2, PuzzleManager.get_instance().get_num_pieces_collected());
		game.command("tap HUDButton");
		Assert.Equal("", game.command("tap PrizesButton"));
		Assert.True(GameObject.Find("Piece" + first.ToString("00")).renderer.enabled);
		Assert.True(GameObject.Find("Piece" + second.ToString("00")).renderer.enabled);
		List<int> spawned = new List<int>();
		// Spawns until none is left: 19 pieces less the 2 won gives 17.
		for (GameObject p; (p = PuzzleManager.get_instance().spawn_puzzle_piece(false)) != null;)
		{
			spawned.Add(p.GetComponent<ItemBase>().get_item_identifier());
		}
		Assert.Equal(17, spawned.Count);
		Assert.DoesNotContain(first, spawned);
		Assert.DoesNotContain(second, spawned);
		Assert.Empty(Host.Errors);
	}
}
