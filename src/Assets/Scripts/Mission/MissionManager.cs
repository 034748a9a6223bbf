using UnityEngine;
using System.Collections.Generic;
using System.Collections;                   // for IEnumerator.
using System;                               // for Comparison

public class MissionManager : MonoBehaviour
{
    private const int INSTANCE_DATA_VERSION = 2;

    [SerializeField] private float m_time_between_prereq_checks = 20.0f;        // How long in seconds in between checks to see if the player refuses to complete the prereq mission.
    [SerializeField] private GameObject m_normal_mission_parent;                // The parent of the normal missions for this node
    [SerializeField] private GameObject m_prerequisite_mission_parent;          // The parent of the mission that the player NEEDS to complete before going forward.

    private Mission[] m_global_missions;                                        // The list of global missions active in the game.
    private Mission[] m_missions;                                               // The list of missions active on the current node.
    private Mission[] m_prerequisite_missions;                                  // The list of active prerequisite missions on the current node.
    private int m_first_prerequisite_index;                                     // The first prerequisite mission index that the player currently qualifies for.
    private Mission m_current_mission;                                          // The mission the player is currently on.
    private Mission m_paused_mission;                                           // Something the player is not able to interact with that is on hold to finish an previously started mission
    private bool m_waiting_for_complete_screen_to_finish;                       // This flag is set to true if the player is trying to complete this mission while the mission complete screen is popped up.
    private Queue<Mission> m_queued_missions = new Queue<Mission>();            // Missions that are waiting to start once the current mission is complete
    private uint128 m_prerequisite_completion_status = new uint128();           // A bitfield to track which prerequisite missions have been completed globally
    private bool m_arrow_tutorial_showing; 
    private bool m_pulsating;
    private Vector3 m_pulsating_base_scale;
    private GameObject m_pulsating_object;
    private int m_loaded_instance_data_version;
    
