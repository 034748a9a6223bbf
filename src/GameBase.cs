/*
 * Base game controller for a scene, registered once as a static instance in Awake. After init
 * stores the scene number, it works out a consumable regeneration interval in seconds, with
 * per-scene PlayerPrefs values overriding the static defaults. Each update counts that interval
 * down in real time and grants the player one consumable whenever it runs out. It also keeps a
 * persistent launch counter, and check_versioning fires the registered delegates when the saved
 * game version differs from the current one.
 */
using UnityEngine;

public abstract class GameBase : MonoBehaviour
{
	[SerializeField]
	protected string m_game_name = null;

	[SerializeField]
	protected string m_consumable_name = null;

	[SerializeField]
	protected int m_consumable_limit = 40;

	[SerializeField]
	protected int m_consumable_start = 80;

	/// <summary>
	/// The regeneration rate for consumable while playing is calculated from these values.
	/// </summary>
	public enum TimeUnits
	{
		second,
		minute,
		hour,
	}

	/// <summary>
	/// Each default is a count in the matching unit below: 55 seconds online, 15 minutes offline.
	/// </summary>
	private static float s_online_time_per_consumable = 55.0f;

	private static float s_offline_time_per_consumable = 15.0f;

	private static TimeUnits s_online_time_unit = TimeUnits.second;

	private static TimeUnits s_offline_time_unit = TimeUnits.minute;

	protected static float s_version = 1.0f;

	protected Camera m_main_camera;

	protected float m_consumable_timer;

	protected float m_consumable_timer_start_val;

	protected int m_number_of_runs;

	protected int m_scene_number;

	public delegate void UpdateVersionDelegate(float from_version, float to_version);
	protected UpdateVersionDelegate m_update_version_event;

	private static GameBase s_instance;

	/// <summary>
	/// The first instance stays registered; any later one only logs an error and is not stored.
	/// </summary>
	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one GameBase in scene");
		}
	}

	public static GameBase get_instance()
	{
		return s_instance;
	}

	public virtual void init( int scene_number )
	{
		// Set before the rate is computed, because the per-scene PlayerPrefs keys are built from
		// the scene number.
		m_scene_number = scene_number;

		m_consumable_timer_start_val = calulate_online_consumable_rate_in_seconds();
		m_consumable_timer = m_consumable_timer_start_val;

		// Get the number of times this game has been run.
		m_number_of_runs = PlayerPrefs.GetInt("GameBase::number_of_runs", 0);
		// m_number_of_runs keeps the count from before this launch, so it is 0 on the very first
		// run, which is what is_first_run tests.
		PlayerPrefs.SetInt("GameBase::number_of_runs", m_number_of_runs+1);

		m_main_camera = gameObject.GetComponent<Camera>();
	}

	public virtual void update( Player player )
	{
		// Skipped while time is nearly frozen. Dividing by timeScale undoes time scaling: at
		// timeScale 0.5, a 0.02 s real frame reports 0.01 and counts as 0.02.
		if (Time.timeScale >= .01f)
		{
			m_consumable_timer -= Time.deltaTime/Time.timeScale;

			if (m_consumable_timer <= 0.0f)
			{
				// Any overshoot below zero is dropped, so at most one consumable is granted per
				// frame.
				m_consumable_timer = m_consumable_timer_start_val;

				if (player)
				{
					player.increment_current_consumable( 1, true );
				}
			}
		}
	}

	public float calulate_online_consumable_rate_in_seconds()
	{
		return calculate_consumable_rate_in_seconds( get_online_time_per_consumable(), get_online_time_unit() );
	}

	public float calulate_offline_consumable_rate_in_seconds()
	{
		return calculate_consumable_rate_in_seconds( get_offline_time_per_consumable(), get_offline_time_unit() );
	}

	public static float calculate_consumable_rate_in_seconds( float rate, TimeUnits unit )
	{
		// Raises 60 to the unit's ordinal (second 0, minute 1, hour 2): 15 minutes gives 60 × 15 =
		// 900 seconds, and 2 hours gives 3600 × 2 = 7200.
		return Mathf.Pow(60.0f, (int)unit)*rate;
	}

	public float get_online_time_per_consumable()
	{
		return PlayerPrefs.GetFloat("scene_"+get_scene_number()+"::consumable_online_regen_rate", get_default_online_time_per_consumable() );
	}
	
	public static float get_default_online_time_per_consumable()
	{
		return s_online_time_per_consumable;
	}

	public static TimeUnits get_online_time_unit()
	{
		return s_online_time_unit;
	}
	
	public float get_offline_time_per_consumable()
	{
		return PlayerPrefs.GetFloat("scene_"+get_scene_number()+"::consumable_offline_regen_rate", get_default_offline_time_per_consumable() );
	}
	
	public static float get_default_offline_time_per_consumable()
	{
		return s_offline_time_per_consumable;
	}

	public static TimeUnits get_offline_time_unit()
	{
		return s_offline_time_unit;
	}

	public string get_game_name()
	{
		return m_game_name;
	}

	public string get_consumable_name()
	{
		return m_consumable_name;
	}

	public int get_consumable_limit()
	{
		return m_consumable_limit;
	}

	public int get_consumable_start()
	{
		return m_consumable_start;
	}

	public float get_consumable_timer()
	{
		return m_consumable_timer;
	}

	public Camera get_main_camera()
	{
		return m_main_camera;
	}


	public int get_number_of_runs()
	{
		return m_number_of_runs;
	}

	public int get_scene_number()
	{
		return m_scene_number;
	}

	public bool is_first_run()
	{
		return m_number_of_runs == 0;
	}

	public void check_versioning()
	{
		// A missing key reads as 0, so a first launch also counts as a version change and runs
		// update_version.
		float existing_version = PlayerPrefs.GetFloat("game_version", 0.0f);

		if (existing_version != s_version)
		{
			update_version(existing_version, s_version);
			// Saved only after update_version returns, so if it throws, the old version stays
			// stored and the update is retried on the next check.
			PlayerPrefs.SetFloat("game_version", s_version);
		}
	}

	public void register_update_version_delegate( UpdateVersionDelegate callback )
	{
		m_update_version_event += callback;
	}

	protected virtual void update_version( float from_version, float to_version )
	{
		if (m_update_version_event != null)
		{
			m_update_version_event(from_version, to_version);
		}
	}
}
