/*
 * A Unity component that holds one mission's configured text, start supplies and reward, and
 * tracks its status and progress. init joins the description arrays into newline-separated strings
 * and resets the status. start grants supplies unless restarting and marks the mission incomplete,
 * and end marks it complete. Progress changes made through set_progress notify registered
 * handlers. The prerequisite or global index set on a mission decides the PlayerPrefs key prefix
 * under which its progress is saved and loaded.
 */
using UnityEngine;

public class Mission : MonoBehaviour {
	/// <summary>
	/// Handlers receive the mission itself, so one handler can serve several missions.
	/// </summary>
	public delegate void MissionStateChangeHandler(Mission mission);
	public enum MissionStatus {
			NOT_STARTED,
			INCOMPLETE,
			COMPLETE
	};

	/// <summary>
	/// One shape serves both the start supplies and the completion reward, and give_reward applies
	/// every field of it.
	/// </summary>
	[System.Serializable()]
	public class MissionReward {
		[SerializeField()]
		public int m_amount_of_currency = 0;
		[SerializeField()]
		public int m_amount_of_consumables = 0;
		[SerializeField()]
		public float m_amount_of_experience = 0;
		[SerializeField()]
		public int m_amount_of_energy = 0;
		[SerializeField()]
		public ItemBase.ItemType m_spawn_item_type = ItemBase.ItemType.ITEM_NONE;
		/// <summary>
		/// When set, this prefab is spawned in place of a random item of m_spawn_item_type.
		/// </summary>
		[SerializeField()]
		public ItemBase m_specific_item_to_spawn = null;
	}

	[SerializeField()]
	int m_mission_id;
	[SerializeField()]
	string[] m_short_description;
	[SerializeField()]
	string[] m_description;
	[SerializeField()]
	MissionReward m_start_supplies;
	[SerializeField()]
	MissionReward m_reward;
	[SerializeField()]
	bool m_not_interruptable = false;
	[SerializeField()]
	bool m_can_pop_up_outside_of_game = false;
	[SerializeField()]
	float m_wait_to_pop_up_next_after_finished = 0f;
	[SerializeField()]
	MainSubHUDManager.Arrows m_arrow_tutorial_to_show = MainSubHUDManager.Arrows.None;
	[SerializeField()]
	bool m_arrow_tutorial_show_on_complete = false;
	[SerializeField()]
	GameObject m_arrow_tutorial_pulsate_object = default;

	event MissionStateChangeHandler m_state_change_handler;

	/// <summary>
	/// -1 marks an unassigned index, and is_prerequisite_mission and is_global_mission test for
	/// values of 0 or more.
	/// </summary>
	int m_index = -1;
	int m_global_index = -1;
	int m_prerequisite_mission_index = -1;

	/// <summary>
	/// These stay null until init runs, and the description getters use null to detect an
	/// uninitialized mission.
	/// </summary>
	string m_built_short_description = null;
	string m_built_description = null;
	float m_progress = 0f;
	MissionStatus m_mission_status = MissionStatus.NOT_STARTED;

	PrerequisiteBase [] m_prerequisites = null;


	// For the loops to build the over all short and long descriptions,
	// it is divided up so it is easier to edit the mission prefabs.
	// The descriptions iterates through arrays and adds each item
	// in its own line. Allows for multiple descriptions for each mission.
	public virtual void init(int index) {
		m_index = index;

		m_built_short_description = string.Empty;
		m_built_description = string.Empty;

		m_mission_status = MissionStatus.NOT_STARTED;
		// For example, {"Collect", "Return"} becomes "Collect\nReturn". An empty array gives an
		// empty string rather than null, so the getters still count the mission as initialized.
		for (int i = 0; i < m_short_description.Length; i++) {
			m_built_short_description += i == 0 ? m_short_description[i] : ("\n" + m_short_description[i]);
		}
		for (int i = 0; i < m_description.Length; i++) {
			m_built_description += i == 0 ? m_description[i] : ("\n" + m_description[i]);
		}
	}

	public virtual void start(bool restart) {
		// A restart skips the start supplies so they are not granted twice, but the status is
		// still set to INCOMPLETE.
		if (!restart) {
			give_reward(m_start_supplies);
		}
		m_mission_status = MissionStatus.INCOMPLETE;
	}

	public virtual void pause() {
	}

	public virtual void end() {
		// pause is empty here, so calling it first lets a derived override stop its tracking
		// before the status flips to COMPLETE.
		pause();
		m_mission_status = MissionStatus.COMPLETE;
	}

	public bool is_mission_complete() { return m_mission_status == MissionStatus.COMPLETE; }

	public void set_prerequisite_mission_index(int prereq_index) {
		// The index is recorded only when at least one PrerequisiteBase exists on this object or
		// its children. With none, the mission stays a non-prerequisite mission.
		m_prerequisites = gameObject.GetComponentsInChildren<PrerequisiteBase>();
		if (m_prerequisites.Length > 0) {
			m_prerequisite_mission_index = prereq_index;
		}
	}

	public int get_prerequisite_mission_index() { return m_prerequisite_mission_index; }

	public void set_global_mission_index(int global_index) {
		m_global_index = global_index;
	}

	public int get_global_mission_index() { return m_global_index; }

	public MissionStatus get_status() { return m_mission_status; }
	public void set_status(MissionStatus mission_status) { m_mission_status = mission_status; }

