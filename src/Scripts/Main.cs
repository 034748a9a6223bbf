/*
 * Bootstraps and drives one claw-machine scene: it gathers every manager singleton, initialises
 * them in a fixed order, restores saved state and then ticks them each frame. Saved state is keyed
 * by m_scene_number, so each machine scene writes and reads its own copy through the managers'
 * save_instance_data and load_instance_data calls. Saving happens on quit, on pause and when
 * returning to the main menu. The component also tracks camera rotation as a LEFT, NORMAL, RIGHT
 * state machine and shows one-off help tips when the player has not moved or grabbed within set
 * in-game times.
 */
using UnityEngine;
 
public class Main : MonoBehaviour 
{
	
	/// <summary>
	/// When set, Start wipes all PlayerPrefs before any manager initialises or loads, so every
	/// manager starts from defaults.
	/// </summary>
	[SerializeField] private bool m_reset_player_prefs = false;
	/// <summary>
	/// Passed to every per-scene save and load, and stored as the last machine played.
	/// </summary>
	[SerializeField] private int m_scene_number = 0;
	/// <summary>
	/// Gates only the spawner's load; every other manager loads regardless.
	/// </summary>
	[SerializeField] private bool m_load_from_file = true;
	
	/// <summary>
	/// Seconds of in-game time after the end of Start before the not-moved tip, and below the
	/// not-grabbed tip, can appear.
	/// </summary>
	[SerializeField] private float m_time_before_moved_help =  30.0f;
	[SerializeField] private float m_time_before_grab_help = 45.0f;
	/// <summary>
	/// Both must be set for Start to spawn DEBUG_PRIZE_TO_SPAWN once, after the world is filled.
	/// </summary>
	[SerializeField] private bool DEBUG_SPAWN_PRIZE = false;
	[SerializeField] private ItemBase DEBUG_PRIZE_TO_SPAWN = null;
		
	private GameClawz m_game = null;
    private Player m_player = null;		
	private LevelManager m_level_manager = null;
	private BonusManager m_bonus_manager = null;
	private PuzzleManager m_puzzle_manager = null;
	private MissionManager m_mission_manager = null;
	private PrizeClawManager m_prize_claw_manager = null;
	private CollectionSetManager m_collection_set_manager = null;
	private ScalabilityManager m_scalability_manager = null;
	private MessageManager m_message_manager = null;
	private GameUIManager m_game_ui_manager = null;
	private SoundManager m_sound_manager = null;
	private FXManager m_fx_manager = null;
	private Spawner m_spawner = null;
	private JoystickManager m_joystick_manager = null;
	private MachineFrameManager m_machine_frame_manager = null;
	private PuzzleFrameManager m_puzzle_frame_manager = null;
	
	/// <summary>
	/// In-game time taken at the end of Start; both help tip delays are measured from it.
	/// </summary>
	private float m_start_time = 0.0f;
	
	/// <summary>
	/// Follows the camera's orientation and only changes when GameClawz.rotate_camera reports
	/// success.
	/// </summary>
	GameClawz.CameraState m_rotated_state = GameClawz.CameraState.NORMAL;
	
	/***********************************************************************************
	* This method is called by Unity when this object has been created.
	***********************************************************************************/
	private void Awake()
	{
		// GameClawz must sit on this same GameObject; a missing one is only logged.
		m_game = this.GetComponent<GameClawz>();
		if (!m_game)
		{
			Debug.LogError("Game Script needs to be on same object as Main!");
		}
	}
		
	/***********************************************************************************
	* This method is called by Unity before updates begin occuring.
	***********************************************************************************/
	private void Start () 
	{		
		// Runs before anything reads saved data, so a reset is seen by every manager.
		if (m_reset_player_prefs)
		{
			PlayerPrefs.DeleteAll();		
		}
		
		lock_iphone_keyboard();

		// connect to the various mangers in the scene needed to build the machine
		m_player = Player.get_instance();
		m_spawner = Spawner.get_instance();
		m_fx_manager = FXManager.get_instance();		
		m_bonus_manager = BonusManager.get_instance();
		m_level_manager = LevelManager.get_instance();
		m_sound_manager = SoundManager.get_instance();
		m_puzzle_manager = PuzzleManager.get_instance();
		m_game_ui_manager = GameUIManager.get_instance();
		m_message_manager = MessageManager.get_instance();
		m_mission_manager = MissionManager.get_instance();
		m_prize_claw_manager = PrizeClawManager.get_instance();		
		m_scalability_manager = ScalabilityManager.get_instance();
		m_collection_set_manager = CollectionSetManager.get_instance();
		m_joystick_manager = JoystickManager.get_instance();
		m_machine_frame_manager = MachineFrameManager.get_instance();
		m_puzzle_frame_manager = PuzzleFrameManager.get_instance();
		
		// do some error checking
		if (!m_player)
		{
			Debug.LogError("Player not in scene!");	
		}
		
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not in scene!");	
		}
		
