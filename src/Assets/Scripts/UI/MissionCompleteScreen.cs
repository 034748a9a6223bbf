/*
 * Shows the mission-complete panel with the reward just earned, the next mission's reward and the
 * next mission's description. init must run first: it attaches on_input to the OK button, takes
 * the panel manager from the parent and the panel from this object. bring_in then plays a sound,
 * brings the panel in, stores the reward and next mission, and redraws both reward groups and the
 * objective text. Each reward group is moved to sit where its center placeholder sits. A tap on OK
 * calls every handler added through register_ok_pressed_handler and then hides the mission arrow.
 */
using UnityEngine;

// this is our mission complete screen
public class MissionCompleteScreen : MonoBehaviour
{
	[SerializeField]
	private UIButton m_ok_button;

	[SerializeField]
	private MissionRewardsGroup m_current_rewards_group;

	[SerializeField]
	private MissionRewardsGroup m_next_rewards_group;

	[SerializeField]
	private Transform m_current_rewards_center;
	
	[SerializeField]
	private Transform m_next_rewards_center;

	[SerializeField]
	private TextMesh m_next_mission_objective_text = null;

	/// <summary>
	/// Both are null until init fills them; bring_in and is_panel_up read them.
	/// </summary>
	private UIPanelManager m_panel_manager = null;
	private UIPanelBase m_mission_complete_panel = null;
	/// <summary>
	/// Stored by bring_in, then read by refresh_rewards and refresh_next_mission_text.
	/// </summary>
	private Mission.MissionReward m_current_reward = null;
	private Mission m_next_mission = null;

	public delegate void MissionScreenCallback();
	/// <summary>
	/// Multicast event: handlers run in the order they were added, and adding the same delegate
	/// twice makes it run twice per tap.
	/// </summary>
	private event MissionScreenCallback m_ok_pressed_event;

	// establish things in our control
	public void init()
	{
		if ( m_ok_button == null )
		{
			Debug.LogWarning( "OK button not hooked up in mission complete screen" );
		}
		else
		{
			// The button calls on_input for every pointer event, so on_input does the filtering.
			m_ok_button.AddInputDelegate( on_input );
		}

		// try to get a reference to the panel manager
		m_panel_manager = transform.parent.GetComponent<UIPanelManager>();
		// init logs and carries on when a reference is missing; bring_in checks both before
		// bringing the panel in.
		if ( m_panel_manager == null )
		{
			Debug.LogWarning( "Could not find panel manager for mission complete screen" );
		}

		// grab ref to the mission complete panel base
		m_mission_complete_panel = GetComponent<UIPanelBase>();
		if ( m_mission_complete_panel == null )
		{
			Debug.LogWarning( "Could not find UI panel for mission complete screen" );
		}
	}

	public UIPanelBase get_panel()
	{
		return m_mission_complete_panel;
	}

	// register a function to be called when we press OK
	// so we know what to do from where we are
	public void register_ok_pressed_handler( MissionScreenCallback cb )
	{
		m_ok_pressed_event += cb;
	}

	/// <summary>
	/// The reward and mission are stored and redrawn even when the panel could not be brought in.
	/// </summary>
	public void bring_in( Mission.MissionReward current_reward_to_show, Mission next_mission )
	{
		if ( m_panel_manager && m_mission_complete_panel )
		{
			SoundManager sound_mgr = SoundManager.get_instance();
			if ( sound_mgr )
			{
				sound_mgr.play_sound( SoundItem.SoundEnum.SOUND_MISSION_COMPLETE, false );
			}

			m_panel_manager.BringIn( m_mission_complete_panel );
		}
		else
		{
			Debug.LogError( "invalid panel manager or panel reference!" );
		}

		m_current_reward = current_reward_to_show;
		m_next_mission = next_mission;

		// Runs after BringIn. refresh_rewards does nothing while this game object is inactive.
		refresh_rewards();

		refresh_next_mission_text();
	}

	private void refresh_rewards()
	{
		if ( gameObject.active )
		{
			if ( m_current_rewards_group && m_current_rewards_center )
			{
				// The parent is set first, so the local scale, rotation and position copied next
				// are in the same space as the placeholder. The group then lands exactly on it.
				m_current_rewards_group.transform.parent = m_current_rewards_center.transform.parent;
				m_current_rewards_group.transform.localScale = m_current_rewards_center.transform.localScale;
				m_current_rewards_group.transform.localRotation = m_current_rewards_center.transform.localRotation;
				m_current_rewards_group.transform.localPosition = m_current_rewards_center.transform.localPosition;

				m_current_rewards_group.represent_reward(m_current_reward);
			}

			// With no next mission, the next-rewards group keeps whatever it showed before.
			if ( m_next_rewards_group && m_next_rewards_center && m_next_mission )
			{
				m_next_rewards_group.transform.parent = m_next_rewards_center.transform.parent;
				m_next_rewards_group.transform.localScale = m_next_rewards_center.transform.localScale;
				m_next_rewards_group.transform.localRotation = m_next_rewards_center.transform.localRotation;
				m_next_rewards_group.transform.localPosition = m_next_rewards_center.transform.localPosition;

				m_next_rewards_group.represent_reward( m_next_mission.get_reward() );
			}
		}
	}

	private void refresh_next_mission_text()
	{
		// A null next mission leaves the previous objective text in place.
		if ( m_next_mission_objective_text && m_next_mission )
		{
			m_next_mission_objective_text.text = m_next_mission.get_description();
		}
	}

	public bool is_panel_up()
	{
		// True only while the panel manager's current panel is this screen's panel.
		return ( m_panel_manager.CurrentPanel == m_mission_complete_panel );
	}

	#region input management
	// This is all the input
	public void on_input( ref POINTER_INFO ptr )
	{
		// Only taps count. The arrow is hidden only when at least one handler is registered.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			if ( m_ok_pressed_event != null )
			{
				m_ok_pressed_event();

				MissionManager.get_instance().showArrow( false );
			}
		}
	}
	#endregion
}
