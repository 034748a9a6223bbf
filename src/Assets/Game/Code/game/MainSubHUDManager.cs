/*
 * Extends the panel manager for the in-game sub HUD. It auto-hides a revealable HUD panel after a
 * timer and shows queued tutorial arrows that point at buttons, pulsing the target and sliding the
 * arrow. init must run first, because it sets up the queue and the GameUIManager reference that
 * every panel override reports to. showMenu queues an arrow and starts a coroutine that waits for
 * its turn and for popups to clear, then shows the arrow. An arrow leaves the queue when its
 * dismissal button is released or, for a hideable-HUD arrow, when the panel is dismissed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

public class MainSubHUDManager : UIPanelManager {
	[SerializeField] float m_time_before_hud_hides = 5.0f;
	
	//arrows/hints
	public enum Arrows {
		None = 0,
		Prize,
		Shop,
		Options,
		Help,
		Menu,
		Power1,
		Power2,
		Power3,
		Power4,

		/// <summary>
		/// Count marker placed after the last real arrow; it is not an arrow itself.
		/// </summary>
		SIZE
	};
	
	[System.Serializable]
	//a specially wrapped gameobject to keep track of information about the specified arrow 
	private class ArrowInstanceData {
		[SerializeField] private ForceDeactivate m_arrow;
		[SerializeField] private GameObject m_pulsating_object;
		[SerializeField] private UIButton m_animation_dismissal_button;
		[SerializeField] private	Arrows m_arrow_type;
		[SerializeField] private bool m_is_on_hideable_hud = true;
		private bool m_showing = false;
		private Vector3 m_pulsating_base_scale;
		/// <summary>
		/// Arrow position minus the pulsating object's position, so the arrow can follow a target
		/// that moves.
		/// </summary>
		private Vector3 m_base_position;
		
		//methods
		public void reset_position_and_scale()
		{
			if(m_pulsating_object)
			{
				if(m_arrow)
				{
					// Puts the arrow back at its captured offset from the target's current
					// position.
					m_arrow.transform.position = m_base_position + m_pulsating_object.transform.position;
				}
				m_pulsating_object.transform.localScale = m_pulsating_base_scale;
			}
		}
		
		public void set_arrow_visible(bool is_visible)
		{
			if(m_arrow)
			{
				m_arrow.stay_disabled = !is_visible;
				m_arrow.gameObject.active = is_visible;
			}
		}
		
		public ForceDeactivate get_arrow() {return m_arrow;}
		public GameObject get_pulsating_object() {return m_pulsating_object;}
		public UIButton get_animation_dismissal_button() {return m_animation_dismissal_button;}
		public Arrows get_arrow_type() {return m_arrow_type;}
		public bool is_on_hideable_hud() {return m_is_on_hideable_hud;}
		public bool is_showing() {return m_showing;}
		public void set_is_showing(bool new_val) {m_showing = new_val;}
		public Vector3 get_pulsating_base_scale() { return m_pulsating_base_scale;}
		public void set_pulsating_base_scale(Vector3 new_scale) {m_pulsating_base_scale = new_scale;}
		public Vector3 get_base_position() { return m_base_position;}
		public void set_base_position(Vector3 new_position) {m_base_position = new_position;}
	}
	//show and hide variables managed by mainhudmanager
	[SerializeField] UIPanel m_hideable_hud;
	[SerializeField] UIButton m_hud_reveal_button;
	/// <summary>
	/// True while wait_for_hud_hide is counting down.
	/// </summary>
	private bool m_waiting = false;
	
	//arrow variables, also managed by MainHUDManager
	[SerializeField] private ArrowInstanceData[] m_arrows;
	private GameUIManager m_game_ui_manager_ref;
	private bool m_pulsating = false;
	/// <summary>
	/// Pending arrows in request order; the head is the one allowed to show, and an entry leaves on
	/// dismissal.
	/// </summary>
	private Queue<Arrows> m_arrow_queue;
	[SerializeField] float m_pulsating_scale_from = 0.9f;
	[SerializeField] float m_pulsating_scale_to = 1.1f;
	[SerializeField] Vector3 m_arrow_move_from = new Vector3(-0.1f, 0, 0);
	[SerializeField] Vector3 m_arrow_move_to = new Vector3(0.1f, 0, 0);
	
	public void init(GameUIManager game_ui_manager)
	{
		m_game_ui_manager_ref = game_ui_manager;
		// Any main panel change hides the revealable HUD at once.
		game_ui_manager.register_panel_change_delegate(this.hide_hud_immediate, GameUIManager.PanelChange.PANEL_ALL_NOT_SUB);
		if(m_hud_reveal_button)
		{
			m_hud_reveal_button.scriptWithMethodToInvoke = this;
			// The reveal button calls the parameterless overload by name, so a reveal always uses
			// the default delay.
			m_hud_reveal_button.methodToInvoke = "start_wait_for_hud_hide";
		}
		m_arrow_queue = new Queue<Arrows>();
		loadTutorialObjects();
	}
	
	#region "GUI" METHODS
	//load machine-specific arrow data to handle pulsating
	private void loadTutorialObjects()
	{
		if(m_arrows == null)
		{
			Debug.LogWarning("trying to load arrows but they aren't hooked up yet!");
			return;
		}
		foreach(ArrowInstanceData aid in m_arrows) 
		{
			ForceDeactivate arrow = aid.get_arrow();
			GameObject pulsating = aid.get_pulsating_object();
			if(arrow)
			{
				if(pulsating)
				{
					// Needs both objects; an arrow without a target keeps a zero offset.
					aid.set_base_position( arrow.transform.position - pulsating.transform.position);
				}
				// Every arrow starts hidden.
				arrow.stay_disabled = true;
				arrow.gameObject.active = false;
			}
			if(pulsating)
			{
				aid.set_pulsating_base_scale(pulsating.transform.localScale);
			}
		}
	}
//show/hide the gui-----------------------------------------
	private void start_wait_for_hud_hide()
	{
		start_wait_for_hud_hide(m_time_before_hud_hides);
	}

	private void start_wait_for_hud_hide(float time)
	{
		//if this hud is already counting down to hide
		if(m_waiting && curPanel != m_hideable_hud)
		{
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
		}
		//else start counting to hide again
		else
		{
			StopCoroutine("wait_for_hud_hide");
			// Started by name so the string form of StopCoroutine can cancel it; that form does
			// not stop coroutines started from an IEnumerator.
			StartCoroutine("wait_for_hud_hide", time);
		}
	}
	
	public IEnumerator wait_for_hud_hide(float time)
	{
		m_waiting = true;
		yield return new WaitForSeconds(time);
		
		// Dismisses only if the HUD is still the current panel after the wait.
		if(curPanel == m_hideable_hud)
		{
			Dismiss();
		}
		m_waiting = false;
	}
	
	public void hide_hud_immediate()
	{
		if(curPanel == m_hideable_hud)
		{
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
			Dismiss();
		}
	}
	//override of ui panel manager methods to deal with info as it pertains to the parent ui panel manager in the game ui manager
	public override bool MoveForward()
	{
		bool ret_val = base.MoveForward();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret_val;
	} 

	public override bool MoveBack()
	{
		bool ret_val = base.MoveBack();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret_val;
	}

	public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		m_game_ui_manager_ref.switched_to_sub_panel(panel);
		// Each bring-in restarts coroutines for every arrow still in the queue.
		turnOnArrowsIfPending();
	}
	
	private void turnOnArrowsIfPending()
	{
		//go through the list of pending arrow messages, for each, see if the machine has opened up to show
		//it a little message.  If so, turn it on.
		int count = m_arrow_queue.Count;
		// Cycles each entry through the queue once: dequeuing and re-enqueuing Count times leaves
		// the order unchanged, so A, B, C stays A, B, C.
		for(int i = 0; i < count; i++)
		{
			Arrows which_arrow = m_arrow_queue.Dequeue();
			int arrow_index = get_index_for_arrow(which_arrow);
			if(MathHelper.within(arrow_index, 0, m_arrows.Length))
			{
				m_arrows[arrow_index].set_is_showing(true);
				StartCoroutine(showMenuCoroutine(which_arrow));
			}
			m_arrow_queue.Enqueue(which_arrow);
		}
	}
	
	public override void Dismiss(MENU_DIRECTION dir)
	{
		// Runs before the base dismiss so that the head arrow, if it sits on the hideable HUD,
		// leaves the queue together with the panel.
		stopAnArrowOnHideableHUD();
		base.Dismiss(dir);
		m_game_ui_manager_ref.switched_to_sub_panel(null);
		m_game_ui_manager_ref.set_consider_main_panel_active(true);
	}
#endregion
#region "arrow-specific methods for showing tutorial info about the buttons

	public void showMenu(Arrows which)
	{
		// Requests made while this object is inactive are dropped, not queued.
		if(this.gameObject.active)
		{
			m_arrow_queue.Enqueue(which);
			StartCoroutine(showMenuCoroutine(which));
		}
	}
	
	public void showMenuAndToolTips(Arrows which, HelpTipItem.HelpItemTypes helpTip)
	{
		m_game_ui_manager_ref.display_help_message(helpTip);
		showMenu(which);
	}
	
	private IEnumerator showMenuCoroutine(Arrows which)
	{
		if(m_arrows == null)
		{
			Debug.LogWarning("showMenuCoroutine cannot deal with the nonexistence of arrows");
			yield break;
		}
		int arrow_index = get_index_for_arrow(which);
			
		// Polls once a second until this arrow is at the head or is the only one left.
		while(m_arrow_queue.Count > 1 && m_arrow_queue.Peek() != which)
		{
			yield return new WaitForSeconds(1.0f);
		}
		// Then waits frame by frame until no messages are pending and no popup panel is showing.
		while(MessageManager.get_instance().getMessageCounter() > 0 ||
		m_game_ui_manager_ref.get_pop_up_panel_manager().CurrentPanel != null)
		{
			yield return new WaitForEndOfFrame();
		}	
		ArrowInstanceData aid = null;
		if(MathHelper.within(arrow_index, 0, m_arrows.Length))
		{
			aid = m_arrows[arrow_index];
		}
		if(aid!=null)
		{
			aid.set_arrow_visible(true);
			startAnimating(aid);
		}
		else {Debug.Log("m_arrow_ptrs are null"); yield break;}
		
		if(aid.is_on_hideable_hud()) 
		{
			// An arrow on the hideable HUD reveals that panel and starts its auto-hide countdown;
			// the arrow is removed when the panel is dismissed.
			BringIn(m_hideable_hud, MENU_DIRECTION.Auto);
			m_game_ui_manager_ref.switched_to_sub_panel(m_hideable_hud);
			start_wait_for_hud_hide();
		}
		else
		{
			//implement a close arrow button
			UIButton animation_reset_button = aid.get_animation_dismissal_button();
			if(animation_reset_button)
			{
				// Declared as null first so the delegate can refer to itself and remove itself
				// after the first release.
				EZInputDelegate dismissal_handler = null;
				dismissal_handler = delegate(ref POINTER_INFO p_info)
				{
					if (p_info.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
					{
						aid.set_arrow_visible(false);
						aid.set_is_showing(false);
						// Dequeues only if this arrow is still at the head.
						if(m_arrow_queue.Count > 0 && m_arrow_queue.Peek() == which)
						{
							m_arrow_queue.Dequeue();
						}
						animation_reset_button.RemoveInputDelegate(dismissal_handler);
					}
				};
				animation_reset_button.AddInputDelegate(dismissal_handler);
			}
		}
	}
	
	private void startAnimating(ArrowInstanceData arrow)
	{
		// Set before the coroutines start, because each coroutine does nothing if the flag is
		// false.
		m_pulsating = true;
		StartCoroutine(startPulsatingCoroutine(arrow));
		StartCoroutine(startMovingArrowAnimation(arrow));
	}

	
	private void stopPulsating()
	{
		if(m_arrows == null)
		{
			Debug.LogWarning("trying to stop arrows from pulsating but they aren't hooked up yet!");
			return;
		}
		foreach(ArrowInstanceData aid in m_arrows)
		{
			// Restores every arrow's offset and target scale, whichever arrows were animating.
			aid.reset_position_and_scale();
		}
		m_pulsating = false;
	}
	
	private IEnumerator startPulsatingCoroutine(ArrowInstanceData arrow)
	{
		if(arrow == null)
		{
			Debug.LogWarning("startPulsatingCoroutine got null arrow");
			yield break;
		}
		float scale_over_time_duration = 0.5f;
		GameObject pulsate_object = arrow.get_pulsating_object();
		Vector3 pulsating_base_scale = arrow.get_pulsating_base_scale();
		if(m_pulsating && pulsate_object)
		{
			Transform pulsate_transform = pulsate_object.transform;
			pulsate_transform.localScale = pulsating_base_scale;

			// t starts at 1, so the first t-- gives 0; after that, each t-- keeps the overshoot,
			// so ending at 1.03 starts the next half at 0.03. Each half lasts 0.5 seconds.
			// m_pulsating is only checked after both halves, so once it clears, the current cycle
			// finishes before the base scale is restored.
			for(float t = 1.0f; m_pulsating;)
			{
				for(t-- ; t < 1.0f ; )
				{
					// With the default settings, the target scales between 0.9 and 1.1 of its
					// captured base scale.
					pulsate_transform.localScale = Vector3.Lerp(pulsating_base_scale * m_pulsating_scale_from,
						pulsating_base_scale * m_pulsating_scale_to, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime/scale_over_time_duration;
				}
				for(t-- ; t < 1.0f ; )
				{
					pulsate_transform.localScale = Vector3.Lerp(pulsating_base_scale * m_pulsating_scale_to, 
						pulsating_base_scale * m_pulsating_scale_from, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime/scale_over_time_duration;
				}
			}
			pulsate_transform.localScale = pulsating_base_scale;
		}
	}
	
	private IEnumerator startMovingArrowAnimation(ArrowInstanceData arrow)
	{
		if(arrow == null)
		{
			Debug.LogWarning("startMovingArrowAnimation got null arrow");
			yield break;
		}
		float scale_over_time_duration = 0.25f;
		ForceDeactivate arrow_ptr = arrow.get_arrow();
		GameObject pulsating_obj = arrow.get_pulsating_object();
		Vector3 base_position = arrow.get_base_position();
		
		
		if(m_pulsating && arrow_ptr && pulsating_obj)
		{
			Transform arrow_transform = arrow_ptr.transform;
			Transform pulsating_obj_transform = pulsating_obj.transform;
			arrow_transform.position = base_position + pulsating_obj_transform.position;
			for(float t = 1.0f; m_pulsating;)
			{
				for(t-- ; t < 1.0f ; )
				{
					// Adds a sideways offset, from -0.1 to 0.1 on x by default, to the target's
					// tracked position, taking 0.25 seconds each way.
					arrow_transform.position = base_position + pulsating_obj_transform.position + Vector3.Lerp(m_arrow_move_from, m_arrow_move_to, t);
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime/scale_over_time_duration;
				}
				for(t-- ; t < 1.0f ; )
				{
					arrow_transform.position = base_position + pulsating_obj_transform.position + Vector3.Lerp(m_arrow_move_to, m_arrow_move_from, t)
						;
					yield return new WaitForEndOfFrame();
					t += Time.deltaTime/scale_over_time_duration;
				}
			}
			arrow_transform.position = base_position + pulsating_obj_transform.position;
		}
	}
	
	/// <summary>
	/// Stops every animation and hides every arrow, but leaves the queue as it is.
	/// </summary>
	public void hideArrows()
	{
		if(m_arrows == null)
		{
			Debug.LogWarning("trying to stop arrows from pulsating but they aren't hooked up yet!");
			return;
		}
		stopPulsating();
		foreach(ArrowInstanceData aid in m_arrows)
		{
			aid.set_arrow_visible(false);
			aid.set_is_showing(false);
		}
	}
	
	//if the menu was revealed temporarily but has to be sent to the sub hud, dont forget that virtual tutorial
	private void stopAnArrowOnHideableHUD()
	{
		// Only the head arrow is checked.
		if(m_arrow_queue.Count > 0)
		{
			Arrows top_arrow = m_arrow_queue.Peek();
			int arrow_index = get_index_for_arrow(top_arrow);
			if(MathHelper.within(arrow_index, 0, m_arrows.Length))
			{
				ArrowInstanceData aid = m_arrows[arrow_index];
				if(aid!=null && aid.is_on_hideable_hud())
				{
					aid.set_arrow_visible(false);
					aid.set_is_showing(false);
					m_arrow_queue.Dequeue();
				}
			}
		}
	}
	
	/// <summary>
	/// True if any arrow is marked as showing; null entries are skipped.
	/// </summary>
	public bool isShowingArrow()
	{
		if(m_arrows == null)
		{
			Debug.LogWarning("trying to check panel state of arrows but they aren't hooked up yet!");
			return false;
		}
		foreach(ArrowInstanceData aid in m_arrows)
		{
			if(aid!=null && aid.is_showing())
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first index whose arrow type matches, or -1 when none matches or the array is
	/// missing.
	/// </summary>
	public int get_index_for_arrow(Arrows which)
	{
		if(m_arrows != null)
		{
			for(int i = 0; i < m_arrows.Length; i++)
			{
				ArrowInstanceData aid = m_arrows[i];
				if(aid!=null && aid.get_arrow_type() == which)
				{
					return i;
				}
			}
		}
		
		return -1;
	}
#endregion
}
