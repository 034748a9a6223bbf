/*
 * Shows the current mission in a larger panel: text, a progress bar and its reward. init checks
 * the serialized references, initializes the rewards group, finds the panel manager on the parent
 * and the panel on this object, and hides the reward. update, called once per frame from outside,
 * moves the bar toward the current mission's progress at a capped rate. set_reward stores the
 * reward and redraws it. bring_in and on_bring_in redraw it again. on_dismiss notifies the pop-up
 * panel manager, hides the mission arrow and hides the reward.
 */
using UnityEngine;

// This UI elements shows the mission in an expanded view from the hud mission element
public class MissionInfoScreen : MonoBehaviour
{
	[SerializeField]
	private UIProgressBar m_progress_bar;

	[SerializeField]
	private float m_progress_update_speed;

	[SerializeField]
	private TextMesh m_mission_text_mesh;

	[SerializeField]
	private TextMesh m_progress_text_mesh;

	[SerializeField]
	private MissionRewardsGroup m_rewards_group;

	[SerializeField]
	private Transform m_rewards_center;

	private UIPanelManager m_panel_manager = null;
	private UIPanelBase m_mission_info_panel = null;
	private Mission.MissionReward m_current_reward = null;

	public void init()
	{
		if (m_progress_bar == null)
		{
			Debug.LogError( "progress bar not hooked up to MissionInfoScreen!" );
		}

		if (m_progress_update_speed <= 0.0f)
		{
			Debug.LogError( "invalid progress bar speed on MissionInfoScreen!" );
		}

		if ( m_mission_text_mesh == null)
		{
			Debug.LogError( "mission text mesh not hooked up to MissionInfoScreen!" );
		}

		if ( m_progress_text_mesh == null)
		{
			Debug.LogError( "progress text mesh not hooked up to MissionInfoScreen!" );
		}

		if ( m_rewards_group )
		{
			m_rewards_group.init();
		}
		else
		{
			Debug.LogWarning( "mission rewards group not hooked up to MissionInfoScreen" );
		}

		// try to get a reference to the panel manager
		m_panel_manager = transform.parent.GetComponent<UIPanelManager>();
		if ( m_panel_manager == null )
		{
			Debug.LogWarning( "Could not find panel manager for MissionInfoScreen" );
		}

		// grab ref to the mission info panel base
		m_mission_info_panel = GetComponent<UIPanelBase>();
		if ( m_mission_info_panel == null )
		{
			Debug.LogWarning( "Could not find UI panel for MissionInfoScreen" );
		}

		// Keeps the reward amounts hidden until a reward is represented.
		clear_reward();
	}

	public void update()
	{
		// get the progress we are heading towards
		float progressTarget = 1.0f;

		MissionManager mm = MissionManager.get_instance();
		if ( mm )
		{
			Mission currentMission = mm.get_current_mission();
			if ( currentMission )
			{
				progressTarget = currentMission.get_progress();
			}
		}
		else
		{
			Debug.LogWarning( "could not obtain MissionManager!" );
		}

		// if we are not there, animate it
		if (m_progress_bar.Value < progressTarget)
		{
			// The step is capped by Min so the bar never passes the target. Example: speed 0.5,
			// deltaTime 0.1, bar 0.2, target 0.6. The bar reaches 0.25 this frame. At 0.58 it
			// would clamp to 0.6.
			m_progress_bar.Value = Mathf.Min(progressTarget, m_progress_bar.Value + Time.deltaTime * m_progress_update_speed);
		}
		else if (m_progress_bar.Value > progressTarget)
		{
			// Mirror of the rise: the bar falls at the same rate and stops at the target.
			m_progress_bar.Value = Mathf.Max(progressTarget, m_progress_bar.Value - Time.deltaTime * m_progress_update_speed);
		}
	}

	public void set_text(string new_mission_text, string new_progress_text)
	{
		m_mission_text_mesh.text = new_mission_text;
		m_progress_text_mesh.text = new_progress_text;
	}

	public void set_reward( Mission.MissionReward reward )
	{
		m_current_reward = reward;
		// When the object is inactive only the reward is stored; on_bring_in draws it later.
		refresh_reward();
	}

	/// <summary>
	/// Jumps the bar at once. update animates from this value toward the mission's progress
	/// afterwards.
	/// </summary>
	public void reset_bar(float bar_value)
	{
		m_progress_bar.Value = bar_value;
	}

	private void clear_reward()
	{
		if ( m_rewards_group )
		{
			m_rewards_group.clear();
		}
	}

	public void on_bring_in()
	{
		// Redraws the stored reward after the panel is brought in, in case it was set while
		// inactive.
		refresh_reward();
	}

	public void on_dismiss()
	{
		// send a dismiss panel action to the pop up panel manager
		GameUIManager ui_mgr = GameUIManager.get_instance();
		if ( ui_mgr )
		{
			PopUpPanelManager popup_mgr = ui_mgr.get_pop_up_panel_manager();
			if ( popup_mgr )
			{
				// The pop-up manager is told only when both the UI manager and the pop-up manager
				// exist.
				popup_mgr.on_panel_dismiss();
			}

			MissionManager.get_instance().showArrow( false );
		}

		// The reward is hidden on every dismiss, even without a UI manager. m_current_reward is
		// kept, so the next bring_in shows it again.
		clear_reward();
	}

	private void refresh_reward()
	{
		if ( gameObject.active  && m_rewards_group )
		{
			// Setting the parent before the local values places the group exactly on the rewards
			// center placeholder.
			m_rewards_group.transform.parent = m_rewards_center.transform.parent;
			m_rewards_group.transform.localScale = m_rewards_center.transform.localScale;
			m_rewards_group.transform.localRotation = m_rewards_center.transform.localRotation;
			m_rewards_group.transform.localPosition = m_rewards_center.transform.localPosition;

			m_rewards_group.represent_reward( m_current_reward );
		}
	}

	public void bring_in()
	{
		if ( m_panel_manager && m_mission_info_panel )
		{
			m_panel_manager.BringIn( m_mission_info_panel );
			on_bring_in();
		}
		else
		{
			Debug.LogError( "invalid panel manager or panel reference!" );
		}
	}

	public bool is_panel_up()
	{
		return ( m_panel_manager.CurrentPanel == m_mission_info_panel );
	}
}
