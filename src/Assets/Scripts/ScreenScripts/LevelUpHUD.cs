/*
 * Animates XP progress bars toward a target value and plays the level-up sequence when a target
 * reaches 1. Slot 0 of the paired arrays belongs to the running lerp. Slot 1 holds one value
 * queued while the lerp runs, which wait_for_current_progress_bar hands over. Further values wait
 * behind it in wait_to_wait_for_current_progress_bar. When a lerp ends with
 * m_progress_bar_waiting_to_level set, the level icon plays, the level number goes up halfway
 * through, the next bonus sprite is swapped in, and the bars reset to 0 after m_xp_bar_reset_time.
 * init must run first.
 */
using System.Collections;
using UnityEngine;

public class LevelUpHUD: MonoBehaviour
{
    [SerializeField] UIProgressBar[] m_progress_bar;
	/// <summary>
	/// One speed per bar, in bar units per second, matched to m_progress_bar by index; init logs an
	/// error if the counts differ.
	/// </summary>
	[SerializeField] float[] m_progress_update_speed;
	
	[SerializeField] float m_level_icon_transition_time = 3f;
	
	[SerializeField] bool m_level_using_panel;
	[SerializeField] GameObject m_level_icon;
	[SerializeField] TextMesh m_level_icon_text_mesh;
	
	[SerializeField] float m_bonus_change_time = 1.5f;
	[SerializeField] UIPanel m_bonus_icon;
	
	[SerializeField] float m_xp_bar_reset_time = 3f;
	
	UIPanel m_level_icon_panel = null;
	PackedSprite m_level_icon_sprite = null;
	
    /// <summary>
    /// A front copy and a mirrored back copy of the current bonus sprite.
    /// </summary>
    GameObject[] m_current_bonus_sprite = new GameObject[2];
	
	bool[] m_progress_bar_coroutine_running = new bool[2];
	bool m_progress_bar_waiting_to_level = false;
	float[] m_progress_bar_target_value = new float[2];
	
	PackedSprite m_next_sprite = null;
	
	/// <summary>
	/// Number of queued wait_to_wait coroutines; while it is above zero, new values also queue so
	/// they keep their order.
	/// </summary>
	int m_number_of_wait_to_waits_waiting = 0;
	
	public void init(float initial_progress_bar_value, int player_level, LevelManager level_manager)
	{
		if (m_progress_bar.Length != m_progress_update_speed.Length)
		{
			Debug.LogError("LevelUpHUD: m_progress_bar.Length != m_progress_update_speed.Length");
		}
		if (!m_bonus_icon)
		{
			Debug.LogWarning("Bonus icon not set up in level up hud.");
		}
		if (!m_level_icon_text_mesh)
		{
			Debug.LogWarning("level text mesh not set up in level up hud.");
		}
		
		
		if(m_level_icon)
		{
			if(m_level_using_panel)
			{
				m_level_icon_panel = m_level_icon.GetComponent<UIPanel>();
			}
			else
			{
				m_level_icon_sprite = m_level_icon.GetComponent<PackedSprite>();
			}
		}
		
		foreach (UIProgressBar bar in m_progress_bar)
		{
			if (!bar)
			{
				Debug.LogError("LevelUpHUD: not all progress bars hooked up.");
			}
			
			// This runs even after a missing bar has been logged.
			bar.Value = initial_progress_bar_value;
		}
		
		if (m_level_icon_text_mesh)
		{
			m_level_icon_text_mesh.text = "" + player_level;
		}
		if (level_manager)
		{
			set_up_sprite(level_manager.get_bonus_icon(player_level));
		}
	}
	
