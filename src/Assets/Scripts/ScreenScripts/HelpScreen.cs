/*
 * Runs a horizontally scrolling help carousel. init hooks input on the list items, gives each
 * HelpScreenItem a normalized scroll_position, and selects the first real item and shows its text.
 * next_help_item and prev_help_item change the target index. move_help_item then sets a target
 * position and a momentum and blocks further moves through m_take_control_away. The owner must
 * call update each frame: it steps ScrollPosition by the momentum until it is within one step of
 * the target, then snaps and selects that item. Item 0 and the last item act as blank spacers, and
 * a fast leftward drag returns to MainPanel.
 */
using System.Collections;
using UnityEngine;

public class HelpScreen: MonoBehaviour
{
	/// <summary>
	/// Indexes m_movement_arrows and m_movement_words: Prev is element 0 and Next is element 1.
	/// </summary>
	private enum Arrows
	{
		Prev,
		Next
	}
	
	/// <summary>
	/// In viewport widths per second; on_any_input multiplies it by Time.deltaTime, and the
	/// negative sign means a leftward drag.
	/// </summary>
	private const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = -3f;
	
	[SerializeField]
	private TextMesh m_text_mesh;
	
	[SerializeField]
	private Camera m_gui_camera;
	
	private float scroll_speed = .005f;
	
	/// <summary>
	/// Scroll list index of the item being moved to; it starts at 1 because item 0 is blank.
	/// </summary>
	private int m_target_index = 1;
	
	private float m_select_timer_max = .5f;
	
	[SerializeField]
	private GameObject[] m_movement_arrows;
	
	[SerializeField]
	private GameObject[] m_movement_words;
	
	private UIScrollList m_scroll_list;
	
	private GameUIManager m_game_ui_manager;
	
	/// <summary>
	/// True while an animated move runs; next and prev ignore input until update snaps.
	/// </summary>
	private bool m_take_control_away;
	
	private float m_momentum;
	
	private float m_target_position;
	
	private int m_first_item_idx;
	
	private int m_last_item_idx;
	
	private float m_select_timer;
	
	private int growing_items;
	
	private const float c_time_to_grow = .75f;
	
	public void init()
	{
		// Set up references
		m_scroll_list = gameObject.GetComponentInChildren<UIScrollList>();
		m_game_ui_manager = GameUIManager.get_instance();
		
		// check that the scroll list was found
		if (m_scroll_list)
		{
			// Initialize the screen
			if (m_scroll_list.GetItem(0) == null)
			{
				Debug.LogError("Scroll list does not have items");
				return;
			}
			// set up the stop positions for each item
			float max_x = m_scroll_list.ContentExtents + m_scroll_list.GetItem(0).transform.localPosition.x;
			bool first_item = false;
			// Stops before the last item, the trailing blank, so that item gets no input delegate
			// and no stop position.
			for(int i = 0; i < m_scroll_list.Count-1; i++)
			{
				IUIListObject scroll_object = m_scroll_list.GetItem(i);
				scroll_object.AddInputDelegate(new EZInputDelegate(on_any_input));
				
				if (i > 0)
				{
					HelpScreenItem scroll_item = scroll_object.gameObject.GetComponent<HelpScreenItem>();
					if (scroll_item)
					{
						scroll_item.init();
						// Only the first HelpScreenItem found is selected and shown; later ones
						// just move m_last_item_idx forward.
						if (!first_item)
						{
							first_item = true;
							select_item(scroll_object, false);
							m_text_mesh.text = scroll_item.get_help_text();
							m_first_item_idx = i;
						}
						m_last_item_idx = i;
						scroll_item.scroll_position = (scroll_object.transform.localPosition.x + 0.009f * i) / max_x;
					}
				}
			}
		}
		
		// find the back button and attach the on drag method to it
		UIButton back_button = gameObject.GetComponentInChildren<UIButton>();
		if (back_button)
		{
			back_button.AddInputDelegate(new EZInputDelegate(on_any_input));
		}
		
		// This is to set up the first selected item so the scroll list doesn't move it by itself
		HelpScreenItem first_scroll_item = m_scroll_list.GetItem(m_target_index).gameObject.GetComponent<HelpScreenItem>();
		// Jumps straight to the stop of item m_target_index so the list starts at rest on it.
		m_scroll_list.ScrollPosition = first_scroll_item.scroll_position;
	}
	
	public void next_help_item()
	{
		// Valid targets run from 1 to Count-2.
		if (m_target_index < m_scroll_list.Count-2 && !m_take_control_away) // -2 because the last item is blank
		{
			move_help_item(++m_target_index);
		}
	}
	
	public void prev_help_item()
	{
		if (m_target_index > 1 && !m_take_control_away) // first element is blank, so don't go past 1
		{
			move_help_item(--m_target_index);
		}
	}
	
