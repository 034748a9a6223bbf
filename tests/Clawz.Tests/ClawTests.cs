using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issues 8, 9, 10: the bin is filled, the claw moves, drops and wins what it grabs; the session is saved and restored.
public class ClawTests
{
	private static Player player
	{
		get { return Player.get_instance(); }
	}

	private static Transform claw
	{
		get { return PrizeClawManager.get_instance().transform; }
	}

	/// <summary>
	/// Only items whose parent is tagged Spawner count, so an item moved out from under the spawner
	/// no longer does. The bool test drops objects with no ItemBase and destroyed ones.
	/// </summary>
	private static List<ItemBase> bin()
	{
		return Host.SceneObjects.Select(go => go.GetComponent<ItemBase>()).Where(i => i && i.transform.parent.CompareTag("Spawner")).ToList();
	}

	// a machine from the start, its bin filled
	private static Game machine(string data_dir = null)
	{
		// Two seconds let the spawner fill the bin. Both its own count and the items found in the
		// scene must reach the maximum.
		Game game = Play.machine("Bedroom", data_dir);
		game.command("wait 2");
		Spawner spawner = Spawner.get_instance();
		Assert.Equal(spawner.get_max_number_of_spawns(), spawner.get_number_of_spawns());
		Assert.Equal(spawner.get_max_number_of_spawns(), bin().Count);
		return game;
	}

	// drags the claw to where the first item it meets going down is one of that type; returns that item
	private static ItemBase aim(Game game, ItemBase.ItemType type)
	{
		List<ItemBase> items = bin();
		// Half the claw collider's width on x, used for z as well.
		float reach = PrizeClawManager.get_instance().get_current_prize_claw().collider.bounds.extents.x;
		// An item lies under point p when, on x and on z alike, it is closer than the claw's
		// half-width plus its own half-extent.
		Func<ItemBase, Vector3, bool> under = (o, p) => Mathf.Abs(o.transform.position.x - p.x) < reach + o.collider.bounds.extents.x
			&& Mathf.Abs(o.transform.position.z - p.z) < reach + o.collider.bounds.extents.z;
		// Each item of the type gives nine points, offset by 0, -0.1 or 0.1 on x and z. A point is
		// kept only if no other item under it reaches as high as this item's top, so the claw
		// meets this one first.
		var spots = from i in items where i.get_item_type() == type
			from dx in new[] { 0f, -0.1f, 0.1f } from dz in new[] { 0f, -0.1f, 0.1f }
			let p = i.transform.position + new Vector3(dx, 0, dz)
			where !items.Any(o => o != i && under(o, p) && o.collider.bounds.max.y >= i.collider.bounds.max.y)
			select new { i, p };
		var spot = spots.FirstOrDefault();
		Assert.NotNull(spot);
		for (int n = 0; n < 8; n++)   // the claw may move faster than its speed (the fast-claw gem): again, closer
		{
			Vector3 d = spot.p - claw.position;
			// Only the horizontal offset is measured; the claw's height is left out.
			d.y = 0;
			if (d.magnitude < 0.02f)
			{
				break;
			}
			Vector3 px = d.normalized * 1000;
			// The drag lasts the distance over 0.15 per second, e.g. 0.3 away gives 2 s. The text
			// is built invariantly so decimals use a point in any culture.
			game.command(FormattableString.Invariant($"drag {px.x} {px.z} {d.magnitude / 0.15f}"));
		}
		// A little looser than the 0.02 the loop stops at.
		Assert.InRange(Vector2.Distance(new Vector2(claw.position.x, claw.position.z), new Vector2(spot.p.x, spot.p.z)), 0, 0.03f);
		return spot.i;
	}

	// runs the game a tenth of a second at a time until the condition holds (at most 20 s)
	private static void wait_until(Game game, Func<bool> condition)
	{
		// 200 steps of 0.1 s give the 20 s. The check after the loop fails the test if the
		// condition never held.
		for (int i = 0; i < 200 && !condition(); i++)
		{
			game.command("wait 0.1");
		}
		Assert.True(condition());
	}

	private static ItemBase held()
	{
		return PrizeClawManager.get_instance().get_current_prize_claw().get_held_item();
	}

	// taps the grab button; returns what the claw picks up
	private static ItemBase grab(Game game)
	{
		// An empty reply means the tap was taken.
		Assert.Equal("", game.command("tap GrabButton"));
		// A held item converts to true, nothing held to false.
		wait_until(game, () => held());
		return held();
	}