		if (!m_game_ui_manager)
		{
			Debug.LogError("Game_UI_Manager not in scene!");	
		}
		
		if (!m_scalability_manager)
		{
			Debug.LogError("ScalabilityManager not in scene!");	
		}
		
		if (!m_collection_set_manager)
		{
			Debug.LogError("Collection Set Manager not in scene!");	
		}
		
		if (!m_puzzle_manager)
		{
			Debug.LogError("Puzzle Manager not in scene!");	
		}
		
		if (!m_bonus_manager)
		{
			Debug.LogError("Bonus Manager not in scene!");	
		}
		
		if (!m_mission_manager)
		{
			Debug.LogError("Mission Manager not in scene!");	
		}
		
		if (!m_spawner)
		{
			Debug.LogError("Spawner not in scene!");	
		}

		if (!m_sound_manager)
		{
			Debug.LogError("SoundManager not in scene!");	
		}
		
		if (!m_prize_claw_manager)
		{
			Debug.LogError("PrizeClawManager not in scene!");	
		}
		
		if (!m_message_manager)
		{
			Debug.LogError("MessageManager not in scene!");	
		}
		
		if (!m_fx_manager)
		{
			Debug.LogError("FXManager not in scene!");	
		}
		
		if (!m_joystick_manager)
		{
			Debug.LogError("JoystickManager not in the scene");
		}
		
		if (!m_machine_frame_manager)
		{
			Debug.LogError("MachineFrameManager is not in the scene");
		}
		
		if(!m_puzzle_frame_manager)
		{
			Debug.LogError("PuzzleFrameManager is not in the scene");
		}
		
		// sound
		if (m_sound_manager)
		{
			m_sound_manager.init();
		}
		
		// game
		if (m_game)
		{
			// The game initialises before the player because the player's init reads the game's
			// consumable limit and starting amount.
			m_game.init(m_scene_number, m_spawner, m_player, m_prize_claw_manager, m_joystick_manager);			
		}
		
		// player
		if (m_player)
		{
			m_player.init(m_level_manager, m_game.get_consumable_limit(), m_game.get_consumable_start());			
			m_player.process_logon_update(m_scene_number);
		}
		
		// prize claw
		if (m_prize_claw_manager)
		{
			m_prize_claw_manager.init(m_player, m_game_ui_manager);			
		}
		
		if (m_collection_set_manager)
		{
			m_collection_set_manager.init(m_spawner);			
		}
		
		if (m_puzzle_manager)
		{
			m_puzzle_manager.init(m_spawner, m_game);			
		}
		
		if (m_spawner)
		{
			m_spawner.init(m_scalability_manager);			
		}
		
		if (m_fx_manager)
		{
			m_fx_manager.init(m_scalability_manager);
		}
		
		if (m_bonus_manager)
		{
			m_bonus_manager.init(m_collection_set_manager, m_player, m_prize_claw_manager);			
		}
		
		if (m_mission_manager)
		{
			m_mission_manager.init();
		}
		
		if (m_joystick_manager)
		{
			m_joystick_manager.init(m_game_ui_manager);			
		}	
		
		if (m_machine_frame_manager)
		{
			// Must come before load_instance, since loading the frame index toggles frames and
			// needs the default frame already installed.
			m_machine_frame_manager.init();
		}
		
		// load all of the game instance
		load_instance();
		
		if (m_game_ui_manager)
		{
			m_game_ui_manager.init(m_game, m_player, m_bonus_manager, m_level_manager);			
		}
		
		if (m_message_manager)
		{
			m_message_manager.init();
		}
		
		// post inits
		if (m_collection_set_manager)
		{
			m_collection_set_manager.post_init();			
		}
		
		if (m_mission_manager)
		{
			m_mission_manager.post_init();		
			// Missions start only after every load and both post_init calls have run.
			m_mission_manager.start(true, false, true);
		}
		