	public void move_help_item(int item_index)
	{
		HelpScreenItem scroll_item = m_scroll_list.GetItem(item_index).gameObject.GetComponent<HelpScreenItem>();
		m_target_position = scroll_item.scroll_position;
		
		m_take_control_away = true;
		set_momentum();
		
		checkArrowHide();
	}
	
	public void checkArrowHide()
	{
		if(m_movement_arrows != null)
		{
			// The arrows and words hide at the ends of the range that init recorded.
			m_movement_arrows[(int)Arrows.Next].active = (m_target_index < m_last_item_idx);
			m_movement_arrows[(int)Arrows.Prev].active = (m_target_index > m_first_item_idx);
		}
		if(m_movement_words != null)
		{
			m_movement_words[(int)Arrows.Next].active = (m_target_index < m_last_item_idx);
			m_movement_words[(int)Arrows.Prev].active = (m_target_index > m_first_item_idx);
		}
	}
	
	public void update()
	{
		if(m_take_control_away && m_momentum != 0)
		{
			m_scroll_list.ScrollPosition += m_momentum;
			
			// Snaps once within one step. Example: at 0.400 with target 0.4018, one +0.005 step
			// lands at 0.405, which is 0.0032 away, so it snaps to 0.4018 instead of stepping back
			// and forth.
			if (position_check(m_momentum)) // having to use such large magnitudes so that we don't get a bug where it doesn't exactly hit the low number
			{
				snap_selection();
				// Set exactly so the list rests on the stop, not up to one step past it.
				m_scroll_list.ScrollPosition = m_target_position;
				m_momentum = 0;
				m_take_control_away = false;
			}
		}
	}
	
	public bool position_check(float minimum_snap_range)
	{
		if(Mathf.Abs(m_scroll_list.ScrollPosition - m_target_position) <= Mathf.Abs(minimum_snap_range))
		{
			return true;
		}
		return false;
	}
	
	public void set_momentum()
	{
		// Fixed step per update call with its sign toward the target; equal positions give 0, so
		// update does nothing.
		if (m_target_position > m_scroll_list.ScrollPosition)
		{
			m_momentum = scroll_speed;
		}
		else if (m_target_position < m_scroll_list.ScrollPosition)
		{
			m_momentum = -scroll_speed;
		}
		else
		{
			m_momentum = 0;
		}
	}
	
	public void snap_selection()
	{
		select_item(m_scroll_list.GetItem(m_target_index), false);
	}
	
	private void on_any_input(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && m_gui_camera)
		{
			// Subtracting the viewport point of the origin turns a pixel delta into a fraction of
			// the viewport width.
			Vector3 screen_space_movement = m_gui_camera.ScreenToViewportPoint(ptr.inputDelta) - m_gui_camera.ScreenToViewportPoint(Vector3.zero);
			// Example: with deltaTime 0.02 the limit is -0.06, so dragging left by more than 6% of
			// the view width in one frame brings in MainPanel.
			if(screen_space_movement.x < DRAG_SPEED_THRESHOLD_FOR_SWITCHING * Time.deltaTime && m_game_ui_manager)
			{
				m_game_ui_manager.BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Forwards);
			}
		}
	}
	
	
	private void select_item(IUIListObject list_object, bool use_timer)
	{
		// With use_timer set, selection is skipped until m_select_timer reaches
		// m_select_timer_max.
		if(use_timer && m_select_timer < m_select_timer_max)
		{
			return;
		}
		
		if (m_scroll_list != null && list_object != null && m_text_mesh != null)
		{
			// Restores the previous selection to normal size before the new one is enlarged to
			// 1.25.
			if(m_scroll_list.SelectedItem != null)
			{
				(m_scroll_list.SelectedItem).transform.localScale = Vector3.one;
			}
			m_select_timer = 0;
			m_scroll_list.SelectedItem = list_object;
			list_object.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
			HelpScreenItem item = list_object.gameObject.GetComponent<HelpScreenItem>();
			if (item)
			{
				m_text_mesh.text = item.get_help_text();
			}
			else
			{
				Debug.LogWarning("HelpScreen: help_screen_item is null!");
			}
		}
	}
	
	/// <summary>
	/// Scales an object from 1 toward 1.5 over c_time_to_grow seconds. If another grow starts
	/// meanwhile, growing_items goes above 1, and this one resets its scale to 1 and stops.
	/// </summary>
	private IEnumerator grow_item(GameObject item_object)
	{
		growing_items++;
		Vector3 goal = new Vector3(1.5f, 1.5f, 1.5f);
		float t = 0;
		while(t < 1)
		{
			item_object.transform.localScale = Vector3.Lerp(Vector3.one,
			                                        goal,
			                                        t);
			yield return new WaitForFixedUpdate();
			
			if( growing_items > 1 )
			{
				item_object.transform.localScale = Vector3.one;
				break;
			}
			t += Time.deltaTime / c_time_to_grow;
		}
		growing_items--;
	}
}
