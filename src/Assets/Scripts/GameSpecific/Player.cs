/*
 * Keeps one player's progress for the current scene: level and experience, regular and premium
 * consumable counts with their limit, and a bonus currency that all scenes share. Awake stores a
 * single static instance, and init must supply the LevelManager before gain_xp or the level
 * getters can work. load_instance_data then reads saved values from PlayerPrefs under keys built
 * from "scene" plus the scene number, and most changes write back at once. Shown consumable and
 * currency counts trail the real values through coroutines that ease toward a target on each fixed
 * update, so UI reads the display getters while game logic reads the real ones.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This is an object that has all the data regarding the player's progress during their current session.
/// This means stuff like current bonus, current xp, current level, etc.
/// </summary>
public class Player : MonoBehaviour 
{
	/// <summary>
	/// Claw modifier handed to PrizeClawManager while premium consumables remain; it goes back to
	/// 1.0 when they run out.
	/// </summary>
	private const float		c_premium_grab_modifier			= 0.65f;

	/// <summary>
	/// Arguments are the level after the gain, the experience gained after any doubling, the
	/// experience into the current level, and the experience that level needs.
	/// </summary>
	public delegate	void	LevelCallback					(int cur_lvl, float exp_gained, float cur_exp, float max_exp);
	public delegate	void	CurrencyCallback				(int amount_gained);
	
	private	LevelManager	m_level_manager					= null;
	private int				m_current_scene					= 0;
	
	private int				m_current_level					= 1;
	private float			m_current_xp					= 0.0f;

	/// <summary>
	/// The default of 40 is replaced by init and again by load_instance_data.
	/// </summary>
	private	int				m_current_consumables_count		= 40;
	private int				m_premium_consumables_count		= 0;

	/// <summary>
	/// Caps only increments made with use_limit set; other gains can push the count past it.
	/// </summary>
	private int				m_consumable_limit				= 0;
	
	private int				m_num_consumables_regened_offline= 0;


	[SerializeField]
	private int				m_starting_bonus_currency_amounts	= 30;
	/// <summary>
	/// Saved under a key with no scene prefix, so every scene shares this balance.
	/// </summary>
	private int				m_bonus_currency 					= 30;

	/// <summary>
	/// Float count that the UI reads, eased toward m_consumable_amount_target_val; the target stays
	/// -1 until the first easing coroutine runs.
	/// </summary>
	private float			m_current_consumable_display_count	= 0;
	private int				m_consumable_amount_target_val 		= -1;
	[SerializeField]
	private float			m_change_consumable_amount_delta_value	= .05f;
	/// <summary>
	/// Set while an easing coroutine runs, so a later call only moves the target and does not start
	/// a second loop.
	/// </summary>
	private bool			m_changing_consumable_amount		= false;

	private float			m_bonus_display_currency			= 0;
	private int				m_bonus_currency_target_val 		= -1;
	[SerializeField]
	private float			m_change_currency_delta_value		= .05f;
	private bool			m_changing_bonus_currency			= false;
	
	private static Player 	s_instance 							= null;
	/// <summary>
	/// Static guard that rejects a gain_xp call made while another gain_xp is still running, for
	/// example from a level effect or the UI.
	/// </summary>
	private static bool		s_gained_xp_guard					= false;

	private event 			LevelCallback 										m_exp_gained;
	private event 			CurrencyCallback 									m_currency_gained;
	
	// Use this for initialization
	public void Awake() 
	{
		// A second Player logs an error, and the first one stays as the instance.
		if (s_instance == null) {
			s_instance = this;
		} else {
			Debug.LogError("More than one Player in scene");
		}
	}

	public static Player get_instance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Must run before gain_xp. load_instance_data may later replace the count, and can only raise
	/// the limit set here.
	/// </summary>
	public void init(LevelManager level_manager, int consumable_limit, int consumable_starting_amount) 
	{
		m_current_consumables_count = consumable_starting_amount;
		m_consumable_limit = consumable_limit;
		m_level_manager = level_manager;
	}

	/// <summary>
	/// Applies any bonus experience saved for this scene without doubling, then clears the key so
	/// the same bonus is never applied twice.
	/// </summary>
	public void update() 
	{
		int stored_bonus_xp				= PlayerPrefs.GetInt("scene" + m_current_scene + "::bonus_xp", 0);
		if (stored_bonus_xp > 0) {
			gain_xp(stored_bonus_xp, false);
			PlayerPrefs.SetInt("scene" + m_current_scene + "::bonus_xp", 0);
		}
	}

	public bool has_consumables()
	{
		return m_current_consumables_count > 0;
	}

	public int get_current_consumable_count()
	{
		return m_current_consumables_count;
	}

	public int get_current_consumable_display_count()
	{
		return Mathf.FloorToInt(m_current_consumable_display_count);
	}

	public int get_current_bonus_currency()
	{
		return m_bonus_currency;
	}
	public int get_current_bonus_display_currency()
	{
		return Mathf.FloorToInt(m_bonus_display_currency);
	}

	/// <summary>
	/// Clamps the count at zero, sets the shown count with no easing, and saves the new value.
	/// </summary>
	public void	decrement_current_consumable(int amount)
	{
		m_current_consumables_count -= amount;
		if (m_current_consumables_count < 0) {
			m_current_consumables_count = 0;
		}
		m_current_consumable_display_count = m_current_consumables_count;

		PlayerPrefs.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);
	}

	/// <summary>
	/// With use_limit the amount is trimmed to fit: count 38, limit 40 and amount 5 give 2, and a
	/// count already at or over the limit gives 0. The sound and text pulse fire only on this path
	/// and only when something is still added.
	/// </summary>
	public void	increment_current_consumable(int amount, bool use_limit)
	{
		if (amount <= 0) {
			return;
		}

		if (use_limit) {
			if (m_current_consumables_count + amount > m_consumable_limit) {
				amount = Mathf.Max(0, m_consumable_limit - m_current_consumables_count);
			}
			if (amount > 0) {
				SoundManager sound_manager = SoundManager.get_instance();
				if (sound_manager) {
					sound_manager.play_sound(SoundItem.SoundEnum.SOUND_GRAB_REGENERATED, false);
				}

				GameUIManager ui_manager = GameUIManager.get_instance();
				if (ui_manager) {
					ui_manager.pulsate_consumable_text();
				}
			}
		}
		m_current_consumables_count += amount;

		// Mathf.Abs(1) is 1, so a gain of 2 or more eases the shown count while a gain of 1 sets
		// it at once.
		if (amount > Mathf.Abs(1)) {
			StartCoroutine(change_consumable_amount(m_current_consumables_count));
		} else {
			m_current_consumable_display_count = m_current_consumables_count;
		}

		PlayerPrefs.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);
	}

	/// <summary>
	/// The first premium consumable added while the count is zero or below sets the claw modifier
	/// and hooks decrement_premium_consumable to claw lowering, so each lowering uses one.
	/// Registering only at that point keeps the handler from being added twice. With
	/// increment_total_grabs the amount also joins the regular count and both counts are saved;
	/// load_instance_data passes false, so nothing is written on that path.
	/// </summary>
	public void	increment_premium_consumables(int amount, bool increment_total_grabs)
	{
		if (amount > 0) {
			if (m_premium_consumables_count <= 0) {
				PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
				if (prize_claw_mgr) {
					prize_claw_mgr.set_premium_modifier(c_premium_grab_modifier);
					prize_claw_mgr.register_claw_event_handler(decrement_premium_consumable, PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
				}
			}
			m_premium_consumables_count += amount;

			if (increment_total_grabs) {
				m_current_consumables_count += amount;

				if (amount > Mathf.Abs(1)) {
					StartCoroutine(change_consumable_amount(m_current_consumables_count));
				} else {
					m_current_consumable_display_count = m_current_consumables_count;
				}				
				PlayerPrefs.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);
				PlayerPrefs.SetInt("scene" + m_current_scene + "::m_premium_consumable_count", m_premium_consumables_count);
			}
		}
	}

	/// <summary>
	/// When the last premium consumable is used, restores the 1.0 modifier and removes the handler,
	/// so lowering the claw stops consuming them.
	/// </summary>
	private void decrement_premium_consumable()
	{
		if (m_premium_consumables_count > 0) {
			if (--m_premium_consumables_count <= 0) {
				PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
				if (prize_claw_mgr) {
					prize_claw_mgr.set_premium_modifier(1.0f);
					prize_claw_mgr.unregister_claw_event_handler(decrement_premium_consumable, PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
				}
			}
		}
	}

	public int get_max_consumable_limit()
	{
		return m_consumable_limit;
	}

	public void increment_max_consumable_limit(int increment_amount)
	{
		m_consumable_limit += increment_amount;

		// The raised limit is saved for the current scene right away.
		PlayerPrefs.SetInt("scene" + m_current_scene + "::max_consumables", m_consumable_limit);
	}

	/// <summary>
	/// Writes every per-scene value under the given scene, plus the shared currency.
	/// </summary>
	public void					save_instance_data							(int scene)
	{
		PlayerPrefs.SetFloat	("scene" + scene + "::m_current_xp", m_current_xp);
		PlayerPrefs.SetInt		("scene" + scene + "::m_current_level", m_current_level);
		PlayerPrefs.SetInt		("scene" + scene + "::m_current_consumable_count", m_current_consumables_count);
		PlayerPrefs.SetInt		("scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count);
		PlayerPrefs.SetInt		("scene" + scene + "::max_consumables", m_consumable_limit);

		PlayerPrefs.SetInt		("Player::bonus_currency", m_bonus_currency);
	}

	public void					load_instance_data							(BonusManager bonus_mgr, int scene)
	{
		// The scene is set first, so every key read here and every later save goes to this scene.
		m_current_scene 				= scene;
		m_current_xp 					= PlayerPrefs.GetFloat	("scene" + scene + "::m_current_xp", m_current_xp);
		// A stored level below 1 is raised to 1, and a stored limit can only raise the limit that
		// init set, never lower it.
		m_current_level 				= Mathf.Max(PlayerPrefs.GetInt	("scene" + scene + "::m_current_level", m_current_level), 1);
		m_consumable_limit				= Mathf.Max(PlayerPrefs.GetInt	("scene" + m_current_scene + "::max_consumables", m_consumable_limit), m_consumable_limit);
		m_current_consumables_count 	= PlayerPrefs.GetInt	("scene" + scene + "::m_current_consumable_count", m_current_consumables_count);
		m_current_consumable_display_count = m_current_consumables_count;
		
		int stored_premium_consumables	= Mathf.Max(PlayerPrefs.GetInt("scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count), 0);
		// Restores premium consumables through the normal path so the claw modifier and handler
		// are set up, passing false so nothing is saved again.
		increment_premium_consumables(stored_premium_consumables, false);
		
		m_bonus_currency 				= PlayerPrefs.GetInt	("Player::bonus_currency", m_starting_bonus_currency_amounts);
		m_bonus_display_currency		= m_bonus_currency;
	}

	/// <summary>
	/// Adds experience, possibly doubled, and levels up while it covers each level's need. For
	/// example, level 3 with 80 experience gaining 50, where level 3 needs 100, applies the level 3
	/// effect, moves to level 4 with 30 left, then checks level 4's need. Returns 0 on every path.
	/// </summary>
	public int gain_xp(float gained_xp, bool can_be_double)
	{
		if (s_gained_xp_guard) {
			Debug.LogError("gain_xp called while guard was active");
			return 0;
		}
		
		if (can_be_double) {
			BonusManager bonus_manager = BonusManager.get_instance();
			if (bonus_manager && bonus_manager.is_x2_money_and_xp_active()) {
				gained_xp *= 2;
			}
		}
		
		// Set only after doubling, and each early return below clears it again.
		s_gained_xp_guard = true;
		
		if (m_level_manager == null) {
			Debug.LogError("LevelManager not set up properly");
			s_gained_xp_guard = false;
			return 0;
		}
		
		int max_level = m_level_manager.get_level_cap();
		if (m_current_level >= max_level) {
			s_gained_xp_guard = false;
			return 0;
		}
		
		m_current_xp += gained_xp;
		float xp_to_next = m_level_manager.get_xp_to_next(m_current_level);
		// A zero need would make the division below fail and the loop never end. The gained
		// experience has already been added at this point.
		if (xp_to_next == 0.0f) {
			s_gained_xp_guard = false;
			return 0;
		}

		int level_change = 0;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		// The UI gets the fraction of the bar filled before each level change.
		game_ui_manager.gain_xp(m_current_xp / xp_to_next, m_level_manager, m_current_level);
		while (m_current_xp >= xp_to_next) {
			
			// The effect belongs to the level being left, so it runs before the level goes up.
			m_level_manager.activate_level_effect(this, m_current_level);
			m_current_level++;
			m_current_xp -= xp_to_next;
			level_change += 1;
			
            // At the cap the loop stops and keeps the leftover experience, and xp_to_next stays at
            // the previous level's need for the callback.
            if (m_current_level >= max_level) {
                break;
            }

			xp_to_next 	= m_level_manager.get_xp_to_next(m_current_level);
			game_ui_manager.gain_xp(m_current_xp / xp_to_next, m_level_manager, m_current_level);
		}

		if (level_change > 0) {
			SoundManager sound_manager = SoundManager.get_instance();
			if (sound_manager) {
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_LEVEL_UP, false);
			}

			FXManager fx_manager = FXManager.get_instance();
			if (fx_manager) {
				fx_manager.activate_fx(FXManager.FXTypes.FX_LEVEL_UP, 0.0f, 0.0f, 0.0f);
			}
		}
		
		// Cleared before the mission check, so mission code can call gain_xp again.
		s_gained_xp_guard = false;
		
		if (level_change > 0) {
			MissionManager mission_mgr = MissionManager.get_instance();
			if (mission_mgr) {
				mission_mgr.check_prereqs();
			}
		}

		if (m_exp_gained != null) {
			m_exp_gained(m_current_level, gained_xp, m_current_xp, xp_to_next);
		}
		
		// Saves after every gain.
		save_instance_data(m_current_scene);

		return 0;
	}

	/// <summary>
	/// Reports the cap when the stored level has reached or passed it.
	/// </summary>
	public int get_current_level()
	{
		if(m_level_manager == null) {
			Debug.LogError("LevelManager not set up properly.");
			return 0;
		}
		
		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap) {
			return m_current_level;
		}
		return level_cap;
	}

	/// <summary>
	/// At the cap this reports the need of the level below the cap, the same value get_xp_to_next
	/// gives there, so get_xp_ratio returns exactly 1.
	/// </summary>
	public float get_current_xp()
	{
		if(m_level_manager == null) {
			Debug.LogError("LevelManager not set up properly.");
			return 0.0f;
		}
		
		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap) {
			return m_current_xp;
		}
		
		return m_level_manager.get_xp_to_next(level_cap - 1);
	}

	public float get_xp_to_next()
	{
		if(m_level_manager == null) {
			Debug.LogError("LevelManager not set up properly.");
			return 0.0f;
		}

		int level_cap = m_level_manager.get_level_cap();
		if(m_current_level < level_cap) {
			return m_level_manager.get_xp_to_next(m_current_level);
		}
		
		return m_level_manager.get_xp_to_next(level_cap - 1);
	}

	/// <summary>
	/// Returns 0 instead of dividing when the need is zero.
	/// </summary>
	public float get_xp_ratio()
	{
		float divisor = get_xp_to_next();
		
		if(divisor == 0.0f) {
			return 0.0f;
		}
		
		return get_current_xp() / divisor;
	}

	public void register_xp_gain_handler(LevelCallback cb)
	{
		m_exp_gained += cb;
	}

	public void unregister_xp_gain_handler(LevelCallback cb)
	{
		m_exp_gained -= cb;
	}

	public void process_logon_update(int scene)
	{
	}

	/// <summary>
	/// Stores the current time for the scene as two integer halves, since PlayerPrefs only holds
	/// int, float and string.
	/// </summary>
	public static void set_log_off_time(int scene)
	{
		TimeHelper.TimeStruct time_struct = TimeHelper.get_current_time_struct();
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_top", time_struct.top_half);
		PlayerPrefs.SetInt("scene" + scene + "::last_logoff_bot", time_struct.bottom_half);
	}
	
	public int get_num_consumables_regenerated_offline()
	{
		return m_num_consumables_regened_offline;
	}

	public void register_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained += cb;
	}

	public void unregister_bonus_currency_gained_callback(CurrencyCallback cb)
	{
		m_currency_gained -= cb;
	}

	/// <summary>
	/// Fails and changes nothing if the unscaled delta would leave the balance below zero, so
	/// balance 10 with delta -15 returns false. Only positive deltas can double, fire the callback
	/// with the doubled amount, and pulse the coin text. Any accepted change starts easing the
	/// shown balance.
	/// </summary>
	public bool change_current_bonus_currency(int delta, bool can_be_double, bool can_callback)
	{
		if (m_bonus_currency + delta >= 0) {
			if (delta > 0) {
				if (can_be_double) {
					BonusManager bonus_manager = BonusManager.get_instance();
					if (bonus_manager && bonus_manager.is_x2_money_and_xp_active()) {
						delta *= 2;
					}
				}
				
				m_bonus_currency += delta;
				if (can_callback && m_currency_gained != null) {
					m_currency_gained(delta);
				}
				
				GameUIManager ui_manager = GameUIManager.get_instance();
				if (ui_manager) {
					ui_manager.pulsate_coin_count_text();
				}
			} else {
				m_bonus_currency += delta;
			}

			StartCoroutine(change_bonus_currency(m_bonus_currency));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only checks the balance; actually_spend_amount does the deduction.
	/// </summary>
	public bool can_spend_bonus_currency_amount(int amount)
	{
		if (amount > m_bonus_currency) {
			return false;
		}
		return true;
	}

	public void actually_spend_amount(int amount)
	{
		// A negative delta never fires the gained callback, so passing true here has no effect.
		change_current_bonus_currency(-amount, false, true);
	}

	/// <summary>
	/// The target is set before the running check, so a loop already in progress picks up the new
	/// value. Each fixed update moves the shown value by a share of the gap: from 0 toward 100 at
	/// 0.05 it goes 5, then 9.75, and so on. It stops when rounding toward the target reaches it,
	/// then sets the exact value and ends the coin animation.
	/// </summary>
	private IEnumerator change_bonus_currency(int target_val)
	{
		m_bonus_currency_target_val 	= target_val;
		if (m_changing_bonus_currency) {
			yield break;
		}

		m_changing_bonus_currency 		= true;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager) {
			game_ui_manager.set_coin_sprite_animating(true);
		}

		while (true) {
			float delta = m_bonus_currency_target_val - m_bonus_display_currency;
			if ((Mathf.Sign(delta) < 0.0f && Mathf.FloorToInt(m_bonus_display_currency) == m_bonus_currency_target_val) ||
				(Mathf.Sign(delta) > 0.0f && Mathf.CeilToInt(m_bonus_display_currency) == m_bonus_currency_target_val)) {
				break;
			}
			
			m_bonus_display_currency += Mathf.Sign(delta) * Mathf.Min(m_change_currency_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		m_bonus_display_currency		= m_bonus_currency_target_val;

		if (game_ui_manager) {
			game_ui_manager.set_coin_sprite_animating(false);
			game_ui_manager.end_pulsate_coin_count_text();
		}

		m_changing_bonus_currency 		= false;
	}

	/// <summary>
	/// Same easing as the currency coroutine, applied to the shown consumable count, with no UI
	/// calls.
	/// </summary>
	private IEnumerator change_consumable_amount(int target_val)
	{
		m_consumable_amount_target_val 	= target_val;
		if (m_changing_consumable_amount) {
			yield break;
		}
		
		m_changing_consumable_amount 	= true;
		
		while (true) {
			float delta = m_consumable_amount_target_val - m_current_consumable_display_count;
			if ((Mathf.Sign(delta) < 0.0f && Mathf.FloorToInt(m_current_consumable_display_count) == m_consumable_amount_target_val) ||
				(Mathf.Sign(delta) > 0.0f && Mathf.CeilToInt(m_current_consumable_display_count) == m_consumable_amount_target_val)) {
				break;
			}
			
			m_current_consumable_display_count += Mathf.Sign(delta) * Mathf.Min(m_change_consumable_amount_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));
			
			yield return new WaitForFixedUpdate();
		}
		
		m_current_consumable_display_count	= m_consumable_amount_target_val;		
		m_changing_consumable_amount 		= false;
	}

	/// <summary>
	/// Treats points as a running total: with 30 stored, 50 points grants 20 and stores 50, and a
	/// later call with 40 grants nothing and keeps 50. The grant skips the consumable limit.
	/// </summary>
	public void redeem_crosspromo_points(int points)
	{
		string	key_name		= "CrossPromo Points Used";
		int		previous_total	= PlayerPrefs.GetInt(key_name, 0);
		int		adjusted_amount	= Mathf.Max(points - previous_total, 0);
		
		increment_current_consumable(adjusted_amount, false);
		
		PlayerPrefs.SetInt(key_name, Mathf.Max(points, previous_total));
	}

	/// <summary>
	/// Adds every point passed in, with no limit and no record of earlier redemptions.
	/// </summary>
	public void redeem_adColony_points(int points)
	{
		increment_current_consumable(points, false);
	}
}