		if (m_game)
		{
			m_game.check_versioning();
			
			m_game.post_init(m_spawner);
			
			// Filling the world follows the version check and post_init, and uses the puzzle and
			// collection managers initialised above.
			m_game.fill_world(m_puzzle_manager, m_collection_set_manager);			
			
			// Taken after loading and filling; e.g. 12 s here with the 30 s default shows the
			// not-moved tip once in-game time passes 42 s.
			m_start_time = m_game.get_in_game_time();
		}
				
		if (DEBUG_SPAWN_PRIZE && DEBUG_PRIZE_TO_SPAWN)
		{
			m_spawner.DEBUG_create_object(DEBUG_PRIZE_TO_SPAWN);
		}
	}
	
	/***********************************************************************************
	* This method is called by Unity once per frame.
	***********************************************************************************/
	private void Update()
	{
		// InputHelper.pre_update and post_update bracket all of this frame's manager updates, with
		// the game updated first and effects last.
		InputHelper.pre_update();	
		
		if (m_game)
		{
			m_game.update(m_player, m_puzzle_manager, m_collection_set_manager, m_game_ui_manager);				
			
			if (m_prize_claw_manager)
			{
				// Each tip fires at most once, because setting the flag right after showing it
				// stops the condition from holding again.
				if (m_prize_claw_manager.has_moved_once() == false && m_game.get_in_game_time() > (m_start_time + m_time_before_moved_help))
				{
					m_game_ui_manager.display_help_message(HelpTipItem.HelpItemTypes.NOT_MOVED);
					m_prize_claw_manager.set_moved_once();
				}
				
				if (m_prize_claw_manager.has_grabbed_once() == false && m_game.get_in_game_time() > (m_start_time + m_time_before_grab_help))
				{
					m_game_ui_manager.display_help_message(HelpTipItem.HelpItemTypes.NOT_GRABBED);
					m_prize_claw_manager.set_grabbed_once();
				}
			}
		}
		
		if (m_bonus_manager)
		{
			m_bonus_manager.update(m_game, m_game_ui_manager);
		}
		
		if (m_player)
		{
			m_player.update();
		}
		
		if (m_puzzle_manager)
		{
			m_puzzle_manager.update();
		}
		
		if (m_game_ui_manager)
		{
			m_game_ui_manager.update(m_player, m_bonus_manager, m_game, m_joystick_manager);
		}

		if (m_fx_manager)
		{
			m_fx_manager.update();
		}

		InputHelper.post_update();
	}
	
	/***********************************************************************************
	* This method is called by Unity just before the application is closed.
	***********************************************************************************/
	private void OnApplicationQuit()
	{
		save_instance();
	}
	
	/// <summary>
	/// Only going into pause saves; resuming with pause false does nothing.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			save_instance();
		}
	}
	
	public void quit_to_main()
	{
		save_instance();
		// The session is saved before the flag is set and the Loading scene starts loading, so
		// this machine's state is written before the scene is left.
		PlayerPrefs.SetInt("Main::coming_from_machine", 1);
		Application.LoadLevelAsync("Loading");
	}
	
	#region Instance Handling

	/***********************************************************************************
	* This method saves the instance of a game session such that it can be recreated
	* if need be at some later point in time.
	***********************************************************************************/
	public void save_instance()
	{
		Player.set_log_off_time(m_scene_number);
		
		// The key is absent before the first save ever made, or after a PlayerPrefs reset, so
		// purchase restoration is requested only in that case.
		if (!PlayerPrefs.HasKey("Main::last_machine_played"))
		{
			IABAndroid.restoreTransactions();		
		}
		
		// Written after the check above so the check sees the state from before this save.
		PlayerPrefs.SetInt("Main::last_machine_played", m_scene_number);
				
		if (m_player)
		{
			m_player.save_instance_data(m_scene_number);
		}
		
		if (m_mission_manager)
		{
			m_mission_manager.save_instance_data(m_scene_number);
		}
		
		if (m_collection_set_manager)
		{
			m_collection_set_manager.save_instance_data(m_scene_number);
		}	
		
		if (m_puzzle_manager)
		{
			m_puzzle_manager.save_instance_data(m_scene_number);
		}
		
		if (m_spawner)
		{
			m_spawner.save_instance_data(m_scene_number);
		}
		
		if (m_prize_claw_manager)
		{
			m_prize_claw_manager.save_instance_data(m_scene_number);
		}
		
		if (m_joystick_manager)
		{
			m_joystick_manager.save_instance_data(m_scene_number);	
		}
		
		if (m_machine_frame_manager)
		{
			m_machine_frame_manager.save_instance_data(m_scene_number);
		}
		
		if (m_puzzle_frame_manager)
		{
			m_puzzle_frame_manager.save_instance_data(m_scene_number);
		}
		
		if (m_bonus_manager)
		{
			m_bonus_manager.save_instance_data(m_scene_number);
		}
		
		if (m_game_ui_manager)
		{
			m_game_ui_manager.save_instance_data(m_scene_number);
		}
		
		if (m_game)
		{
			m_game.save_instance_data(m_scene_number);
		}
		
		if (m_sound_manager)
		{
			// Takes no scene number, unlike every other save above.
			m_sound_manager.save_instance_data();
		}
	}
	
	/***********************************************************************************
	* This method loads the instance of a game session if one had been created.
	***********************************************************************************/
	public void load_instance()
	{
		if (m_player)
		{
			// The player loads first and is handed the bonus manager, which loads its own data
			// later in this method.
			m_player.load_instance_data(m_bonus_manager, m_scene_number);
		}
		
		if (m_mission_manager)
		{
			m_mission_manager.load_instance_data(m_scene_number);
		}
		
		if (m_collection_set_manager)
		{
			m_collection_set_manager.load_instance_data(m_scene_number);
		}
		
		if (m_puzzle_manager)
		{
			m_puzzle_manager.load_instance_data(m_scene_number);
		}
		
		if (m_prize_claw_manager)
		{
			m_prize_claw_manager.load_instance_data(m_scene_number);
		}
		
		if (m_joystick_manager)
		{
			m_joystick_manager.load_instance_data(m_scene_number);	
		}
		
		if (m_machine_frame_manager)
		{
			m_machine_frame_manager.load_instance_data(m_scene_number);
		}
		
		if (m_puzzle_frame_manager)
		{
			m_puzzle_frame_manager.load_instance_data(m_scene_number);
		}
		
		if (m_bonus_manager)
		{
			m_bonus_manager.load_instance_data(m_scene_number);
		}
		
		if (m_game)
		{
			m_game.load_instance_data(m_scene_number);
		}
		
		if (m_game_ui_manager)
		{
			m_game_ui_manager.load_instance_data(m_scene_number);			
		}
		
		if (m_sound_manager)
		{
			m_sound_manager.load_instance_data();			
		}
		
		// The spawner loads last, and only when m_load_from_file is set.
		if (m_spawner && m_load_from_file == true)	
		{
			m_spawner.load_instance_data(m_scene_number);			
		}
	}


	#endregion
	
	/***********************************************************************************
	* This method turns off automatic screen rotation in every orientation.
	***********************************************************************************/
	private void lock_iphone_keyboard()
	{
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;
	}
	
	public void rotate_camera_right()
	{
		// Right steps from LEFT to NORMAL and from NORMAL to RIGHT; at RIGHT it does nothing. The
		// state changes only when rotate_camera returns true, so a refused turn leaves it matching
		// the camera.
		if (m_rotated_state == GameClawz.CameraState.LEFT)
		{
			if (m_game.rotate_camera(GameClawz.CameraState.NORMAL))
			{
				m_rotated_state = GameClawz.CameraState.NORMAL;
			}
		}
		else if (m_rotated_state == GameClawz.CameraState.NORMAL)
		{		
			if (m_game.rotate_camera(GameClawz.CameraState.RIGHT))
			{
				m_rotated_state = GameClawz.CameraState.RIGHT;
			}
		}
	}
	
	public void rotate_camera_left()
	{		
		// The mirror of rotate_camera_right: RIGHT to NORMAL, NORMAL to LEFT, and no change at
		// LEFT.
		if (m_rotated_state == GameClawz.CameraState.RIGHT)
		{
			if (m_game.rotate_camera(GameClawz.CameraState.NORMAL))
			{
				m_rotated_state = GameClawz.CameraState.NORMAL;
			}
		}
		else if (m_rotated_state == GameClawz.CameraState.NORMAL)
		{
			if (m_game.rotate_camera(GameClawz.CameraState.LEFT))
			{
				m_rotated_state = GameClawz.CameraState.LEFT;
			}
		}		
	}
		
	public int get_scene_number() { return m_scene_number; }
}