	[Fact]
	public void one_grab_from_the_start_pays_the_coin_it_won()
	{
		Game game = machine();
		string screen = game.command("screen");
		foreach (string shown in new[] { "GameUIManager: MainPanel", "GrabCount: 15", "CoinsText: 30", "ManaText: 30/50", "LevelText: 1" })
		{
			Assert.Contains(shown, screen);
		}
		Vector3 start = claw.position;
		ItemBase target = aim(game, ItemBase.ItemType.ITEM_COIN);
		// Assert.NotEqual uses Vector3.Equals, exact per component.
		Assert.NotEqual(start, claw.position);
		int coins = player.get_current_bonus_currency();
		float xp = player.get_current_xp();

		ItemBase won = grab(game);
		Assert.Same(target, won);
		// 15 grabs at the start, one spent.
		Assert.Equal(14, player.get_current_consumable_count());
		Transform rope_end = PrizeClawManager.get_instance().get_current_prize_claw().transform;
		// Assert.Equal on Vector3 compares exactly, not with the tolerance of ==, so the rope's
		// end must be the claw's own position.
		Assert.Equal(rope_end.position, GameObject.Find("Rope").GetComponent<LineRenderer>().GetPosition(1));

		// a coin is won as soon as the claw is back up
		wait_until(game, () => !won);
		ParticleEmitter effect = GameObject.Find("CoinCollectedFX").GetComponent<ParticleEmitter>();
		Assert.True(effect.emit);
		Assert.InRange(Vector3.Distance(effect.transform.position, PrizeClawManager.get_instance().get_grab_position()), 0, 0.2f);
		// The wait above ended once won tested false, destroyed or null; it must also be out of
		// the bin.
		Assert.DoesNotContain(won, bin());
		// A coin's identifier is the number of coins it pays.
		Assert.Equal(coins + won.get_item_identifier(), player.get_current_bonus_currency());
		Assert.Equal(xp + won.get_xp_value(), player.get_current_xp());
		game.command("wait 2");
		Assert.False(effect.emit);
		screen = game.command("screen");
		Assert.Contains("GrabCount: 14", screen);
		Assert.Contains("CoinsText: " + (coins + won.get_item_identifier()), screen);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void a_prize_carried_to_the_basket_pays_once_and_no_grab_starts_over_the_basket()
	{
		Game game = machine();
		ItemBase target = aim(game, ItemBase.ItemType.ITEM_PRIZE);
		// Counts only acquisitions of this item. The handler is registered on ItemBase itself and
		// all tests share one static world, so it is unregistered in finally; a failing assert
		// would otherwise leave it counting in later tests.
		int paid = 0;
		ItemBase.ItemCallback count = item => { if (item == target) paid++; };
		ItemBase.register_item_acquired_handler(count);
		try
		{
			Assert.Same(target, grab(game));
			// A prize's item identifier is read as its rarity.
			Prize prize = CollectionSetManager.get_instance().find_collection_set(target.get_collection_identifier())
				.find_prize_with_rarity((CollectionSetManager.RarityTypes)target.get_item_identifier());
			int collected = prize.get_num_collected();
			wait_until(game, () => !target);
			Assert.Contains("Prize collected!", game.command("screen"));
			// Three seconds more show the prize is not paid a second time.
			game.command("wait 3");
			Assert.Equal(1, paid);
			Assert.Equal(collected + 1, prize.get_num_collected());
		}
		finally
		{
			ItemBase.unregister_item_acquired_handler(count);
		}
		// the claw is back over the basket: the grab button is off there
		Assert.InRange(claw.position.x, -0.8f, -0.6f);
		Assert.Equal("no control named GrabButton", game.command("tap GrabButton"));
		// The refused tap spent no grab.
		Assert.Equal(14, player.get_current_consumable_count());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void grabs_come_back_while_playing_and_none_left_opens_the_shop_or_blinks_the_counter()
	{
		Game game = Play.machine();
		Host.FrameTime = 1f;   // long waits: fewer frames, the same game time
		// After 50 s still 15 and after 55 s 16: one grab comes back between the two.
		game.command("wait 50");
		Assert.Equal(15, player.get_current_consumable_count());
		game.command("wait 5");
		Assert.Equal(16, player.get_current_consumable_count());
		Assert.Contains("GrabCount: 16", game.command("screen"));
		player.increment_current_consumable(4, true);
		// 16 plus 4 is 20, and 55 s more leave it there.
		game.command("wait 55");
		Assert.Equal(20, player.get_current_consumable_count());
		Host.FrameTime = 1f / 30f;

		// no grabs left: the coins pay for the cheapest pack (25), so the grab shop opens
		player.decrement_current_consumable(20);
		float height = claw.position.y;
		Assert.Equal("", game.command("tap GrabButton"));
		string screen = game.command("screen");
		Assert.Contains("GameUIManager: ShopPanelGrabs", screen);
		Assert.Contains("Out of grabs!", screen);
		Assert.Equal(0, player.get_current_consumable_count());
		Assert.Equal(height, claw.position.y);

		// too few coins: the grab counter blinks
		game.command("tap ShopBackButton");
		// Leaves 24 coins, one short of the 25 pack.
		player.actually_spend_amount(player.get_current_bonus_currency() - 24);
		game.command("wait 3");
		Assert.Equal("", game.command("tap GrabButton"));
		screen = game.command("screen");
		Assert.Contains("GameUIManager: MainPanel", screen);
		Assert.DoesNotContain("GrabCount:", screen);
		game.command("wait 3");
		Assert.Contains("GrabCount: 0", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	// grabs, coins, level, XP, mana
	private static string session()
	{
		return string.Join(" ", player.get_current_consumable_count(), player.get_current_bonus_currency(), player.get_current_level(),
			player.get_current_xp(), BonusManager.get_instance().get_current_display_mana());
	}

	// each item of the saved bin is in the restored one, of the same kind, at its place
	private static void assert_restored(List<(string, Vector3)> saved)
	{
		List<ItemBase> restored = bin();
		foreach ((string name, Vector3 place) in saved)
		{
			// Removing each match keeps two saved items of one name at one place from both
			// matching one restored item.
			ItemBase same = restored.FirstOrDefault(i => i.name == name
				&& Vector3.Distance(i.transform.position, place) < 0.1f);
			Assert.True(same, name + " at " + place);
			restored.Remove(same);
		}
	}

	[Fact]
	public void the_session_and_the_bin_are_saved_on_quit_and_restored_on_the_next_start()
	{
		string dir = Play.new_data_dir();
		Game game = machine(dir);
		aim(game, ItemBase.ItemType.ITEM_COIN);
		grab(game);
		game.command("wait 15");
		game.command("tap MissionCompleteOkButton");
		aim(game, ItemBase.ItemType.ITEM_COIN);
		grab(game);
		game.command("wait 15");
		string before = session();
		List<(string, Vector3)> saved = bin().Select(i => (i.name, i.transform.position)).ToList();
		// Two coins won, so two fewer than the maximum.
		Assert.Equal(Spawner.get_instance().get_max_number_of_spawns() - 2, saved.Count);
		game.command("pause");
		game.command("quit");
		Assert.True(File.Exists(Path.Combine(dir, "save0.dat")));
		Assert.True(File.Exists(Path.Combine(dir, "PlayerPrefs.txt")));

		// the next start goes to the main menu; the machine comes back as it was, its bin topped up to the limit
		game = new Game(dir);
		game.command("wait 2");
		// A start from new Game goes to the main menu, hence the tap to reach the machine.
		Assert.Equal("", game.command("tap PlayMachineOneButton"));
		game.command("wait 2");
		Assert.Equal("Bedroom", Application.loadedLevelName);
		Assert.Equal(before, session());
		assert_restored(saved);
		Assert.Equal(Spawner.get_instance().get_max_number_of_spawns(), bin().Count);

		// to the main menu and back
		saved = bin().Select(i => (i.name, i.transform.position)).ToList();
		game.command("tap MissionInfoOkButton");
		game.command("tap HUDButton");
		game.command("tap MenuButton");
		Assert.Equal("", game.command("tap QuitToMainButton"));
		game.command("wait 2");
		Assert.Equal("MainScreen", Application.loadedLevelName);
		game.command("tap PlayMachineOneButton");
		game.command("wait 2");
		Assert.Equal(before, session());
		assert_restored(saved);
		// The bin was full when saved, so its count stays.
		Assert.Equal(saved.Count, bin().Count);
		Assert.Empty(Host.Errors);
	}
}