	public void update_progress_bar_yielding(float new_value, LevelManager level_mgr, int cur_level)
	{
		if (!m_progress_bar_coroutine_running[0])
		{
			// No lerp is running: a full value flags a level-up, and the bars then animate up to
			// 1.
			if(new_value >= 1) // set up leveling up
			{
				set_up_level_up(level_mgr, cur_level);
			}
			else // reset the level up data if we went back a level or bought nitro
			{
				m_progress_bar_waiting_to_level = false;
				
				if(new_value < m_progress_bar[0].Value)
				{
					// Example: a bar at 0.6 and a new value of 0.3 set the bar to 0.25, so it
					// visibly grows to 0.3.
					m_progress_bar[0].Value = Mathf.Max(new_value - 0.05f, 0); // subtract a certain amount so it doesn't appear to just jump
				}
				
				if(m_level_icon_text_mesh)
				{
					// The text must stay a plain integer, because int.Parse reads it back here and
					// in increment_level_up_number.
					int level = int.Parse(m_level_icon_text_mesh.text);
					
					if (cur_level != level)
					{
						m_level_icon_text_mesh.text = "" + cur_level;
					}
				}
			}
			
			update_progress_bar(new_value);
		}
		else
		{
			if(m_progress_bar_waiting_to_level)
			{
				if (m_progress_bar_coroutine_running[1])
				{
					// Queues behind the pending value when others are already queued, or when the
					// pending value is a level-up and the new one is lower, which means it belongs
					// to the next level.
					if (m_number_of_wait_to_waits_waiting > 0 ||
						new_value < m_progress_bar_target_value[1] && m_progress_bar_target_value[1] >= 1)
					{
						gameObject.active = true;
						StartCoroutine(wait_to_wait_for_current_progress_bar(new_value, level_mgr, cur_level));
						return;
					}
				}
				// Otherwise the newest value replaces the pending one.
				m_progress_bar_target_value[1] = new_value;
				if(!m_progress_bar_coroutine_running[1])
				{
					gameObject.active = true;
					StartCoroutine(wait_for_current_progress_bar(level_mgr, cur_level));
				}
			}
			else
			{
				if(new_value >= 1) // set up leveling up
				{
					set_up_level_up(level_mgr, cur_level);
				}
				else
				{
					// While a lerp is running toward a normal value, only increases are taken.
					if(new_value >= m_progress_bar_target_value[0])
					{
						m_progress_bar_target_value[0] = new_value;
					}
					else
					{
						// ignore incoming value
					}
				}
			}
		}
	}
	
	void set_up_level_up(LevelManager level_mgr, int cur_level)
	{
		m_progress_bar_waiting_to_level = true;
		if (!m_bonus_icon)
		{
			return;
		}
		m_next_sprite = level_mgr.get_bonus_icon(cur_level+1);
		if (!m_next_sprite)
		{
			Debug.LogWarning("LevelUpHUD: can't get PackedSprite Component from game objects");
			return;
		}
	}
	
	void update_progress_bar(float new_value)
	{
		m_progress_bar_target_value[0] = new_value;
		if (!m_progress_bar_coroutine_running[0])
		{
			// A coroutine cannot start on an inactive GameObject, so the object is activated
			// before each StartCoroutine.
			gameObject.active = true;
			StartCoroutine(lerp_progress_bar_coroutine());
		}
		else
		{
			// we're fine, m_progress_bar_target_value is forcing the values, coroutine already running
		}
	}
	
	IEnumerator lerp_progress_bar_coroutine()
	{
		m_progress_bar_coroutine_running[0] = true;
		int loop_count = 0;
		bool still_updating = true;
		while(still_updating)
		{
			still_updating = false;
			for (int i = 0; i < m_progress_bar.Length; i++)
			{
				// Example: speed 0.5 and deltaTime 0.02 add 0.01 per step, so going from 0.25 to
				// 0.3 takes five steps. Values are capped at 1 but can end slightly past a lower
				// target.
				if (m_progress_bar[i].Value < Mathf.Min(m_progress_bar_target_value[0], 1))
				{
					m_progress_bar[i].Value = Mathf.Min(Time.deltaTime * m_progress_update_speed[i] + m_progress_bar[i].Value, 1);
					still_updating = true;
				}
			}
			// wait before evaluating more, so we don't bog down the system
			yield return new WaitForFixedUpdate();
			loop_count++;
		}
		
		// Reached only after every bar has stopped, so the level-up plays on a full bar.
		if(m_progress_bar_waiting_to_level)
		{
			initiate_level_up_transform();
			yield return new WaitForSeconds(m_xp_bar_reset_time);
			
			foreach (UIProgressBar bar in m_progress_bar)
			{
				bar.Value = 0;
			}
			m_progress_bar_waiting_to_level = false;
		}
		
		m_progress_bar_coroutine_running[0] = false;
	}
	
