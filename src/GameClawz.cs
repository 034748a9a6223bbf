/*
 * Runs a claw-machine scene on top of GameBase. init wires in the spawner, claw manager and
 * joystick and prepares per-camera shake state. post_init then builds a cumulative coin-chance
 * table and ties the how-to-move hint to panel changes. Each frame, update remaps joystick input
 * for the current camera angle, advances the hint, refills the bin after enough collected items,
 * rolls for puzzle pieces, counts in-game time only while the main panel shows, and moves shaking
 * cameras. Camera turns and bin refills run as coroutines, and a lock keeps a second turn from
 * starting while one is running.
 */
using UnityEngine;
using System.Collections;

public class GameClawz : GameBase
{
	public enum CameraState
	{
		NORMAL		= 0,
		LEFT		= 1,
		RIGHT		= 2,
		TOP			= 3,
	}

	[System.Serializable]
	public class ItemWeightDefinitions
	{
		public float very_light_weight	= 0.1f;

		public float light_weight		= 0.25f;

		public float medium_weight		= 0.50f;

		public float heavy_weight		= 0.75f;

		public float very_heavy_weight	= 1.00f;
	}

	/// <summary>
	/// The number of collected items after which the bin is filled again.
	/// </summary>
	[SerializeField]
	private int m_prize_grabs_between_fill_worlds		= 5;

	/// <summary>
	/// The time between calls to create_random_object, which places spawned items in the bin.
	/// </summary>
	[SerializeField]
	private float m_fill_time_delta	= 0.25f;

	[SerializeField]
	protected ItemWeightDefinitions m_item_weight_definitions;

	[SerializeField]
	private JoystickManager m_joystick_manager																											= null;

	[SerializeField]
	private Camera[] m_cameras																															= null;

	[SerializeField]
	private GameObject m_camera_rotation_point																											= null;

	[SerializeField]
	private GameObject[] m_camera_rotation_objects_to_hide																								= null;

	[SerializeField]
	private ForceDeactivate m_camera_rotation_left_object																								= null;

	[SerializeField]
	private ForceDeactivate m_camera_rotation_right_object																								= null;

	[SerializeField]
	private ForceDeactivate m_camera_rotation_left_text_object																							= null;

	[SerializeField]
	private ForceDeactivate m_camera_rotation_right_text_object																							= null;

	[SerializeField]
	private PackedSprite m_how_to_move_animation;

	[SerializeField]
	private Transform m_how_to_move_grab_transform;

	[SerializeField]
	private Transform m_prize_box_transform								= null;

	[SerializeField]
	private float m_shake_half_life		= 1.0f;

	[SerializeField]
	private float m_shake_period		= 0.1f;

	[SerializeField]
	private ItemBase[] m_list_of_prizes_to_spawn;

	/// <summary>
	/// Seconds of scaled game time between puzzle-piece rolls.
	/// </summary>
	[SerializeField]
	private float m_time_between_puzzle_spawn_checks													= 300.0f;

	[SerializeField]
	private int m_percent_chance_to_spawn_puzzle_piece													= 20;

	[SerializeField]
	private int m_number_of_undroppable_grabs															= 20;

	/// <summary>
	/// Position in m_list_of_prizes_to_spawn; listed prizes are spawned in order before random
	/// ones, and the position is saved per scene.
	/// </summary>
	private int m_current_index_of_prize_to_spawn;

	private float m_puzzle_spawn_timer																									= 0.0f;

	/// <summary>
	/// After post_init, m_coin_spawn_percentages holds running totals aligned with these values, so
	/// its last entry is the sum of all chances.
	/// </summary>
	private int[] m_coin_values																											= null;

	private int[] m_coin_spawn_percentages																								= null;

	private float[] m_item_weights																										= null;

	private Spawner m_spawner																											= null;

	private Vector3[] m_cached_camera_positions																							= null;

	private Vector3[] m_camera_shake_targets																							= null;

	private Vector3[] m_camera_shake_velocity																							= null;

	private bool[] m_camera_is_shaking																									= null;

