/*
 * Builds and runs a scrolling prizes screen with one list entry per collection set. init asks
 * CollectionSetManager for the sets and calls add_collection_set for each one. That call assembles
 * the entry's arrangement, prize counts, background belt, title, a pair of trade-in buttons, the
 * tier counter and the trade-in icon. It also hooks prize and set change handlers so the counts
 * and tier text stay current. Per-set arrays indexed by set position hold the buttons, base scales
 * and bonus texts, which update() refreshes on each call. Coroutines blink the arrows while this
 * panel is current, scroll smoothly behind a lock flag, and pulse the chosen set's trade button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class PrizesScreen : MonoBehaviour {
	
	/// <summary>
	/// Compared against the upward drag in viewport units per frame, scaled by Time.deltaTime, so
	/// it means 2 viewport heights per second. At 60 fps a single frame must move about 0.033 of
	/// the screen height to count.
	/// </summary>
	private const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = 2;
	private const float SET_BACKGROUND_WIDTH = 1.3f;
	private const float SET_BACKGROUND_HEIGHT = 4.3f;
	
	private static readonly Vector3 TITLE_LOCAL_POSITION = new Vector3(-0.135f, -0.5f, 0f);
	private static readonly Vector3 TRADE_BTN_LOCAL_POSITION = new Vector3(-0.09285319f, 0.4816481f, -0.001f);
	private static readonly Vector3 TRADE_IN_ICON_LOCAL_POSITION = new Vector3(0.098f, 0.4816481f, 0f);
	private static readonly Vector3 TIER_COUNT_LOCAL_POSITION = new Vector3(-0.11f, 0.11f, 0f);
	private static readonly Vector3 PRIZE_COUNT_BASE_OFFSET = new Vector3(0.149f, -0.439f, 0f);
	/// <summary>
	/// A quaternion with z and w both near 0.7071 is a 90 degree turn about the z axis; every text,
	/// button and icon in a set entry uses it.
	/// </summary>
	private static readonly Quaternion TEXT_LOCAL_ROTATION = new Quaternion(0f, 0f, 0.7071068f, 0.7071067f);
	/// <summary>
	/// The trade button pulses between its base scale and 110 percent of it.
	/// </summary>
	private const float c_pulse_max_size = 1.1f;

	private Vector3[] m_accelerometer_dir_buffer = new Vector3[8];
	/// <summary>
	/// Scroll position at which the first collection set is in view; show_collection_set adds one
	/// step per set index.
	/// </summary>
	private float m_first_collection_visible_scroll_position = .246922f;
	/// <summary>
	/// Scroll distance between neighbouring sets: index 3 gives 0.246922 + 3 * 0.1209698 ≈ 0.6098.
	/// </summary>
	private float m_delta_collection_scroll_position = .1209698f;
	
	[SerializeField] private Camera			m_gui_camera				= null;
	[SerializeField] private TextMesh		m_prize_count_text_prefab	= null;
	[SerializeField] private TextMesh		m_tier_count_text_prefab	= null;
	[SerializeField] private UIPanel		m_main_panel				= null;
	[SerializeField] private SpriteRoot		m_collection_set_panel_sprite = null;
	[SerializeField] private UIBtnChangePanel m_trade_button_prefab		= null;
	[SerializeField] private UIBtnChangePanel m_trade_button_locked_prefab= null;
	[SerializeField] private UIPanelManager	m_sell_collection_confirmation_panel_mgr	= null;
	[SerializeField] private UIPanel		m_sell_collection_confirmation_panel		= null;
	[SerializeField] private UIButton		m_sell_collection_confirm_btn				= null;
	[SerializeField] private TextMesh		m_sell_collection_confirm_text				= null;
	[SerializeField] private SpriteRoot		m_unfilled_tier_marker_prefab				= null;
	[SerializeField] private SpriteRoot		m_filled_tier_marker_prefab					= null;
	[SerializeField] private SpriteRoot		m_max_tier_text_prefab						= null;
	[SerializeField] private GameObject		m_puzzle_title								= null;
	[SerializeField] private float			m_puzzle_title_stay_time					= 0;
	[SerializeField] private float			m_prize_item_y_spacing						= 0.18f;
	[SerializeField] private GameObject[]	m_arrows									= null;
	[SerializeField] private int			m_num_blink_times							= 0;
	[SerializeField] private float 			m_arrow_blink_time							= 0;
	[SerializeField] private float 			m_arrow_blink_fade_time						= 0;
	[SerializeField] private float 			m_arrow_blink_period						= 0;
	[SerializeField] private float 			m_arrow_wait_to_return						= 0;
	[SerializeField] private float			m_back_button_appears_scroll_position		= 0f;
	[SerializeField] private GameObject		m_back_button								= null;
	/// <summary>
	/// move_list_down walks these in index order and picks the one after the last stop the list has
	/// reached, so they are expected to be ascending.
	/// </summary>
	[SerializeField] private float[] 		m_scroll_locations							= null;
	[SerializeField] private Transform		m_bedroom_puzzle_parent						= null;
	[SerializeField] private Vector3		m_original_puzzle_position  				= new Vector3();
	private GameUIManager					m_game_ui_manager							= null;
	private UIPanel							m_panel										= null;
	private UIScrollList					m_scroll_list								= null;
	/// <summary>
	/// The button, locked-button and bonus-text arrays are sized to the set count in init and
	/// written at the set_idx passed to add_collection_set.
	/// </summary>
	private UIBtnChangePanel[]				m_trade_in_collection_buttons				= null;
	private UIBtnChangePanel[]				m_trade_in_collection_locked_buttons		= null;
	private TextMesh[]						m_trade_in_bonus_values						= null;
	/// <summary>
	/// Parallel lists, in the same order, of each arrangement child and the local rotation it had
	/// when the entry was built.
	/// </summary>
	private LinkedList<Transform>			m_item_transforms							= null;
	private LinkedList<Quaternion>			m_item_initial_rotations					= null;
	private int								m_cur_accelerometer_buffer_index			= 0;
	private bool							m_pulsating_current_trade_button			=  false;
	/// <summary>
	/// Base scale of each unlocked trade button, captured before any pulsing so the pulse can grow
	/// from it and restore it.
	/// </summary>
	private Vector3[]						m_pulsating_base_scale						= null;
	private GameUIManager.PulsatingTextCoroutineDataSet m_pulsate_tier_text_data_set 	= new GameUIManager.PulsatingTextCoroutineDataSet();
	/// <summary>
	/// Set by set_show_collection_set; it chooses both the scroll target and which button pulses.
	/// </summary>
	private int								m_index_of_collection_set_to_show			= 0;
	private float 							m_show_tip_wait_time 						= 1f;
	/// <summary>
	/// Held true while scroll_to_position_lerped runs, so a second call does nothing but log a
	/// warning.
	/// </summary>
	private bool 							m_scroll_to_position_lerped_locked			= false;
	/// <summary>
	/// False during the guided scroll in show_first_collection_and_show_tool_tips; while false, the
	/// back button and arrows are hidden and drag dismissal is ignored.
	/// </summary>
	private bool 							m_can_go_back_to_main 						= true;
	private bool							m_CanJump									=  true;
	private bool							m_should_cache_accelerometer_base_state_this_update
																						= true;
	private Vector3							m_accelerometer_base_state						=  Vector3.down;

	/// <summary>
	/// The reference checks only log, and setup goes on either way. The scroll list and the per-set
	/// arrays must exist before the add_collection_set loop, because each call adds an item to the
	/// list and writes into the arrays at its index.
	/// </summary>
	public void init(GameUIManager gui_mgr) {
		if(m_gui_camera == null) {
			Debug.LogError("GUI camera not set up yet");
		}
		
		m_game_ui_manager = gui_mgr;
		if (m_game_ui_manager == null) {
			Debug.LogError("Panel Manager does not exist!");
		}
		
		m_panel = GetComponent<UIPanel>();
		if (m_panel == null) {
			Debug.LogError("Panel is not set up in PrizesScreen yet!");
		}
		
		m_scroll_list = GetComponentInChildren<UIScrollList>();
		if (m_scroll_list == null) {
			Debug.LogError("Scroll list is not set up in a child of " + gameObject.name + " yet!");
		}
		
		if (m_main_panel == null) {
			Debug.LogError("Main panel reference not hooked up in prizes screen!");
		}
		
		if (m_collection_set_panel_sprite == null) {
			Debug.LogError("Collection set panel sprite reference not hooked up in prizes screen!");
		}
		
		if (m_sell_collection_confirmation_panel_mgr == null) {
			Debug.LogWarning("Sell collection panel manager not hooked up in prizes screen");
		}
		
		if (m_sell_collection_confirmation_panel == null) {
			Debug.LogWarning("Sell collection panel not hooked up in prizes screen");
		}
		
		// Drags on the list itself reach on_input, which can dismiss this screen.
		m_scroll_list.AddInputDelegate(on_input);
		
		m_item_transforms = new LinkedList<Transform>();
		m_item_initial_rotations = new LinkedList<Quaternion>();
		
		CollectionSet[] collection_sets = CollectionSetManager.get_instance().get_collection_sets();
		
		m_trade_in_collection_buttons = new UIBtnChangePanel[collection_sets.Length];
		m_pulsating_base_scale = new Vector3[collection_sets.Length];
		m_trade_in_collection_locked_buttons = new UIBtnChangePanel[collection_sets.Length];
		m_trade_in_bonus_values = new TextMesh[collection_sets.Length];
		
		for(int i = 0; i < collection_sets.Length; ++i) {
				add_collection_set(collection_sets[i], i);
		}
		
		// Registered with the UI manager for PanelChange.PANEL_MAIN, so leaving for the main panel
		// clears the pulse flag.
		m_game_ui_manager.register_panel_change_delegate(stop_pulsating_current_trade_button, GameUIManager.PanelChange.PANEL_MAIN);
	}
	
	/// <summary>
	/// The back button shows only when going back is allowed and the list has scrolled to
	/// m_back_button_appears_scroll_position or further.
	/// </summary>
	public void update() {
		if(m_back_button) {
			m_back_button.SetActiveRecursively(m_can_go_back_to_main 
				&& m_scroll_list.ScrollPosition >= m_back_button_appears_scroll_position);
		}
		if(m_arrows != null) {
			foreach (GameObject arrow in m_arrows) {
				arrow.SetActiveRecursively(m_can_go_back_to_main);
			}
		}
		
		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if(collection_set_manager != null) {
			CollectionSet [] collection_sets = collection_set_manager.get_collection_sets();
			if(collection_sets != null) {
				// Bounded by both lengths so a change in the set count since init cannot index
				// past the arrays.
				for(int i = 0; i < collection_sets.Length && i < m_trade_in_collection_buttons.Length; ++i) {
					
					UIBtnChangePanel trade_in_btn = m_trade_in_collection_buttons[i];
					UIBtnChangePanel trade_in_btn_locked = m_trade_in_collection_locked_buttons[i];
					TextMesh trade_in_value = m_trade_in_bonus_values[i];
					// The bonus text is rebuilt on each call from the set's current trade-in
					// level.
					if(trade_in_value && collection_sets[i].get_associated_bonus()) {
						trade_in_value.text = collection_sets[i].get_associated_bonus().get_trade_in_text(
							collection_sets[i].current_trade_in_level());
					}
					
					if (trade_in_btn && trade_in_btn_locked) {
						// Exactly one button of the pair is active: the usable one once the set
						// has reached tier 1 or above, the locked one at tier 0.
						if(collection_sets[i].current_tier() > 0) {
							trade_in_btn.gameObject.active = true;
							trade_in_btn_locked.gameObject.active = false;
						}
						else {
							trade_in_btn.gameObject.active = false;
							trade_in_btn_locked.gameObject.active = true;
						}
					}
				}
			}
		}
	}
	
	public void on_dismiss() {
		m_sell_collection_confirmation_panel_mgr.Dismiss();
	}
	
	/// <summary>
	/// Taps are ignored. A drag's pixel delta becomes a viewport delta by subtracting the viewport
	/// point of the origin, which removes the offset. A fast enough upward drag closes the
	/// confirmation panel and brings in the main panel.
	/// </summary>
	public void on_input(ref POINTER_INFO ptr) {
		switch(ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.TAP:
			break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				if(m_can_go_back_to_main) {
				Vector3 screen_delta = m_gui_camera.ScreenToViewportPoint(ptr.inputDelta) 
				                     - m_gui_camera.ScreenToViewportPoint(Vector3.zero);
					if(screen_delta.y > DRAG_SPEED_THRESHOLD_FOR_SWITCHING * Time.deltaTime) {
						on_dismiss();
						m_game_ui_manager.BringIn(m_main_panel);
					}
				}
			break;
		}
	}
	
	/// <summary>
	/// Each prize gets an "x&lt;count&gt;" label, and the handler it registers rewrites that label
	/// whenever the prize's count changes.
	/// </summary>
	private void add_prize_into_collection_set(Prize prize, CollectionSet collection_set, UIListItemContainer uilic, int prize_idx) {
		TextMesh prize_count_text = Instantiate(m_prize_count_text_prefab) as TextMesh;
		prize_count_text.text = "x" + prize.get_num_collected();
		prize.register_num_collected_changed_handler((new_count) => { prize_count_text.text = "x" + new_count; } );
		
		uilic.MakeChild(prize_count_text.gameObject);
		prize_count_text.transform.localRotation = TEXT_LOCAL_ROTATION;
		// Labels stack along y by index: with spacing 0.18, prize 2 sits at y = -0.439 + 0.36 =
		// -0.079.
		prize_count_text.transform.localPosition = PRIZE_COUNT_BASE_OFFSET + prize_idx * new Vector3(0f, m_prize_item_y_spacing, 0f);
		// Layer 8 is given to the parts of each set entry.
		prize_count_text.gameObject.layer = 8;
	}
	
	/// <summary>
	/// Builds one scroll-list entry for a set. Each piece is parented under the container first and
	/// then given its local rotation and position, so the fixed offsets apply relative to the
	/// entry.
	/// </summary>
	public void add_collection_set(CollectionSet collection_set, int set_idx) {
		
		GameObject game_object = new GameObject("CollectionSetUI" + collection_set.get_identifier());
		UIListItemContainer uilic = game_object.AddComponent<UIListItemContainer>();
		m_scroll_list.AddItem(uilic);
		
		// set up the belt and prize highlights from the arrangement copy
		Transform arrangement_copy = collection_set.get_prize_screen_arrangement_copy();
		
		// The scale is captured before reparenting and written back after, so the arrangement
		// keeps its own size under the container.
		Vector3 original_scale = arrangement_copy.localScale;
		uilic.MakeChild(arrangement_copy.gameObject);
		arrangement_copy.localScale = original_scale;
		
		arrangement_copy.localRotation = Quaternion.identity;
		arrangement_copy.localPosition = Vector3.zero;
		
		
		// Only direct children of the arrangement are recorded.
		foreach(Transform child in arrangement_copy) {
			m_item_transforms.AddLast(child);
			m_item_initial_rotations.AddLast(child.localRotation);
		}
		
		// add all prizes into ui
		int prize_idx = 0;
		foreach(Prize prize in collection_set) {
			add_prize_into_collection_set(prize, collection_set, uilic, prize_idx);	
			
			prize_idx++;
		}
		
		// create background belt 
		SpriteRoot collection_set_bg_panel = Instantiate(m_collection_set_panel_sprite) as SpriteRoot;
		uilic.MakeChild(collection_set_bg_panel.gameObject);
		collection_set_bg_panel.transform.localRotation = Quaternion.identity;
		collection_set_bg_panel.transform.localPosition = Vector3.zero;
		collection_set_bg_panel.gameObject.layer = 8;
		// When the set has no rank texture, every child of the fresh belt copy is destroyed,
		// leaving only the bare belt.
		if( !collection_set.m_enable_rank_texture )
		{
			foreach(Transform child in collection_set_bg_panel.gameObject.transform)
			{
				Destroy(child.gameObject);
			}
		}
		
		SpriteBase title_sprite = collection_set.get_title_sprite_copy();
		uilic.MakeChild(title_sprite.gameObject);
		title_sprite.transform.localRotation = TEXT_LOCAL_ROTATION;
		title_sprite.transform.localPosition = TITLE_LOCAL_POSITION;
		title_sprite.gameObject.layer = 8;
		
		// Both trade buttons open the confirmation panel through its manager, found by the panel's
		// name.
		UIBtnChangePanel trade_in_btn = Instantiate(m_trade_button_prefab) as UIBtnChangePanel;
		trade_in_btn.changeType = UIBtnChangePanel.ChangeType.MANAGER;
		trade_in_btn.panelManager = m_sell_collection_confirmation_panel_mgr;
		trade_in_btn.panel = m_sell_collection_confirmation_panel.name;
		
		// Drags are forwarded to the scroll list so the list still scrolls when a drag starts on
		// the button. A tap fills in the confirmation text when the current level passes
		// MathHelper.within against the description count, and otherwise logs. It then replaces
		// the confirm button's delegate, so confirming trades in whichever set was tapped last.
		trade_in_btn.AddInputDelegate((ref POINTER_INFO ptr) => {
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.DRAG:
				m_scroll_list.OnInput(ptr);
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(MathHelper.within(collection_set.current_trade_in_level(), 0, 
					                 collection_set.get_associated_bonus().get_custom_description().Length)) {
					m_sell_collection_confirm_text.text= "Trade in " + 
					                                      collection_set.get_name() + "\n" + 
					                                      collection_set.get_associated_bonus().
						get_custom_description(collection_set.current_trade_in_level()) + "?";
				}
				else {
					Debug.LogWarning("could not set text " + collection_set.current_trade_in_level() + "/" 
					                 + collection_set.get_associated_bonus().get_custom_description().Length);
				}
				m_sell_collection_confirm_btn.SetInputDelegate((ref POINTER_INFO ptr2) => {
					switch (ptr2.evt) {
					case POINTER_INFO.INPUT_EVENT.TAP:
						collection_set.trade_in_tier();
						break;
					default:
						break;
					}
				});
				break;
			default:
				break;
			}
		});
		
		uilic.MakeChild(trade_in_btn.gameObject);
		trade_in_btn.transform.localRotation = TEXT_LOCAL_ROTATION;
		trade_in_btn.transform.localPosition = TRADE_BTN_LOCAL_POSITION;
		trade_in_btn.gameObject.layer = 8;
		
		UIBtnChangePanel trade_in_btn_locked = Instantiate(m_trade_button_locked_prefab) as UIBtnChangePanel;
		trade_in_btn_locked.changeType = UIBtnChangePanel.ChangeType.MANAGER;
		trade_in_btn_locked.panelManager = m_sell_collection_confirmation_panel_mgr;
		trade_in_btn_locked.panel = m_sell_collection_confirmation_panel.name;
		
		// Same drag forwarding as the unlocked button. A tap shows a "Can't trade in" message,
		// built by indexing the description array directly, and hides the confirm button.
		trade_in_btn_locked.AddInputDelegate((ref POINTER_INFO ptr) => {
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.DRAG:
				m_scroll_list.OnInput(ptr);
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(MathHelper.within(collection_set.current_trade_in_level(), 0, 
					                 collection_set.get_associated_bonus().get_custom_description().Length)) {
					m_sell_collection_confirm_text.text= "Can't trade in " + 
					                                     collection_set.get_name() + "\n" + 
					                                     collection_set.get_associated_bonus().
						get_custom_description()[collection_set.current_trade_in_level()] + ".";
				}
				else {
					Debug.LogWarning("could not set text " + collection_set.current_trade_in_level() + "/" 
					                 + collection_set.get_associated_bonus().get_custom_description().Length);
				}
				m_sell_collection_confirm_btn.gameObject.active = false;
				break;
			default:
				break;
			}
		});
		
		uilic.MakeChild(trade_in_btn_locked.gameObject);
		trade_in_btn_locked.transform.localRotation = TEXT_LOCAL_ROTATION;
		trade_in_btn_locked.transform.localPosition = TRADE_BTN_LOCAL_POSITION;
		trade_in_btn_locked.gameObject.layer = 8;
		
		// Stored at the set's index so update() and the pulse coroutine can find this set's
		// buttons.
		m_trade_in_collection_buttons[set_idx] = trade_in_btn;
		m_trade_in_collection_locked_buttons[set_idx] = trade_in_btn_locked;
		m_pulsating_base_scale[set_idx] = trade_in_btn.gameObject.transform.localScale;
		
		int trade_in_level = collection_set.current_trade_in_level();
		// The counter shows levels out of max minus one. A max of 4 gives a counter of 3, so level
		// 1 reads "1/3", and level 3 swaps in the max-tier sprite and clears the belt text. When
		// the max is 1 or less, no counter is set up.
		int max_trade_in_level = collection_set.get_max_trade_in_level()-1;
		if(max_trade_in_level > 0) {
			TextMesh tier_text = collection_set_bg_panel.GetComponentInChildren<TextMesh>();
			if(trade_in_level >= max_trade_in_level) {
				SpriteBase max_trade_in_level_text = Instantiate(m_max_tier_text_prefab) as SpriteBase;
				uilic.MakeChild(max_trade_in_level_text.gameObject);
				max_trade_in_level_text.transform.localRotation = TEXT_LOCAL_ROTATION;
				max_trade_in_level_text.transform.localPosition = TIER_COUNT_LOCAL_POSITION;
				
				// stay_disabled is set together with deactivation, which matters because update()
				// and other code reactivate objects recursively.
				ForceDeactivate bg_text = collection_set_bg_panel.GetComponentInChildren<ForceDeactivate>();
				bg_text.stay_disabled = true;
				bg_text.gameObject.active = false;
				if(tier_text) {
					tier_text.text = string.Empty;
				}
			}
			else {
				if(tier_text) {
					tier_text.text = trade_in_level + "/" + max_trade_in_level;
				}
			}
		}
		
		// add trade in icon
		SpriteBase trade_in_icon = collection_set.get_trade_in_icon_copy();
		if(trade_in_icon) {
			uilic.MakeChild(trade_in_icon.gameObject);
			trade_in_icon.transform.localRotation = TEXT_LOCAL_ROTATION;
			trade_in_icon.transform.localPosition = TRADE_IN_ICON_LOCAL_POSITION;
			trade_in_icon.gameObject.layer = 8;
		}
		
		// it needs to grab from the instantiated one, not the prefab
		TextMesh trade_in_value_text_mesh = trade_in_icon ? trade_in_icon.GetComponentInChildren<TextMesh>() : null;
		if(trade_in_value_text_mesh) {
			m_trade_in_bonus_values[set_idx] = trade_in_value_text_mesh;
			BonusItem bonus = collection_set.get_associated_bonus();
			if(bonus) {
				trade_in_value_text_mesh.text = bonus.get_trade_in_text(collection_set.current_trade_in_level());
			}
		}
		
		// Runs on each trade-in level change. At the top level it hides the belt text, adds a
		// max-tier sprite and pulses it; below the top it pulses the counter and rewrites it. It
		// reuses max_trade_in_level as captured at build time.
		collection_set.register_trade_in_level_changed_handler((new_level) => {
			SoundManager sound_mgr = SoundManager.get_instance();
			if(sound_mgr) {
				sound_mgr.play_sound(global::SoundItem.SoundEnum.SOUND_TRADE_IN_COLLECTION);
			}
			TextMesh tier_text = collection_set_bg_panel.GetComponentInChildren<TextMesh>();
			if(collection_set.get_max_trade_in_level() > 1) {
				if(new_level >= collection_set.get_max_trade_in_level()-1) {
					ForceDeactivate bg_text = collection_set_bg_panel.GetComponentInChildren<ForceDeactivate>();
					bg_text.stay_disabled = true;
					bg_text.gameObject.active = false;
					if(tier_text) {
						tier_text.text = string.Empty;
					}
					
					SpriteBase max_tier_text = Instantiate(m_max_tier_text_prefab) as SpriteBase;
					uilic.MakeChild(max_tier_text.gameObject);
					max_tier_text.transform.localRotation = TEXT_LOCAL_ROTATION;
					max_tier_text.transform.localPosition = TIER_COUNT_LOCAL_POSITION;
					
					GameUIManager gui_manager = GameUIManager.get_instance();
					if(gui_manager) {
						gui_manager.pulsate_text(max_tier_text.transform, m_pulsate_tier_text_data_set);
					}
				}
				else {
					GameUIManager gui_manager = GameUIManager.get_instance();
					if(tier_text && gui_manager) {
						gui_manager.pulsate_text(tier_text.transform, m_pulsate_tier_text_data_set);
						tier_text.text = new_level + "/" + max_trade_in_level;
					}
				}
			}
		});

		// Attached to the list and its collider refreshed only after every child is in place, so
		// the collider covers the whole entry.
		uilic.SetList(m_scroll_list);
		uilic.UpdateCollider();
	}

	/// <summary>
	/// Scrolls to the very top, position 0, and clears the jump flag that canJump reports.
	/// </summary>
	public void show_puzzle() {
		if (m_game_ui_manager.CurrentPanel != m_panel) {
			m_game_ui_manager.BringIn(m_panel);
		}
		m_CanJump = false;
		m_scroll_list.ScrollListTo(0);
	}
	
	/// <summary>
	/// Guided first visit: going back is blocked while the list eases over 1 second to the first
	/// set, the navigation tip is shown, and after a further 0.15 seconds going back is allowed
	/// again.
	/// </summary>
	public IEnumerator show_first_collection_and_show_tool_tips() {
		if (m_game_ui_manager.CurrentPanel != m_panel) {
			m_game_ui_manager.BringIn(m_panel);
		}
		
		m_can_go_back_to_main = false;
		yield return StartCoroutine(scroll_to_position_lerped(1f, m_first_collection_visible_scroll_position));
		
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr) {
			gui_mgr.display_help_message(HelpTipItem.HelpItemTypes.NAVIGATE_PRIZE_SCREEN, 0.1f);
		}
		
		yield return new WaitForSeconds(0.15f);
		
		m_can_go_back_to_main = true;
	}
	
	/// <summary>
	/// The object is activated first because Unity cannot start a coroutine on an inactive
	/// GameObject.
	/// </summary>
	public void show_how_to_get_to_this_screen_tool_tip() {
		gameObject.active = true;
		StartCoroutine(show_how_to_get_to_this_screen_tool_tip_coroutine());
	}
	
	/// <summary>
	/// Without a UI manager the coroutine ends at once and no tip appears.
	/// </summary>
	public IEnumerator show_how_to_get_to_this_screen_tool_tip_coroutine() {
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr) {
			yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());
			gui_mgr.display_help_message(HelpTipItem.HelpItemTypes.HOW_TO_GET_TO_PRIZE_SCREEN);
		}
	}
	
	public void set_show_collection_set(int set_idx) {
		m_index_of_collection_set_to_show = set_idx;
	}
	
	/// <summary>
	/// The tip waits m_show_tip_wait_time, 1 second by default, after the scroll begins.
	/// </summary>
	public void show_collection_set_and_then_show_tip() {
		show_collection_set();
		StartCoroutine(wait_and_show_tip_coroutine());
	}
	
	public void show_collection_set() {
		if(m_game_ui_manager.CurrentPanel != m_panel) {
			m_game_ui_manager.BringIn(m_panel);
		}
		
		// Clamped to 0 to 1, so a large set index pins the list at its end instead of
		// overshooting.
		m_scroll_list.ScrollListTo(Mathf.Clamp01(m_first_collection_visible_scroll_position 
			+ (m_index_of_collection_set_to_show * m_delta_collection_scroll_position)));
	}
	
	private IEnumerator wait_and_show_tip_coroutine() {
		yield return new WaitForSeconds(m_show_tip_wait_time);
		
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr) {
			gui_mgr.display_help_message(HelpTipItem.HelpItemTypes.SPEND_FIRST_PRIZE_LINE_TIP);
		}
		else {
			Debug.LogWarning("tried to display help for spending a prize line but could not get GameUIManager reference");
		}
	}
	
	public bool is_active_screen() {
		return m_game_ui_manager.CurrentPanel == m_panel;
	}
	
	public void on_bring_in() {
		on_bring_in(false);
	}
	
	/// <summary>
	/// Dismisses the confirmation panel at once and moves it to layer 9. It activates the screen,
	/// starts the arrow and title visuals, and puts the puzzle parent back at its stored position.
	/// </summary>
	public void on_bring_in(bool start_with_no_visuals) {
		m_should_cache_accelerometer_base_state_this_update = true;
		m_sell_collection_confirmation_panel_mgr.DismissImmediate();
		UIPanelManager.SetLayerRecursively(m_sell_collection_confirmation_panel.gameObject, 9);
		gameObject.active = true;
		StartCoroutine(do_temporary_visuals_coroutine(start_with_no_visuals));
		
		m_bedroom_puzzle_parent.localPosition = m_original_puzzle_position;
	}
	
	/// <summary>
	/// Runs while this panel stays current, timed with realtimeSinceStartup. The arrows blink
	/// m_num_blink_times times at the start of every m_arrow_wait_to_return cycle and stay hidden
	/// for the rest of it. Moving the start back by the total blink time skips the first blink
	/// window and also counts toward the title's stay time.
	/// </summary>
	private IEnumerator do_temporary_visuals_coroutine(bool start_with_no_visuals) {
		
		float begin_time_stamp = Time.realtimeSinceStartup;
		
		float ratio = .5f;
		float total_time_for_all_blinks = m_num_blink_times * m_arrow_blink_period;
		float time_since_began = 0;
		float blinks_phase = 0;
		float blink_phase = 0;
		
		if(start_with_no_visuals) {
			begin_time_stamp -= total_time_for_all_blinks;
		}
		m_puzzle_title.active = true;
		foreach(GameObject go in m_arrows){
			if(go == null){
				Debug.LogWarning("unassigned arrow reference");
			}
			else{
				go.SetActiveRecursively(true);	
			}
		}
		
		while(is_active_screen()) {
			yield return new WaitForEndOfFrame();
			time_since_began = Time.realtimeSinceStartup - begin_time_stamp;
			// Example with period 1, blink 0.6, fade 0.2, 3 blinks and a cycle of 5: at 6.1 s the
			// cycle phase is 1.1 and the blink phase 0.1, so alpha is 0.1 / 0.2 * 0.5 = 0.25. At
			// 8.3 s the cycle phase 3.3 is past the 3 seconds of blinks, so the arrows hide.
			blinks_phase = time_since_began % m_arrow_wait_to_return;
			if( time_since_began > m_puzzle_title_stay_time ){
				m_puzzle_title.active = false;
			}
			
			blink_phase = blinks_phase % m_arrow_blink_period;
			if(blinks_phase < total_time_for_all_blinks && blink_phase < m_arrow_blink_time) {
				
				foreach(GameObject go in m_arrows){
					if(go) go.SetActiveRecursively(true);
				}
				
				if(blink_phase < m_arrow_blink_fade_time) {
					// Fade-in goes from alpha 0 up to ratio (0.5); fade-out mirrors it; between
					// them the colour is Color.gray, whose alpha is 1.
					Color alpha_color = new Color(ratio, ratio, ratio, blink_phase / m_arrow_blink_fade_time * ratio);
					foreach(GameObject go in m_arrows) {
						if(go) go.renderer.material.color = alpha_color;
					}
				}
				else if(blink_phase >= m_arrow_blink_time - m_arrow_blink_fade_time) {
					Color alpha_color = new Color(ratio, ratio, ratio, (m_arrow_blink_time - blink_phase) / m_arrow_blink_fade_time * ratio);
					foreach(GameObject go in m_arrows) {
						if(go) go.renderer.material.color = alpha_color;
					}
				}
				else {
					foreach(GameObject go in m_arrows) {
						if(go) go.renderer.material.color = Color.gray;
					}
				}
			}
			else{
				foreach(GameObject go in m_arrows){
					if(go) go.SetActiveRecursively(false);
				}
			}
		}
	}
	
	#region IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
	/// <summary>
	/// Eases from the current position to the target over the given time, then snaps to the target
	/// exactly and releases the lock. While locked, it returns at once, so a caller's yield
	/// finishes immediately.
	/// </summary>
	private IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos) {
		if(m_scroll_to_position_lerped_locked) {
			Debug.LogWarning("attempting to call locked coroutine scroll_to_position_lerped");
		}
		else {
			m_scroll_to_position_lerped_locked = true;
			float start_pos = m_scroll_list.ScrollPosition;
			
			float end_timestamp = Time.time + amount_of_time;
			
			while(Time.time < end_timestamp) {
				// t is the elapsed fraction: with a 1 second run and 0.75 seconds left, t = 0.25
				// and the list is a quarter of the way there.
				float t = 1 - Mathf.Clamp01((end_timestamp - Time.time) / amount_of_time);
				m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);
				yield return new WaitForEndOfFrame();
			}
			m_scroll_to_position_lerped_locked = false;
			m_scroll_list.ScrollPosition =scroll_to_pos;
		}
	}
	#endregion
	
	public UIPanel get_prizes_panel() {
		return m_panel;
	}
	
	/// <summary>
	/// The result is the stop after the highest stop already reached. Stops {0, 0.3, 0.6} at
	/// position 0.35 give 0.6, and at 0.7 the position is already past the last stop, so it also
	/// gives 0.6 and the list eases back to it. Below the first stop the target stays 0.
	/// </summary>
	public void move_list_down() {
		float next_position = 0f;
		for(int i = 0; i < m_scroll_locations.Length; i++) {
			
			if(m_scroll_list.ScrollPosition >= m_scroll_locations[i]) {
				if(i >= m_scroll_locations.Length -1) {
					continue;
				}
				next_position = m_scroll_locations[i + 1];
			}
		}
		StartCoroutine(scroll_to_position_lerped(.5f, next_position));
	}
	
	public bool canJump () {
		return m_CanJump;
	}
	
	public void setCanJump (bool can_jump) {
		m_CanJump = can_jump;
	}
	
	/// <summary>
	/// The flag must be set before the start because the coroutine exits at once when it is false.
	/// Starting it by name makes it stoppable by that name.
	/// </summary>
	public void pulstate_current_trade_button() {
		m_pulsating_current_trade_button = true;
		StartCoroutine("pulsate_current_trade_button_coroutine");
	}
	
	public void stop_pulsating_current_trade_button() {
		m_pulsating_current_trade_button = false;
	}
	
	/// <summary>
	/// Grows the chosen set's button to 1.1 times its base over 0.4 seconds of fixed steps and
	/// shrinks it back over the same time. This repeats until the flag is cleared, after the
	/// current cycle finishes, and then the base scale is restored.
	/// </summary>
	private IEnumerator pulsate_current_trade_button_coroutine() {
		if(m_pulsating_current_trade_button) {
			float scale_over_time_duration = 0.4f;
			// The button object is fixed here, but the base scale is read by the current index
			// each step, so changing the index mid-pulse changes only the scale used.
			GameObject trade_btn =  m_trade_in_collection_buttons[m_index_of_collection_set_to_show].gameObject;
			
			trade_btn.transform.localScale = m_pulsating_base_scale[m_index_of_collection_set_to_show];
			
			while(m_pulsating_current_trade_button) {
				float t = 0f;
				while(t < 1f) {
					yield return new WaitForFixedUpdate();
					trade_btn.transform.localScale = Vector3.Lerp(m_pulsating_base_scale[m_index_of_collection_set_to_show], m_pulsating_base_scale[m_index_of_collection_set_to_show] * c_pulse_max_size, t);
					t += Time.fixedDeltaTime / scale_over_time_duration;
				}
				t = 0f;
				while(t < 1f) {
					yield return new WaitForFixedUpdate();
					trade_btn.transform.localScale = Vector3.Lerp(m_pulsating_base_scale[m_index_of_collection_set_to_show] * c_pulse_max_size, m_pulsating_base_scale[m_index_of_collection_set_to_show], t);
					t += Time.fixedDeltaTime / scale_over_time_duration;
				}
			}
			trade_btn.transform.localScale = m_pulsating_base_scale[m_index_of_collection_set_to_show];
		}
	}
}
