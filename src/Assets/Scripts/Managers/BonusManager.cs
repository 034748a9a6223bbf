/*
 * Runs the mana-funded powers and bonus pickups of the claw game as a scene singleton. init
 * gathers BonusItem components from two parent objects and a serialized array, links each to a
 * collection set, and fills a delegate table indexed by BonusTypes. activate_bonus checks cost,
 * spends mana, runs the matching delegate and raises m_bonus_used. Each power marks itself in
 * m_powers_active, and deactivate_power clears that and raises m_bonus_finished_using, usually
 * from a PrizeClawManager claw event or a coroutine. update must be called each frame after init,
 * for mana regeneration, button states and timers. State is saved per scene to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
	private const float c_tractor_beam_time_duration = 2f;

	private const float c_time_between_magnet_claw_drop = 0.1f;

	/// <summary>
	/// Both magnet loops test i &lt;= this value, so indices 0 through 3 are handled: up to four
	/// tagged items.
	/// </summary>
	private const int c_magnet_max_pickups = 3;

	/// <summary>
	/// Seconds of fixed time between repeats of the prompt in wait_for_input_coroutine; the counter
	/// starts at this value, so the prompt shows on the first pass.
	/// </summary>
	private const float c_wait_for_input_display_interval = 45f;

	/// <summary>
	/// Length in seconds of the toss arc in toss_a_prize_coroutine.
	/// </summary>
	private const float c_toss_a_prize_duration = 1.25f;

	/// <summary>
	/// Peak extra height that calc_tragectory reaches halfway through the toss.
	/// </summary>
	private const float c_toss_a_prize_height = 0.5f;

	/// <summary>
	/// Every BonusItem under this object becomes a power bonus in init; if unset, the array is
	/// empty and init logs an error.
	/// </summary>
	[SerializeField]
	private GameObject m_power_bonus_parent;

	[SerializeField]
	private GameObject m_tradein_bonus_parent;

	private BonusItem[] m_power_bonuses;

	private BonusItem[] m_tradein_bonuses;

	/// <summary>
	/// Special bonuses are never matched to a collection set; init passes -1 as their collection
	/// id.
	/// </summary>
	[SerializeField]
	private BonusItem[] m_special_bonuses;

	private Player m_player_ref;

	/// <summary>
	/// Bomb spawned by bomb_bonus_logic; update ticks it and destroys it once it reports an
	/// explosion.
	/// </summary>
	private BonusBomb m_bomb_in_scene;

	/// <summary>
	/// Indexed by (int)BonusTypes and sized BONUS_SIZE; a null entry means activate_bonus runs
	/// nothing for that type.
	/// </summary>
	private bonus_logic_delegate[] m_bonus_logic;

	/// <summary>
	/// Inside init, true means a BonusItem of that type exists; init_bonus clears it, and from then
	/// on true means the power is running, which blocks a second activation.
	/// </summary>
	private bool[] m_powers_active;

	private PrizeClawManager m_prize_claw_manager_ref;

	[SerializeField]
	private UIProgressBar m_bonus_progress_bar;

	[SerializeField]
	private PackedSprite m_bonus_progress_bar_top;

	/// <summary>
	/// Animated value shown in the UI, moved toward m_current_mana by change_mana; m_current_mana
	/// is the real balance.
	/// </summary>
	private float m_current_display_mana;

	/// <summary>
	/// Seconds since the last mana point was regenerated.
	/// </summary>
	private float m_mana_timer;

	private int m_current_mana;

	/// <summary>
	/// Set by update once any power button becomes enabled; with m_power_unlocked_used it drives
	/// the "not using powers" help tip.
	/// </summary>
	private bool m_power_unlocked;

	/// <summary>
	/// Set when a power is used or the help tip is shown, and saved globally rather than per scene.
	/// </summary>
	private bool m_power_unlocked_used;

	/// <summary>
	/// Extra mana capacity added to m_max_mana for regeneration and display.
	/// </summary>
	private int m_max_mana_joystick_modifier;

	/// <summary>
	/// Count of power buttons enabled in the latest update.
	/// </summary>
	private int m_highest_unlocked_power;

	/// <summary>
	/// True while a change_mana coroutine is animating; later calls only retarget it.
	/// </summary>
	private bool m_changing_mana;

	private ParticleEmitter m_strong_claw_fx;

	private ParticleEmitter m_phase_out_particle_emitter;

	/// <summary>
	/// Phase-out duration, read from the bonus item's first float.
	/// </summary>
	private float m_phase_out_length;

	/// <summary>
	/// Seconds left in the running phase-out, shown through a UI timer.
	/// </summary>
	private float m_phase_out_counter;

	private Transform m_toss_a_prize_destination;

	private Laser m_laser;

	/// <summary>
	/// Item whose weight anti-gravity lowered, with its original weight in m_stored_item_weight so
	/// it can be restored.
	/// </summary>
	private ItemBase m_stored_item;

	/// <summary>
	/// Seconds left of fast claw; white gems add to it, so pickups stack.
	/// </summary>
	private float m_special_item_fast_claw_timer;

	private float m_x2_money_and_xp_timer;

	private bool m_x2_money_and_xp_active;

	/// <summary>
	/// Set by the go_to_position callback; the tractor beam coroutine polls it.
	/// </summary>
	private bool m_tractor_beam_claw_in_position;

	[SerializeField]
	private float m_mana_seconds_per_regen = 30f;

	[SerializeField]
	private int m_starting_mana = 30;

	[SerializeField]
	private int m_max_mana = 50;

	/// <summary>
	/// In-game seconds allowed after a power unlocks before the help tip appears if none has been
	/// used.
	/// </summary>
	private float m_power_unlocked_timer = 300f;

	/// <summary>
	/// Multiplier on every bonus cost, rounded up: cost 5 at 1.5 gives CeilToInt(7.5) = 8 mana.
	/// </summary>
	private float m_mana_cost_joystick_modifier = 1f;

	/// <summary>
	/// Target that the running change_mana loop moves toward; each call overwrites it.
	/// </summary>
	private int m_mana_target_val = -1;

	/// <summary>
	/// Fraction of the remaining gap that the displayed mana closes each frame.
	/// </summary>
	[SerializeField]
	private float m_change_mana_delta_value = 0.05f;

	private ItemBase.ItemWeight m_stored_item_weight = ItemBase.ItemWeight.LIGHT;

	[SerializeField]
	private int m_special_item_num_extra_mana = 20;

	[SerializeField]
	private int m_special_item_num_coin_shower = 10;

	[SerializeField]
	private float m_special_item_time_between_spawns = 0.25f;

	/// <summary>
	/// Percent chance (rolls 0 to 99) that a coin-shower spawn is a coin; the gem chance covers the
	/// next band of rolls.
	/// </summary>
	[SerializeField]
	private int m_special_item_chance_to_spawn_coin = 50;

	[SerializeField]
	private int m_special_item_chance_to_spawn_gem = 25;

	[SerializeField]
	private float m_special_item_extra_xp = 25f;

	[SerializeField]
	private int m_special_item_bonus_grabs = 4;

	[SerializeField]
	private float m_special_item_fast_claw_duration = 30f;

	[SerializeField]
	private float m_special_item_fast_claw_factor = 1.5f;

	[SerializeField]
	private float m_x2_money_and_xp_duration = 300f;

	/// <summary>
	/// Items touched by the active magnet claw; sorted by distance when the claw grabs.
	/// </summary>
	private List<MagnetSortableReference> m_magnet_claw_tagged_items = new List<MagnetSortableReference>();

	/// <summary>
	/// Set by the first Awake only; get_instance returns it.
	/// </summary>
	private static BonusManager s_instance = null;

	/// <summary>
	/// Raised with the bonus type after a bonus's logic has run.
	/// </summary>
	private event BonusCallback m_bonus_used;

	/// <summary>
	/// Raised by deactivate_power whenever a power ends or is reset.
	/// </summary>
	private event BonusCallback m_bonus_finished_using;

	/// <summary>
	/// The first BonusManager to wake becomes the instance; later ones log an error and stay
	/// unregistered.
	/// </summary>
	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one BonusManager in scene");
		}
	}

	public static BonusManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Must run before update or activate_bonus. The claw manager reference has to be stored before
	/// the init_bonus calls, because several init functions register claw events on it.
	/// </summary>
	public void init(CollectionSetManager csm, Player player, PrizeClawManager prize_claw_manager)
	{
		// First marks which bonus types have a BonusItem in the scene; init_bonus reads these
		// flags and then resets them.
		m_powers_active = new bool[(int)BonusTypes.BONUS_SIZE];
		for (int i = 0; i < m_powers_active.Length; i++)
		{
			m_powers_active[i] = false;
		}
		if (m_power_bonus_parent)
		{
			m_power_bonuses = m_power_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
		else
		{
			m_power_bonuses = new BonusItem[0];
		}
		if (m_tradein_bonus_parent)
		{
			m_tradein_bonuses = m_tradein_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
		else
		{
			m_tradein_bonuses = new BonusItem[0];
		}
		BonusItem[] power_bonuses = m_power_bonuses;
		foreach (BonusItem bonusItem in power_bonuses)
		{
			// Stays -1 when no collection set names this bonus type.
			int associated_collection_id = -1;
			if (!bonusItem)
			{
				continue;
			}
			// The first collection set with a matching bonus type wins.
			foreach (CollectionSet collection_set in csm.get_collection_sets())
			{
				if (bonusItem.get_bonus_type() == collection_set.get_associated_bonus_type())
				{
					associated_collection_id = collection_set.get_identifier();
					break;
				}
			}
			bonusItem.init(associated_collection_id, this);
			// Skips the sentinels: BONUS_NONE is -1 and BONUS_SIZE equals the array length, so
			// either would index out of range.
			if (bonusItem.get_bonus_type() != BonusTypes.BONUS_NONE && bonusItem.get_bonus_type() != BonusTypes.BONUS_SIZE)
			{
				m_powers_active[(int)bonusItem.get_bonus_type()] = true;
			}
		}
		BonusItem[] tradein_bonuses = m_tradein_bonuses;
		foreach (BonusItem tradein_bonus in tradein_bonuses)
		{
			int tradein_collection_id = -1;
			if (!tradein_bonus)
			{
				continue;
			}
			foreach (CollectionSet tradein_collection_set in csm.get_collection_sets())
			{
				if (tradein_bonus.get_bonus_type() == tradein_collection_set.get_associated_bonus_type())
				{
					tradein_collection_id = tradein_collection_set.get_identifier();
					break;
				}
			}
			tradein_bonus.init(tradein_collection_id, this);
			if (tradein_bonus.get_bonus_type() != BonusTypes.BONUS_NONE && tradein_bonus.get_bonus_type() != BonusTypes.BONUS_SIZE)
			{
				m_powers_active[(int)tradein_bonus.get_bonus_type()] = true;
			}
		}
		BonusItem[] special_bonuses = m_special_bonuses;
		foreach (BonusItem special_bonus in special_bonuses)
		{
			int special_collection_id = -1;
			// Special bonuses always get collection id -1.
			if (special_bonus)
			{
				special_bonus.init(special_collection_id, this);
				if (special_bonus.get_bonus_type() != BonusTypes.BONUS_NONE && special_bonus.get_bonus_type() != BonusTypes.BONUS_SIZE)
				{
					m_powers_active[(int)special_bonus.get_bonus_type()] = true;
				}
			}
		}
		m_player_ref = player;
		m_prize_claw_manager_ref = prize_claw_manager;
		m_bonus_logic = new bonus_logic_delegate[(int)BonusTypes.BONUS_SIZE];
		// Power types get logic only if a matching BonusItem was found above; their init functions
		// run only in that case.
		init_bonus(BonusTypes.BONUS_BOMB, bomb_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_TRACTOR_BEAM, tractor_beam_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_STRONG_CLAW, strong_claw_bonus_logic, strong_claw_bonus_init, false);
		init_bonus(BonusTypes.BONUS_TOSS_A_PRIZE, toss_a_prize_bonus_logic, toss_a_prize_bonus_init, false);
		init_bonus(BonusTypes.BONUS_LASER_SIGHT, laser_sight_bonus_logic, laser_sight_bonus_init, false);
		init_bonus(BonusTypes.BONUS_ANTI_GRAVITY, anti_gravity_bonus_logic, anti_gravity_bonus_init, false);
		init_bonus(BonusTypes.BONUS_PHASE_OUT, phase_out_bonus_logic, phase_out_bonus_init, false);
		init_bonus(BonusTypes.BONUS_BLACK_HOLE, black_hole_bonus_logic, null, false);
		init_bonus(BonusTypes.BONUS_MAGNET_CLAW, magnet_claw_bonus_logic, magnet_claw_bonus_init, false);
		// Registered with null logic, so activating these types spends nothing and runs nothing.
		init_bonus(BonusTypes.BONUS_STICKY_CLAW, null, null, false);
		init_bonus(BonusTypes.BONUS_VOLCANO, null, null, false);
		init_bonus(BonusTypes.BONUS_INCINERATE, null, null, false);
		// always_init installs gem and x2 logic even when no BonusItem of that type is in a parent
		// object.
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_BLUE, special_item_blue_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_RED, special_item_red_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_PURPLE, special_item_purple_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_GREEN, special_item_green_logic, null, true);
		init_bonus(BonusTypes.BONUS_SPECIAL_ITEM_WHITE, special_item_white_logic, null, true);
		init_bonus(BonusTypes.BONUS_X2_MONEY_AND_XP, x2_money_and_xp_logic, null, true);
		// Empty arrays are logged as errors, but init carries on.
		if (m_power_bonuses.Length <= 0)
		{
			Debug.LogError("m_power_bonuses.Length: " + m_power_bonuses.Length);
		}
		if (m_tradein_bonuses.Length <= 0)
		{
			Debug.LogError("m_tradein_bonuses.Length: " + m_tradein_bonuses.Length);
		}
		if (m_special_bonuses.Length <= 0)
		{
			Debug.LogError("m_special_bonuses.Length: " + m_special_bonuses.Length);
		}
	}

	/// <summary>
	/// Installs a power's logic when the type is present or always_init is set, clears the presence
	/// flag so it can track whether the power is running, then calls the optional setup function.
	/// </summary>
	private void init_bonus(BonusTypes bonus_type, bonus_logic_delegate bonus_logic_function, bonus_logic_delegate bonus_init_function, bool always_init)
	{
		if (always_init || m_powers_active[(int)bonus_type])
		{
			m_bonus_logic[(int)bonus_type] = bonus_logic_function;
			m_powers_active[(int)bonus_type] = false;
			if (bonus_init_function != null)
			{
				bonus_init_function();
			}
		}
	}

	/// <summary>
	/// Searches special, then power, then trade-in bonuses, and returns the first item of the given
	/// type, or null.
	/// </summary>
	public BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type)
	{
		BonusItem[] special_bonuses = m_special_bonuses;
		foreach (BonusItem bonusItem in special_bonuses)
		{
			if (bonusItem.get_bonus_type() == bonus_type)
			{
				return bonusItem;
			}
		}
		BonusItem[] power_bonuses = m_power_bonuses;
		foreach (BonusItem power_bonus in power_bonuses)
		{
			if (power_bonus.get_bonus_type() == bonus_type)
			{
				return power_bonus;
			}
		}
		BonusItem[] tradein_bonuses = m_tradein_bonuses;
		foreach (BonusItem tradein_bonus in tradein_bonuses)
		{
			if (tradein_bonus.get_bonus_type() == bonus_type)
			{
				return tradein_bonus;
			}
		}
		return null;
	}

	/// <summary>
	/// which_array picks one list: 0 special, 1 power, 2 trade-in; any other value, or no match,
	/// returns null.
	/// </summary>
	private BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type, int which_array)
	{
		if (which_array == 0)
		{
			BonusItem[] special_bonuses = m_special_bonuses;
			foreach (BonusItem bonusItem in special_bonuses)
			{
				if (bonusItem.get_bonus_type() == bonus_type)
				{
					return bonusItem;
				}
			}
		}
		else if (which_array == 1)
		{
			BonusItem[] power_bonuses = m_power_bonuses;
			foreach (BonusItem power_bonus in power_bonuses)
			{
				if (power_bonus.get_bonus_type() == bonus_type)
				{
					return power_bonus;
				}
			}
		}
		else if (which_array == 2)
		{
			BonusItem[] tradein_bonuses = m_tradein_bonuses;
			foreach (BonusItem tradein_bonus in tradein_bonuses)
			{
				if (tradein_bonus.get_bonus_type() == bonus_type)
				{
					return tradein_bonus;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns -1 when no bonus of that type exists.
	/// </summary>
	public int find_collection_set_id_for_bonus_type(BonusTypes bonus_type)
	{
		BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);
		if (bonus_item)
		{
			return bonus_item.get_associated_collection_id();
		}
		return -1;
	}

	/// <summary>
	/// Same search order as the type lookup; since special bonuses are given -1, passing -1 can
	/// match a special bonus first.
	/// </summary>
	public BonusItem get_bonus_by_collection_set_id(int collection_set_id)
	{
		BonusItem[] special_bonuses = m_special_bonuses;
		foreach (BonusItem bonusItem in special_bonuses)
		{
			if (bonusItem.get_associated_collection_id() == collection_set_id)
			{
				return bonusItem;
			}
		}
		BonusItem[] power_bonuses = m_power_bonuses;
		foreach (BonusItem power_bonus in power_bonuses)
		{
			if (power_bonus.get_associated_collection_id() == collection_set_id)
			{
				return power_bonus;
			}
		}
		BonusItem[] tradein_bonuses = m_tradein_bonuses;
		foreach (BonusItem tradein_bonus in tradein_bonuses)
		{
			if (tradein_bonus.get_associated_collection_id() == collection_set_id)
			{
				return tradein_bonus;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns BONUS_NONE when no bonus has that collection id.
	/// </summary>
	public BonusTypes find_bonus_type_for_collection_set_id(int collection_set_id)
	{
		BonusItem bonus_item = get_bonus_by_collection_set_id(collection_set_id);
		if (bonus_item)
		{
			return bonus_item.get_bonus_type();
		}
		return BonusTypes.BONUS_NONE;
	}

	/// <summary>
	/// Per-frame tick: button states, bomb, mana regeneration, fast claw, help tip, x2 timer and
	/// laser.
	/// </summary>
	public void update(GameClawz game_clawz, GameUIManager game_ui_manager)
	{
		m_highest_unlocked_power = 0;
		BonusItem[] power_bonuses = m_power_bonuses;
		// set_button_enabled returns whether the button ended up enabled; each enabled power adds
		// to the count and marks powers as unlocked.
		foreach (BonusItem bonusItem in power_bonuses)
		{
			if (bonusItem.set_button_enabled(bonusItem.get_bonus_cost() <= m_current_mana, m_player_ref.get_current_level()))
			{
				m_highest_unlocked_power++;
				m_power_unlocked = true;
			}
		}
		BonusItem[] tradein_bonuses = m_tradein_bonuses;
		foreach (BonusItem tradein_bonus in tradein_bonuses)
		{
			tradein_bonus.set_button_enabled(tradein_bonus.get_bonus_cost() <= m_current_mana, m_player_ref.get_current_level());
		}
		if (m_bomb_in_scene)
		{
			m_bomb_in_scene.update();
			if (m_bomb_in_scene.did_explode())
			{
				UnityEngine.Object.Destroy(m_bomb_in_scene.gameObject);
				deactivate_power(BonusTypes.BONUS_BOMB);
			}
		}
		m_mana_timer += Time.deltaTime;
		// At most one point per call. With 30 s per regen, a timer of 30.02 drops to 0.02 and
		// grants one mana. The timer wraps even at the cap.
		if (m_mana_timer > m_mana_seconds_per_regen)
		{
			m_mana_timer -= m_mana_seconds_per_regen;
			if (m_current_mana < m_max_mana + m_max_mana_joystick_modifier)
			{
				m_current_mana++;
				if (m_bonus_progress_bar_top)
				{
					m_bonus_progress_bar_top.PlayAnim(0);
				}
				// While an animation runs, this starts a coroutine that only retargets the running
				// one and exits; otherwise the display jumps straight to the new value.
				if (m_changing_mana)
				{
					StartCoroutine(change_mana(m_current_mana));
				}
				else
				{
					game_ui_manager.pulsate_mana_text(true);
					m_current_display_mana = m_current_mana;
					update_progress_bar(m_current_mana);
				}
			}
		}
		if (m_special_item_fast_claw_timer > 0f)
		{
			if (game_clawz)
			{
				// Counts down only when game_clawz is given; at zero or below, the claw speed
				// factor returns to 1.
				m_special_item_fast_claw_timer -= game_clawz.get_in_game_delta_time();
			}
			if (m_special_item_fast_claw_timer <= 0f && m_prize_claw_manager_ref)
			{
				m_prize_claw_manager_ref.set_fast_claw_factor(1f);
			}
		}
		if (m_power_unlocked && !m_power_unlocked_used)
		{
			// In-game seconds, so time the game does not count does not run down the tip delay.
			m_power_unlocked_timer -= game_clawz.get_in_game_delta_time();
			if (m_power_unlocked_timer < 0f)
			{
				game_ui_manager.display_help_message(HelpTipItem.HelpItemTypes.NOT_USE_POWERS);
				m_power_unlocked_used = true;
			}
		}
		if (m_x2_money_and_xp_timer > 0f)
		{
			if (game_clawz)
			{
				m_x2_money_and_xp_timer -= game_clawz.get_in_game_delta_time();
			}
			// The flag follows the timer: it stays true until the countdown passes zero.
			m_x2_money_and_xp_active = m_x2_money_and_xp_timer > 0f;
		}
		if (m_laser)
		{
			m_laser.update();
		}
	}

	/// <summary>
	/// Keys include the scene number except power_unlocked_used, which is shared. Only power
	/// bonuses save their own data.
	/// </summary>
	public void save_instance_data(int scene)
	{
		PlayerPrefs.SetInt("BonusManager::power_unlocked_used", m_power_unlocked_used ? 1 : 0);
		PlayerPrefs.SetInt("BonusManager::scene_" + scene + "::current_mana", m_current_mana);
		PlayerPrefs.SetInt("BonusManager::scene_" + scene + "::maximum_mana", m_max_mana);
		BonusItem[] power_bonuses = m_power_bonuses;
		foreach (BonusItem bonusItem in power_bonuses)
		{
			bonusItem.save_instance_data(scene);
		}
		PlayerPrefs.SetFloat("BonusManager::scene_" + scene + "::x2_money_and_xp_timer", m_x2_money_and_xp_timer);
	}

	public void load_instance_data(int scene)
	{
		m_power_unlocked_used = PlayerPrefs.GetInt("BonusManager::power_unlocked_used", 0) != 0;
		// If nothing is saved for this scene, mana starts at m_starting_mana.
		m_current_mana = PlayerPrefs.GetInt("BonusManager::scene_" + scene + "::current_mana", m_starting_mana);
		// Keeps the larger of the saved and inspector maximum: saved 45 with inspector 50 gives
		// 50.
		m_max_mana = Mathf.Max(PlayerPrefs.GetInt("BonusManager::scene_" + scene + "::maximum_mana", m_max_mana), m_max_mana);
		m_current_display_mana = m_current_mana;
		BonusItem[] power_bonuses = m_power_bonuses;
		foreach (BonusItem bonusItem in power_bonuses)
		{
			bonusItem.load_instance_data(scene);
			// Counts powers the loaded mana can afford that the player's level has unlocked.
			if (bonusItem.get_bonus_cost() <= m_current_mana && m_player_ref.get_current_level() >= bonusItem.get_level_unlocked())
			{
				m_highest_unlocked_power++;
			}
		}
		update_progress_bar(m_current_mana);
		m_x2_money_and_xp_timer = PlayerPrefs.GetFloat("BonusManager::scene_" + scene + "::x2_money_and_xp_timer", 0f);
		// A saved x2 countdown resumes, and its UI timer is added again.
		if (m_x2_money_and_xp_timer > 0f)
		{
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			if (game_ui_manager)
			{
				game_ui_manager.addTimer(get_x2_money_and_xp_timer, "x2 Coin/EXP");
			}
		}
	}

	/// <summary>
	/// Sets the bar to mana over the displayed maximum, capped at 1: 60 of 50 shows full.
	/// </summary>
	private void update_progress_bar(float current_mana)
	{
		if (m_bonus_progress_bar)
		{
			float fraction = current_mana / get_max_display_mana();
			m_bonus_progress_bar.Value = Mathf.Min(fraction, 1f);
		}
	}

	public void register_bonus_used_handler(BonusCallback cb)
	{
		m_bonus_used += cb;
	}

	public void unregister_bonus_used_handler(BonusCallback cb)
	{
		m_bonus_used -= cb;
	}

	public void register_bonus_finished_using_handler(BonusCallback cb)
	{
		m_bonus_finished_using += cb;
	}

	public void unregister_bonus_finished_using_handler(BonusCallback cb)
	{
		m_bonus_finished_using -= cb;
	}

	/// <summary>
	/// Entry point taking an object with a BonusItem; it skips the claw-state check.
	/// </summary>
	public bool activate_bonus(GameObject game_object)
	{
		BonusItem bonus_item = game_object.GetComponent<BonusItem>();
		if (bonus_item)
		{
			return activate_bonus(bonus_item.get_bonus_type(), false);
		}
		Debug.LogError("Trying to called activate_bonus with an object that doesn't have component BonusItem");
		return false;
	}

	/// <summary>
	/// Order of checks: claw state (optional), bonus exists, player exists, affordable, then not
	/// already running. Cost is CeilToInt(cost × modifier). A failed check before spending returns
	/// false. If the type has no logic delegate, it returns true without spending mana.
	/// </summary>
	public bool activate_bonus(BonusTypes bonus_type, bool check_can_activate_power)
	{
		SoundManager soundManager = SoundManager.get_instance();
		if (check_can_activate_power && m_prize_claw_manager_ref && !m_prize_claw_manager_ref.can_activate_power())
		{
			return false;
		}
		BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);
		if (bonus_item == null)
		{
			return false;
		}
		if (!m_player_ref)
		{
			return false;
		}
		if (Mathf.CeilToInt(bonus_item.get_bonus_cost() * m_mana_cost_joystick_modifier) > m_current_mana)
		{
			Debug.Log(string.Concat("Can't afford power. Bonus Cost = ", bonus_item.get_bonus_cost(), "Player's coins = ", m_player_ref.get_current_bonus_currency()));
			if (soundManager)
			{
				soundManager.play_sound(SoundItem.SoundEnum.SOUND_NO_MANA, false);
			}
			return false;
		}
		if (m_bonus_logic != null && bonus_type != BonusTypes.BONUS_SIZE && bonus_type != BonusTypes.BONUS_NONE && m_bonus_logic[(int)bonus_type] != null)
		{
			// A power that is still running cannot be started again, and no mana is spent.
			if (m_powers_active[(int)bonus_type])
			{
				return false;
			}
			// Same rounded cost as the affordability check above, so this is expected to succeed.
			if (!try_spend_mana(Mathf.CeilToInt(bonus_item.get_bonus_cost() * m_mana_cost_joystick_modifier)))
			{
				Debug.LogError("failed spending mana!");
			}
			// Logic runs after mana is deducted, then listeners are told which type was used.
			m_bonus_logic[(int)bonus_type]();
			if (m_bonus_used != null)
			{
				m_bonus_used(bonus_type);
			}
		}
		return true;
	}

	/// <summary>
	/// Applies a bundle of rewards. Negative mana and negative maximum increments are ignored by
	/// the helpers, and one random item of spawn_item_type is spawned when a Spawner exists.
	/// </summary>
	public void activate_bonus_with_rewards(int currency_amount, int consumable_amount, float xp_amount, int mana_amount, int max_mana_amount, int max_consumable_amount, ItemBase.ItemType spawn_item_type, bool affected_by_doubling, bool can_callback)
	{
		m_player_ref.change_current_bonus_currency(currency_amount, affected_by_doubling, can_callback);
		m_player_ref.increment_current_consumable(consumable_amount, false);
		m_player_ref.gain_xp(xp_amount, affected_by_doubling);
		increment_mana(mana_amount);
		increment_mana_maximum(max_mana_amount);
		m_player_ref.increment_max_consumable_limit(max_consumable_amount);
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			spawner.spawn_random_item_of_type(spawn_item_type, false);
		}
	}

	/// <summary>
	/// Central end of a power: clears its running flag and raises m_bonus_finished_using.
	/// </summary>
	private void deactivate_power(BonusTypes power_type)
	{
		m_powers_active[(int)power_type] = false;
		if (m_bonus_finished_using != null)
		{
			m_bonus_finished_using(power_type);
		}
	}

	/// <summary>
	/// Deducts only when affordable, so mana never goes negative: 10 with cost 4 leaves 6 and the
	/// display animates down. Returns false and changes nothing otherwise.
	/// </summary>
	public bool try_spend_mana(int mana_cost)
	{
		if (mana_cost <= m_current_mana)
		{
			m_current_mana -= mana_cost;
			StartCoroutine(change_mana(m_current_mana));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Negative amounts become 0. Nothing caps the result at the maximum, so mana can exceed it
	/// while the bar shows full.
	/// </summary>
	public void increment_mana(int mana)
	{
		m_current_mana += Mathf.Max(mana, 0);
		StartCoroutine(change_mana(m_current_mana));
	}

	/// <summary>
	/// Negative increments are ignored, so the maximum only grows here.
	/// </summary>
	public void increment_mana_maximum(int max_increment)
	{
		m_max_mana += Mathf.Max(max_increment, 0);
	}

	/// <summary>
	/// Rounded down, so a display value still sliding from 6.9 shows 6.
	/// </summary>
	public int get_current_display_mana()
	{
		return Mathf.FloorToInt(m_current_display_mana);
	}

	public int get_max_display_mana()
	{
		return m_max_mana + m_max_mana_joystick_modifier;
	}

	public void set_max_mana_joystick_modifier(int modifier)
	{
		m_max_mana_joystick_modifier = modifier;
	}

	public void set_mana_cost_joystick_modifier(float modifier)
	{
		m_mana_cost_joystick_modifier = modifier;
	}

	/// <summary>
	/// Every call sets the target first, so a call made while the loop runs just redirects it. Each
	/// frame moves the display by m_change_mana_delta_value of the remaining gap. Going from 10 to
	/// 6 with 0.05, the gap is 4 × 0.95^n, falling below 1 after 28 frames. The loop stops when
	/// floor (falling) or ceiling (rising) equals the target, then snaps to it exactly.
	/// </summary>
	private IEnumerator change_mana(int target_val)
	{
		m_mana_target_val = target_val;
		if (m_changing_mana)
		{
			yield break;
		}
		m_changing_mana = true;
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		game_ui_manager.pulsate_mana_text(false);
		while (true)
		{
			float delta = m_mana_target_val - m_current_display_mana;
			// Mathf.Sign returns 1 for zero, so a gap of 0 takes the rising branch and stops
			// because the ceiling already equals the target.
			if ((Mathf.Sign(delta) < 0f && Mathf.FloorToInt(m_current_display_mana) == m_mana_target_val) || (Mathf.Sign(delta) > 0f && Mathf.CeilToInt(m_current_display_mana) == m_mana_target_val))
			{
				break;
			}
			m_current_display_mana += Mathf.Sign(delta) * Mathf.Min(m_change_mana_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));
			update_progress_bar(m_current_display_mana);
			yield return new WaitForEndOfFrame();
		}
		m_current_display_mana = m_mana_target_val;
		game_ui_manager.end_pulsate_mana_count_text();
		m_changing_mana = false;
	}

	/// <summary>
	/// Spawns the bomb prefab at the claw's grab point and arms it 90% of the drop distance lower.
	/// Without a current claw, the bomb is neither placed nor tracked by update, and the power is
	/// not marked running.
	/// </summary>
	private void bomb_bonus_logic()
	{
		m_power_unlocked_used = true;
		// The cast throws if the power bonus of this type is another BonusItem subclass; a null
		// result passes through to the check below.
		BonusItemWithPrefab bomb_bonus = (BonusItemWithPrefab)get_bonus_by_bonus_type(BonusTypes.BONUS_BOMB, 1);
		if (!bomb_bonus)
		{
			return;
		}
		GameObject bomb_object = bomb_bonus.instantiate_first_object();
		if (!bomb_object)
		{
			return;
		}
		BonusBomb bomb = bomb_object.GetComponent<BonusBomb>();
		if (bomb)
		{
			if (m_prize_claw_manager_ref)
			{
				PrizeClaw current_prize_claw = m_prize_claw_manager_ref.get_current_prize_claw();
				if (current_prize_claw)
				{
					m_powers_active[(int)BonusTypes.BONUS_BOMB] = true;
					bomb.transform.position = current_prize_claw.get_grab_position().position;
					Vector3 position = bomb.transform.position;
					position.y -= current_prize_claw.get_drop_distance() * 0.9f;
					bomb.init(position);
					m_bomb_in_scene = bomb;
				}
			}
			SoundManager soundManager = SoundManager.get_instance();
			if (soundManager)
			{
				soundManager.play_sound(SoundItem.SoundEnum.SOUND_BOMB_POWER, false);
			}
		}
		else
		{
			UnityEngine.Object.Destroy(bomb_object);
		}
	}

	/// <summary>
	/// Reparents the power's particle effect to the claw so it follows it. The disable handler runs
	/// on every drop and return, so the grip modifier goes back to 1 and the finished event fires
	/// each time.
	/// </summary>
	private void strong_claw_bonus_init()
	{
		BonusItemWithFloatModifier bonusItemWithFloatModifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_STRONG_CLAW, 1);
		m_strong_claw_fx = bonusItemWithFloatModifier.GetComponentInChildren<ParticleEmitter>();
		if (m_prize_claw_manager_ref)
		{
			m_strong_claw_fx.transform.parent = m_prize_claw_manager_ref.get_claw_parent_transform();
			m_strong_claw_fx.transform.localPosition = Vector3.zero;
			m_prize_claw_manager_ref.register_claw_event_handler(disable_strong_claw_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
			m_prize_claw_manager_ref.register_claw_event_handler(disable_strong_claw_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
		}
	}

	/// <summary>
	/// Applies the bonus item's first float as the claw's grip modifier until the next drop or
	/// return.
	/// </summary>
	private void strong_claw_bonus_logic()
	{
		m_power_unlocked_used = true;
		if (m_prize_claw_manager_ref)
		{
			BonusItemWithFloatModifier bonusItemWithFloatModifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_STRONG_CLAW, 1);
			if (bonusItemWithFloatModifier)
			{
				m_powers_active[(int)BonusTypes.BONUS_STRONG_CLAW] = true;
				m_prize_claw_manager_ref.set_bonus_modifier(bonusItemWithFloatModifier.get_first_float());
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_STRONG_GRIP_POWER_USED);
			}
			SoundManager soundManager = SoundManager.get_instance();
			if (soundManager)
			{
				soundManager.play_sound(SoundItem.SoundEnum.SOUND_IRON_GRIP_POWER, false);
			}
			if (m_strong_claw_fx)
			{
				m_strong_claw_fx.emit = true;
			}
		}
	}

	private void disable_strong_claw_bonus()
	{
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.set_bonus_modifier(1f);
		}
		if (m_strong_claw_fx)
		{
			m_strong_claw_fx.emit = false;
		}
		deactivate_power(BonusTypes.BONUS_STRONG_CLAW);
	}

	/// <summary>
	/// Registers the disable handlers on each use (disable removes them), then waits for a tap
	/// before the beam runs.
	/// </summary>
	private void tractor_beam_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_TRACTOR_BEAM] = true;
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}
		StartCoroutine(wait_for_input_coroutine(tractor_beam_bonus_coroutine, MessageManager.MessageTypes.MSG_BONUS_FLICK_POWER_USED));
	}

	private void disable_tractor_beam_bonus()
	{
		deactivate_power(BonusTypes.BONUS_TRACTOR_BEAM);
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}
	}

	/// <summary>
	/// Reads the phase-out duration and effect once at setup.
	/// </summary>
	private void phase_out_bonus_init()
	{
		BonusItemWithFloatModifier bonusItemWithFloatModifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_PHASE_OUT, 1);
		if (bonusItemWithFloatModifier)
		{
			m_phase_out_length = bonusItemWithFloatModifier.get_first_float();
			m_phase_out_particle_emitter = bonusItemWithFloatModifier.GetComponentInChildren<ParticleEmitter>();
		}
	}

	/// <summary>
	/// Pauses spawning and starts the effect right away; the clearing and countdown happen in the
	/// coroutine.
	/// </summary>
	private void phase_out_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_PHASE_OUT] = true;
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_PHASE_OUT_POWER_USED);
		GameClawz gameClawz = (GameClawz)GameBase.get_instance();
		if (gameClawz)
		{
			gameClawz.set_spawning_paused(true);
		}
		if (m_phase_out_particle_emitter)
		{
			m_phase_out_particle_emitter.emit = true;
		}
		StartCoroutine(phase_out_bonus_coroutine());
	}

	/// <summary>
	/// After a 2 s scaled wait, clears the spawned objects, stops the effect and counts down
	/// m_phase_out_length in fixed steps. Only then does the reset restore spawning.
	/// </summary>
	private IEnumerator phase_out_bonus_coroutine()
	{
		yield return new WaitForSeconds(2f);
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			spawner.destroy_all(true, false, false, false);
		}
		if (m_phase_out_particle_emitter)
		{
			m_phase_out_particle_emitter.emit = false;
		}
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.addTimer(get_phase_out_time_remaining, "Phase Out");
		}
		m_phase_out_counter = m_phase_out_length;
		while (m_phase_out_counter > 0f)
		{
			yield return new WaitForFixedUpdate();
			m_phase_out_counter -= Time.fixedDeltaTime;
		}
		phase_out_bonus_reset();
	}

	private float get_phase_out_time_remaining()
	{
		return m_phase_out_counter;
	}

	/// <summary>
	/// Resumes spawning and refills the world before the power is marked finished.
	/// </summary>
	private void phase_out_bonus_reset()
	{
		GameClawz gameClawz = (GameClawz)GameBase.get_instance();
		if (gameClawz)
		{
			gameClawz.set_spawning_paused(false);
			gameClawz.fill_world(PuzzleManager.get_instance(), CollectionSetManager.get_instance());
		}
		deactivate_power(BonusTypes.BONUS_PHASE_OUT);
	}

	/// <summary>
	/// The running flag is set before the animation, so the power cannot start twice while objects
	/// are being swallowed.
	/// </summary>
	private void black_hole_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_BLACK_HOLE] = true;
		GameClawz gameClawz = (GameClawz)GameBase.get_instance();
		Spawner spawner = Spawner.get_instance();
		StartCoroutine(black_hole_bonus_coroutine(gameClawz, spawner));
	}

	/// <summary>
	/// Without both game and spawner, it only deactivates the power. Otherwise, with interaction
	/// and spawning off, the mesh grows 1×→4× over about 0.5 s of in-game time, then the spawner
	/// shrinks toward 0.0001 over the item's duration. Everything is destroyed, the transforms are
	/// restored and the world is refilled.
	/// </summary>
	private IEnumerator black_hole_bonus_coroutine(GameClawz game_clawz, Spawner spawner)
	{
		float black_hole_duration = 1f;
		GameObject black_hole_mesh = null;
		if (game_clawz && spawner)
		{
			game_clawz.set_spawning_paused(true);
			spawner.set_all_objects_interactive(false);
			BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_BLACK_HOLE, 1);
			if (bonus_item_with_float)
			{
				black_hole_duration = bonus_item_with_float.get_first_float();
				// The last child whose name contains "Mesh" is used as the vortex.
				foreach (Transform child in bonus_item_with_float.transform)
				{
					if (child.name.Contains("Mesh"))
					{
						black_hole_mesh = child.gameObject;
					}
				}
				if (black_hole_mesh)
				{
					black_hole_mesh.gameObject.active = true;
					black_hole_mesh.transform.parent = spawner.transform;
					for (float t = 0f; t < 1f; t += game_clawz.get_in_game_delta_time() * 2f)
					{
						black_hole_mesh.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4f, t);
						black_hole_mesh.transform.Rotate(0f, 4f, 0f);
						yield return new WaitForEndOfFrame();
					}
				}
			}
			// t advances by delta / duration, so a duration of 2 takes 2 in-game seconds to reach
			// 1.
			float inverse_duration = 1f / black_hole_duration;
			for (float t2 = 0f; t2 < 1f; t2 += game_clawz.get_in_game_delta_time() * inverse_duration)
			{
				spawner.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.0001f, t2);
				spawner.transform.Rotate(0f, 4f, 0f);
				yield return new WaitForEndOfFrame();
			}
			if (black_hole_mesh)
			{
				black_hole_mesh.gameObject.active = false;
			}
			spawner.destroy_all(true, true, true, false);
			spawner.transform.localRotation = Quaternion.identity;
			spawner.transform.localScale = Vector3.one;
			spawner.set_all_objects_interactive(true);
			if (black_hole_mesh)
			{
				// Returns the mesh to the bonus item so the next use can find it again.
				black_hole_mesh.transform.parent = bonus_item_with_float.transform;
			}
			game_clawz.set_spawning_paused(false);
			game_clawz.fill_world(PuzzleManager.get_instance(), CollectionSetManager.get_instance());
		}
		deactivate_power(BonusTypes.BONUS_BLACK_HOLE);
	}

	/// <summary>
	/// Waits for the player to tap an object, then flings it along the arc to the toss destination.
	/// </summary>
	private void toss_a_prize_bonus_logic()
	{
		m_power_unlocked_used = true;
		m_powers_active[(int)BonusTypes.BONUS_TOSS_A_PRIZE] = true;
		StartCoroutine(wait_for_input_coroutine(toss_a_prize_coroutine, MessageManager.MessageTypes.MSG_BONUS_FLICK_POWER_USED));
	}

	private void toss_a_prize_bonus_init()
	{
		// Uses the all-lists lookup, unlike most init functions, which read only the power list.
		BonusItemWithGameObject bonusItemWithGameObject = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_TOSS_A_PRIZE);
		if (bonusItemWithGameObject)
		{
			m_toss_a_prize_destination = bonusItemWithGameObject.get_first_game_object().transform;
		}
	}

	/// <summary>
	/// Hooks laser shutdown to the claw starting to lower, so the sight lasts until the next drop.
	/// </summary>
	private void laser_sight_bonus_init()
	{
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.register_claw_event_handler(disable_laser_sight, PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
		}
		BonusItemWithGameObject bonusItemWithGameObject = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_LASER_SIGHT, 1);
		if (bonusItemWithGameObject)
		{
			GameObject first_game_object = bonusItemWithGameObject.get_first_game_object();
			if (first_game_object)
			{
				m_laser = first_game_object.GetComponent<Laser>();
				if (m_laser)
				{
					m_laser.init();
					disable_laser_sight();
				}
			}
		}
	}

	private void laser_sight_bonus_logic()
	{
		m_power_unlocked_used = true;
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_LASER_POWER_USED);
		if (m_laser)
		{
			m_laser.set_laser_enabled(true);
		}
		m_powers_active[(int)BonusTypes.BONUS_LASER_SIGHT] = true;
		SoundManager soundManager = SoundManager.get_instance();
		if (soundManager)
		{
			soundManager.play_sound(SoundItem.SoundEnum.SOUND_LASER_POWER, false);
		}
	}

	/// <summary>
	/// Acts only while the laser power is running, so lowering the claw without it does nothing.
	/// </summary>
	private void disable_laser_sight()
	{
		if (m_powers_active[(int)BonusTypes.BONUS_LASER_SIGHT])
		{
			if (m_laser)
			{
				m_laser.set_laser_enabled(false);
			}
			deactivate_power(BonusTypes.BONUS_LASER_SIGHT);
		}
	}

	/// <summary>
	/// Releases tagged items when the claw returns or drops, and pulls them in when it grabs. The
	/// final call hides the magnet object so the power starts off.
	/// </summary>
	private void magnet_claw_bonus_init()
	{
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.register_claw_event_handler(disable_magnet_claw_returned, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.register_claw_event_handler(disable_magnet_claw_dropped, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
			m_prize_claw_manager_ref.register_claw_event_handler(magnet_claw_attach_tagged_items, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
		}
		disable_magnet_claw_dropped();
	}

	private void magnet_claw_bonus_logic()
	{
		m_power_unlocked_used = true;
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MAGNET_CLAW_POWER_USED);
		m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW] = true;
		BonusItemWithGameObject bonusItemWithGameObject = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_MAGNET_CLAW, 1);
		if (bonusItemWithGameObject && bonusItemWithGameObject.get_first_game_object())
		{
			bonusItemWithGameObject.get_first_game_object().active = true;
		}
		SoundManager soundManager = SoundManager.get_instance();
		if (soundManager)
		{
			soundManager.play_sound(SoundItem.SoundEnum.SOUND_MAGNET_POWER, false);
		}
	}

	/// <summary>
	/// The return path waits 1.5 s before the released items get their collision back.
	/// </summary>
	private void disable_magnet_claw_returned()
	{
		disable_magnet_claw(1.5f);
	}

	/// <summary>
	/// The drop path waits 0.75 s.
	/// </summary>
	private void disable_magnet_claw_dropped()
	{
		disable_magnet_claw(0.75f);
	}

	/// <summary>
	/// Ends the power, hides the magnet and releases up to four tagged items. The list is cleared
	/// only when the magnet object exists.
	/// </summary>
	private void disable_magnet_claw(float time_before_resize)
	{
		deactivate_power(BonusTypes.BONUS_MAGNET_CLAW);
		BonusItemWithGameObject bonusItemWithGameObject = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.BONUS_MAGNET_CLAW, 1);
		if (bonusItemWithGameObject && bonusItemWithGameObject.get_first_game_object())
		{
			bonusItemWithGameObject.get_first_game_object().active = false;
			for (int i = 0; i <= c_magnet_max_pickups && i < m_magnet_claw_tagged_items.Count; i++)
			{
				turn_off_magnet_claw_on_object(m_magnet_claw_tagged_items[i].m_magnet_item_ref, time_before_resize);
			}
			m_magnet_claw_tagged_items.Clear();
		}
	}

	/// <summary>
	/// Undoes magnet attachment: reparents to the spawner, stops motion, restores gravity, zeroes
	/// drag, ends the pull and resize, and restores collision after the delay.
	/// </summary>
	private void turn_off_magnet_claw_on_object(ItemBase item, float time_before_resize)
	{
		if (item)
		{
			item.transform.parent = Spawner.get_instance().transform;
			item.rigidbody.velocity = Vector3.zero;
			item.rigidbody.useGravity = true;
			item.rigidbody.angularDrag = 0f;
			item.rigidbody.drag = 0f;
			item.set_magnet_pull(false);
			item.cancel_resize();
			item.reset_collision(time_before_resize);
		}
	}

	private void anti_gravity_bonus_init()
	{
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_change_weight, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
			m_prize_claw_manager_ref.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
		}
	}

	/// <summary>
	/// Only arms the power; the weight change happens on the next grab.
	/// </summary>
	private void anti_gravity_bonus_logic()
	{
		m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY] = true;
	}

	/// <summary>
	/// Lowers the held item's weight one step in ItemBase.ItemWeight's numeric order, never below
	/// 0: value 2 becomes 1 and 0 stays 0. The original is kept for the reset.
	/// </summary>
	private void anti_gravity_bonus_change_weight()
	{
		if (m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY])
		{
			PrizeClaw current_prize_claw = m_prize_claw_manager_ref.get_current_prize_claw();
			if (current_prize_claw)
			{
				m_stored_item = current_prize_claw.get_held_item();
				if (m_stored_item)
				{
					m_stored_item_weight = m_stored_item.get_item_weight();
					ItemBase.ItemWeight item_weight = (ItemBase.ItemWeight)Mathf.Max((int)(m_stored_item_weight - 1), 0);
					m_stored_item.set_item_weight(item_weight);
				}
			}
		}
	}

	/// <summary>
	/// Runs on return or drop; restores the stored item's weight and ends the power only if it was
	/// running.
	/// </summary>
	private void anti_gravity_bonus_reset_weight()
	{
		if (m_powers_active[(int)BonusTypes.BONUS_ANTI_GRAVITY])
		{
			deactivate_power(BonusTypes.BONUS_ANTI_GRAVITY);
			if (m_stored_item)
			{
				m_stored_item.set_item_weight(m_stored_item_weight);
				m_stored_item = null;
			}
		}
	}

	public bool is_magnet_claw_enabled()
	{
		return m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW];
	}

	/// <summary>
	/// Grants m_special_item_num_extra_mana mana, 20 by default.
	/// </summary>
	private void special_item_blue_logic()
	{
		increment_mana(m_special_item_num_extra_mana);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MANA);
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_BLUE] = false;
	}

	private void special_item_green_logic()
	{
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_COIN_SHOWER);
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_GREEN] = false;
		StartCoroutine(special_item_green_coroutine());
	}

	/// <summary>
	/// Spawns m_special_item_num_coin_shower items m_special_item_time_between_spawns apart: 10 ×
	/// 0.25 s is about 2.5 s. Low-end devices get only coins.
	/// </summary>
	private IEnumerator special_item_green_coroutine()
	{
		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			int i = 0;
			while (i < m_special_item_num_coin_shower)
			{
				if (ScalabilityManager.get_instance().get_current_device_category() == ScalabilityManager.DeviceCategories.DEVICE_LOW)
				{
					spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_COIN, false);
				}
				else
				{
					// With 50 and 25: rolls 0–49 spawn a coin, 50–74 a gem (roll − 50 < 25), and
					// 75–99 a prize.
					int roll = UnityEngine.Random.Range(0, 100);
					if (roll < m_special_item_chance_to_spawn_coin)
					{
						spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_COIN, false);
					}
					else if (roll - m_special_item_chance_to_spawn_coin < m_special_item_chance_to_spawn_gem)
					{
						spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_SPECIAL_ITEM, false);
					}
					else
					{
						spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_PRIZE, false);
					}
				}
				yield return new WaitForSeconds(m_special_item_time_between_spawns);
				i++;
			}
		}
	}

	private void special_item_red_logic()
	{
		Player player = Player.get_instance();
		if (player)
		{
			// Passes true for the doubling flag, so an active x2 bonus can affect it.
			player.gain_xp(m_special_item_extra_xp, true);
		}
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_XP);
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_RED] = false;
	}

	private void special_item_purple_logic()
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.increment_current_consumable(m_special_item_bonus_grabs, false);
		}
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_GRABS);
		m_powers_active[(int)BonusTypes.BONUS_SPECIAL_ITEM_PURPLE] = false;
	}

	/// <summary>
	/// Adds to the countdown rather than resetting it: two pickups at 30 s each give 60 s. A UI
	/// timer is added on each pickup.
	/// </summary>
	private void special_item_white_logic()
	{
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_GEM_COLLECTED);
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_FAST_CLAW);
		m_special_item_fast_claw_timer += m_special_item_fast_claw_duration;
		if (m_prize_claw_manager_ref)
		{
			m_prize_claw_manager_ref.set_fast_claw_factor(m_special_item_fast_claw_factor);
		}
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.addTimer(get_fast_claw_timer, "Fast Claw");
		}
	}

	public float get_fast_claw_timer()
	{
		return m_special_item_fast_claw_timer;
	}

	/// <summary>
	/// Extends the timer by m_x2_money_and_xp_duration and sets the flag at once; update clears it
	/// when the timer runs out.
	/// </summary>
	private void x2_money_and_xp_logic()
	{
		MessageManager.display_message_static(MessageManager.MessageTypes.MSG_X2_COINS_XP);
		m_x2_money_and_xp_active = true;
		m_x2_money_and_xp_timer += m_x2_money_and_xp_duration;
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.addTimer(get_x2_money_and_xp_timer, "x2 Coin/EXP");
		}
	}

	public bool is_x2_money_and_xp_active()
	{
		return m_x2_money_and_xp_active;
	}

	public float get_x2_money_and_xp_timer()
	{
		return m_x2_money_and_xp_timer;
	}

	/// <summary>
	/// Records items only while the magnet power runs. Nothing checks for duplicates, so an item
	/// hit twice is listed twice.
	/// </summary>
	public void register_magnet_claw_hit(ItemBase item)
	{
		if (m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW])
		{
			MagnetSortableReference reference = new MagnetSortableReference(item);
			m_magnet_claw_tagged_items.Add(reference);
		}
	}

	/// <summary>
	/// On grab, sorts tagged items nearest the grab point first. It turns off collected-at-top on
	/// the held item, then pulls the first four (other than that item) onto the held item with
	/// gravity off, drag 10 and halved collision.
	/// </summary>
	private void magnet_claw_attach_tagged_items()
	{
		if (!m_powers_active[(int)BonusTypes.BONUS_MAGNET_CLAW] || !m_prize_claw_manager_ref)
		{
			return;
		}
		Vector3 grab_position = m_prize_claw_manager_ref.get_grab_position();
		foreach (MagnetSortableReference magnet_claw_tagged_item in m_magnet_claw_tagged_items)
		{
			magnet_claw_tagged_item.calc_distance(grab_position);
		}
		m_magnet_claw_tagged_items.Sort();
		PrizeClaw current_prize_claw = m_prize_claw_manager_ref.get_current_prize_claw();
		if (!current_prize_claw)
		{
			return;
		}
		current_prize_claw.get_held_item().set_collected_at_top(false);
		for (int i = 0; i <= c_magnet_max_pickups && i < m_magnet_claw_tagged_items.Count; i++)
		{
			if (current_prize_claw.get_held_item() != m_magnet_claw_tagged_items[i].m_magnet_item_ref)
			{
				m_prize_claw_manager_ref.register_held_item(m_magnet_claw_tagged_items[i].m_magnet_item_ref, false);
				m_magnet_claw_tagged_items[i].m_magnet_item_ref.rigidbody.useGravity = false;
				m_magnet_claw_tagged_items[i].m_magnet_item_ref.rigidbody.drag = 10f;
				m_magnet_claw_tagged_items[i].m_magnet_item_ref.rigidbody.angularDrag = 10f;
				m_magnet_claw_tagged_items[i].m_magnet_item_ref.halve_collision();
				m_magnet_claw_tagged_items[i].m_magnet_item_ref.magneto_to_this(current_prize_claw.get_held_item().gameObject);
			}
		}
	}

	/// <summary>
	/// Repeats the prompt every 45 s until a tap begins while the main panel is up and the claw
	/// allows powers. A raycast on layer mask 1 (the Default layer) picks the target object, then
	/// the given coroutine is started with it. It has no timeout.
	/// </summary>
	private IEnumerator wait_for_input_coroutine(WaitForInputCoroutineDelegate wait_for_input_coroutine_delegate, MessageManager.MessageTypes message_type_to_display_constantly)
	{
		GameObject raycast_target = null;
		bool waiting_for_target = true;
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		float time = c_wait_for_input_display_interval;
		while (waiting_for_target)
		{
			if (time >= c_wait_for_input_display_interval)
			{
				MessageManager.display_message_static(message_type_to_display_constantly);
				time = 0f;
			}
			if ((!game_ui_manager || (game_ui_manager && game_ui_manager.is_main_panel_active())) && m_prize_claw_manager_ref.can_activate_power() && InputHelper.get_touch_count() > 0 && InputHelper.get_touch_phase(0) == TouchPhase.Began)
			{
				Ray ray = InputHelper.get_screen_point_to_ray();
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1))
				{
					raycast_target = hitInfo.collider.gameObject;
					waiting_for_target = false;
					break;
				}
			}
			yield return new WaitForFixedUpdate();
			time += Time.fixedDeltaTime;
		}
		if (wait_for_input_coroutine_delegate != null)
		{
			StartCoroutine(wait_for_input_coroutine_delegate(raycast_target));
		}
	}

	/// <summary>
	/// Makes the prize kinematic and moves it each frame, blending start to destination with added
	/// arc height. Physics is restored afterwards if the object still exists, and the power ends
	/// even if there was no prize.
	/// </summary>
	private IEnumerator toss_a_prize_coroutine(GameObject prize_to_toss)
	{
		if (prize_to_toss)
		{
			prize_to_toss.rigidbody.isKinematic = true;
			Vector3 start_position = prize_to_toss.transform.position;
			float height_diff = m_toss_a_prize_destination.position.y - start_position.y;
			for (float cur_time = 0f; cur_time <= c_toss_a_prize_duration; cur_time += Time.deltaTime)
			{
				if (!prize_to_toss)
				{
					break;
				}
				float scaled_time = cur_time / c_toss_a_prize_duration;
				float additional_height = calc_tragectory(scaled_time, 0f, c_toss_a_prize_height, height_diff);
				Vector3 lerped_position = Vector3.Lerp(start_position, m_toss_a_prize_destination.position, scaled_time);
				prize_to_toss.transform.position = lerped_position + Vector3.up * additional_height;
				yield return new WaitForEndOfFrame();
			}
			if (prize_to_toss)
			{
				prize_to_toss.rigidbody.isKinematic = false;
			}
		}
		deactivate_power(BonusTypes.BONUS_TOSS_A_PRIZE);
	}

	/// <summary>
	/// Two curve pieces, one over each half of the time, whose ends match the given values. t = 0
	/// gives start and t = 0.5 gives max. At t = 0.25 with (0, 0.5), local time is 0.5 and the
	/// weights are 0.25 and −0.5, giving 0.25 − 0.03125 = 0.21875.
	/// </summary>
	private float calc_tragectory(float time_over_duration, float start, float max, float end)
	{
		float scaled_time = 2f * time_over_duration;
		int segment;
		float start_value;
		float end_value;
		float start_tangent;
		float end_tangent;
		if (scaled_time < 1f)
		{
			segment = 0;
			start_value = start;
			end_value = max;
			start_tangent = 0.75f;
			end_tangent = 0f;
		}
		else
		{
			segment = 1;
			start_value = max;
			end_value = end;
			start_tangent = 0f;
			end_tangent = -0.75f;
		}
		float local_time = scaled_time - segment;
		float start_weight = start_tangent - (end_value - start_value);
		float end_weight = 0f - end_tangent - (end_value - start_value);
		return (1f - local_time) * start_value + local_time * end_value + local_time * (1f - local_time) * (start_weight * (1f - local_time) + end_weight * local_time);
	}

	/// <summary>
	/// Callback passed to go_to_position; it releases the wait loop in
	/// tractor_beam_bonus_coroutine.
	/// </summary>
	public void tractor_beam_bonus_claw_in_position()
	{
		m_tractor_beam_claw_in_position = true;
	}

	/// <summary>
	/// Sends the claw to the target and waits for the callback, then 0.75 s. It glides the target
	/// to the grab point over 2 s of fixed time (t grows by fixedDeltaTime × 0.5), forces a grab
	/// with the item's first float, attaches the item and returns to the basket. The claw events
	/// then end the power.
	/// </summary>
	public IEnumerator tractor_beam_bonus_coroutine(GameObject target)
	{
		if (target)
		{
			m_tractor_beam_claw_in_position = false;
			BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BONUS_TRACTOR_BEAM, 1);
			if (bonus_item_with_float && m_prize_claw_manager_ref)
			{
				m_prize_claw_manager_ref.go_to_position(target.transform.position, tractor_beam_bonus_claw_in_position);
				while (!m_tractor_beam_claw_in_position)
				{
					yield return new WaitForFixedUpdate();
				}
				yield return new WaitForSeconds(0.75f);
				target.rigidbody.isKinematic = true;
				float time_multiplier = 0.5f;
				Vector3 start_pos = target.transform.position;
				Vector3 end_pos = m_prize_claw_manager_ref.get_grab_position();
				ParticleEmitter beam_fx = bonus_item_with_float.GetComponentInChildren<ParticleEmitter>();
				if (beam_fx)
				{
					beam_fx.transform.position = end_pos;
					beam_fx.emit = true;
				}
				float t = 0f;
				while (t < 1f)
				{
					target.transform.position = Vector3.Lerp(start_pos, end_pos, t);
					yield return new WaitForFixedUpdate();
					t += Time.fixedDeltaTime * time_multiplier;
				}
				target.rigidbody.isKinematic = false;
				if (beam_fx)
				{
					beam_fx.emit = false;
				}
			}
			ItemBase item_base = target.GetComponent<ItemBase>();
			PrizeClaw current_claw = m_prize_claw_manager_ref.get_current_prize_claw();
			m_prize_claw_manager_ref.set_force_grab(bonus_item_with_float.get_first_float());
			if (item_base && current_claw)
			{
				current_claw.attach_object(item_base);
				item_base.start_grabbed_coroutines(current_claw.get_grab_position(), 0.4f);
			}
			m_prize_claw_manager_ref.return_to_basket(false);
		}
	}

	/// <summary>
	/// Wraps a magnet-tagged item with its squared distance so the list can be sorted nearest
	/// first.
	/// </summary>
	private class MagnetSortableReference : IComparable<MagnetSortableReference>
	{
		public ItemBase m_magnet_item_ref;

		/// <summary>
		/// 10000 until measured; a destroyed item keeps its last value.
		/// </summary>
		private float m_distance_squared_from_grab_point = 10000f;

		public MagnetSortableReference(ItemBase item)
		{
			m_magnet_item_ref = item;
		}

		public void calc_distance(Vector3 grab_position)
		{
			if (m_magnet_item_ref)
			{
				Vector3 offset = grab_position - m_magnet_item_ref.transform.position;
				m_distance_squared_from_grab_point = offset.sqrMagnitude;
			}
		}

		/// <summary>
		/// Ascending by squared distance, which gives the same order as true distance without a
		/// square root.
		/// </summary>
		public int CompareTo(MagnetSortableReference other)
		{
			return m_distance_squared_from_grab_point.CompareTo(other.m_distance_squared_from_grab_point);
		}
	}

	public delegate void BonusCallback(BonusTypes bonus_types);

	/// <summary>
	/// Values index m_bonus_logic and m_powers_active; BONUS_NONE (−1) and BONUS_SIZE (array
	/// length) are sentinels and never index them. BONUS_GENERIC_REWARDS gets no logic in init.
	/// </summary>
	public enum BonusTypes
	{
		BONUS_NONE = -1,
		BONUS_BOMB = 0,
		BONUS_STRONG_CLAW = 1,
		BONUS_TRACTOR_BEAM = 2,
		BONUS_TOSS_A_PRIZE = 3,
		BONUS_LASER_SIGHT = 4,
		BONUS_ANTI_GRAVITY = 5,
		BONUS_PHASE_OUT = 6,
		BONUS_BLACK_HOLE = 7,
		BONUS_MAGNET_CLAW = 8,
		BONUS_STICKY_CLAW = 9,
		BONUS_VOLCANO = 10,
		BONUS_INCINERATE = 11,
		BONUS_GENERIC_REWARDS = 12,
		BONUS_SPECIAL_ITEM_BLUE = 13,
		BONUS_SPECIAL_ITEM_RED = 14,
		BONUS_SPECIAL_ITEM_PURPLE = 15,
		BONUS_SPECIAL_ITEM_GREEN = 16,
		BONUS_SPECIAL_ITEM_WHITE = 17,
		BONUS_X2_MONEY_AND_XP = 18,
		BONUS_SIZE = 19
	}

	/// <summary>
	/// Coroutine started with the object tapped in wait_for_input_coroutine.
	/// </summary>
	private delegate IEnumerator WaitForInputCoroutineDelegate(GameObject target);

	/// <summary>
	/// Parameterless logic or setup routine stored per bonus type.
	/// </summary>
	private delegate void bonus_logic_delegate();
}