	private float[] m_shake_magnitude																									= null;

	/// <summary>
	/// Per-second decay factor for shake magnitude, recomputed in init from m_shake_half_life.
	/// </summary>
	private float m_shake_exp_base																										= 0.5f;

	private float[] m_shake_start_time																									= null;

	private const float SHAKE_EPSILON																									= 0.001f;

	private PrizeClawManager m_prize_claw_manager																						= null;

	private int m_fill_world_prize_count																								= 0;

	/// <summary>
	/// Advances only while the main panel is active, so it works as a pausable clock for
	/// wait_for_in_game_seconds.
	/// </summary>
	private float m_in_game_time																										= 0.0f;

	private float m_in_game_delta_time																									= 0.0f;

	private bool m_rotating_camera																										= false;

	private bool m_pulsatingRotateArrowsForTutorial														= false;

	private CameraState m_camera_target_state																							= CameraState.NORMAL;

	/// <summary>
	/// Set while a rotation runs or after disable_rotate_camera; rotate_camera refuses to start
	/// while it is set.
	/// </summary>
	private bool m_rotate_camera_lock																									= false;

	private bool m_fill_world_coroutine_running																							= false;

	/// <summary>
	/// Count of finished refills; 0 on a first run marks the very first fill.
	/// </summary>
	private int m_number_of_fills																										= 0;

	private bool m_spawning_paused																										= false;

	public GameClawz()
	{
	}

	public void init( int scene_number, Spawner spawner, Player player, PrizeClawManager prize_claw_manager, JoystickManager joystick_manager )
	{
		base.init(scene_number);

		m_joystick_manager = joystick_manager;

		m_prize_claw_manager = prize_claw_manager;

		m_spawner = spawner;

		// Index order matches the definitions, from very light to very heavy.
		m_item_weights = new float[5];
		m_item_weights[0] = m_item_weight_definitions.very_light_weight;
		m_item_weights[1] = m_item_weight_definitions.light_weight;
		m_item_weights[2] = m_item_weight_definitions.medium_weight;
		m_item_weights[3] = m_item_weight_definitions.heavy_weight;
		m_item_weights[4] = m_item_weight_definitions.very_heavy_weight;

		if (m_prize_claw_manager)
		{
			m_prize_claw_manager.init_item_weights(m_item_weights);
			m_prize_claw_manager.set_number_of_undroppable_grabs(m_number_of_undroppable_grabs);
		}
		
		if (m_cameras != null)
		{
			m_cached_camera_positions = new Vector3[m_cameras.Length];
			m_camera_shake_targets = new Vector3[m_cameras.Length];
			m_camera_shake_velocity = new Vector3[m_cameras.Length];
			m_camera_is_shaking = new bool[m_cameras.Length];
			m_shake_magnitude = new float[m_cameras.Length];
			m_shake_start_time = new float[m_cameras.Length];

			// With a half-life of 1 s the base is 0.5, so magnitude halves every second; with 2 s
			// it is about 0.707 and halves every 2 s.
			m_shake_exp_base = Mathf.Pow( 0.5f, 1.0f / m_shake_half_life );

			// Entries are indexed like m_cameras; a missing camera keeps its zeroed defaults and
			// is only reported.
			for (int i = 0; i < m_cameras.Length; i++)
			{
				if (m_cameras[i])
				{
					m_cached_camera_positions[i] = m_cameras[i].transform.position;
					m_camera_shake_targets[i] = m_cameras[i].transform.position;

					m_camera_shake_velocity[i] = Vector3.zero;

					m_camera_is_shaking[i] = false;

					m_shake_magnitude[i] = 0.0f;

					m_shake_start_time[i] = 0.0f;
				}
				else
				{
					Debug.LogError("Camera "+i+" not set up correctly in GameClawz");
				}
			}
		}
		else
		{
			Debug.LogError("Cameras not set up correctly in GameClawz");
		}

		if (m_camera_rotation_point)
		{
			// Parents this object under the rotation pivot, so turning the pivot in rotate_camera
			// also turns this camera.
			transform.parent = m_camera_rotation_point.transform;
		}

		do_how_to_animation_activate();

		// First arrow pulse comes after 5 s, then one every 60 s; the tutorial methods cancel and
		// restore this same schedule.
		InvokeRepeating("pulse_view_arrows", 5.0f, 60.0f);
	}