    // Use this for initialization
    public void Awake()
    {
        // A second manager only logs an error; the first stays the instance.
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one MissionManager in scene");
        }
    }

    static private MissionManager s_instance = null;
    static public MissionManager get_instance()
    {
        return s_instance;
    }
    
    // Initialize all the missions and make sure we're displaying the right one
    public void init()
    {
        // Global missions are optional. Without a "GlobalMissions" object the array stays null,
        // and every use of it checks for that.
        GameObject global_mission_parent = GameObject.Find("GlobalMissions");
        if (global_mission_parent) { m_global_missions = global_mission_parent.GetComponentsInChildren<Mission>(); }
        // Both parent objects must be assigned. Only an empty normal list raises a warning.
        m_missions = m_normal_mission_parent.GetComponentsInChildren<Mission>();
        m_prerequisite_missions = m_prerequisite_mission_parent.GetComponentsInChildren<Mission>();
        if (m_missions.Length == 0) { Debug.LogWarning("There are no missions on this arcade!"); }

        init_missions_array(m_global_missions);
        init_missions_array(m_missions);
        init_missions_array(m_prerequisite_missions);

        if (m_global_missions != null)
        {
            for (int i = 0; i < m_global_missions.Length; ++i)
            {
                m_global_missions[i].init(-1);                      // Currently, global missions are always pre-empted by regular missions, so don't write state to instance data.
                m_global_missions[i].set_global_mission_index(i);
            }
        }
        for (int i = 0; i < m_missions.Length; ++i)
        {
            // Normal missions get their sorted position as their index.
            m_missions[i].init(i);
        }
        for (int i = 0; i < m_prerequisite_missions.Length; ++i)
        {
            m_prerequisite_missions[i].init(-1);                    // Similarly, prerequisite missions preempt the current mission and so don't record state yet.
            m_prerequisite_missions[i].set_prerequisite_mission_index(i);
        }

        MissionCompleteScreen screen = GameUIManager.get_instance().get_mission_complete_screen();
        if (screen)
        {
            // This handler is the only route from the OK button to starting the next mission, so
            // without the screen the flow stops after a completion.
            screen.register_ok_pressed_handler(handle_mission_complete_screen_resume);
        }
        else
        {
            Debug.LogWarning("Mission manager tried to register a handler in mission complete screen but got invalid reference");
        }

        StartCoroutine(check_prereqs_coroutine());
    }

    /// <summary>
    /// Must run after load_instance_data, which sets the loaded version. A missing version key
    /// reads as 0, so it counts as changed.
    /// </summary>
    public void post_init()
    {
        if (m_loaded_instance_data_version != INSTANCE_DATA_VERSION)
        {
            version_changed(m_loaded_instance_data_version, INSTANCE_DATA_VERSION);
        }
    }

    private void init_missions_array(Mission[] missions_array)
    {
        if (missions_array == null) { return; }
        // Sorting by GameObject name fixes each mission's index, the order missions are offered
        // in, and the bit each prerequisite's completion is saved under. Renaming or adding a
        // mission can therefore move saved prerequisite state onto a different mission.
        Array.Sort(missions_array, delegate(Mission a, Mission b) { return a.name.CompareTo(b.name); });
    }

    // should_bring_up_mission_screen is true if missions are starting from the beginning, false if starting in the middle(e.g.
    // when resuming a mission after an interrupt
    public void start(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        // Nothing starts when there is no current mission or it is already at full progress.
        if (m_current_mission && m_current_mission.get_progress() < 1.0f)
        { 
            if (m_current_mission.can_pop_up_outside_of_game())
            {
                start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
            }
            else
            {
                // Game is currently playing, so we should wait for the game to go back to the main hud before displaying the mission screen
                StartCoroutine(bring_up_mission_screen_when_in_main_panel(restart, is_interrupting_mission, should_bring_up_mission_screen));
            }
        }
    }
    private void start_and_display_new_mission_if_applicable(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        // The handler is registered after start, and the forced call below refreshes the HUD and
        // screens even if start raises no change.
        m_current_mission.start(restart);
        if (should_bring_up_mission_screen)
        {
            bring_up_mission_screen();
        }
        
        m_current_mission.register_state_change_handler(handle_mission_change);
        handle_mission_change(m_current_mission, is_interrupting_mission);
    }
    
    public void check_prereqs()
    {
        // Starts at m_first_prerequisite_index, so earlier prerequisites are not offered again.
        // The current mission is skipped so it never interrupts itself.
        for (int i = m_first_prerequisite_index; i < m_prerequisite_missions.Length; ++i)
        {
            if (m_prerequisite_missions[i] != m_current_mission && 
                !m_prerequisite_missions[i].is_mission_complete() && 
                m_prerequisite_missions[i].meets_prerequisites())
            {
                interrupt_mission(m_prerequisite_missions[i]);
            }
        }
    }
    
    private IEnumerator check_prereqs_coroutine()
    {
        // The first check comes only after a full interval. The loop ends once this GameObject is
        // destroyed.
        while (gameObject)
        {
            yield return new WaitForSeconds(m_time_between_prereq_checks);
            check_prereqs();
        }
    }
    
    private IEnumerator bring_up_mission_screen_when_in_main_panel(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen)
    {
        GameUIManager gui_mgr = GameUIManager.get_instance();
        if (gui_mgr)
        {
            yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());
        }
        
        start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
    }

    public void resume_mission()
    {
        m_current_mission = m_paused_mission;
        set_mission_bar_values(m_current_mission.get_progress());
        m_paused_mission = null;
    }
    
    public Mission get_current_mission()
    {
        return m_current_mission;
    }
    
    public void refresh_mission_hud(bool should_animate)
    {
        if (m_current_mission)
        {
            MissionHUD hud = GameUIManager.get_instance().get_mission_hud();
            if (hud)
            {
                hud.set_text(m_current_mission.get_short_description(), m_current_mission.get_progress_text(), should_animate);
            }
        }
    }
    
    public void refresh_mission_info_screen()
    {
        if (m_current_mission)
        {
            MissionInfoScreen info_screen = GameUIManager.get_instance().get_mission_info_screen();
            if (info_screen)
            {
                info_screen.set_text(m_current_mission.get_description(), m_current_mission.get_progress_text());
                info_screen.set_reward(m_current_mission.get_reward());
            }
        }
    }
    
    // Interrupts the current mission to bring up a new or paused mission
    // When the player finishes the current mission, the paused mission
    // will be brought back up
    private void interrupt_mission(Mission mission)
    {
        // Bits are looked up by prerequisite index, so a prerequisite finished earlier in this
        // scene does not interrupt again.
        if (m_prerequisite_completion_status.get_index(mission.get_prerequisite_mission_index()))
        {
            // if this prerequisite mission has already been completed, it does not need to be completed
            return;
        }

        // While the current mission cannot be interrupted or its completion screen is pending, the
        // prerequisite waits in the queue. start_next_mission takes queued missions ahead of the
        // paused one.
        if (!m_current_mission.is_not_interruptable() && !m_waiting_for_complete_screen_to_finish)
        {
            MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_MISSION_INTERRUPTED);

            m_paused_mission = m_current_mission;
            m_paused_mission.unregister_state_change_handler(handle_mission_change);
            m_paused_mission.pause();

            // The interrupting mission takes over the paused mission's index in place of the -1 it
            // got in init.
            mission.init(m_current_mission.get_index());
            m_current_mission = mission;
            showArrow(false);

            // No restart, animate the HUD as an interruption, and no info screen.
            start(false, true, false);
        }
        else if (!m_queued_missions.Contains(mission))
        {
            m_queued_missions.Enqueue(mission);
        }
    }
    
    public IEnumerator bring_up_mission_complete_screen(Mission next_mission)
    {
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager)
        {
            // Must wait until game is done to actually bring up the mission complete screen
            yield return StartCoroutine(game_ui_manager.wait_until_main_panel_is_active_and_no_arrow_menus());

            MissionCompleteScreen screen = game_ui_manager.get_mission_complete_screen();
            if (screen && m_current_mission)
            {
                screen.bring_in(m_current_mission.get_reward(), next_mission);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to bring in mission complete screen but got invalid reference");
            }
        }
    }
    
    public void bring_up_mission_screen()
    {
        GameUIManager gui_mgr = GameUIManager.get_instance();
        if (gui_mgr)
        {
            MissionInfoScreen info_screen = gui_mgr.get_mission_info_screen();
            if (info_screen)
            {
                info_screen.bring_in();
            }
            else
            {
                Debug.LogWarning("Mission manager tried to bring in mission info screen but got invalid reference");
            }
        }
        else
        {
            Debug.LogWarning("Mission manager tried to bring in mission complete screen but got invalid reference");
        }
    }

    // Finishes the mission complete screen, usually called from pressing okay, then start the next mission(and gives rewards)
    public void handle_mission_complete_screen_resume()
    {
        // Cleared first because the next mission's start ends in handle_mission_change, which
        // returns early while this flag is set.
        m_waiting_for_complete_screen_to_finish = false;

        Mission mission = m_current_mission;
        if (mission)
        {
            if (mission.is_prerequisite_mission())
            {
                set_prerequisite_mission_complete(mission.get_prerequisite_mission_index());
            }
            
            mission.end();
            mission.unregister_state_change_handler(handle_mission_change);    // don't need this if we're destroying it
        }
        
        start_next_mission();
        
        if (mission)
        {
            mission.give_reward();			// must to give rewards after we start the next mission so rewards are up to date
        }
    }
    
    private void start_next_mission()
    {
        // Priority is queued prerequisites, then the paused mission, then the first not-started
        // global mission, then the first not-started normal one.
        if (m_queued_missions.Count > 0)
        {
            // The dequeued mission reuses the finished mission's index.
            int previousIndex = m_current_mission.get_index();
            m_current_mission = m_queued_missions.Dequeue();
            m_current_mission.init(previousIndex);
            set_mission_bar_values(0.0f);
            start(false, true, false);
        }
        else if (m_paused_mission)
        {
            resume_mission();
            // The paused mission is started with restart true and without the interruption
            // animation.
            start(true, false, false);
        }
        else
        {
            // Try global missions first
            m_current_mission = find_first_not_started_mission_in_array(m_global_missions);
            if (m_current_mission == null)
            {
                m_current_mission = find_first_not_started_mission_in_array(m_missions);
            }
            if (m_current_mission)
            {
                set_mission_bar_values(0.0f);
                start(false, false, false);
            }
        }
    }
    
    private Mission find_first_not_started_mission_in_array(Mission[] missions)
    {
        if (missions != null)
        {
            foreach (Mission mission in missions)
            {
                if (mission && mission.get_status() == Mission.MissionStatus.NOT_STARTED)
                {
                    return mission;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Must follow the same order as start_next_mission, so the complete screen names the mission
    /// that actually comes next.
    /// </summary>
    private Mission peek_next_mission()
    {
        if (m_queued_missions.Count > 0)
        {
            return m_queued_missions.Peek();
        }
        else if (m_paused_mission)
        {
            return m_paused_mission;
        }
        else
        {
            // Try global missions first
            Mission global_mission = find_first_not_started_mission_in_array(m_global_missions);
            if (global_mission != null)
            {
                return global_mission;
            }
            return find_first_not_started_mission_in_array(m_missions);
        }
    }
    
    private void set_mission_bar_values(float bar_value)
    {
        GameUIManager gui_mgr = GameUIManager.get_instance();
        if (gui_mgr)
        {
            MissionInfoScreen info_screen = gui_mgr.get_mission_info_screen();
            if (info_screen)
            {
                info_screen.reset_bar(bar_value);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to reset mission info screen bar but got invalid reference");
            }
            
            MissionHUD hud = gui_mgr.get_mission_hud();
            if (hud)
            {
                hud.reset_bar(bar_value);
            }
            else
            {
                Debug.LogWarning("Mission manager tried to reset mission HUD bar but got invalid reference");
            }
        }
    }
    
    private IEnumerator bring_up_mission_complete_screen_after_seconds_coroutine(Mission next_mission, float wait_time)
    {
        yield return new WaitForSeconds(wait_time);
        StartCoroutine(bring_up_mission_complete_screen(next_mission));
    }
    
    private void handle_mission_change(Mission mission)
    {
        handle_mission_change(mission, false);
    }
    public void handle_mission_change(Mission mission, bool is_interrupting_mission)
    {
        if (m_waiting_for_complete_screen_to_finish) { return; }     // ignore any changes to mission while the mission halfway reward is popped up
        
        if (mission != m_current_mission)
        {
            Debug.LogWarning("mission mismatch: current mission is " + m_current_mission.name + " but mission changed is " + mission.name);
        }

        refresh_mission_hud(is_interrupting_mission);
        refresh_mission_info_screen();

        if (m_current_mission.get_progress() >= 1.0f)
        {
            showArrow(true);
            if (m_current_mission != null)
            {
                // The index only advances when the finished mission is the first outstanding
                // prerequisite; the loop then skips any that were also completed.
                if (m_current_mission.is_prerequisite_mission_with_index(m_first_prerequisite_index))
                {
                    // if the mission we completed is the current pre-requisite mission, advance to the
                    // next pre-requisite
                    while (m_first_prerequisite_index < m_prerequisite_missions.Length)
                    {
                        if (!m_prerequisite_missions[m_first_prerequisite_index].is_mission_complete())
                        {
                            break;
                        }
                        ++m_first_prerequisite_index;
                    }
                }
                
                m_waiting_for_complete_screen_to_finish = true;     // so nothing else can change the mission until the reward screen is brought into view

                float wait_time = m_current_mission.get_wait_to_pop_up_next_after_finished();
                if (wait_time > 0.0f)
                {
                    // peek_next_mission is evaluated now, so even with a wait the screen names the
                    // mission that was next at completion time.
                    StartCoroutine(bring_up_mission_complete_screen_after_seconds_coroutine(peek_next_mission(), wait_time));
                }
                else
                {
                    StartCoroutine(bring_up_mission_complete_screen(peek_next_mission()));
                }
            }
            else
            {
                Debug.LogWarning("attempted to handle change on nonexistent current mission");
            }
            
        }
    }
    
    private void set_prerequisite_mission_complete(int index)
    {
        m_prerequisite_completion_status.set_index(index, true);
    }
    
    private Mission get_mission_with_identifier_in_array(Mission[] missions, int id)
    {
        if (missions != null)
        {
            foreach (Mission mission in missions)
            {
                if (mission && mission.get_mission_identifier() == id)
                {
                    return mission;
                }
            }
        }
        return null;   
    }

    public void save_instance_data(int scene)
    {
        // Finishing the pending completion first records the prerequisite bit, ends the mission,
        // starts the next one and grants the reward. The save then holds the next mission rather
        // than one still waiting on the OK button.
        if (m_waiting_for_complete_screen_to_finish)
        {
            handle_mission_complete_screen_resume();
        }
        
        uint128 global_completion_status = new uint128();
        uint128 normal_completion_status = new uint128();

        if (m_global_missions != null)
        {
            foreach (Mission mission in m_global_missions)
            {
                if (mission && mission.is_mission_complete())
                {
                    int mission_identifier = mission.get_mission_identifier();
                    if (MathHelper.within(mission_identifier, 0, 128))
                    {
                        global_completion_status.set_index(mission_identifier, true);
                    }
                    else 
                    {
                        Debug.LogWarning("completion state of mission " + mission.name + " cannot be saved because its ID (" + mission_identifier + ") is out of bounds.");
                    }
                }
            }
        }
        
        foreach (Mission mission in m_missions)
        {
            if (mission && mission.is_mission_complete())
            {
                int mission_identifier = mission.get_mission_identifier();
                if (MathHelper.within(mission_identifier, 0, 128))
                {
                    normal_completion_status.set_index(mission_identifier, true);
                }
                else
                {
                    Debug.LogWarning("completion state of mission " + mission.name + " cannot be saved because its ID (" + mission_identifier + ") is out of bounds.");
                }
            }
        }
        
        if (m_current_mission)
        {
            int global_mission_id = -1;
            int normal_mission_id = -1;

            // With a paused mission, the paused one goes into the normal slot and the current one
            // is global or a prerequisite. Load rebuilds the pair from these keys.
            if (m_paused_mission)
            {
                normal_mission_id = m_paused_mission.get_mission_identifier();
                m_paused_mission.save_instance_data(scene);
            }
            if (m_current_mission.is_global_mission())
            {
                global_mission_id = m_current_mission.get_mission_identifier();
            }
            else if (!m_paused_mission)
            {
                normal_mission_id = m_current_mission.get_mission_identifier();
            }
            
            // The global id key is shared by every scene, while the other keys are per scene.
            PlayerPrefs.SetInt("MissionManager::global_mission_id", global_mission_id);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", normal_mission_id);
            // Load reads -1 here as no prerequisite in play; any other value indexes the sorted
            // prerequisite array.
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", m_current_mission.get_prerequisite_mission_index());
            m_current_mission.save_instance_data(scene);
        }
        else    // save as invalid if no mission
        {
            PlayerPrefs.SetInt("MissionManager::global_mission_id", -1);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", -1);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);
        }
        
        for (int i = 0; i < 4; ++i)
        {
            // The casts keep the bits: a word with its top bit set is stored as a negative int,
            // and the (uint) cast on load gives the same word back. The four words together hold
            // the 128 flags.
            PlayerPrefs.SetInt("MissionManager::global_completion_status_" + i, (int)global_completion_status.value_array[i]);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::normal_completion_status_" + i, (int)normal_completion_status.value_array[i]);
            PlayerPrefs.SetInt("MissionManager::scene_" + scene + "::prereq_completion_status_" + i, (int)m_prerequisite_completion_status.value_array[i]);
        }
    }
    
    public void load_instance_data(int scene)
    {
        m_loaded_instance_data_version = PlayerPrefs.GetInt("MissionManager::INSTANCE_DATA_VERSION", 0);

        int global_mission_id = PlayerPrefs.GetInt("MissionManager::global_mission_id", 0);
        // For saves made before normal_mission_id existed, the fallback is the old current id plus
        // its 0/1 completion flag. For example, current_mission 3 with complete 1 gives 4. With
        // neither key it gives -1, the same value save writes for no mission.
        int normal_mission_id = PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::normal_mission_id", 
            // backwards compatibility code
            PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::current_mission", -1) + PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::current_mission_complete", 0));
            
        // Version 0 saves only stored a position, so every normal mission with a lower identifier
        // is taken as complete. For example, normal_mission_id 4 marks ids 0 to 3.
        if (m_loaded_instance_data_version == 0)
        {
            // backwards compatibility code - mission was already complete which is why it had instance data to load.
            foreach (Mission mission in m_missions)
            {
                if (mission && mission.get_mission_identifier() < normal_mission_id)
                {
                    mission.set_status(Mission.MissionStatus.COMPLETE);
                }
            }
        }
        
        int prerequisite_mission = PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);
        
        uint128 global_completion_status = new uint128();
        uint128 normal_completion_status = new uint128();
        
        for (int i = 0; i < 4; ++i)
        {
            global_completion_status.value_array[i] = (uint)PlayerPrefs.GetInt("MissionManager::global_completion_status_" + i, 0);
            normal_completion_status.value_array[i] = (uint)PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::normal_completion_status_" + i, 0);
            // This is read into the member rather than a local, because interrupt_mission checks
            // it to skip prerequisites that are already done.
            m_prerequisite_completion_status.value_array[i] = (uint)PlayerPrefs.GetInt("MissionManager::scene_" + scene + "::prereq_completion_status_" + i, 0);
        }
        
        // Completion bits can only set COMPLETE; a cleared bit leaves the status from the
        // version-0 step or the scene unchanged.
        if (m_global_missions != null)
        {
            foreach (Mission mission in m_global_missions)
            {
                if (mission)
                {
                    int mission_identifier = mission.get_mission_identifier();
                    if (MathHelper.within(mission_identifier, 0, 128))
                    {
                        if (global_completion_status.get_index(mission_identifier))
                        {
                            mission.set_status(Mission.MissionStatus.COMPLETE);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("completion state of mission " + mission.name + " cannot be loaded because its ID (" + mission_identifier + ") is out of bounds.");
                    }
                }
            }
        }

        foreach (Mission mission in m_missions)
        {
            if (mission)
            {
                int mission_identifier = mission.get_mission_identifier();
                if (MathHelper.within(mission_identifier, 0, 128))
                {
                    if (normal_completion_status.get_index(mission_identifier))
                    {
                        mission.set_status(Mission.MissionStatus.COMPLETE);
                    }
                }
                else
                {
                    Debug.LogWarning("completion state of mission " + mission.name + " cannot be loaded because its ID (" + mission_identifier + ") is out of bounds.");
                }
            }
        }
        
        // Prerequisite bits are keyed by position in the sorted array, not by mission identifier
        // as the global and normal bits are.
        for (int i = 0; i < m_prerequisite_missions.Length; ++i)
        {
            Mission mission = m_prerequisite_missions[i];
            if (mission)
            {
                if (MathHelper.within(i, 0, 128))
                {
                    if (m_prerequisite_completion_status.get_index(i))
                    {
                        mission.set_status(Mission.MissionStatus.COMPLETE);
                    }
                }
                else
                {
                    Debug.LogWarning("completion state of prereq mission " + mission.name + " cannot be loaded because its index (" + i + ") is out of bounds.");
                }
            }
        }
        
        Mission global_mission_to_load = null;
        if (global_mission_id >= 0)
        {
            global_mission_to_load = get_mission_with_identifier_in_array(m_global_missions, global_mission_id);
        }
        
        Mission mission_to_load = get_mission_with_identifier_in_array(m_missions, normal_mission_id);
        if (mission_to_load == null) // try to find the first not completed mission
        {
            mission_to_load = find_first_not_started_mission_in_array(m_missions);
            if (mission_to_load == null)
            {
                Debug.LogWarning("could not obtain a mission to load as current!");
            }
        }
        
        if (prerequisite_mission == -1)     // No pre-requisite mission in play, may be playing global mission
        {
            if (global_mission_to_load == null)
            {
                m_current_mission = mission_to_load;       // current mission is a normal mission
            }
            else
            {
                m_paused_mission = mission_to_load;        // there's a global mission and a paused normal mission
                m_current_mission = global_mission_to_load;
            }
        }
        else
        {             
            // When no normal mission was found, the global one becomes the mission the
            // prerequisite returns to.
            m_paused_mission = mission_to_load == null ? global_mission_to_load : mission_to_load;      // if we have a prerequisite mission, we should have a paused mission
            if (MathHelper.within(prerequisite_mission, 0, m_prerequisite_missions.Length))
            {
                m_current_mission = m_prerequisite_missions[prerequisite_mission];
            }
            else
            {
                Debug.LogError("prerequisite_mission = " + prerequisite_mission + ", m_prerequisite_missions.Length = " + m_prerequisite_missions.Length);
                // With an out-of-range prerequisite index, the saved normal (or global) mission
                // becomes current, and the global one, if any, is paused behind it.
                m_current_mission = m_paused_mission;
                m_paused_mission = global_mission_to_load;
            }
        }
        
        // The paused mission is loaded before the current one so that start_next_mission below can
        // resume it with its saved state.
        if (m_paused_mission)
        {
            m_paused_mission.load_instance_data(scene);
        }
        
        if (m_current_mission)
        {
            m_current_mission.load_instance_data(scene);
            if (m_current_mission.is_mission_complete())   // should happen only in certain edge cases(e.g. when a mission completes then the player loads the instance data between then and seeing the complete screen)
            {
                // This resumes the paused mission or picks the next one without bringing up the
                // complete screen or granting the reward.
                start_next_mission();
            }
        }
        else
        {
            Debug.LogError("ended load with null mission!");
        }
    }
    
    /// <summary>
    /// Requires a current mission, and resume_mission in turn requires a paused mission.
    /// </summary>
    private void version_changed(int from_version, int to_version)
    {
        // This should only make a difference for missions that are in progress at time of upgrade for existing players.
        // New players will not enter this state.
        if (m_current_mission.is_prerequisite_mission() && !m_current_mission.meets_prerequisites())
        {
            resume_mission();
        }
        
        // Load reads this key, so once it is written this upgrade step does not run again.
        PlayerPrefs.SetInt("MissionManager::INSTANCE_DATA_VERSION", to_version);
    }

    #region Tutorial Arrow State

    /// <summary>
    /// With completing true, only arrows flagged show-on-complete appear; with false, only the
    /// others do. A show-on-complete arrow therefore appears only once progress reaches 1.
    /// </summary>
    public void showArrow(bool completing)
    {   
        if (m_current_mission)
        {
            if (completing)
            {
                // Completing always clears the showing flag and stops pulsing, even when no new
                // arrow is shown.
                notShowingTutorial();
            }

            MainSubHUDManager.Arrows arrow = m_current_mission.getTutorialArrow();
            if (arrow != MainSubHUDManager.Arrows.None )  //missions with no arrows have NONE for the enum (default)
            {
                if (completing && m_current_mission.getTutorialArrowShowOnComplete() ||         // if its completing and should show on complete or
                   (!completing && !m_current_mission.getTutorialArrowShowOnComplete()))        // its not completing and shouldnt show on complete
                {
                    m_arrow_tutorial_showing = true;
                    GameUIManager.get_instance().get_main_sub_hud_manager().showMenu(arrow);
                    StartPulsatingTutorialObject();
                }
            }
        }
    }

    public void notShowingTutorial()
    {
        m_arrow_tutorial_showing = false;
        StopPulsatingTutorialObject();
    }

    public bool isShowingTutorial()
    {
        return m_arrow_tutorial_showing;
    }

    #endregion

    #region Pulsating Tutorial

    // Start/Stop the pulsating state after getting the tutorial target object
    private void StartPulsatingTutorialObject()
    {
        GameObject tutorial_target_obj = m_current_mission.getTutorialArrowPulsateObject();
        if (tutorial_target_obj)
        {
            // Stopping by name only works for coroutines started by name, so both calls must keep
            // the string form.
            StopCoroutine("StartPulsatingTutorialObjectCoroutine");
            if (m_pulsating_object)
            {
                // The previous target gets its base scale back before the base scale is captured
                // from the new target.
                m_pulsating_object.transform.localScale = m_pulsating_base_scale;
            }
            m_pulsating_object = tutorial_target_obj;
            m_pulsating_base_scale = tutorial_target_obj.transform.localScale;
            m_pulsating = true;
            StartCoroutine("StartPulsatingTutorialObjectCoroutine");
        }
    }

    private void StopPulsatingTutorialObject()
    {
        // This only clears the flag. The coroutine finishes its current up-and-down cycle before
        // it restores the base scale.
        m_pulsating = false;
    }

    // looping coroutine! changes the scale of the object to a bigger scale and back
    // checks m_pulsating as condition for the loop.
    private IEnumerator StartPulsatingTutorialObjectCoroutine()
    {
        // Each half takes about 0.4 s. With a 0.02 s fixed step, t rises 0.05 per step: about 20
        // steps up to 1.2 times the base scale and 20 back down.
        float scale_over_time_duration = 0.4f;
        GameObject pulsate_object = m_current_mission.getTutorialArrowPulsateObject();

        if (m_pulsating)
        {
            pulsate_object.transform.localScale = m_pulsating_base_scale;

            while (m_pulsating)
            {
                {
                    float t = 0.0f;
                    while (t < 1.0f)        // scale object up to 120% normal size over the scale time
                    {
                        yield return new WaitForFixedUpdate();
                        pulsate_object.transform.localScale = Vector3.Lerp(m_pulsating_base_scale, m_pulsating_base_scale * 1.20f, t);
                        t += Time.fixedDeltaTime / scale_over_time_duration;
                    }
                }
                {
                    float t = 0.0f;
                    while (t < 1.0f)        // scale object back down to normal size over the scale time
                    {
                        yield return new WaitForFixedUpdate();
                        pulsate_object.transform.localScale = Vector3.Lerp(m_pulsating_base_scale * 1.20f, m_pulsating_base_scale, t);
                        t += Time.fixedDeltaTime / scale_over_time_duration;
                    }
                }
            }
            pulsate_object.transform.localScale = m_pulsating_base_scale;     // after we stop pulsating, restore to the org scale

        }
    }

    #endregion

}