	IEnumerator wait_for_current_progress_bar(LevelManager level_mgr, int cur_level)
	{
		m_progress_bar_coroutine_running[1] = true;
		while(m_progress_bar_coroutine_running[0])  // wait for the previous coroutine to end
		{
			yield return new WaitForFixedUpdate();
		}
		// Hands the queued value to slot 0 once the running lerp has ended; a value of 1 or more
		// flags the next level-up.
		m_progress_bar_target_value[0] = m_progress_bar_target_value[1];
		if (m_progress_bar_target_value[0] >= 1)
		{
			m_progress_bar_waiting_to_level = true;
			m_next_sprite = level_mgr.get_bonus_icon(cur_level + 1);
			if (!m_next_sprite)
			{
				Debug.LogWarning("LevelUpHUD: can't get PackedSprite Component from game objects");
			}
		}
		gameObject.active = true;
		StartCoroutine(lerp_progress_bar_coroutine());
		m_progress_bar_coroutine_running[0] = true; // to prevent racing conditions, so one frame passes after starting from the mgr
		m_progress_bar_coroutine_running[1] = false;
	}
	
	IEnumerator wait_to_wait_for_current_progress_bar(float new_value, LevelManager level_mgr, int cur_level)
	{
		m_number_of_wait_to_waits_waiting++;
		while(m_progress_bar_coroutine_running[1]) // wait for the previous coroutine to end
		{
			yield return new WaitForFixedUpdate();
		}
		
		m_progress_bar_target_value[1] = new_value;
		gameObject.active = true;
		StartCoroutine(wait_for_current_progress_bar(level_mgr, cur_level));
		m_number_of_wait_to_waits_waiting--;
	}
	
    IEnumerator set_progress_bar_values_delayed(float new_value, float time)
    {
        yield return new WaitForSeconds(time);
		foreach (UIProgressBar bar in m_progress_bar)
		{
			bar.Value = new_value;
		}
    }
	
	public void initiate_level_up_transform()
	{
		if(m_level_using_panel)
		{
			if (m_level_icon_panel)
			{
				m_level_icon_panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			}
		}
		else
		{
			if (m_level_icon_sprite)
			{
				m_level_icon_sprite.PlayAnim(0);
			}
		}
		
		gameObject.active = true;
		// The level number changes halfway through the icon transition: with the default 3
		// seconds, it changes after 1.5 seconds.
		StartCoroutine(increment_level_up_number(m_level_icon_transition_time / 2));
		
		if (m_bonus_icon)
		{
			m_bonus_icon.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			StartCoroutine(change_sprites(m_bonus_change_time));
		}
	}
	
	IEnumerator increment_level_up_number(float wait_time)
	{
		if (!m_level_icon_text_mesh)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(wait_time);
		
		int level = int.Parse(m_level_icon_text_mesh.text) + 1;
		
		m_level_icon_text_mesh.text = "" + level;
	}
	
	IEnumerator change_sprites(float wait_time)
	{
		yield return new WaitForSeconds(wait_time);
		set_up_sprite(m_next_sprite);
	}
	
	void set_up_sprite(PackedSprite sprite)
	{
		if (m_current_bonus_sprite[0] != null)
		{
			// Only slot 0 is checked because both copies are always made together.
			GameObject.Destroy(m_current_bonus_sprite[0]);
			GameObject.Destroy(m_current_bonus_sprite[1]);
		}
		
		if (sprite && m_bonus_icon)
		{
			for(int i = 0; i < m_current_bonus_sprite.Length; i++)
			{
				m_current_bonus_sprite[i] = (GameObject)GameObject.Instantiate(sprite.gameObject);
				m_current_bonus_sprite[i].transform.parent = m_bonus_icon.transform;
				m_current_bonus_sprite[i].transform.localPosition = Vector3.zero;
				// Copy 1 is turned 180° about Y and scaled to (-1, 1, 1), since Vector3.one -
				// 2*Vector3.right has x = -1; copy 0 keeps identity rotation and unit scale.
				m_current_bonus_sprite[i].transform.localRotation = i == 0?Quaternion.identity:Quaternion.Euler(0f,180f,0f);
				m_current_bonus_sprite[i].transform.localScale = (Vector3.one - 2*i*Vector3.right);
				
				// Both copies draw in the DEPTH_UI8 render queue.
				DepthManager.setup_render_queue(m_current_bonus_sprite[i], DepthManager.DepthValues.DEPTH_UI8);
			}
		}
	}
}
