/*
 * Runs the in-game HUD and its screens on top of a UIPanelManager. init wires up each connected
 * sub-screen and registers per-panel callbacks. update, called by its owner, refreshes the
 * counters and tracks whether the main panel counts as active. Panel switches made through
 * MoveForward, MoveBack, BringIn and the sub-panel hook are matched by panel name to PanelChange
 * slots, whose multicast delegates turn ads and claw grabs on or off. Coroutines handle delayed
 * main-panel activation, text pulsing, counter blinking and queued help tips, each guarded by
 * counters or flags held in fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUIManager : UIPanelManager
{
    /// <summary>
    /// Set by the first Awake and returned by get_instance; null until that Awake has run.
    /// </summary>
    private static GameUIManager s_instance = null;

    /// <summary>
    /// Seconds the main panel must stay current before is_main_panel_active reports true; switching
    /// away takes effect at once.
    /// </summary>
    private const float DELAY_BEFORE_CONSIDER_MAIN_ACTIVE = 0.5f;

    [SerializeField] private LevelUpHUD m_level_up_hud;
    [SerializeField] private MissionHUD m_mission_hud;
    [SerializeField] private ShopScreen m_shop_screen;
    [SerializeField] private PrizesScreen m_prizes_screen;
    [SerializeField] private HelpScreen m_help_screen;
    [SerializeField] private MissionInfoScreen m_mission_info_screen;
    [SerializeField] private MissionCompleteScreen m_mission_complete_screen;
    [SerializeField] private MainSubHUDManager m_main_sub_hud_manager;
    [SerializeField] private PopUpPanelManager m_pop_up_panel_manager;
    [SerializeField] private HelpTipManager m_help_tip_manager;
    [SerializeField] private OptionsScreen m_options_screen;
    [SerializeField] private UIPanel m_main_panel;
    [SerializeField] private TextMesh m_mana_count;
    [SerializeField] private TextMesh m_bonus_coin_count;
    [SerializeField] private PackedSprite m_bonus_coin_sprite;
    [SerializeField] private TimerSystem m_timer_system;
    [SerializeField] private GameObject m_ad_banner;
    [SerializeField] private GameObject m_admob_prefab;
    [SerializeField] private GameObject m_tapjoy_prefab;
    [SerializeField] private GameObject m_flurry_prefab;
    [SerializeField] private GameObject m_iab_prefab;
    /// <summary>
    /// Objects shifted upward by m_hud_item_move_delta each time set_ads_permanently_disabled runs.
    /// </summary>
    [SerializeField] private GameObject[] m_list_hud_items_to_move;
    [SerializeField] private float m_hud_item_move_delta;

    private AdMobAndroidAdapter m_admob;
    
    /// <summary>
    /// Raw state: true while CurrentPanel is m_main_panel, recomputed in update.
    /// </summary>
    private bool m_main_panel_active = true;
    /// <summary>
    /// Previous update's value of m_main_panel_active, used to detect the frame the main panel
    /// becomes current.
    /// </summary>
    private bool m_main_panel_active_last_frame = true;
    /// <summary>
    /// Debounced state reported by is_main_panel_active: cleared at once when the main panel is
    /// left or the Options sub-panel opens, and set only after the delay in
    /// switching_to_main_active.
    /// </summary>
    private bool m_consider_main_panel_active = true;
    /// <summary>
    /// True when the device identifier equals "UnityEditor"; ad SendMessage calls are then skipped.
    /// </summary>
    private bool testing_in_editor;

    /// <summary>
    /// Pulse scale rises from 1.0 to 1.0 + amplitude, so 0.2 gives a peak of 1.2 times the base
    /// scale.
    /// </summary>
    private float m_pulsating_amplitude = 0.2f;
    private float m_pulsating_frequency = 2.0f;
    /// <summary>
    /// Seconds a time-driven pulse lasts; each overlapping time-driven request adds this much
    /// again.
    /// </summary>
    private float m_pulsating_duration = 0.5f;
    private PulsatingTextCoroutineDataSet m_pulsate_consumable_text_data = new PulsatingTextCoroutineDataSet();
    private PulsatingTextCoroutineDataSet m_pulsate_coin_count_text_data = new PulsatingTextCoroutineDataSet();
    private PulsatingTextCoroutineDataSet m_pulsate_mana_count_text_data = new PulsatingTextCoroutineDataSet();
    private bool m_pulsating_coin_count_text;
    private bool m_pulsating_mana_count_text;

    /// <summary>
    /// Count of pending switching_to_main_active coroutines; only the last one pending may update
    /// m_consider_main_panel_active.
    /// </summary>
    private int m_switching_coroutines_active;

    private bool[] m_inPanel;
    private bool m_inOptions;

    public delegate void PanelChangeDelegate();
    /// <summary>
    /// One multicast slot per PanelChange value, allocated lazily by
    /// register_panel_change_delegate.
    /// </summary>
    private PanelChangeDelegate[] m_change_panel_delegates;

    private TextMesh m_current_grab_counter_text_mesh;
    private bool m_blink_counter_coroutine_running;

    private bool m_ads_removed;

    /// <summary>
    /// Indexes into m_change_panel_delegates; switched_to_panel and switched_to_sub_panel choose a
    /// value by matching substrings of the panel name.
    /// </summary>
    public enum PanelChange
    {
        PANEL_MAIN,
        PANEL_PRIZE,
        PANEL_SHOP,
        PANEL_HELP,
        PANEL_QUIT_TO_MAIN,
        PANEL_SUB_MISSION_MENU,
        PANEL_OPTIONS,
        PANEL_SUB_MENU,
        PANEL_ALL_NOT_SUB,
        PANEL_SUB,
        PANEL_ALL,

        /// <summary>
        /// Used as the array length, so it must stay last; register and unregister ignore it, and
        /// activate maps it to PANEL_ALL.
        /// </summary>
        PANEL_SIZE      // keep track of how many panels we have overall
    }

    /// <summary>
    /// Shared state for every pulse coroutine on one piece of text: the first active coroutine
    /// animates and later ones only extend its end time, so overlapping requests don't compound the
    /// scale.
    /// </summary>
    public class PulsatingTextCoroutineDataSet
    {
        public int m_pulsating_coroutines_active;
        public Vector3 m_pulsating_base_scale;
        public float m_pulse_start;
        public float m_pulse_end;
    }

    public delegate bool GetIsPulsatingDelegate();

    /// <summary>
    /// Keeps the first instance as the singleton; a later duplicate only logs an error and stays in
    /// the scene.
    /// </summary>
    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one GameUIManager in scene");
        }
    }

    public static GameUIManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Each sub-screen is initialized only if assigned in the inspector, and a missing one just
    /// logs a warning. The delegates registered at the end decide what each panel change does: ads
    /// come on for main, shop and quit-to-main and go off for prize and help; grabs are allowed
    /// only on main.
    /// </summary>
    public void init(GameBase game, Player player, BonusManager bonus_mgr, LevelManager level_manager)
    {
        if (m_main_sub_hud_manager)
        {
            m_main_sub_hud_manager.init(this);
        }
        else
        {
            Debug.LogWarning("Main SubHUD is not connected to GameUIManager");
        }
        if (m_pop_up_panel_manager)
        {
            m_pop_up_panel_manager.init(this);
        }
        else
        {
            Debug.LogWarning("Pop Up Panel Manager is not connected to GameUIManager");
        }

        if (m_level_up_hud)
        {
            m_level_up_hud.init(player.get_xp_ratio(), player.get_current_level(), level_manager);
        }
        else
        {
            Debug.LogWarning("LevelUpHUD is not connected to GameUIManager");
        }

        if (m_mission_hud)
        {
            m_mission_hud.init();
        }
        else
        {
            Debug.LogWarning("MissionHUD is not connected to GameUIManager");
        }

        if (m_shop_screen)
        {
            m_shop_screen.init(this, level_manager);
        }
        else
        {
            Debug.LogWarning("ShopScreen is not connected to GameUIManager");
        }

        if (m_prizes_screen)
        {
            m_prizes_screen.init(this);
        }
        else
        {
            Debug.LogWarning("PrizesScreen is not connected to GameUIManager");
        }

        if (m_mission_info_screen)
        {
            m_mission_info_screen.init();
        }
        else
        {
            Debug.LogWarning("MissionInfoScreen is not connected to GameUIManager");
        }

        if (m_mission_complete_screen)
        {
            m_mission_complete_screen.init();
        }
        else
        {
            Debug.LogWarning("MissionCompleteScreen is not connected to GameUIManager");
        }

        if (!m_bonus_coin_count)
        {
            Debug.LogWarning("Bonus coin count text not hooked up to GameUIManager");
        }


        if (m_help_screen)
        {
            m_help_screen.init();
        }

        if (m_help_tip_manager)
        {
            m_help_tip_manager.init();
        }


        // Ad SendMessage calls in enable_ads and disable_ads are skipped when this matches.
        testing_in_editor = (SystemInfo.deviceUniqueIdentifier == "UnityEditor");
        register_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
        register_panel_change_delegate(enable_ads, PanelChange.PANEL_SHOP);
        register_panel_change_delegate(disable_ads, PanelChange.PANEL_PRIZE);
        register_panel_change_delegate(disable_ads, PanelChange.PANEL_HELP);
        register_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);
        register_panel_change_delegate(enable_grabs, PanelChange.PANEL_MAIN);
        register_panel_change_delegate(disable_grabs, PanelChange.PANEL_SHOP);
        register_panel_change_delegate(disable_grabs, PanelChange.PANEL_PRIZE);
        register_panel_change_delegate(disable_grabs, PanelChange.PANEL_HELP);
        register_panel_change_delegate(disable_grabs, PanelChange.PANEL_OPTIONS);
        register_panel_change_delegate(disable_grabs, PanelChange.PANEL_QUIT_TO_MAIN);
    }

    private const int c_number_of_blinks = 10;

    /// <summary>
    /// Detects the frame the main panel becomes current and starts the debounce coroutine, but
    /// clears the considered-active flag at once when any other panel is current. Then it forwards
    /// update to the screens and writes the displayed counters as plain integer strings.
    /// </summary>
    public void update(Player player, BonusManager bonus_mgr, GameBase game, JoystickManager joystick_manager)
    {
        if (m_main_panel)
        {
            m_main_panel_active = (CurrentPanel == m_main_panel);
        }

        if (m_main_panel_active)
        {
            if (!m_main_panel_active_last_frame)
            {
                // A new coroutine is started each time the main panel reappears; the counter in
                // switching_to_main_active makes only the most recent one count.
                StartCoroutine(switching_to_main_active());
            }
        }
        else
        {
            m_consider_main_panel_active = false;
        }
        m_main_panel_active_last_frame = m_main_panel_active;

        if (m_mission_hud)
        {
            m_mission_hud.update();
        }

        if (m_mission_info_screen)
        {
            m_mission_info_screen.update();
        }

        if (m_prizes_screen)
        {
            m_prizes_screen.update();
        }

        if ( m_help_screen )
        {
            m_help_screen.update() ;
        }

        if ( m_timer_system )
        {
            m_timer_system.update() ;
        }

        if (joystick_manager && joystick_manager.get_current_consumable_counter() && player)
        {
            int consumable_count = player.get_current_consumable_display_count();
            string temp_string = string.Empty + consumable_count;
            joystick_manager.get_current_consumable_counter().text = temp_string;
        }

        if (joystick_manager && game)
        {
            // Fill ratio of the consumable timer, e.g. a timer of 30 with 120 per consumable gives
            // 1 - 0.25 = 0.75.
            float ratio = 1.0f - (game.get_consumable_timer() / game.get_online_time_per_consumable());
            joystick_manager.set_current_consumable_timer(ratio);
        }

        if (m_bonus_coin_count && player)
        {
            int currency = player.get_current_bonus_display_currency();
            string temp_string = string.Empty + currency;
            m_bonus_coin_count.text = temp_string;
        }

        if (m_mana_count && bonus_mgr)
        {
            int current_mana = bonus_mgr.get_current_display_mana();
            int max_mana = bonus_mgr.get_max_display_mana();
            // Shown as "current/max", e.g. "3/10".
            string temp_string = string.Empty + current_mana + "/" + max_mana ;
            m_mana_count.text = temp_string;
        }
    }

    public void addTimer(float time, string title)
    {
        if ( m_timer_system )
        {
            m_timer_system.add_timer(time, title);
        }
    }

    public void addTimer(TimerSystem.GetTimeDelegate get_time_delegate, string title)
    {
        if ( m_timer_system )
        {
            m_timer_system.add_timer(get_time_delegate, title);
        }
    }

    /// <summary>
    /// Meant to be yielded from another coroutine; it checks once per end of frame and ends at once
    /// if the main panel already counts as active, so it also waits out the activation delay.
    /// </summary>
    public IEnumerator wait_until_main_panel_is_active()
    {
        while (!is_main_panel_active())
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Same as above, but also waits while the main sub-HUD reports an arrow showing.
    /// </summary>
    public IEnumerator wait_until_main_panel_is_active_and_no_arrow_menus()
    {
        while( !is_main_panel_active() || m_main_sub_hud_manager.isShowingArrow() )
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void gain_xp(float new_ratio, LevelManager level_mgr, int current_level)
    {
        if (m_level_up_hud)
        {
            m_level_up_hud.update_progress_bar_yielding(new_ratio, level_mgr, current_level);
        }
    }

    /// <summary>
    /// Marks options as active only when an options screen is assigned.
    /// </summary>
    public void init_options_screen()
    {
        if (m_options_screen)
        {
            m_options_screen.init();
            m_inOptions = true;
        }
    }

    public PrizesScreen get_prizes_screen()
    {
        return m_prizes_screen;
    }

    public MissionHUD get_mission_hud()
    {
        return m_mission_hud;
    }

    public MissionCompleteScreen get_mission_complete_screen()
    {
        return m_mission_complete_screen;
    }

    public MissionInfoScreen get_mission_info_screen()
    {
        return m_mission_info_screen;
    }

    public PopUpPanelManager get_pop_up_panel_manager()
    {
        return m_pop_up_panel_manager;
    }

    public ShopScreen get_shop_screen()
    {
        return m_shop_screen;
    }

    public bool is_main_panel_active()
    {
        return m_consider_main_panel_active;
    }

    public bool is_options_panel_active()
    {
        return m_inOptions;
    }

    public void set_options_panel_active(bool options_active)
    {
        m_inOptions = options_active;
    }

    public void set_consider_main_panel_active(bool new_val)
    {
        m_consider_main_panel_active = new_val;
    }

    /// <summary>
    /// Time-driven pulse of the joystick consumable counter; it lasts m_pulsating_duration,
    /// extended by repeated calls.
    /// </summary>
    public void pulsate_consumable_text()
    {
        JoystickManager joystick_mgr = JoystickManager.get_instance();
        if (joystick_mgr && joystick_mgr.get_current_consumable_counter())
        {
            StartCoroutine(pulsate_text_coroutine(joystick_mgr.get_current_consumable_counter().transform, m_pulsate_consumable_text_data, true, null));
        }
    }
    /// <summary>
    /// Flag-driven pulse: it keeps pulsing until end_pulsate_coin_count_text clears the flag polled
    /// through is_coin_count_pulsing.
    /// </summary>
    public void pulsate_coin_count_text()
    {
        m_pulsating_coin_count_text = true;
        StartCoroutine(pulsate_text_coroutine(m_bonus_coin_count.transform,
            m_pulsate_coin_count_text_data,
            false,
            is_coin_count_pulsing));
    }
    public void end_pulsate_coin_count_text()
    {
        m_pulsating_coin_count_text = false;
    }
    public bool is_coin_count_pulsing()
    {
        return m_pulsating_coin_count_text;
    }
    /// <summary>
    /// With use_time true the pulse runs for a fixed duration and the flag is left alone. With
    /// false it sets the flag and runs until end_pulsate_mana_count_text clears it.
    /// </summary>
    public void pulsate_mana_text(bool use_time)
    {
        if (!use_time)
        {
            m_pulsating_mana_count_text = true;
        }
        StartCoroutine(pulsate_text_coroutine(m_mana_count.transform,
            m_pulsate_mana_count_text_data,
            use_time,
            is_mana_count_pulsing));
    }
    public void end_pulsate_mana_count_text()
    {
        m_pulsating_mana_count_text = false;
    }
    public bool is_mana_count_pulsing()
    {
        return m_pulsating_mana_count_text;
    }
    /// <summary>
    /// Time-driven pulse of any transform; the caller owns the data set and must reuse the same one
    /// for the same text so overlapping requests merge.
    /// </summary>
    public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use)
    {
        StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, true, null));
    }
    /// <summary>
    /// Despite passing the delegate, use_time is true here, so the pulse ends on time (the time
    /// condition is what keeps the loop going).
    /// </summary>
    public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, GetIsPulsatingDelegate is_pulsing)
    {
        if (is_pulsing != null)
        {
            StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, true, is_pulsing));
        }
        else
        {
            Debug.LogWarning("GameUIManager::pulsate_text() passed a null delegate");
        }
    }

    /// <summary>
    /// The loop condition reads as (use_time and before end) or (not use_time and delegate returns
    /// true). With use_time false and a null delegate the loop never runs and the scale is restored
    /// at once.
    /// </summary>
    private IEnumerator pulsate_text_coroutine(Transform pulsatee,
        PulsatingTextCoroutineDataSet data_set_to_use,
        bool use_time,
        GetIsPulsatingDelegate is_pulsing)
    {
        // Only the coroutine that raises the counter to 1 animates; any others started while it
        // runs take the else branch.
        data_set_to_use.m_pulsating_coroutines_active++;
        if (data_set_to_use.m_pulsating_coroutines_active == 1)
        {
            // The base scale is captured only here, so the scale that was in place before pulsing
            // is the one restored.
            data_set_to_use.m_pulsating_base_scale = pulsatee.localScale;
            data_set_to_use.m_pulse_start = Time.realtimeSinceStartup;
            data_set_to_use.m_pulse_end = Time.realtimeSinceStartup + m_pulsating_duration;
            while (use_time && Time.realtimeSinceStartup < data_set_to_use.m_pulse_end
                || !use_time && is_pulsing != null && is_pulsing())
            {
                yield return new WaitForEndOfFrame();
                // PingPong of elapsed time times 2 over length 0.5 rises for 0.25 s and falls for
                // 0.25 s. At 0.125 s it gives 0.25, so the scale is 1 + 0.4 * 0.25 = 1.1 times
                // base.
                float ping_pong_value = 1.0f + 2 * m_pulsating_amplitude * Mathf.PingPong((Time.realtimeSinceStartup - data_set_to_use.m_pulse_start) * m_pulsating_frequency, 0.5f);
                pulsatee.localScale = ping_pong_value * data_set_to_use.m_pulsating_base_scale;
            }
        }
        else
        {
            // A later request runs no loop; it only pushes the running pulse's end time out by
            // another duration and then leaves.
            data_set_to_use.m_pulse_end += m_pulsating_duration;
        }
        // Extra coroutines decrement in the same frame they start, so the animating one sees the
        // count back at 1 and restores the base scale.
        if (data_set_to_use.m_pulsating_coroutines_active == 1)
        {
            pulsatee.localScale = data_set_to_use.m_pulsating_base_scale;
        }
        data_set_to_use.m_pulsating_coroutines_active--;
    }

    /// <summary>
    /// PlayAnim runs only when the sprite isn't already animating, so repeated calls don't restart
    /// the animation from its start.
    /// </summary>
    public void set_coin_sprite_animating(bool animating)
    {
        if (m_bonus_coin_sprite)
        {
            if (animating)
            {
                if (m_bonus_coin_sprite && !m_bonus_coin_sprite.IsAnimating())
                {
                    m_bonus_coin_sprite.PlayAnim(0);
                }
            }
            else
            {
                m_bonus_coin_sprite.StopAnim();
            }
        }
    }

    /// <summary>
    /// Example: the main panel returns at 0.0 s, is left at 0.2 s and returns at 0.3 s. The first
    /// coroutine ends at 0.5 s with a count of 2 and changes nothing; the second ends at 0.8 s with
    /// a count of 1 and copies the current raw state.
    /// </summary>
    private IEnumerator switching_to_main_active()
    {
        m_switching_coroutines_active++;
        yield return new WaitForSeconds(DELAY_BEFORE_CONSIDER_MAIN_ACTIVE);
        if (m_switching_coroutines_active == 1)
        {
            // Copies the raw state rather than setting true, so leaving the main panel during the
            // wait keeps it false.
            m_consider_main_panel_active = m_main_panel_active;
        }
        m_switching_coroutines_active--;
    }

    /// <summary>
    /// Adds to a multicast slot, so registering the same delegate twice makes it fire twice per
    /// activation.
    /// </summary>
    public void register_panel_change_delegate(PanelChangeDelegate panel_delegate, PanelChange panel_that_activates_call)
    {
        if (m_change_panel_delegates == null)
        {
            m_change_panel_delegates = new PanelChangeDelegate[(int)PanelChange.PANEL_SIZE];
        }
        if (panel_that_activates_call != PanelChange.PANEL_SIZE)
        {
            m_change_panel_delegates[(int)panel_that_activates_call] += panel_delegate;
        }
    }

    /// <summary>
    /// Removes one registration of the delegate; if it was never added, the slot is unchanged.
    /// </summary>
    public void unregister_panel_change_delegate(PanelChangeDelegate panel_delegate, PanelChange panel_that_activates_call)
    {
        if (m_change_panel_delegates != null
            && panel_that_activates_call != PanelChange.PANEL_SIZE)
        {
            m_change_panel_delegates[(int)panel_that_activates_call] -= panel_delegate;
        }
    }

    public void activate_panel_change_delegate(PanelChange panel_that_activates_call)
    {
        // The index is capped at PANEL_SIZE - 1, so passing PANEL_SIZE fires the PANEL_ALL slot.
        int max_index = Mathf.Min((int)panel_that_activates_call, (int)PanelChange.PANEL_SIZE - 1);
        if (m_change_panel_delegates != null
            && m_change_panel_delegates[max_index] != null)
        {
            m_change_panel_delegates[max_index]();
        }
    }

    /// <summary>
    /// The general slots fire first, then one specific slot chosen by name substring. "Main" is
    /// tested before the others, so a name containing both "Main" and "Menu" counts as main. Within
    /// the rest the order Menu, Prize, Help, Shop decides ties.
    /// </summary>
    private void switched_to_panel(UIPanelBase new_panel)
    {
        activate_panel_change_delegate(PanelChange.PANEL_ALL_NOT_SUB);
        activate_panel_change_delegate(PanelChange.PANEL_ALL);
        if (new_panel.name.Contains("Main"))
        {
            activate_panel_change_delegate(PanelChange.PANEL_MAIN);
            if (m_main_sub_hud_manager)
            {
                m_main_sub_hud_manager.hideArrows();
            }
        }
        else
        {
            m_main_sub_hud_manager.hide_hud_immediate();
            if (new_panel.name.Contains("Menu"))
            {
                activate_panel_change_delegate(PanelChange.PANEL_QUIT_TO_MAIN);
            }
            else if (new_panel.name.Contains("Prize"))
            {
                activate_panel_change_delegate(PanelChange.PANEL_PRIZE);
                // Jumps to the last collection set only if something set canJump beforehand; the
                // reset at the end of this method limits that to a single switch.
                if (m_prizes_screen.canJump())
                {
                    m_prizes_screen.set_show_collection_set(CollectionSetManager.get_instance().get_last_collection_set_id());
                    m_prizes_screen.show_collection_set();
                }
            }
            else if (new_panel.name.Contains("Help"))
            {
                activate_panel_change_delegate(PanelChange.PANEL_HELP);
                m_help_screen.checkArrowHide();
            }
            else if (new_panel.name.Contains("Shop"))
            {
                activate_panel_change_delegate(PanelChange.PANEL_SHOP);
            }
        }
        // Cleared on every panel switch, whatever the new panel is.
        m_prizes_screen.setCanJump(false);
    }
    /// <summary>
    /// A null sub-panel means no sub-panel is open, so the main-panel logic is run again for the
    /// current panel.
    /// </summary>
    public void switched_to_sub_panel(UIPanelBase new_panel)
    {
        if (new_panel == null)
        {
            switched_to_panel(curPanel);
            return;
        }
        activate_panel_change_delegate(PanelChange.PANEL_SUB);
        activate_panel_change_delegate(PanelChange.PANEL_ALL);
        if (new_panel.name.Contains("Mission"))
        {
            activate_panel_change_delegate(PanelChange.PANEL_SUB_MISSION_MENU);
        }
        else if (new_panel.name.Contains("Hideable"))
        {
            activate_panel_change_delegate(PanelChange.PANEL_SUB_MENU);
        }
        else if (new_panel.name.Contains("Options"))
        {
            // Opening Options hides "main active" at once, so coroutines waiting on
            // is_main_panel_active keep waiting; update sets it again only after the main panel is
            // next re-entered.
            set_consider_main_panel_active(false);
            activate_panel_change_delegate(PanelChange.PANEL_OPTIONS);
        }
    }

    /// <summary>
    /// The running flag keeps a second blink from starting while one is in progress.
    /// </summary>
    public void blink_counter()
    {
        if (!m_blink_counter_coroutine_running)
        {
            StartCoroutine(blink_timer_coroutine());
        }
    }

    public void display_help_message(HelpTipItem.HelpItemTypes help_item_type)
    {
        display_help_message(help_item_type, 2.0f);
    }

    /// <summary>
    /// The tip is queued as a coroutine and shown only if a help tip manager is assigned.
    /// </summary>
    public void display_help_message(HelpTipItem.HelpItemTypes help_item_type, float time)
    {
        if (m_help_tip_manager)
        {
            StartCoroutine(display_help_message_coroutine(help_item_type, time));
        }
    }

    /// <summary>
    /// Waits the given time, then while a pop-up is open it waits for it to close plus the same
    /// time again. With time 2, the tip appears 2 s after the last pop-up is dismissed.
    /// </summary>
    private IEnumerator display_help_message_coroutine(HelpTipItem.HelpItemTypes help_item_type, float time)
    {
        yield return new WaitForSeconds(time);
        while (m_pop_up_panel_manager.CurrentPanel != null)
        {
            yield return StartCoroutine(m_pop_up_panel_manager.wait_until_pop_up_is_dismissed());
            yield return new WaitForSeconds(time);
        }

        m_help_tip_manager.bring_in_help_tip(help_item_type, m_pop_up_panel_manager);
    }

    /// <summary>
    /// Ten toggles spaced 0.2 s apart take 2 s; the count is even, so the renderer ends in the
    /// state it started in.
    /// </summary>
    private IEnumerator blink_timer_coroutine()
    {
        m_blink_counter_coroutine_running = true;
        JoystickManager joystick_mgr = JoystickManager.get_instance();
        if (joystick_mgr)
        {
            m_current_grab_counter_text_mesh = joystick_mgr.get_current_consumable_counter();
            for (int i = 0; i < c_number_of_blinks; ++i)
            {
                m_current_grab_counter_text_mesh.renderer.enabled = !m_current_grab_counter_text_mesh.renderer.enabled;
                yield return new WaitForSeconds(0.2f);
            }
        }
        m_blink_counter_coroutine_running = false;
    }

    public void enable_grabs()
    {
        PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
        if (prize_claw_mgr != null)
        {
            prize_claw_mgr.set_grab_allowed(true);
        }
        else
        {
            Debug.LogWarning("could not find prize claw manager!");
        }
    }

    public void disable_grabs()
    {
        PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
        if (prize_claw_mgr != null)
        {
            prize_claw_mgr.set_grab_allowed(false);
        }
        else
        {
            Debug.LogWarning("could not find prize claw manager!");
        }
    }

    /// <summary>
    /// Once ads are removed, the early return applies only while the current panel's name contains
    /// "main". On other panels the banner object is still activated, but the SendMessage step is
    /// skipped.
    /// </summary>
    private void enable_ads()
    {
        if (m_ads_removed && curPanel.name.ToLower().Contains("main"))
            return;

        if (m_ad_banner && !m_ad_banner.active)
        {
            m_ad_banner.SetActiveRecursively(true);
        }

        if (!testing_in_editor && !m_ads_removed)
        {
            if (!m_admob)
            {
                Debug.LogWarning("Could not find AdMob object.");
                return;
            }
            // Sends false to hide_banner, which shows the banner; disable_ads sends true.
            m_admob.SendMessage("hide_banner", false);
        }
    }

    private void disable_ads()
    {
        if (m_ad_banner && m_ad_banner.active)
        {
            m_ad_banner.SetActiveRecursively(false);
        }

        if (!testing_in_editor && !m_ads_removed)
        {
            if (!m_admob)
            {
                Debug.LogWarning("Could not find AdMob object.");
                return;
            }

            m_admob.SendMessage("hide_banner", true);
        }
    }

    /// <summary>
    /// Destroys the ad manager object after telling it to remove ads. The main panel is then
    /// switched from enable_ads to disable_ads; the shop keeps enable_ads. The purchase is
    /// persisted in PlayerPrefs so load_instance_data re-applies it.
    /// </summary>
    public void set_ads_permanently_disabled()
    {
        //Destroy admob object

        GameObject admob_manager = GameObject.Find("AdMobAndroidManager");
        if (admob_manager)
        {
            admob_manager.SendMessage("permanently_remove_ads");
            Destroy(admob_manager);
        }

        unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
        unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);

        register_panel_change_delegate(disable_ads, PanelChange.PANEL_MAIN);
        // Hides the banner at once when there is no current panel or the current panel is the main
        // one.
        if (!curPanel || curPanel.name.ToLower().Contains("main"))
        {
            m_ad_banner.SetActiveRecursively(false);
        }

        PlayerPrefs.SetInt("ADS_DISABLED_PURCHASED", 1);
        m_ads_removed = true;

        // Moves each listed HUD item up by the delta; each call shifts them by another delta.
        foreach (GameObject item in m_list_hud_items_to_move)
        {
            Vector3 new_pos = item.transform.localPosition + Vector3.up * m_hud_item_move_delta;
            item.transform.localPosition = new_pos;
        }
    }

    public bool are_ads_permanently_removed()
    {
        return m_ads_removed;
    }

    public void save_instance_data(int scene)
    {
        if (m_shop_screen)
        {
            m_shop_screen.save_instance_data(scene);
        }
    }

    /// <summary>
    /// Restores the no-ads state from PlayerPrefs, where the default 0 means ads are on. Without
    /// it, the ad manager is found or created and enable_ads is invoked by name after 1 s. The
    /// other service manager objects are then looked up and instantiated when absent.
    /// </summary>
    public void load_instance_data(int scene)
    {
        int No_Ads_Purchased = PlayerPrefs.GetInt("ADS_DISABLED_PURCHASED", 0);
        m_ads_removed = (No_Ads_Purchased != 0);

        if (m_ads_removed)
        {
            set_ads_permanently_disabled();
        }
        else
        {
            GameObject admob_manager = GameObject.Find("AdMobAndroidManager");
            if (!admob_manager)
            {
                admob_manager = (GameObject)Object.Instantiate(m_admob_prefab);
            }

            m_admob = admob_manager.GetComponent<AdMobAndroidAdapter>();
            Invoke("enable_ads", 1.0f);
        }

        GameObject tapjoy_manager = GameObject.Find("TapjoyAndroidManager");
        if (!tapjoy_manager)
        {
            Object.Instantiate(m_tapjoy_prefab);
        }

        // Looked up with the "(Clone)" suffix that Object.Instantiate adds to copies of a prefab.
        GameObject flurry = GameObject.Find("Flurry(Clone)");
        if (!flurry)
        {
            Object.Instantiate(m_flurry_prefab);
        }

        GameObject iab_manager = GameObject.Find("IABAndroidManager");
        if (!iab_manager)
        {
            Object.Instantiate(m_iab_prefab);
        }

        if (m_shop_screen)
        {
            m_shop_screen.load_instance_data(scene, m_ads_removed);
        }
    }

    /// <summary>
    /// Fires the panel delegates for the current panel even when the base move made no change.
    /// </summary>
    public override bool MoveForward()
    {
        bool changed = base.MoveForward();
        switched_to_panel(curPanel);
        return changed;
    }

    public override bool MoveBack()
    {
        bool changed = base.MoveBack();
        switched_to_panel(curPanel);
        return changed;
    }

    /// <summary>
    /// The delegates run after base.BringIn, so they see the switch it has made.
    /// </summary>
    public override void BringIn(UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir)
    {
        base.BringIn(panel, dir);
        switched_to_panel(panel);
    }

    public MainSubHUDManager get_main_sub_hud_manager()
    {
        return m_main_sub_hud_manager;
    }

    public void show_tapjoy()
    {
        GameObject tapjoy_mgr = GameObject.Find("TapjoyAndroidManager");
        if (tapjoy_mgr)
        {
            tapjoy_mgr.SendMessage("show_tapjoy");
        }
    }

    public void display_no_internet_connection_message()
    {
        display_help_message(HelpTipItem.HelpItemTypes.NO_INTERNET_CONNECTION);
    }

    /// <summary>
    /// Toggles between the panel named MenuPanel and the one named MainPanel through the base
    /// class's BringIn by name; any other current panel ignores the button.
    /// </summary>
    public void hardware_button_pressed()
    {
        if (CurrentPanel)
        {
            if (CurrentPanel.ToString().Contains("MenuPanel"))
            {
                BringIn("MainPanel");
            }
            else if (CurrentPanel.ToString().Contains("MainPanel"))
            {
                BringIn("MenuPanel");
            }
        }
    }
}