	public void post_init( Spawner spawner )
	{
		if (spawner)
		{
			ItemBase[] coins = spawner.get_coin_array();
			m_coin_values = new int[coins.Length];
			m_coin_spawn_percentages = new int[coins.Length];

			// Running sum of chances: coin chances 50, 30, 20 become 50, 80, 100.
			for (int i = 0; i < coins.Length; i++)
			{
				m_coin_values[i] = coins[i].get_item_identifier();
				m_coin_spawn_percentages[i] = coins[i].get_percent_chance();
				
				if (i > 0)
				{
					m_coin_spawn_percentages[i] += m_coin_spawn_percentages[i-1];
				}
			}
		}

		GameUIManager game_ui_mgr = GameUIManager.get_instance();

		if (game_ui_mgr)
		{
			// The hint is shown on the main panel and hidden when the help, prize or shop panel
			// opens.
			game_ui_mgr.register_panel_change_delegate( new GameUIManager.PanelChangeDelegate(do_how_to_animation_activate), GameUIManager.PanelChange.PANEL_MAIN );
			game_ui_mgr.register_panel_change_delegate( new GameUIManager.PanelChangeDelegate(do_how_to_animation_deactivate), GameUIManager.PanelChange.PANEL_HELP );
			game_ui_mgr.register_panel_change_delegate( new GameUIManager.PanelChangeDelegate(do_how_to_animation_deactivate), GameUIManager.PanelChange.PANEL_PRIZE );
			game_ui_mgr.register_panel_change_delegate( new GameUIManager.PanelChangeDelegate(do_how_to_animation_deactivate), GameUIManager.PanelChange.PANEL_SHOP );
		}
	}

	private void do_how_to_animation_activate()
	{
		// Shown only until the first grab this game, starting with the swipe children visible and
		// the tap children hidden.
		if (m_prize_claw_manager.has_grabbed_this_game() == false)
		{
			m_how_to_move_animation.gameObject.active = true;

			if (m_how_to_move_animation && m_how_to_move_animation.gameObject.active)
			{
				foreach (Transform curr in m_how_to_move_animation.transform)
				{
					if (curr.name.ToLowerInvariant().Contains("tap"))
					{
						curr.gameObject.active = false;
					}
					else if (curr.name.ToLowerInvariant().Contains("swipe"))
					{
						curr.gameObject.active = true;
					}
				}
			}

			m_how_to_move_animation.gameObject.animation.Play();
		}
	}

	private void do_how_to_animation_deactivate()
	{
		m_how_to_move_animation.gameObject.SetActiveRecursively(false);

		m_how_to_move_animation.StopAnim();
	}

