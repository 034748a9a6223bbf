// The machine scenes "Bedroom" (scene number 0) and "Space" (1), their world half: Main and GameClawz with the
// camera, the bin (a floor the items rest on, the basket with its "PrizeBox" trigger at the near-left corner), the
// claw with its rope, and every manager Main.Start looks up, with their configuration in its plainest working form.
// The UI half (GameUIManager with its panels and screens, MessageManager, the buttons) is MachineUI's: build()
// first builds the world and publishes in the fields below what the UI needs, then calls MachineUI.build, then
// hooks the UI objects MachineUI publishes (grab button, power buttons, rotate buttons, shop items) into the world.
//
// Layout (metres, y up, the camera looks along +z): the bin floor's top is y = 0 over x, z in [-1, 1], except the
// basket corner x, z in [-1, -0.6], where the "PrizeBox" trigger fills y in [-0.5, 0]. Items spawn at (0.3, 0.8, 0.3)
// (+-0.5) and fall on the floor. The claw hangs at y = 1 above them, moves between the near-left corner (-0.8, -0.8)
// over the basket and the far-right corner (0.8, 0.8), drops 0.75 and returns over the basket to release.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class MachineScene
{
	public const int IGNORE_RAYCAST_LAYER = 2;

	// ---- the world objects the UI half (and tests) use ----
	public static int scene_number;
	public static GameObject main_object;
	public static Main main;
	public static GameClawz game;
	public static Camera main_camera;
	public static Player player;
	public static LevelManager level_manager;
	public static BonusManager bonus_manager;
	public static PuzzleManager puzzle_manager;
	public static MissionManager mission_manager;
	public static PrizeClawManager prize_claw_manager;
	public static PrizeClaw default_claw;
	public static CollectionSetManager collection_set_manager;
	public static CollectionSet[] collection_sets;
	public static ScalabilityManager scalability_manager;
	public static SoundManager sound_manager;
	public static FXManager fx_manager;
	public static Spawner spawner;
	public static JoystickManager joystick_manager;
	public static MachineFrameManager machine_frame_manager;
	public static PuzzleFrameManager puzzle_frame_manager;
	public static GameObject puzzle_root;
	public static GameObject how_to_move_animation;
	public static TextMesh grab_count_text;                 // the grab count, on the joystick
	public static BonusItem[] power_bonuses;                // in BonusManager.BonusTypes order, BONUS_BOMB (0) to BONUS_MAGNET_CLAW (8)
	public static BonusItem[] tradein_bonuses;
	public static BonusItem[] special_bonuses;              // the gems' bonuses, in the gems' identifier order
	public static ItemBase[] coin_prefabs;                  // identifier = value: 1, 5, 10
	public static ItemBase[] prize_prefabs;                 // set * 5 + rarity
	public static ItemBase[] gem_prefabs;                   // identifier = index: blue, red, purple, green, white, x2
	public static ItemBase[] puzzle_piece_prefabs;          // identifier = index
	public static PrizeClawStoreHookups store_hookups;      // give_N_grabs / give_N_mana, for the shop items

	private static readonly string[] s_gem_names = { "GemBlue", "GemRed", "GemPurple", "GemGreen", "GemWhite", "GemX2" };
	private static readonly BonusManager.BonusTypes[] s_gem_bonus_types =
	{
		BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_BLUE,
		BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_RED,
		BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_PURPLE,
		BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_GREEN,
		BonusManager.BonusTypes.BONUS_SPECIAL_ITEM_WHITE,
		BonusManager.BonusTypes.BONUS_X2_MONEY_AND_XP,
	};

	public static void build(int scene)
	{
		clear();
		scene_number = scene;

		build_managers();
		build_items();
		build_collection_sets();
		build_claw();
		build_bin();
		build_bonuses();
		build_puzzle();
		build_joysticks();
		build_frames();
		build_main();

		// the UI half, then the UI objects the world needs
		MachineUI.build(scene);
		hook_ui();

		build_missions();
	}

	// the statics of the last build are not carried into the next
	private static void clear()
	{
		foreach (FieldInfo f in typeof(MachineScene).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
		{
			if (!f.IsLiteral && !f.IsInitOnly)
			{
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
		}
	}

	#region managers

	private static void build_managers()
	{
		player = Build.add<Player>(Build.obj("Player"),
			"m_starting_bonus_currency_amounts", 30);

		scalability_manager = Build.add<ScalabilityManager>(Build.obj("ScalabilityManager"),
			"m_device_category", ScalabilityManager.DeviceCategories.DEVICE_HIGH);

		// one SoundItem per sound
		GameObject sounds = Build.obj("SoundManager");
		sound_manager = Build.add<SoundManager>(sounds);
		foreach (SoundItem.SoundEnum sound in Enum.GetValues(typeof(SoundItem.SoundEnum)))
		{
			Build.add<SoundItem>(Build.obj(sound.ToString(), sounds),
				"m_sound", sound,
				"m_length", sound == SoundItem.SoundEnum.SOUND_LEVEL_UP || sound == SoundItem.SoundEnum.SOUND_MISSION_COMPLETE ? 2.0f : 0.5f);
		}

		// the effects: a particle emitter each, not emitting until used; they last their maxEnergy
		GameObject fx = Build.obj("FXManager");
		fx_manager = Build.add<FXManager>(fx,
			"m_puzzle_fx", effect("PuzzleFX", fx, 5.0f),
			"m_level_fx", effect("LevelUpFX", fx, 2.0f),
			"m_item_collected_fx", effect("ItemCollectedFX", fx, 1.0f),
			"m_coin_collected_fx", effect("CoinCollectedFX", fx, 1.0f),
			"m_special_item_fx", effect("SpecialItemFX", fx, 2.0f),
			"m_explosion_fx", effect("ExplosionFX", fx, 1.0f),
			"m_heavy_pickup_fx", effect("HeavyPickupFX", fx, 1.0f),
			"m_very_heavy_pickup_fx", effect("VeryHeavyPickupFX", fx, 1.0f),
			"m_center_position", Build.obj("FXCenterPosition", fx, 0, 0.6f, -0.8f).transform,
			"m_item_collected_position", Build.obj("FXItemCollectedPosition", fx, -0.8f, 0.1f, -0.8f).transform);

		store_hookups = Build.add<PrizeClawStoreHookups>(Build.obj("PrizeClawStoreHookups"));
	}

	private static GameObject effect(string name, GameObject parent, float energy)
	{
		GameObject go = Build.obj(name, parent);
		ParticleEmitter emitter = Build.add<ParticleEmitter>(go);
		emitter.emit = false;
		emitter.minEmission = 10f;
		emitter.maxEmission = 20f;
		emitter.minEnergy = energy;
		emitter.maxEnergy = energy;
		Build.add<MeshRenderer>(go);
		return go;
	}

	#endregion

	#region items

	// an item of the bin: ItemBase with a Rigidbody and a box collider (on the Default layer, so the powers can
	// target it), and its weak and strong grab points; kept out of the scene, the Spawner instantiates it
	private static ItemBase item_prefab(string name, ItemBase.ItemType type, int collection_id, int item_id, int xp,
		ItemBase.ItemWeight weight, int percent_chance, bool collected_at_top, float size)
	{
		GameObject go = Build.obj(name);
		BoxCollider box = Build.add<BoxCollider>(go);
		box.size = new Vector3(size, size, size);
		Build.add<Rigidbody>(go);
		Build.add<MeshRenderer>(go);
		Build.obj("WeakGrab", go, 0, size * 0.4f, 0);
		Build.obj("StrongGrab", go, 0, 0, 0);
		ItemBase item = Build.add<ItemBase>(go,
			"m_item_type", type,
			"m_collection_identifier", collection_id,
			"m_item_identifier", item_id,
			"m_xp_value", xp,
			"m_item_weight", weight,
			"m_percent_chance", percent_chance,
			"m_collected_at_top", collected_at_top);
		Build.prefab(go);
		return item;
	}

	private static void build_items()
	{
		// coins: their identifier is their value; coins are collected as soon as the claw is back up
		coin_prefabs = new ItemBase[]
		{
			item_prefab("Coin1", ItemBase.ItemType.ITEM_COIN, -1, 1, 1, ItemBase.ItemWeight.VERY_LIGHT, 70, true, 0.08f),
			item_prefab("Coin5", ItemBase.ItemType.ITEM_COIN, -1, 5, 3, ItemBase.ItemWeight.LIGHT, 25, true, 0.09f),
			item_prefab("Coin10", ItemBase.ItemType.ITEM_COIN, -1, 10, 5, ItemBase.ItemWeight.LIGHT, 5, true, 0.1f),
		};

		// prizes: one per collection set and rarity, carried to the basket
		prize_prefabs = new ItemBase[3 * 5];
		for (int set = 0; set < 3; set++)
		{
			for (int rarity = 0; rarity < 5; rarity++)
			{
				prize_prefabs[set * 5 + rarity] = item_prefab("Prize_" + set + "_" + rarity, ItemBase.ItemType.ITEM_PRIZE,
					set, rarity, 5 * (rarity + 1), (ItemBase.ItemWeight)rarity, 100, false, 0.12f);
			}
		}

		// gems (special items): their identifier is their index in the Spawner's list; each carries the BonusItem
		// whose bonus it activates when won
		gem_prefabs = new ItemBase[s_gem_names.Length];
		for (int i = 0; i < s_gem_names.Length; i++)
		{
			gem_prefabs[i] = item_prefab(s_gem_names[i], ItemBase.ItemType.ITEM_SPECIAL_ITEM, -1, i, 2,
				ItemBase.ItemWeight.LIGHT, 100, false, 0.09f);
			Build.add<BonusItem>(gem_prefabs[i].gameObject,
				"m_bonus_type", s_gem_bonus_types[i],
				"m_name", s_gem_names[i],
				"m_custom_description", new string[0]);
		}

		// puzzle pieces: 19 in the Bedroom, 18 in Space, as the main menu counts them
		int pieces = scene_number == 0 ? 19 : 18;
		puzzle_piece_prefabs = new ItemBase[pieces];
		for (int i = 0; i < pieces; i++)
		{
			puzzle_piece_prefabs[i] = item_prefab("PuzzlePiece_" + i.ToString("00"), ItemBase.ItemType.ITEM_PUZZLE,
				scene_number, i, 10, ItemBase.ItemWeight.MEDIUM, 100, false, 0.12f);
		}
	}

	#endregion

	#region collection sets

	private static readonly string[][] s_set_names =
	{
		new string[] { "Toys", "Sweets", "Gadgets" },
		new string[] { "Planets", "Crew", "Ships" },
	};

	private static readonly string[][][] s_prize_names =
	{
		new string[][]
		{
			new string[] { "Rubber Duck", "Yo-yo", "Teddy Bear", "Robot", "Rocking Horse" },
			new string[] { "Lollipop", "Gum Ball", "Candy Bar", "Cupcake", "Birthday Cake" },
			new string[] { "Whistle", "Flashlight", "Walkie-talkie", "Camera", "Game Console" },
		},
		new string[][]
		{
			new string[] { "Moon Rock", "Meteor", "Red Planet", "Ringed Planet", "Star" },
			new string[] { "Space Helmet", "Ray Gun", "Jetpack", "Astronaut", "Robot Dog" },
			new string[] { "Satellite", "Probe", "Shuttle", "Rocket", "Flying Saucer" },
		},
	};

	// the sets under CollectionSetManager (ordered by object name: their identifier is that order), one Prize per
	// rarity each; their associated bonus is set in build_bonuses
	private static void build_collection_sets()
	{
		GameObject csm = Build.obj("CollectionSetManager");
		collection_set_manager = Build.add<CollectionSetManager>(csm);
		collection_sets = new CollectionSet[3];
		for (int set = 0; set < 3; set++)
		{
			string set_name = s_set_names[scene_number][set];
			GameObject set_go = Build.obj("Set" + set + "_" + set_name, csm);
			collection_sets[set] = Build.add<CollectionSet>(set_go,
				"m_name", set_name,
				"m_is_light_set", set == 0,             // the first fill of a first run spawns light sets only
				"m_trade_in_icon_prefab", sprite_prefab("TradeInIcon_" + set_name, true),
				"m_title_sprite_prefab", sprite_prefab("Title_" + set_name, false),
				"m_prize_screen_arrangement_prefab", arrangement_prefab(set_name));
			for (int rarity = 0; rarity < 5; rarity++)
			{
				string prize_name = s_prize_names[scene_number][set][rarity];
				Build.add<Prize>(Build.obj("Prize" + rarity + "_" + prize_name.Replace(" ", ""), set_go),
					"m_item_base", prize_prefabs[set * 5 + rarity],
					"m_rarity", (CollectionSetManager.RarityTypes)rarity,
					"m_name", prize_name,
					"m_description", "A " + ((CollectionSetManager.RarityTypes)rarity).ToString().ToLowerInvariant().Replace("_", " ") + " prize of the " + set_name + " set.");
			}
		}
	}

	// a sprite prefab (PackedSprite), with a text under it when asked (the trade-in icon shows its value there)
	private static PackedSprite sprite_prefab(string name, bool with_text)
	{
		GameObject go = Build.obj(name);
		Build.add<MeshRenderer>(go);
		PackedSprite sprite = Build.add<PackedSprite>(go);
		if (with_text)
		{
			Build.text(name + "Text", go);
		}
		Build.prefab(go);
		return sprite;
	}

	// the prize screen's arrangement of a set: one place per prize
	private static Transform arrangement_prefab(string set_name)
	{
		GameObject go = Build.obj("Arrangement_" + set_name);
		for (int rarity = 0; rarity < 5; rarity++)
		{
			GameObject place = Build.obj("PrizePlace" + rarity, go, 0, -0.5f * rarity, 0);
			Build.add<MeshRenderer>(place);
		}
		Build.prefab(go);
		return go.transform;
	}

	#endregion

	#region claw

	private static Transform s_near_left, s_far_right, s_over_basket, s_minus_one_zone, s_grab_position;
	private static GameObject s_laser, s_magnet_hit_box;

	private static PrizeClaw claw(string name, GameObject parent, float x, float y, float z, out Transform grab_position)
	{
		GameObject go = Build.obj(name, parent, x, y, z);
		go.tag = "Claw";
		go.layer = IGNORE_RAYCAST_LAYER;
		BoxCollider box = Build.add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = new Vector3(0.3f, 0.2f, 0.3f);
		Build.add<Rigidbody>(go).isKinematic = true;
		Build.add<MeshRenderer>(go);
		grab_position = Build.obj("GrabPosition", go, 0, -0.1f, 0).transform;
		return Build.add<PrizeClaw>(go,
			"m_move_speed", 0.15f,
			"m_return_speed", 0.25f,
			"m_drop_distance", 0.75f,
			"m_drop_rate", 1.0f,
			"m_raise_rate", 0.75f,
			"m_grab_position", grab_position,
			"m_instability_factor", 0.5f,
			"m_accuracy_factor", 1.5f,
			"m_rising_fall_check_timings", new float[] { 0.5f, 1.0f },
			"m_returning_fall_check_timings", new float[] { 0.33f, 0.66f, 1.0f });
	}

	private static void build_claw()
	{
		GameObject corners = Build.obj("ClawLimits");
		s_near_left = Build.obj("NearLeft", corners, -0.8f, 1.0f, -0.8f).transform;
		s_far_right = Build.obj("FarRight", corners, 0.8f, 1.0f, 0.8f).transform;
		s_over_basket = Build.obj("OverBasket", corners, -0.6f, 1.0f, -0.6f).transform;
		s_minus_one_zone = Build.obj("CheckMinusOneZone", corners, -0.35f, 1.0f, -0.35f).transform;

		// the claw carriage: PrizeClawManager moves it; the claw hangs under it
		GameObject manager = Build.obj("PrizeClawManager", null, 0.2f, 1.0f, 0.2f);
		default_claw = claw("Claw", manager, 0, -0.1f, 0, out s_grab_position);

		// the magnet power's hit box, around the claw, on while the power runs
		s_magnet_hit_box = Build.obj("MagnetHitBox", default_claw.gameObject);
		s_magnet_hit_box.tag = "MagnetHitBox";
		s_magnet_hit_box.layer = IGNORE_RAYCAST_LAYER;
		BoxCollider magnet_box = Build.add<BoxCollider>(s_magnet_hit_box);
		magnet_box.isTrigger = true;
		magnet_box.size = new Vector3(0.8f, 0.4f, 0.8f);

		// the rope: from its top (a joint) to the claw's body
		GameObject rope_top = Build.obj("RopeTop", manager, 0, 0.4f, 0);
		Build.add<CharacterJoint>(rope_top).connectedBody = default_claw.rigidbody;
		GameObject rope = Build.obj("Rope", manager);
		Build.add<LineRenderer>(rope);
		RopeDraw rope_draw = Build.add<RopeDraw>(rope, "m_first_joint", rope_top.transform);

		// the laser sight: a line down from the claw's grab position, shown while the power runs
		s_laser = Build.obj("LaserSight", manager);
		Build.add<LineRenderer>(s_laser).enabled = false;
		Build.add<Laser>(s_laser, "m_claw_transform", s_grab_position);

		prize_claw_manager = Build.add<PrizeClawManager>(manager,
			"m_machine_default_claw", default_claw,
			"m_unlockable_prize_claws", new PrizeClaw[] { unlockable_claw("GoldenClaw", 0.2f, 1.5f), ufo_claw("UFOClaw") },
			"m_rope", rope_draw,
			"m_far_right", s_far_right,
			"m_near_left", s_near_left,
			"m_over_basket", s_over_basket,
			"m_check_minus_one_zone", s_minus_one_zone);
	}

	// an unlockable claw (a prefab): steadier and more accurate; its Animation (no clips) tells it is not the UFO
	private static PrizeClaw unlockable_claw(string name, float instability, float accuracy)
	{
		Transform grab;
		PrizeClaw c = claw(name, null, 0, 0, 0, out grab);
		Build.set(c, "m_instability_factor", instability, "m_accuracy_factor", accuracy, "m_move_speed", 0.2f);
		Build.add<Animation>(c.gameObject);
		Build.prefab(c.gameObject);
		return c;
	}

	// the UFO claw: no Animation; its mesh (with the tractor beam's emitter) flies at a fixed height
	private static PrizeClaw ufo_claw(string name)
	{
		Transform grab;
		PrizeClaw c = claw(name, null, 0, 0, 0, out grab);
		GameObject mesh = Build.obj("UFOMesh", c.gameObject, 0, 0.3f, 0);
		Build.add<MeshFilter>(mesh);
		Build.add<MeshRenderer>(mesh);
		GameObject beam = Build.obj("TractorBeamFX", mesh);
		Build.add<ParticleEmitter>(beam).emit = false;
		Build.prefab(c.gameObject);
		return c;
	}

	#endregion

	#region bin

	private static Collider s_floor;
	private static Transform s_prize_box, s_toss_destination, s_spawn_location;

	private static GameObject box(string name, GameObject parent, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Build.obj(name, parent, position.x, position.y, position.z);
		BoxCollider b = Build.add<BoxCollider>(go);
		b.size = size;
		b.isTrigger = trigger;
		return go;
	}

	private static void build_bin()
	{
		GameObject bin = Build.obj("Bin");
		// the floor, its top at y = 0, around the basket corner
		s_floor = box("BinFloor", bin, new Vector3(0.2f, -0.05f, 0), new Vector3(1.6f, 0.1f, 2.0f), false).collider;
		box("BinFloorLeft", bin, new Vector3(-0.8f, -0.05f, 0.2f), new Vector3(0.4f, 0.1f, 1.6f), false);

		// the basket: a released item falls into the PrizeBox trigger and comes to rest on the basket's floor
		GameObject basket = Build.obj("Basket", bin, -0.8f, 0, -0.8f);
		GameObject prize_box = box("PrizeBox", basket, new Vector3(0, -0.25f, 0), new Vector3(0.4f, 0.5f, 0.4f), true);
		prize_box.tag = "PrizeBox";
		prize_box.layer = IGNORE_RAYCAST_LAYER;
		s_prize_box = prize_box.transform;
		box("BasketFloor", basket, new Vector3(0, -0.55f, 0), new Vector3(0.4f, 0.1f, 0.4f), false);
		// an item resting on the basket's rim for long is helped into it
		GameObject stuck = box("PrizeStuckDetector", basket, new Vector3(0, 0.1f, 0), new Vector3(0.4f, 0.2f, 0.4f), true);
		stuck.tag = "PrizeStuckDetector";
		stuck.layer = IGNORE_RAYCAST_LAYER;
		// where the toss-a-prize power throws the item
		s_toss_destination = Build.obj("TossDestination", basket, 0, 0.4f, 0).transform;

		// the Spawner: the items are its children
		GameObject spawner_go = Build.obj("Spawner");
		spawner_go.tag = "Spawner";
		s_spawn_location = Build.obj("SpawnLocation", bin, 0.3f, 0.8f, 0.3f).transform;
		spawner = Build.add<Spawner>(spawner_go,
			"m_deviation", 0.5f,
			"m_spawn_location", s_spawn_location,
			"m_prizes_normal", prize_prefabs,
			"m_coins_normal", coin_prefabs,
			"m_puzzle_pieces_normal", puzzle_piece_prefabs,
			"m_prizes_low", prize_prefabs,
			"m_coins_low", coin_prefabs,
			"m_puzzle_pieces_low", puzzle_piece_prefabs,
			"m_special_items", gem_prefabs,
			"m_special_items_low", gem_prefabs,
			"m_max_num_of_spawns_low", 12,
			"m_max_num_of_spawns_medium", 20,
			"m_max_num_of_spawns_high", 20,
			"m_max_num_of_puzzle_pieces", 2,
			"m_max_num_of_prizes", 5,
			"m_max_num_of_special_items", 3,
			"m_low_spec_max_divider", 2.0f);
	}

	#endregion

	#region bonuses

	// a private [Serializable] class of a script, built as Unity would deserialize it
	private static object serialized(Type owner, string class_name, params object[] fields)
	{
		Type t = owner.GetNestedType(class_name, BindingFlags.Public | BindingFlags.NonPublic);
		object o = Activator.CreateInstance(t, true);
		Build.set(o, fields);
		return o;
	}

	private static Array serialized_array(Type owner, string class_name, params object[] elements)
	{
		Type t = owner.GetNestedType(class_name, BindingFlags.Public | BindingFlags.NonPublic);
		Array a = Array.CreateInstance(t, elements.Length);
		for (int i = 0; i < elements.Length; i++)
		{
			a.SetValue(elements[i], i);
		}
		return a;
	}

	private static T bonus<T>(string name, GameObject parent, BonusManager.BonusTypes type, string title, int cost, int level,
		string description, params string[] custom_description) where T : BonusItem
	{
		return Build.add<T>(Build.obj(name, parent),
			"m_bonus_type", type,
			"m_name", title,
			"m_bonus_description", description,
			"m_custom_description", custom_description,
			"m_cost", cost,
			"m_level_unlocked", level);
	}

	private static object float_modifier(BonusItemWithFloatModifier.BonusFloatModifierTypes type, float value)
	{
		return serialized(typeof(BonusItemWithFloatModifier), "FloatModifier", "m_type", type, "m_modifier", value);
	}

	private static Array float_modifiers(BonusItemWithFloatModifier.BonusFloatModifierTypes type, float value)
	{
		return serialized_array(typeof(BonusItemWithFloatModifier), "FloatModifier", float_modifier(type, value));
	}

	private static Array game_objects(BonusItemWithGameObject.BonusGameObjectTypes type, GameObject go)
	{
		return serialized_array(typeof(BonusItemWithGameObject), "BonusGameObjectContainer",
			serialized(typeof(BonusItemWithGameObject), "BonusGameObjectContainer", "m_game_object", go, "m_type", type));
	}

	private static object reward_tier(int coins, int grabs, float xp, int mana, int max_mana, int max_grabs,
		ItemBase.ItemType spawn, bool doubled)
	{
		return serialized(typeof(BonusItemWithGenericReward), "BonusRewardTier",
			"m_currency_amount", coins,
			"m_consumable_amount", grabs,
			"m_xp_amount", xp,
			"m_mana_amount", mana,
			"m_max_mana_amount", max_mana,
			"m_max_consumable_amount", max_grabs,
			"m_spawn_item_type", spawn,
			"m_affected_by_double_bonus", doubled);
	}

	private static GameObject emitter_child(string name, GameObject parent)
	{
		GameObject go = Build.obj(name, parent);
		Build.add<ParticleEmitter>(go).emit = false;
		return go;
	}

	private static void build_bonuses()
	{
		GameObject bm = Build.obj("BonusManager");

		// the powers, in BonusTypes order; their buttons are MachineUI's power buttons (hooked in hook_ui)
		GameObject powers = Build.obj("PowerBonuses", bm);
		GameObject bomb_prefab = Build.obj("Bomb");
		Build.add<MeshRenderer>(bomb_prefab);
		Build.add<BonusBomb>(bomb_prefab,
			"m_time_until_explosion", 2.0f,
			"m_time_bomb_travels", 1.0f,
			"m_explosion_force", 60.0f,
			"m_explosion_radius", 1.5f,
			"m_explosion_lift", 1.0f);
		Build.prefab(bomb_prefab);

		BonusItemWithPrefab bomb = bonus<BonusItemWithPrefab>("Power0_Bomb", powers, BonusManager.BonusTypes.BONUS_BOMB,
			"Bomb", 10, 1, "Drops a bomb that blows the prizes apart.", "Drop a bomb");
		Build.set(bomb, "m_bonus_prefabs", serialized_array(typeof(BonusItemWithPrefab), "BonusPrefabContainer",
			serialized(typeof(BonusItemWithPrefab), "BonusPrefabContainer", "m_type", BonusItemWithPrefab.BonusPrefabTypes.BP_BOMB, "m_prefab", bomb_prefab)));

		BonusItemWithFloatModifier strong = bonus<BonusItemWithFloatModifier>("Power1_StrongClaw", powers,
			BonusManager.BonusTypes.BONUS_STRONG_CLAW, "Iron Grip", 10, 2, "The claw holds on better for one grab.", "Iron grip");
		Build.set(strong, "m_float_modifiers", float_modifiers(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_STRONG_ARM_MULTIPLIER, 0.25f));
		emitter_child("StrongClawFX", strong.gameObject);

		BonusItemWithFloatModifier tractor = bonus<BonusItemWithFloatModifier>("Power2_TractorBeam", powers,
			BonusManager.BonusTypes.BONUS_TRACTOR_BEAM, "Tractor Beam", 15, 3, "Touch a prize to pull it into the claw.", "Tractor beam");
		Build.set(tractor, "m_float_modifiers", float_modifiers(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_TRACTOR_STARTING_ACCURACY, 0.1f));
		emitter_child("TractorBeamFX", tractor.gameObject);

		BonusItemWithGameObject toss = bonus<BonusItemWithGameObject>("Power3_TossAPrize", powers,
			BonusManager.BonusTypes.BONUS_TOSS_A_PRIZE, "Toss a Prize", 15, 3, "Touch a prize to toss it into the basket.", "Toss a prize");
		Build.set(toss, "m_bonus_game_object", game_objects(BonusItemWithGameObject.BonusGameObjectTypes.BP_DESTINATION, s_toss_destination.gameObject));

		BonusItemWithGameObject laser = bonus<BonusItemWithGameObject>("Power4_LaserSight", powers,
			BonusManager.BonusTypes.BONUS_LASER_SIGHT, "Laser Sight", 5, 1, "Shows where the claw will drop.", "Laser sight");
		Build.set(laser, "m_bonus_game_object", game_objects(BonusItemWithGameObject.BonusGameObjectTypes.BP_LASER, s_laser));

		BonusItem anti_gravity = bonus<BonusItem>("Power5_AntiGravity", powers,
			BonusManager.BonusTypes.BONUS_ANTI_GRAVITY, "Anti-Gravity", 5, 1, "The next prize grabbed is lighter.", "Anti-gravity");

		BonusItemWithFloatModifier phase_out = bonus<BonusItemWithFloatModifier>("Power6_PhaseOut", powers,
			BonusManager.BonusTypes.BONUS_PHASE_OUT, "Phase Out", 20, 4, "The coins leave the bin for a while.", "Phase out");
		Build.set(phase_out, "m_float_modifiers", float_modifiers(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_BONUS_DURATION, 30.0f));
		emitter_child("PhaseOutFX", phase_out.gameObject);

		BonusItemWithFloatModifier black_hole = bonus<BonusItemWithFloatModifier>("Power7_BlackHole", powers,
			BonusManager.BonusTypes.BONUS_BLACK_HOLE, "Black Hole", 25, 5, "Swallows the bin and fills it anew.", "Black hole");
		Build.set(black_hole, "m_float_modifiers", float_modifiers(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_BONUS_DURATION, 1.0f));
		GameObject hole_mesh = Build.obj("BlackHoleMesh", black_hole.gameObject);
		Build.add<MeshRenderer>(hole_mesh);
		hole_mesh.active = false;

		BonusItemWithGameObject magnet = bonus<BonusItemWithGameObject>("Power8_MagnetClaw", powers,
			BonusManager.BonusTypes.BONUS_MAGNET_CLAW, "Magnet Claw", 15, 3, "Pulls the nearby prizes to the claw.", "Magnet claw");
		Build.set(magnet, "m_bonus_game_object", game_objects(BonusItemWithGameObject.BonusGameObjectTypes.BP_MAGNET_HIT_BOX, s_magnet_hit_box));

		power_bonuses = new BonusItem[] { bomb, strong, tractor, toss, laser, anti_gravity, phase_out, black_hole, magnet };

		// the trade-in rewards of the collection sets: a generic reward per trade-in level
		GameObject tradeins = Build.obj("TradeInBonuses", bm);
		BonusItemWithGenericReward coins = bonus<BonusItemWithGenericReward>("TradeIn0_Coins", tradeins,
			BonusManager.BonusTypes.BONUS_GENERIC_REWARDS, "Coin Bonus", 0, 1, "Coins for a full set.",
			"25 coins", "50 coins and 10 XP", "100 coins and 25 XP");
		Build.set(coins, "m_reward_tiers", serialized_array(typeof(BonusItemWithGenericReward), "BonusRewardTier",
			reward_tier(25, 0, 0, 0, 0, 0, ItemBase.ItemType.ITEM_NONE, false),
			reward_tier(50, 0, 10, 0, 0, 0, ItemBase.ItemType.ITEM_NONE, false),
			reward_tier(100, 0, 25, 0, 0, 0, ItemBase.ItemType.ITEM_NONE, true)));
		BonusItemWithGenericReward supplies = bonus<BonusItemWithGenericReward>("TradeIn1_Supplies", tradeins,
			BonusManager.BonusTypes.BONUS_GENERIC_REWARDS, "Supplies", 0, 1, "Supplies for a full set.",
			"5 grabs", "10 mana and 5 more maximum mana", "5 more maximum grabs and a puzzle piece");
		Build.set(supplies, "m_reward_tiers", serialized_array(typeof(BonusItemWithGenericReward), "BonusRewardTier",
			reward_tier(0, 5, 0, 0, 0, 0, ItemBase.ItemType.ITEM_NONE, false),
			reward_tier(0, 0, 0, 10, 5, 0, ItemBase.ItemType.ITEM_NONE, false),
			reward_tier(0, 0, 0, 0, 0, 5, ItemBase.ItemType.ITEM_PUZZLE, false)));
		tradein_bonuses = new BonusItem[] { coins, supplies };

		// the sets' bonuses: two generic rewards, and the third set uses the anti-gravity power
		Build.set(collection_sets[0], "m_associated_bonus", coins);
		Build.set(collection_sets[1], "m_associated_bonus", supplies);
		Build.set(collection_sets[2], "m_associated_bonus", anti_gravity);

		// the gems' bonuses
		GameObject specials = Build.obj("SpecialBonuses", bm);
		special_bonuses = new BonusItem[s_gem_names.Length];
		for (int i = 0; i < s_gem_names.Length; i++)
		{
			special_bonuses[i] = bonus<BonusItem>(s_gem_names[i], specials, s_gem_bonus_types[i], s_gem_names[i], 0, 1,
				"A gem's bonus.", new string[0]);
		}

		bonus_manager = Build.add<BonusManager>(bm,
			"m_power_bonus_parent", powers,
			"m_tradein_bonus_parent", tradeins,
			"m_special_bonuses", special_bonuses,
			"m_mana_seconds_per_regen", 30.0f,
			"m_starting_mana", 30,
			"m_max_mana", 50,
			"m_special_item_num_extra_mana", 20,
			"m_special_item_num_coin_shower", 10,
			"m_special_item_extra_xp", 25.0f,
			"m_special_item_bonus_grabs", 4,
			"m_special_item_fast_claw_duration", 30.0f,
			"m_special_item_fast_claw_factor", 1.5f,
			"m_x2_money_and_xp_duration", 300.0f);
	}

	#endregion

	#region puzzle

	// the puzzle page's pieces (the UI half may move the root onto its puzzle page); a piece flies from the spawn
	// point to its place when collected
	private static void build_puzzle()
	{
		puzzle_root = Build.obj("PuzzleRoot", null, 0, 0, 5);
		Transform spawn_point = Build.obj("PuzzleSpawnPoint", puzzle_root, 0, -2, 0).transform;
		for (int i = 0; i < puzzle_piece_prefabs.Length; i++)
		{
			GameObject piece = Build.obj("Piece" + i.ToString("00"), puzzle_root, (i % 5) * 0.4f - 0.8f, 1.2f - (i / 5) * 0.4f, 0);
			Build.add<MeshRenderer>(piece);
			Build.add<PuzzlePiece>(piece, "m_item_base", puzzle_piece_prefabs[i]);
		}
		puzzle_manager = Build.add<PuzzleManager>(Build.obj("PuzzleManager"),
			"m_puzzle_root", puzzle_root,
			"m_shake_magnitude", 0.05f,
			"m_puzzle_spawn_point", spawn_point,
			"m_floor_collider", s_floor);

		puzzle_frame_manager = Build.add<PuzzleFrameManager>(Build.obj("PuzzleFrameManager"),
			"m_puzzle_frames", new GameObject[] { frame_prefab<MeshRenderer>("PuzzleFrameWood"), frame_prefab<MeshRenderer>("PuzzleFrameGold") },
			"m_puzzle_frame_parent", puzzle_root.transform);
	}

	private static GameObject frame_prefab<T>(string name) where T : Component
	{
		GameObject go = Build.obj(name);
		Build.add<MeshRenderer>(go);
		Build.add<T>(go);
		Build.prefab(go);
		return go;
	}

	#endregion

	#region joysticks and frames

	// a joystick under its parent, showing the grab count
	private static Joystick joystick(GameObject parent, int max_mana_increase, float mana_cost_modifier, float speed_modifier, out TextMesh count)
	{
		GameObject stick = Build.obj("Joystick", parent);
		Build.add<MeshRenderer>(stick);
		count = Build.text("GrabCount", stick);
		return Build.add<Joystick>(stick,
			"m_consumable_count", count,
			"m_max_mana_increase", max_mana_increase,
			"m_mana_cost_modifier", mana_cost_modifier,
			"m_speed_modifer", speed_modifier);
	}

	private static JoystickParent joystick_prefab(string name, int max_mana_increase, float mana_cost_modifier, float speed_modifier)
	{
		GameObject go = Build.obj(name);
		TextMesh count;
		Joystick stick = joystick(go, max_mana_increase, mana_cost_modifier, speed_modifier, out count);
		JoystickParent p = Build.add<JoystickParent>(go, "m_child_joystick", stick);
		Build.prefab(go);
		return p;
	}

	private static void build_joysticks()
	{
		GameObject jm = Build.obj("JoystickManager", null, 0.9f, 0.2f, -1.1f);
		GameObject default_parent = Build.obj("DefaultJoystick", jm);
		Joystick stick = joystick(default_parent, 0, 1.0f, 1.0f, out grab_count_text);
		Build.add<JoystickParent>(default_parent, "m_child_joystick", stick);
		joystick_manager = Build.add<JoystickManager>(jm,
			"m_default_joystick", stick,
			"m_unlockable_joysticks", new JoystickParent[]
			{
				joystick_prefab("GoldJoystick", 5, 0.9f, 1.25f),
				joystick_prefab("TurboJoystick", 10, 1.0f, 1.5f),
			},
			"m_y_is_up", true,
			"m_max_angle_of_rotation", 30.0f,
			"m_time_step", 3.0f);
	}

	private static MachineFrame machine_frame(string name, GameObject parent)
	{
		GameObject go = Build.obj(name, parent);
		Build.add<MeshRenderer>(go);
		return Build.add<MachineFrame>(go);
	}

	private static void build_frames()
	{
		GameObject mfm = Build.obj("MachineFrameManager");
		MachineFrame neon = machine_frame("NeonFrame", null);
		Build.prefab(neon.gameObject);
		MachineFrame gold = machine_frame("GoldFrame", null);
		Build.prefab(gold.gameObject);
		machine_frame_manager = Build.add<MachineFrameManager>(mfm,
			"m_default_machine_frame", machine_frame("DefaultFrame", mfm),
			"m_unlockable_machine_frames", new MachineFrame[] { neon, gold });
	}

	#endregion

	#region main

	private static readonly string[] s_level_reward_names = { "COINS", "GRABS", "MANA", "MAX_MANA", "SPAWN_A_PRIZE", "SPAWN_A_PUZZLE_PIECE", "UNLOCK_MACHINE_TWO", "MAX_LEVEL" };

	private static object level(LevelManager.LevelUpRewards reward, float xp_to_next, int amount)
	{
		return serialized(typeof(LevelManager), "LevelUpInfo",
			"level_reward_bonus", reward, "xp_to_next_level", xp_to_next, "amount_gained_if_applicable", amount);
	}

	private static void build_level_manager()
	{
		// the level table: its length is the level cap; passing level N gives row N's reward
		object[] levels =
		{
			level(LevelManager.LevelUpRewards.COINS, 5, 10),
			level(LevelManager.LevelUpRewards.GRABS, 10, 5),
			level(LevelManager.LevelUpRewards.MANA, 20, 10),
			scene_number == 0 ? level(LevelManager.LevelUpRewards.UNLOCK_MACHINE_TWO, 30, 1) : level(LevelManager.LevelUpRewards.COINS, 30, 25),
			level(LevelManager.LevelUpRewards.MAX_MANA, 45, 5),
			level(LevelManager.LevelUpRewards.SPAWN_A_PRIZE, 60, 1),
			level(LevelManager.LevelUpRewards.SPAWN_A_PUZZLE_PIECE, 80, 1),
			level(LevelManager.LevelUpRewards.COINS, 100, 50),
			level(LevelManager.LevelUpRewards.GRABS, 130, 10),
			level(LevelManager.LevelUpRewards.MAX_LEVEL, 160, 0),
		};
		// an icon per kind of reward, for the level-up HUD
		object[] icons = new object[s_level_reward_names.Length];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i] = serialized(typeof(LevelManager), "LevelUpItemInfo",
				"level_reward_bonus", (LevelManager.LevelUpRewards)i,
				"display_sprite", sprite_prefab("LevelIcon_" + s_level_reward_names[i], false));
		}
		level_manager = Build.add<LevelManager>(Build.obj("LevelManager"),
			"m_level_up_info", serialized_array(typeof(LevelManager), "LevelUpInfo", levels),
			"m_level_up_display_hookups", serialized_array(typeof(LevelManager), "LevelUpItemInfo", icons));
	}

	private static void build_main()
	{
		build_level_manager();

		// the camera turns around this point (the bin's middle) when the view is rotated
		GameObject rotation_point = Build.obj("CameraRotationPoint");
		// the machine's front glass, between the camera and the bin: hidden while the view turns
		GameObject glass = Build.obj("MachineGlass", null, 0, 0.5f, -1.0f);
		Build.add<MeshRenderer>(glass);

		main_object = Build.obj("Main", null, 0, 1.4f, -2.0f);
		main_object.transform.rotation = Quaternion.Euler(30, 0, 0);
		main_object.tag = "MainCamera";
		main_camera = Build.add<Camera>(main_object);
		main_camera.fieldOfView = 60;
		main_camera.nearClipPlane = 0.1f;
		main_camera.farClipPlane = 50;

		// the how-to-move hand: a swipe, then a tap on the grab button
		how_to_move_animation = Build.obj("HowToMoveHand", null, 0, 0.5f, -1.2f);
		Build.add<MeshRenderer>(how_to_move_animation);
		PackedSprite hand = Build.add<PackedSprite>(how_to_move_animation);
		Animation hand_animation = Build.add<Animation>(how_to_move_animation);
		add_clip(hand_animation, "HandTapMove", 1.5f);
		add_clip(hand_animation, "HandTapping", 1.0f);
		foreach (string child in new string[] { "HandSwipe", "HandTap" })
		{
			GameObject go = Build.obj(child, how_to_move_animation);
			Build.add<MeshRenderer>(go);
			Build.add<PackedSprite>(go);
		}

		game = Build.add<GameClawz>(main_object,
			"m_game_name", scene_number == 0 ? "Bedroom" : "Space",
			"m_consumable_name", "grabs",
			"m_consumable_limit", 20,
			"m_consumable_start", 15,
			"m_prize_grabs_between_fill_worlds", 5,
			"m_fill_time_delta", 0.25f,
			"m_item_weight_definitions", new GameClawz.ItemWeightDefinitions(),
			"m_joystick_manager", joystick_manager,
			"m_camera_rotation_point", rotation_point,
			"m_camera_rotation_objects_to_hide", new GameObject[] { glass },
			"m_how_to_move_animation", hand,
			"m_prize_box_transform", s_prize_box,
			"m_list_of_prizes_to_spawn", new ItemBase[] { prize_prefabs[0], prize_prefabs[5] },
			"m_time_between_puzzle_spawn_checks", 300.0f,
			"m_percent_chance_to_spawn_puzzle_piece", 20,
			"m_number_of_undroppable_grabs", 3);
		main = Build.add<Main>(main_object,
			"m_scene_number", scene_number,
			"m_load_from_file", true,
			"m_time_before_moved_help", 30.0f,
			"m_time_before_grab_help", 45.0f);
	}

	// a looping clip of that length on an Animation (the first added is the one Play() plays)
	private static void add_clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length, WrapMode.Loop);
		animation.AddClip(clip, name);
	}

	#endregion

	#region hooking the UI

	private static void hook_ui()
	{
		UIActionBtn grab_button = MachineUI.grab_button;
		Build.set(prize_claw_manager,
			"m_grab_button", grab_button,
			"m_cheapest_grabs_item_in_shop", MachineUI.cheapest_grabs_shop_item);
		if (grab_button)
		{
			Build.set(game, "m_how_to_move_grab_transform", grab_button.transform);
		}

		// the power buttons, one per power in BonusTypes order
		UIActionBtn[] power_buttons = MachineUI.power_buttons;
		for (int i = 0; power_buttons != null && i < power_buttons.Length && i < power_bonuses.Length; i++)
		{
			Build.set(power_bonuses[i], "m_button_script", power_buttons[i]);
		}

		// the cameras: the main one, and (index 1) the GUI camera that shows the puzzle page, which a collected
		// puzzle piece shakes
		GameObject gui_camera_object = GameObject.Find("GUICamera");
		Camera gui_camera = gui_camera_object ? gui_camera_object.GetComponent<Camera>() : null;
		if (!gui_camera)
		{
			gui_camera = Build.add<Camera>(Build.obj("PuzzleCamera", null, 0, 0, -10));
			gui_camera.orthographic = true;
			gui_camera.depth = 1;
		}
		Build.set(game, "m_cameras", new Camera[] { main_camera, gui_camera });

		// the rotate arrows (and their texts) stay off while the view turns
		Build.set(game,
			"m_camera_rotation_left_object", force_deactivate(MachineUI.rotate_left_button),
			"m_camera_rotation_right_object", force_deactivate(MachineUI.rotate_right_button),
			"m_camera_rotation_left_text_object", force_deactivate(MachineUI.rotate_left_text),
			"m_camera_rotation_right_text_object", force_deactivate(MachineUI.rotate_right_text));

		// the puzzle goes on the puzzle page when there is one
		GameObject page = MachineUI.puzzle_page;
		if (page)
		{
			puzzle_root.transform.parent = page.transform;
		}
	}

	private static ForceDeactivate force_deactivate(Component c)
	{
		return c ? Build.add<ForceDeactivate>(c.gameObject) : null;
	}

	#endregion

	#region missions

	private static Mission.MissionReward reward(int coins = 0, int grabs = 0, float xp = 0, int mana = 0,
		ItemBase.ItemType spawn = ItemBase.ItemType.ITEM_NONE)
	{
		Mission.MissionReward r = new Mission.MissionReward();
		r.m_amount_of_currency = coins;
		r.m_amount_of_consumables = grabs;
		r.m_amount_of_experience = xp;
		r.m_amount_of_energy = mana;
		r.m_spawn_item_type = spawn;
		return r;
	}

	private static T mission<T>(string name, GameObject parent, int id, string short_description, string[] description,
		Mission.MissionReward reward_given, Mission.MissionReward start_supplies = null) where T : Mission
	{
		return Build.add<T>(Build.obj(name, parent),
			"m_mission_id", id,
			"m_short_description", new string[] { short_description },
			"m_description", description,
			"m_start_supplies", start_supplies ?? reward(),
			"m_reward", reward_given);
	}

	private static T item_mission<T>(string name, GameObject parent, int id, string short_description, string[] description,
		Mission.MissionReward reward_given, int count, bool anything, ItemBase.ItemType type, CollectionSet[] sets) where T : ItemCollectionMission
	{
		T m = mission<T>(name, parent, id, short_description, description, reward_given);
		Build.set(m,
			"m_mission_type", ItemCollectionMission.ItemCollectionMissionType.COLLECT_ANY,
			"m_collection_sets", sets ?? new CollectionSet[0],
			"m_items", new ItemBase[0],
			"m_num_to_collect", count,
			"m_allow_anything", anything,
			"m_compare_item_type", type != ItemBase.ItemType.ITEM_NONE,
			"m_item_type", type);
		return m;
	}

	// the missions: the global one first (a new player's first), then the machine's sequence (in object-name
	// order), one of each kind with small targets; the prerequisite missions interrupt when their condition is met
	private static void build_missions()
	{
		GameObject global = Build.obj("GlobalMissions");
		item_mission<ItemCollectionMission>("Global00_WinAnItem", global, 0, "Win an item",
			new string[] { "Drag to move the claw,", "then tap the grab button", "to win any item." },
			reward(coins: 10), 1, true, ItemBase.ItemType.ITEM_NONE, null);

		GameObject mm = Build.obj("MissionManager");
		GameObject normal = Build.obj("NormalMissions", mm);
		CoinCollectionMission coins = mission<CoinCollectionMission>("Mission00_CollectCoins", normal, 0, "Win 5 coins",
			new string[] { "Win 5 coins from the bin." }, reward(grabs: 3));
		Build.set(coins, "m_amount_of_coin", 5);

		UIButton left = MachineUI.rotate_left_button;
		UIButton right = MachineUI.rotate_right_button;
		ButtonPressMission rotate = mission<ButtonPressMission>("Mission01_RotateView", normal, 1, "Turn the view",
			new string[] { "Tap both arrows to look", "at the bin from the sides." }, reward(xp: 10));
		Build.set(rotate,
			"m_buttons_to_press", left && right ? new UIButton[] { left, right } : new UIButton[0],
			"m_pointing_finger_offset", new Vector3[] { Vector3.zero, Vector3.zero },
			"m_pulsate_rotate_buttons", true);

		OpenGUIItemMission prizes = mission<OpenGUIItemMission>("Mission02_OpenPrizes", normal, 2, "Open the prizes",
			new string[] { "Open the prize screen", "to see your collections." }, reward(mana: 5));
		Build.set(prizes,
			"m_panel_changed", GameUIManager.PanelChange.PANEL_PRIZE,
			"m_arrow_tutorial_to_show", MainSubHUDManager.Arrows.Prize);

		BonusUsedMission laser = mission<BonusUsedMission>("Mission03_UseLaser", normal, 3, "Use the laser",
			new string[] { "Use the laser sight power", "to see where the claw drops." }, reward(coins: 15), reward(mana: 10));
		Build.set(laser, "m_bonus_type", BonusManager.BonusTypes.BONUS_LASER_SIGHT, "m_num_times", 1);

		item_mission<ItemCollectionMission>("Mission04_WinAPrize", normal, 4, "Win a prize",
			new string[] { "Win a prize from the bin." }, reward(spawn: ItemBase.ItemType.ITEM_PRIZE), 1, false, ItemBase.ItemType.ITEM_PRIZE, null);

		ItemCollectionWithTimelimitMission timed = item_mission<ItemCollectionWithTimelimitMission>("Mission05_QuickCoins", normal, 5,
			"Win 2 coins", new string[] { "Win 2 coins in a row", "within 60 seconds." }, reward(xp: 20), 2, false, ItemBase.ItemType.ITEM_COIN, null);
		Build.set(timed, "m_time_limit", 60.0f);

		item_mission<ItemCollectionMission>("Mission06_WinA" + collection_sets[0].get_name(), normal, 6, "Win a " + collection_sets[0].get_name() + " prize",
			new string[] { "Win any prize of the", collection_sets[0].get_name() + " set." }, reward(coins: 20), 1, false, ItemBase.ItemType.ITEM_NONE,
			new CollectionSet[] { collection_sets[0] });

		LevelReachedMission level3 = mission<LevelReachedMission>("Mission07_ReachLevel3", normal, 7, "Reach level 3",
			new string[] { "Win items to reach level 3." }, reward(grabs: 5));
		Build.set(level3, "m_level", 3);

		BuyItemMission buy = mission<BuyItemMission>("Mission08_BuyGrabs", normal, 8, "Buy grabs",
			new string[] { "Buy grabs in the shop", "with your coins." }, reward(mana: 5));
		Build.set(buy, "m_shop_item_bought", ShopItemUnlocked.UnlockTypes.UNLOCK_GRABS);

		SpendPrizeLineMission trade = mission<SpendPrizeLineMission>("Mission09_TradeIn", normal, 9, "Trade in a set",
			new string[] { "Win one prize of each kind", "of a set, then trade it in." }, reward(coins: 50));
		Build.set(trade, "m_any_prize_line", true);

		LevelReachedMission level5 = mission<LevelReachedMission>("Mission10_ReachLevel5", normal, 10, "Reach level 5",
			new string[] { "Win items to reach level 5." }, reward(coins: 30, grabs: 5));
		Build.set(level5, "m_level", 5);

		// the prerequisite missions: each with its conditions on its own object; they do not interrupt each other
		GameObject prereqs = Build.obj("PrerequisiteMissions", mm);
		OpenGUIItemMission shop = mission<OpenGUIItemMission>("Prereq00_VisitShop", prereqs, 0, "Visit the shop",
			new string[] { "You reached level 4:", "visit the shop." }, reward(coins: 10));
		Build.set(shop, "m_panel_changed", GameUIManager.PanelChange.PANEL_SHOP, "m_not_interruptable", true);
		Build.add<LevelUnlockedPrerequisite>(shop.gameObject, "m_level_to_reach", 4);

		BonusUsedMission magnet = mission<BonusUsedMission>("Prereq01_UseMagnet", prereqs, 1, "Use the magnet",
			new string[] { "The magnet claw is unlocked:", "use it once." }, reward(mana: 10));
		Build.set(magnet, "m_bonus_type", BonusManager.BonusTypes.BONUS_MAGNET_CLAW, "m_num_times", 1, "m_increment_count_on_finish", false,
			"m_not_interruptable", true);
		Build.add<BonusUnlockedPrerequisite>(magnet.gameObject, "m_bonus_that_needs_to_be_unlocked", power_bonuses[(int)BonusManager.BonusTypes.BONUS_MAGNET_CLAW]);

		BuyItemMission spend = mission<BuyItemMission>("Prereq02_SpendCoins", prereqs, 2, "Spend your coins",
			new string[] { "You have 150 coins:", "buy grabs in the shop." }, reward(xp: 10));
		Build.set(spend, "m_shop_item_bought", ShopItemUnlocked.UnlockTypes.UNLOCK_GRABS, "m_not_interruptable", true);
		Build.add<CoinPrerequisite>(spend.gameObject, "m_coins_required", 150);

		SpendPrizeLineMission line = mission<SpendPrizeLineMission>("Prereq03_TradeInSet", prereqs, 3, "Trade in your set",
			new string[] { "A set is complete:", "trade it in." }, reward(coins: 20));
		Build.set(line, "m_any_prize_line", true, "m_not_interruptable", true);
		Build.add<PrizeLinePrerequisite>(line.gameObject, "m_any_prize_line", true, "m_collection_set_tier_minimum", 1);

		ShopItem store_item = MachineUI.unlockable_shop_item;
		if (store_item)
		{
			BuyItemMission unlock = mission<BuyItemMission>("Prereq04_BuyUnlocked", prereqs, 4, "Buy the new item",
				new string[] { "A new item is in the shop:", "buy it." }, reward(coins: 10));
			Build.set(unlock, "m_use_specific_shop_item", true, "m_specific_shop_item", store_item, "m_not_interruptable", true);
			Build.add<StoreItemUnlockedPrerequisite>(unlock.gameObject, "m_shop_that_unlocked", store_item);
			Build.add<StoreItemNotPurchasedPrerequisite>(unlock.gameObject, "m_shop_that_is_purchased", store_item);
		}

		mission_manager = Build.add<MissionManager>(mm,
			"m_time_between_prereq_checks", 20.0f,
			"m_normal_mission_parent", normal,
			"m_prerequisite_mission_parent", prereqs);
	}

	#endregion
}
