using System.Collections; 
using UnityEngine;

public class MissionHUD : MonoBehaviour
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
	private SpriteBase m_new_mission_sprite;

	//Tweaking value
	private float m_animation_total_duration = 2.0f;

	//Tweaking value
	private float m_animation_scale_transition_duration = 0.25f;

	/// <summary>
	/// Allows one text animation at a time. Later coroutines spin until it is released.
	/// </summary>
	bool m_animate_new_mission_text_coroutine_lock = false;

	public void init()
	{
		if (m_progress_bar == null)
		{
			Debug.LogError( "progress bar not hooked up to mission HUD!" );
		}

		if (m_progress_update_speed <= 0.0f)
		{
			Debug.LogError( "invalid progress bar speed on mission HUD!" );
		}

		if ( m_mission_text_mesh == null)
		{
			Debug.LogError( "mission text mesh not hooked up to mission HUD!" );
		}

		if ( m_progress_text_mesh == null)
		{
			Debug.LogError( "progress text mesh not hooked up to mission HUD!" );
		}

		// X and y are zeroed but z is kept, because the animation uses z as the sprite's full
		// scale.
		if (m_new_mission_sprite)
		{
			m_new_mission_sprite.renderer.enabled = false;
			m_new_mission_sprite.transform.localScale = new Vector3(0.0f, 0.0f, m_new_mission_sprite.transform.localScale.z);
		}
	}

	/// <summary>
	/// Called externally each frame. The bar moves toward the target by speed × deltaTime and never
	/// passes it. Example: speed 0.5 with a 0.1s frame moves 0.05. With no manager or mission, the
	/// target is 1.
	/// </summary>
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
			Debug.LogWarning( "could not obtain reference to MissionManager instance" );
		}

		// if we are not there, animate it
		if (m_progress_bar.Value < progressTarget)
		{
			m_progress_bar.Value = Mathf.Min(progressTarget, m_progress_bar.Value + Time.deltaTime * m_progress_update_speed);
		}
		else if (m_progress_bar.Value > progressTarget)
		{
			m_progress_bar.Value = Mathf.Max(progressTarget, m_progress_bar.Value - Time.deltaTime * m_progress_update_speed);
		}
	}

	IEnumerator animate_new_mission_text_coroutine(string new_mission_text, string new_progress_text)
	{
		// Wait till mission HUD's parent panel is active to show new mission beginnings
		yield return StartCoroutine(GameUIManager.get_instance().wait_until_main_panel_is_active());
		while( m_animate_new_mission_text_coroutine_lock )
		{
			yield return new WaitForEndOfFrame();
		}
		if( m_animate_new_mission_text_coroutine_lock )
		{
			Debug.LogWarning( "attempting to animate mission text with more than one coroutine" );
		}
		else
		{
			m_animate_new_mission_text_coroutine_lock = true;
			m_new_mission_sprite.renderer.enabled = true;
			m_new_mission_sprite.Animating = true;
			bool have_not_swapped_text = true;

			// Real time is used so the animation ignores Time.timeScale.
			float start_timestamp = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup < start_timestamp + m_animation_total_duration)
			{
				// Grow through rotation, shrink through rotation
				float scale_factor = m_new_mission_sprite.transform.localScale.z;
				float t = Time.realtimeSinceStartup - start_timestamp;
				if(t < m_animation_scale_transition_duration)
				{
					scale_factor *= t / m_animation_scale_transition_duration;
				}
				else if(t >= m_animation_total_duration - m_animation_scale_transition_duration)
				{
					scale_factor *= (m_animation_total_duration - t) / m_animation_scale_transition_duration;
				}
				m_new_mission_sprite.transform.localScale = new Vector3(scale_factor, scale_factor,
						m_new_mission_sprite.transform.localScale.z);

				// Gravy shrink text so it can be replaced with new mission's text
				if(t < 0.5f * m_animation_scale_transition_duration)
				{
					m_mission_text_mesh.transform.localScale = 
						Mathf.Clamp01( 1.0f - t * 2.0f / m_animation_scale_transition_duration ) * Vector3.one;
				}
				else if(have_not_swapped_text)
				{
					m_mission_text_mesh.text = new_mission_text;
					m_progress_text_mesh.text = new_progress_text;
					have_not_swapped_text = false;
				}
				// Gravy grow text so it is big and new!
				else
				{
					m_mission_text_mesh.transform.localScale = 
						Mathf.Clamp01( (t - 0.5f * m_animation_scale_transition_duration) 
							* 2.0f / m_animation_scale_transition_duration ) * Vector3.one;
				}
				yield return new WaitForEndOfFrame();
			}

			end_new_mission_text_animation();
		}
	}

	private void end_new_mission_text_animation()
	{
		m_new_mission_sprite.renderer.enabled = false;
		m_new_mission_sprite.Animating = false;
		m_mission_text_mesh.transform.localScale = Vector3.one;
		m_animate_new_mission_text_coroutine_lock = false;
	}

	// an animation stops with this object: end it as it would have ended
	void OnDisable()
	{
		if (m_animate_new_mission_text_coroutine_lock)
		{
			end_new_mission_text_animation();
		}
	}

	public void set_text(string new_mission_text, string new_progress_text, bool should_animate)
	{
		// If desired, animate new mission beginning
		if (should_animate)
		{
			// A coroutine cannot start on an inactive object, so the HUD is activated first.
			gameObject.active = true;
			StartCoroutine(animate_new_mission_text_coroutine(new_mission_text, new_progress_text));
		}
		else
		{
			// An animation still waiting will overwrite this text when it swaps.
			m_mission_text_mesh.text = new_mission_text;
			m_progress_text_mesh.text = new_progress_text;	
		}
	}

	// this function can be called when we come back w a new upgrade
	// so we don't have to animate across funky places
	public void reset_bar( float bar_value )
	{
		m_progress_bar.Value = bar_value;
	}
}