	public void update( Player player, PuzzleManager puzzle_manager, CollectionSetManager collection_set_manager, GameUIManager game_ui_mgr )
	{
		// Stays true when no UI manager is passed.
		bool active = true;

		base.update( player );

		if (m_joystick_manager)
		{
			if (game_ui_mgr)
			{
				// Joystick input is blocked outside the main panel and while the camera turns.
				active = (game_ui_mgr.is_main_panel_active() && !m_rotating_camera);
			}

			m_joystick_manager.update(active);

			if (m_prize_claw_manager)
			{
				Vector2 new_direction = m_joystick_manager.get_move_direction();

				// Turns the input a quarter turn to match the camera: the stick (1, 0) becomes (0,
				// -1) in LEFT and (0, 1) in RIGHT.
				if (m_camera_target_state == CameraState.LEFT)
				{
					float tmp = new_direction.x;

					new_direction.x = new_direction.y;
					new_direction.y = -tmp;
				}
				else if (m_camera_target_state == CameraState.RIGHT)
				{
					float tmp = new_direction.x;

					new_direction.x = -new_direction.y;
					new_direction.y = tmp;
				}

				m_prize_claw_manager.update(new_direction);
			}


			if (m_how_to_move_animation && m_how_to_move_animation.gameObject.active)
			{
				// Once the claw has moved, the swipe hint is swapped for the tap hint at the grab
				// position; once it has grabbed, the hint is hidden.
				if (m_how_to_move_animation.gameObject.animation.IsPlaying("HandTapMove") && m_prize_claw_manager.has_moved_this_game())
				{
					m_how_to_move_animation.animation.Play("HandTapping");
					
					foreach (Transform curr in m_how_to_move_animation.transform)
					{
						if (curr.name.ToLowerInvariant().Contains("tap"))
						{
							curr.gameObject.active = true;

							if (m_how_to_move_grab_transform)
							{
								m_how_to_move_animation.transform.position = m_how_to_move_grab_transform.position;
							}
						}
						else if (curr.name.ToLowerInvariant().Contains("swipe"))
						{
							curr.gameObject.active = false;
						}
					}
				}
				else if (m_prize_claw_manager.has_grabbed_this_game() && m_how_to_move_animation.gameObject.animation.IsPlaying("HandTapping"))
				{
					do_how_to_animation_deactivate();
				}
			}
		}

		// register_item_collected raises this count; with the default of 5, every fifth collected
		// item starts a refill. If a refill is already running, fill_world ignores the request,
		// yet the count still resets.
		if (m_fill_world_prize_count >= m_prize_grabs_between_fill_worlds)
		{
			fill_world(puzzle_manager, collection_set_manager);

			m_fill_world_prize_count = 0;
		}

		// Uses scaled deltaTime and keeps counting on any panel, unlike m_in_game_time.
		m_puzzle_spawn_timer += Time.deltaTime;

		if (m_puzzle_spawn_timer > m_time_between_puzzle_spawn_checks)
		{
			m_puzzle_spawn_timer = 0.0f;

			// Range(0,100) yields 0 to 99, so a setting of 20 succeeds on 20 of the 100 values.
			if (UnityEngine.Random.Range(0,100) < m_percent_chance_to_spawn_puzzle_piece)
			{
				create_puzzle_piece(puzzle_manager);
			}
		}

		if (game_ui_mgr && game_ui_mgr.is_main_panel_active())
		{
			m_in_game_delta_time = Time.deltaTime;

			m_in_game_time += m_in_game_delta_time;
		}
		else
		{
			m_in_game_delta_time = 0.0f;
		}


		// Relies on init having filled m_cameras and the per-camera arrays.
		for (int i = 0; i < m_cameras.Length; i++)
		{
			if (m_camera_is_shaking[i])
			{
				if (m_shake_magnitude[i] > SHAKE_EPSILON)
				{
					// A new random target is picked only once SmoothDamp has reached the previous
					// one, using Unity's approximate Vector3 equality. Magnitude then decays by
					// the time since the last target: base 0.5 and 0.4 s give a factor of about
					// 0.76.
					if (m_camera_shake_targets[i] == m_cameras[i].transform.position)
					{
						m_shake_magnitude[i] *= Mathf.Pow( m_shake_exp_base, Time.time - m_shake_start_time[i] );
						m_shake_start_time[i] = Time.time;

						//generate a new target
						m_camera_shake_targets[i] = m_cached_camera_positions[i] + Random.insideUnitSphere * m_shake_magnitude[i];
					}

					m_cameras[i].transform.position = Vector3.SmoothDamp(m_cameras[i].transform.position, 
					                                                     m_camera_shake_targets[i], 
					                                                     ref m_camera_shake_velocity[i], 
					                                                     m_shake_period);
				}
				else
				{
					// Below SHAKE_EPSILON the camera snaps back to its cached rest position and
					// shaking stops.
					m_cameras[i].transform.position = m_cached_camera_positions[i];

					m_camera_shake_targets[i] = m_cached_camera_positions[i];

					m_camera_shake_velocity[i] = Vector3.zero;

					m_camera_is_shaking[i] = false;

					m_shake_magnitude[i] = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Returns false and does nothing if there is no rotation pivot or the lock is held. LEFT and
	/// RIGHT set the target state at once, so joystick remapping switches at the start of the turn,
	/// while NORMAL switches only when the coroutine ends. Any other state, such as TOP, turns back
	/// to zero without hiding the controls.
	/// </summary>
	public bool rotate_camera( CameraState camera_target_state )
	{
		if (m_camera_rotation_point && m_rotate_camera_lock == false)
		{
			Quaternion new_destination;

			switch (camera_target_state)
			{
				case CameraState.NORMAL:
				{
					set_active_camera_rotation_objects(false);

					new_destination = Quaternion.Euler(Vector3.zero);

				} break;

				case CameraState.LEFT:
				{
					new_destination = Quaternion.Euler(new Vector3(0, 90, 0));

					set_active_camera_rotation_objects(false);

					m_camera_target_state = camera_target_state;

				} break;

				case CameraState.RIGHT:
				{
					new_destination = Quaternion.Euler(new Vector3(0, -90, 0));

					set_active_camera_rotation_objects(false);

					m_camera_target_state = camera_target_state;

				} break;

				default:
				{
					new_destination = Quaternion.Euler(Vector3.zero);

				} break;
			}

			// StartCoroutine runs the body up to its first yield right away, so the lock is taken
			// before this returns.
			StartCoroutine(rotate_camera_coroutine( new_destination, camera_target_state, 1.0f ) );

			return true;
		}

		return false;
	}

	/// <summary>
	/// Slerps the pivot in fixed-update steps; with slerp_time 1 and a 0.02 s fixed step, that is
	/// about 50 steps. It then snaps to the exact destination, restores the hidden controls, and
	/// enable_rotate_camera releases the lock.
	/// </summary>
	IEnumerator rotate_camera_coroutine( Quaternion final_destination, CameraState camera_target_state, float slerp_time )
	{
		if (m_rotate_camera_lock)
		{
			yield break;
		}
		
		m_rotate_camera_lock = true;

		Quaternion start = m_camera_rotation_point.transform.localRotation;

		float t = 0.0f;

		while (t < 1.0f)
		{
			yield return new WaitForFixedUpdate();

			m_camera_rotation_point.transform.localRotation = Quaternion.Slerp(start, final_destination, t);

			t += Time.fixedDeltaTime / slerp_time;
		}

		m_camera_rotation_point.transform.localRotation = final_destination;

		m_camera_target_state = camera_target_state;

		set_active_camera_rotation_objects(true);

		enable_rotate_camera();
	}

	/// <summary>
	/// Sets the stay_disabled flag and the object's active state together.
	/// </summary>
	private void view_rotate_arrow(ForceDeactivate arrow, bool visible)
	{
		if (arrow)
		{
			arrow.stay_disabled = !visible;
			arrow.gameObject.active = visible;
		}
	}

	public void enable_rotate_camera()
	{
		GameUIManager game_ui_mgr = GameUIManager.get_instance();

		if (game_ui_mgr)
		{
			// Arrows show only toward reachable angles: both from NORMAL, only right from LEFT,
			// only left from RIGHT; other states leave them unchanged.
			switch (m_camera_target_state)
			{
				case CameraState.NORMAL:
				{
					view_rotate_arrow(m_camera_rotation_right_object, true);
					view_rotate_arrow(m_camera_rotation_right_text_object, true);
					view_rotate_arrow(m_camera_rotation_left_object, true);
					view_rotate_arrow(m_camera_rotation_left_text_object, true);
				} break;
				
				case CameraState.LEFT:
				{
					view_rotate_arrow(m_camera_rotation_right_object, true);
					view_rotate_arrow(m_camera_rotation_right_text_object, true);
					view_rotate_arrow(m_camera_rotation_left_object, false);
					view_rotate_arrow(m_camera_rotation_left_text_object, false);
				} break;
				
				case CameraState.RIGHT:
				{
					view_rotate_arrow(m_camera_rotation_right_object, false);
					view_rotate_arrow(m_camera_rotation_right_text_object, false);
					view_rotate_arrow(m_camera_rotation_left_object, true);
					view_rotate_arrow(m_camera_rotation_left_text_object, true);
				} break;
			}
		}

		// Released even without a UI manager, in which case the arrows are left as they were.
		m_rotate_camera_lock = false;
	}

	public void disable_rotate_camera()
	{
		m_rotate_camera_lock = true;

		view_rotate_arrow(m_camera_rotation_right_object, false);
		view_rotate_arrow(m_camera_rotation_right_text_object, false);
		view_rotate_arrow(m_camera_rotation_left_object, false);
		view_rotate_arrow(m_camera_rotation_left_text_object, false);
	}

	private void pulse_view_arrows()
	{
		StartCoroutine(pulse_view_arrows_coroutine());
	}

	/// <summary>
	/// Grows both arrows to 125% and back, each half taking about 0.25 s because t advances four
	/// fixed steps' worth per step, then restores the exact starting scales.
	/// </summary>
	IEnumerator pulse_view_arrows_coroutine()
	{
		Vector3 initial_scale_left = m_camera_rotation_left_object.transform.localScale;
		Vector3 initial_scale_right = m_camera_rotation_right_object.transform.localScale;

		Vector3 target_scale_left = initial_scale_left * 1.25f;
		Vector3 target_scale_right = initial_scale_right * 1.25f;

		float t = 0.0f;
		
		while (t < 1.0f)
		{
			m_camera_rotation_left_object.transform.localScale = Vector3.Lerp(initial_scale_left, target_scale_left, t);
			m_camera_rotation_right_object.transform.localScale = Vector3.Lerp(initial_scale_right, target_scale_right, t);
			
			yield return new WaitForFixedUpdate();
			
			t += Time.fixedDeltaTime * 4.0f;
		}

		t = 0.0f;

		while (t < 1.0f)
		{
			m_camera_rotation_left_object.transform.localScale = Vector3.Lerp(target_scale_left, initial_scale_left, t);
			m_camera_rotation_right_object.transform.localScale = Vector3.Lerp(target_scale_right, initial_scale_right, t);
			
			yield return new WaitForFixedUpdate();
			
			t += Time.fixedDeltaTime * 4.0f;
		}

		m_camera_rotation_left_object.transform.localScale = initial_scale_left;
		m_camera_rotation_right_object.transform.localScale = initial_scale_right;
	}

	/// <summary>
	/// false hides the listed objects and the joystick, marks the camera as rotating and forbids
	/// grabbing; true reverses this. Hiding also dismisses any open pop-up unless it is the
	/// mission-complete panel.
	/// </summary>
	private void set_active_camera_rotation_objects( bool set_active )
	{
		m_rotating_camera = !set_active;

		foreach (GameObject curr in m_camera_rotation_objects_to_hide)
		{
			if (curr != null)
			{
				curr.active = set_active;
			}
		}

		GameUIManager game_ui_mgr = GameUIManager.get_instance();

		if (set_active == false && game_ui_mgr)
		{
			PopUpPanelManager pop_up_panel_mgr = game_ui_mgr.get_pop_up_panel_manager();

			if (pop_up_panel_mgr && pop_up_panel_mgr.CurrentPanel != game_ui_mgr.get_mission_complete_screen().get_panel())
			{
				pop_up_panel_mgr.Dismiss();
			}
		}

		if (m_joystick_manager)
		{
			// Always hidden when deactivating, but shown again only if the main panel is active.
			if (!set_active || (set_active && game_ui_mgr.is_main_panel_active()))
			{
				m_joystick_manager.set_joystick_hidden(!set_active);
			}
		}

		if (m_prize_claw_manager)
		{
			m_prize_claw_manager.set_grab_allowed(set_active);
		}
	}

	public float get_in_game_time()
	{
		return m_in_game_time;
	}

	public float get_in_game_delta_time()
	{
		return m_in_game_delta_time;
	}

	public Transform get_prize_box_transform()
	{
		return m_prize_box_transform;
	}

	/// <summary>
	/// Waits in in-game time, so the wait stalls while another panel shows; a 2 s wait begun at
	/// in-game time 10 ends once it reaches 12.
	/// </summary>
	public IEnumerator wait_for_in_game_seconds( float how_long )
	{
		float end_timestamp = m_in_game_time + how_long;

		while (m_in_game_time < end_timestamp)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// A positive magnitude restarts the shake at that size even if the camera is already shaking;
	/// a bad index or magnitude only logs.
	/// </summary>
	public void shake_camera( int index, float magnitude )
	{
		if (MathHelper.within(index, 0, m_cameras.Length))
		{
			if (magnitude > 0.0f)
			{
				m_camera_is_shaking[index] = true;

				m_shake_magnitude[index] = magnitude;

				m_shake_start_time[index] = Time.time;
			}
			else
			{
				Debug.LogError("shake_camera called with non-positive magnitude "+magnitude);
			}
		}
		else
		{
			Debug.LogError("shake_camera called with invalid index ("+index+"/"+m_cameras.Length+")");
		}
	}

	public void fill_world( PuzzleManager puzzle_manager, CollectionSetManager collection_set_manager )
	{
		if (m_fill_world_coroutine_running == false)
		{
			StartCoroutine( fill_world_coroutine( collection_set_manager ) );
		}
	}

	IEnumerator fill_world_coroutine( CollectionSetManager collection_set_manager )
	{
		m_fill_world_coroutine_running = true;

		if (m_spawner)
		{
			// Spawns one object every m_fill_time_delta until the spawner reaches its maximum;
			// while spawning is paused the loop keeps waiting without spawning, so the refill
			// stretches out instead of ending.
			while (m_spawner.get_number_of_spawns() < m_spawner.get_max_number_of_spawns())
			{
				if (m_spawning_paused == false)
				{
					create_random_object(collection_set_manager);
				}

				yield return new WaitForSeconds(m_fill_time_delta);
			}
		}

		m_number_of_fills++;

		m_fill_world_coroutine_running = false;
	}

	public void set_spawning_paused( bool paused )
	{
		m_spawning_paused = paused;
	}

	/// <summary>
	/// Order of choice: a prize when the spawner allows one, otherwise a special item, otherwise a
	/// coin. Prizes come first from m_list_of_prizes_to_spawn in order, then at random from the
	/// collection set manager, whose second argument is true only on the first fill of the first
	/// run.
	/// </summary>
	private GameObject create_random_object( CollectionSetManager collection_set_manager )
	{
		if (!m_spawner)
		{
			Debug.LogError("spawner not hooked up in GameClawz");
			return null;
		}

		if (m_spawner.can_spawn_prize())
		{
			if (m_current_index_of_prize_to_spawn < m_list_of_prizes_to_spawn.Length)
			{
				ItemBase to_spawn = m_list_of_prizes_to_spawn[m_current_index_of_prize_to_spawn];

				m_current_index_of_prize_to_spawn++;

				return m_spawner.spawn_from_prefab( to_spawn );
			}
			else
			{
				if (collection_set_manager)
				{
					return collection_set_manager.create_random_prize(true, m_number_of_runs == 0 && m_number_of_fills == 0);
				}
			}
			
			return null;
		}
		else if (m_spawner.can_spawn_special_item())
		{
			return m_spawner.spawn_special_item(-1, true);
		}
		else
		{
			return create_coin(true);
		}
	}

	private void create_puzzle_piece ( PuzzleManager puzzle_manager )
	{
		if (m_spawner && m_spawner.can_spawn_puzzle_piece() && puzzle_manager)
		{
			puzzle_manager.spawn_puzzle_piece(true);
		}
	}

	public GameObject create_coin( bool use_limit )
	{
		if (m_coin_spawn_percentages != null && m_coin_spawn_percentages.Length > 0)
		{
			// Picks the first entry whose running total exceeds the roll: with totals 50, 80, 100,
			// a roll of 65 picks index 1. If every chance is 0 the roll is 0, nothing matches and
			// nothing spawns.
			int roll = UnityEngine.Random.Range(0, m_coin_spawn_percentages[m_coin_spawn_percentages.Length-1]);
			
			int i = 0;
			for (; i < m_coin_spawn_percentages.Length; i++)
			{
				if (roll < m_coin_spawn_percentages[i])
					break;
			}

			if (m_spawner && i < m_coin_values.Length)
			{
				return m_spawner.spawn_coin(m_coin_values[i], use_limit);
			}
		}

		return null;
	}

	public int get_coin_value_from_index( int index )
	{
		// Returns -1 for an index outside the coin table.
		if (MathHelper.within(index, 0, m_coin_values.Length) == false)
		{
			return -1;
		}

		return m_coin_values[index];
	}

	public void activate_second_machine()
	{
		// The PlayerPrefs flag makes this run once; later calls do nothing.
		if (PlayerPrefs.GetInt("machine_two_unlocked", 0) == 0)
		{
			MessageManager.display_message_static( MessageManager.MessageTypes.MSG_SPACE_MACHINE_UNLOCKED );

			PlayerPrefs.SetInt("machine_two_unlocked", 1);
			
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			
			if (game_ui_manager)
			{
				ShopScreen shop_screen = game_ui_manager.get_shop_screen();
				
				if (shop_screen)
				{
					shop_screen.second_machine_unlocked();
				}
			}
		}
	}
	
	public bool is_second_machine_unlocked()
	{
		return !(PlayerPrefs.GetInt("machine_two_unlocked", 0) == 0);
	}

	public void register_item_collected()
	{
		m_fill_world_prize_count++;
	}

	public void save_instance_data( int scene )
	{
		PlayerPrefs.SetInt("GameClaws_"+scene+"::current_index_of_prize_to_spawn", m_current_index_of_prize_to_spawn);

		PlayerPrefs.SetFloat("GameClaws_"+scene+"::m_puzzle_spawn_timer", m_puzzle_spawn_timer);
	}
	
	public void load_instance_data( int scene )
	{
		// A missing key keeps the current index, and a negative one is raised to 0; the timer
		// defaults to 0.
		m_current_index_of_prize_to_spawn = Mathf.Max(PlayerPrefs.GetInt("GameClaws_"+scene+"::current_index_of_prize_to_spawn", m_current_index_of_prize_to_spawn), 0);
		
		m_puzzle_spawn_timer = PlayerPrefs.GetFloat("GameClaws_"+scene+"::m_puzzle_spawn_timer", 0);
	}

	const int BEETLE_BUG_UNLOCK_LEVEL = 50;
	protected override void update_version( float from_version, float to_version )
	{
		// Registered delegates run first. On any version change, first launch included, a player
		// at level 50 or above gets the second machine unlocked.
		base.update_version(from_version, to_version);

		Player player = Player.get_instance();

		if (player && player.get_current_level() >= BEETLE_BUG_UNLOCK_LEVEL)
		{
			activate_second_machine();
		}
	}

	public void pulsateRotateButtonsForTutorial()
	{
		// The periodic pulse is cancelled so it does not run alongside the one-second tutorial
		// pulse.
		CancelInvoke("pulse_view_arrows");
		m_pulsatingRotateArrowsForTutorial	= true;
		StartCoroutine("pulsateRotateButtonsForTutorialCoroutine");
	}

	public void stopPulsatingRotateButtonsForTutorial()
	{
		m_pulsatingRotateArrowsForTutorial	= false;
		// Clearing the flag ends the tutorial loop at its next check, and the periodic pulse
		// restarts after its 5 s delay.
		InvokeRepeating("pulse_view_arrows", 5.0f, 60.0f);
	}

	private IEnumerator pulsateRotateButtonsForTutorialCoroutine()
	{
		while (m_pulsatingRotateArrowsForTutorial)
		{
			pulse_view_arrows();
			yield return new WaitForSeconds(1.0f);
		}
	}
}
