using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Claw powers and gems (issue 14): the power buttons spend mana and start their power; the gems' rewards.
public class PowerTests
{
	private static ItemBase[] items()
	{
		// Unity's bool conversion drops the null of an object without ItemBase and any item
		// already destroyed
		return Host.SceneObjects.Select(go => go.GetComponent<ItemBase>()).Where(item => item).ToArray();
	}

	private static bool in_scene(string name)
	{
		// the go check skips objects destroyed while still in the list
		return Host.SceneObjects.Any(go => go && go.name == name);
	}

	// the mana once its count on screen has settled
	private static int mana(Game game)
	{
		game.command("wait 2");
		return BonusManager.get_instance().get_current_display_mana();
	}

	[Fact]
	public void a_power_button_spends_mana_and_the_bomb_blows_the_bin_apart()
	{
		Game game = Play.machine();
		Assert.Contains("ManaText: 30/50", game.command("screen"));
		var before = items().ToDictionary(item => item, item => item.transform.position);
		Assert.NotEmpty(before);

		Assert.Equal("", game.command("tap PowerBomb"));
		Assert.True(in_scene("Bomb(Clone)"));
		// 30 - 10 for the bomb; after the 2 s wait of mana() the bomb is gone too
		Assert.Equal(20, mana(game));
		Assert.False(in_scene("Bomb(Clone)"));
		game.command("wait 1");
		// a destroyed item (false as a Unity object) counts as moved; the 0.05 margin keeps the
		// small settling of items at rest from counting
		int moved = before.Count(item => !item.Key || (item.Key.transform.position - item.Value).magnitude > 0.05f);
		// more than half must move, so a blast that reaches only a few items fails
		Assert.True(moved > before.Count / 2, moved + " of " + before.Count + " items moved");
		Assert.Contains("ManaText: 20/50", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void mana_pays_for_powers_unlocked_not_running_and_comes_back_over_time()
	{
		Game game = Play.machine();
		// a power above the player's level stays locked: its level shows instead of its button
		string screen = game.command("screen");
		Assert.Contains("PowerStrongClawLevel: 2", screen);
		Assert.Equal("no control named PowerStrongClaw", game.command("tap PowerStrongClaw"));

		// the gold joystick: costs times 0.9 (rounded up), 5 more maximum mana
		JoystickManager.get_instance().toggle_joystick(0);
		// 30 - 5 = 25 mana, and 50 + 5 = 55 as the maximum
		game.command("tap PowerLaserSight");   // 5 -> 5
		game.command("tap PowerLaserSight");   // running: not twice
		Assert.Equal(25, mana(game));
		Assert.Contains("ManaText: 25/55", game.command("screen"));
		game.command("tap PowerBomb");          // 10 -> 9
		Assert.Equal(16, mana(game));
		game.command("tap PowerBomb");
		game.command("tap PowerAntiGravity");
		// the second bomb takes 9 from 16, leaving 7, and the anti-gravity takes 5 of them
		Assert.Equal(2, mana(game));

		// too little mana: nothing starts
		game.command("tap PowerBomb");
		Assert.False(in_scene("Bomb(Clone)"));
		// 2 is below the bomb's 9, so the mana stays as it was
		Assert.Equal(2, mana(game));

		// a point every 30 s
		game.command("wait 30");
		Assert.Equal(3, mana(game));
		Assert.Contains("ManaText: 3/55", game.command("screen"));
		Assert.Empty(Host.Errors);
	}

	// a power that waits for a touch: the item touched goes to the basket and is won
	private static void toss(Game game, string item)
	{
		Assert.Equal("", game.command("tap PowerTossAPrize"));
		Assert.Equal("", game.command("touch " + item));
		game.command("wait 3");
	}

	[Fact]
	public void gems_won_give_their_rewards_blue_mana_and_x2_doubled_coins()
	{
		Game game = Play.machine();
		Player player = Player.get_instance();
		BonusManager bonuses = BonusManager.get_instance();
		while (player.get_current_level() < 3)
		{
			player.gain_xp(50, false);
		}
		Play.dismiss_tips(game);   // the level-up help tips, one after the other
		Spawner.get_instance().spawn_special_item(0, false);   // blue
		game.command("wait 2");
		int before = mana(game);
		toss(game, "GemBlue(Clone)");
		// the toss's 15 mana go out, and the blue gem's 20 come in
		Assert.Equal(before - 15 + 20, mana(game));

		Assert.False(bonuses.is_x2_money_and_xp_active());
		Spawner.get_instance().spawn_special_item(5, false);   // x2
		game.command("wait 2");
		toss(game, "GemX2(Clone)");
		Assert.True(bonuses.is_x2_money_and_xp_active());
		Assert.Contains("TimerName: x2 Coin/EXP", game.command("screen"));
		int coins = player.get_current_bonus_currency();
		toss(game, "Coin1(Clone)");
		// while x2 is active the coin won counts 2
		Assert.Equal(coins + 2, player.get_current_bonus_currency());
		Assert.Empty(Host.Errors);
	}
}