	public void give_reward() {
		give_reward(m_reward);
	}

	private void give_reward(MissionReward reward) {
		Player player = Player.get_instance();

		// A refused currency change is only logged, and the remaining reward parts are still
		// granted.
		if (!player.change_current_bonus_currency(reward.m_amount_of_currency, false, false)) {
			Debug.LogWarning("Mission reward for " + gameObject.name + " changed currency invalidly");
		}
		player.increment_current_consumable(reward.m_amount_of_consumables, false);
		player.gain_xp(reward.m_amount_of_experience, false);
        // Energy is granted only for positive amounts, and only when a BonusManager instance
        // exists.
        if(reward.m_amount_of_energy > 0){
            BonusManager bonus_manager = BonusManager.get_instance();
            if(bonus_manager){
                bonus_manager.increment_mana(reward.m_amount_of_energy);
            }
        }
		Spawner spawner = Spawner.get_instance();
		// An item spawn is attempted whenever a Spawner exists, even when the reward leaves the
		// default ITEM_NONE type.
		if (spawner != null) {
			if (reward.m_specific_item_to_spawn) {
				spawner.spawn_from_prefab(reward.m_specific_item_to_spawn);
			} else {
				spawner.spawn_random_item_of_type(reward.m_spawn_item_type);
			}
		}
	}

	public void register_state_change_handler(MissionStateChangeHandler cb) { m_state_change_handler += cb; }
	public void unregister_state_change_handler(MissionStateChangeHandler cb) { m_state_change_handler -= cb; }
	public MissionReward get_reward() { return m_reward; }

	public virtual string get_short_description() {
		if (m_built_short_description == null) {
			Debug.LogError("Mission " + gameObject.name + " uninitialized!");
			return string.Empty;
		}

		return m_built_short_description;
	}

	public string get_description() {
		if (m_built_description == null) {
			Debug.LogError("Mission " + gameObject.name + " uninitialized!");
			return string.Empty;
		}

		return m_built_description;
	}

	public bool is_prerequisite_mission() { return m_prerequisite_mission_index >= 0; }
	public bool is_global_mission() { return m_global_index >= 0; }

	public bool is_prerequisite_mission_with_index(int index) {
		return (m_prerequisite_mission_index == index);
	}

	// Virtual so we can change the default behavior in derived classes
	public virtual bool meets_prerequisites() {
		// Non-prerequisite missions return false. For prerequisite missions, m_prerequisites is
		// non-empty because the index is set only then, and every entry must report true.
		if (is_prerequisite_mission()) {
			bool prereqs_met = true;
			foreach(PrerequisiteBase prereq in m_prerequisites) {
				if (!prereq.meets_requirement()) {
					prereqs_met = false;
					break;
				}
			}
			return prereqs_met;
		}
		return false;
	}

	public void set_index(int index) { m_index = index; }
	public int get_index() { return m_index; }
	public int get_mission_identifier() { return m_mission_id; }

	public float get_progress() { return m_progress; }

	public bool is_not_interruptable() { return m_not_interruptable; }
	public bool can_pop_up_outside_of_game() { return m_can_pop_up_outside_of_game; }
	public float get_wait_to_pop_up_next_after_finished() { return m_wait_to_pop_up_next_after_finished; }

	public void set_progress(float progress) {
		m_progress = progress;

		// Handlers fire on every call, even when the value is unchanged.
		call_state_change_handler();
	}

	protected void call_state_change_handler() {
		if (m_state_change_handler != null) {
			m_state_change_handler(this);
		}
	}

	public virtual string get_progress_text() {
		// For example, 0.25 gives "25%". The float is not rounded, so values like 1/3 print many
		// digits.
		return (m_progress * 100f) + "%";
	}

	protected bool is_normal_mission() {
		return !is_prerequisite_mission() && !is_global_mission();
	}

	protected string make_player_prefs_prefix(int scene) {
		// The prerequisite check comes first, so a mission holding both indices uses the
		// prerequisite prefix. In scene 3, a normal mission saves under
		// "Mission::scene_3::current_progress", while global missions ignore the scene.
		if (is_prerequisite_mission()) {
			return "Mission::scene_" + scene + "::prerequisite_";
		} else if (is_global_mission()) {
			return "Mission::global_";
		}
		return "Mission::scene_" + scene + "::current_";
	}

	public virtual void save_instance_data(int scene) {
		string prefix = make_player_prefs_prefix(scene);

		PlayerPrefs.SetFloat(prefix + "progress", m_progress);
	}

	public virtual void load_instance_data(int scene) {
		string prefix = make_player_prefs_prefix(scene);

		// When no key is stored, the current progress is kept, and no state-change handler is
		// called.
		m_progress = PlayerPrefs.GetFloat(prefix + "progress", m_progress);
	}


	/// <summary>
	/// These getters return the inspector-configured tutorial arrow settings unchanged.
	/// </summary>
	public MainSubHUDManager.Arrows getTutorialArrow() {
		return m_arrow_tutorial_to_show;
	}
	
	public bool getTutorialArrowShowOnComplete() {
		return m_arrow_tutorial_show_on_complete;
	}
	
	public GameObject getTutorialArrowPulsateObject() {
		return m_arrow_tutorial_pulsate_object;
	}
}
