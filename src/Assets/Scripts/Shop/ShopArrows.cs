/*
 * Blinks a set of shop arrow objects on a repeating real-time cycle and steps a scroll list
 * between fixed stop positions. Update works out each frame where the current time falls in the
 * cycle and sets every arrow's material color from it. move_list_down and move_list_up pick the
 * neighbouring entry of m_scroll_locations from the list's current position and hand it to one
 * lerping coroutine. A flag keeps that coroutine from running twice at once, and OnDisable clears
 * the flag because disabling the object stops the coroutine before it can.
 */
using UnityEngine;
using System.Collections;

public class ShopArrows : MonoBehaviour {
	[SerializeField]private GameObject[] m_arrows;
	[SerializeField]private float[] m_scroll_locations;
	[SerializeField]private int m_num_blink_times;
	[SerializeField]private float m_arrow_blink_time;
	[SerializeField]private float m_arrow_blink_fade_time;
	[SerializeField]private float m_arrow_blink_period;
	[SerializeField]private float m_arrow_wait_to_return;
	[SerializeField]private UIScrollList m_scroll_list;

	/// <summary>
	/// Real-time clock reading taken in Start, so the blink cycle ignores time scale.
	/// </summary>
	float begin_time_stamp;
	float time_since_began;

	float blinks_phase;
	float blink_phase;

	// Use this for initialization
	void Start () {
		if(! m_scroll_list) Debug.LogWarning("ShopArrows: m_scroll_list not setup!");
		begin_time_stamp = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
		time_since_began = Time.realtimeSinceStartup - begin_time_stamp;
		// The cycle restarts every m_arrow_wait_to_return seconds, and within it the blink repeats
		// every m_arrow_blink_period seconds.
		blinks_phase = time_since_began % m_arrow_wait_to_return;
		blink_phase = blinks_phase % m_arrow_blink_period;
		foreach(GameObject arrow in m_arrows)
			arrow.SetActiveRecursively(true);
		// Alpha ramps from 0 to 0.5 over the fade time; with a fade time of 0.2 and a phase of 0.1
		// the alpha is 0.25.
		if(blink_phase < m_arrow_blink_fade_time)
		{
			Color temp_color = new Color(0.5f, 0.5f, 0.5f, blink_phase/m_arrow_blink_fade_time * 0.5f);
			foreach(GameObject arrow in m_arrows)	arrow.renderer.material.color = temp_color;
		}
		else if(blink_phase >= m_arrow_blink_time - m_arrow_blink_fade_time)
		{
			Color temp_color = new Color(0.5f, 0.5f, 0.5f, (m_arrow_blink_time - blink_phase)/ m_arrow_blink_fade_time * 0.5f);
			foreach(GameObject arrow in m_arrows)	arrow.renderer.material.color = temp_color;
		}
		else
		{
			foreach(GameObject arrow in m_arrows)	arrow.renderer.material.color = Color.gray;
		}
	}
	
	#region scrolling
	bool m_scroll_to_position_lerped_locked = false;
	// a scroll stops with this object: let the next one run
	void OnDisable()
	{
		m_scroll_to_position_lerped_locked = false;
	}
	IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
	{
		if(m_scroll_to_position_lerped_locked){
			Debug.LogWarning("attempting to call locked coroutine scroll_to_position_lerped");
			yield break;
		}
		
		m_scroll_to_position_lerped_locked = true;


		// position
		float start_pos = m_scroll_list.ScrollPosition;
		float end_timestamp = Time.time + amount_of_time;
		while(Time.time < end_timestamp)
		{
			// t runs from 0 at the start to 1 at end_timestamp, using scaled Time.time rather than
			// the blink's real-time clock.
			float t = 1.0f - Mathf.Clamp01((end_timestamp - Time.time)/amount_of_time);
			m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);
			yield return new WaitForEndOfFrame();
		}

		m_scroll_to_position_lerped_locked = false;
		// Snaps to the exact target, since t on the last frame is still below 1.
		m_scroll_list.ScrollPosition = scroll_to_pos;
	}
	public void move_list_down()
	{
		// Targets the entry after the last location the position has reached; with locations 0,
		// 0.5 and 1 at position 0.5 the target is 1, and below every location it stays 0.
		float scroll_to_pos = 0;
		for(int idx = 0; idx < m_scroll_locations.Length; idx++)
		{
			if(m_scroll_list.ScrollPosition >= m_scroll_locations[idx])
			{
				if(idx >= m_scroll_locations.Length - 1) continue;
				scroll_to_pos = m_scroll_locations[idx + 1];
			}
		}
		StartCoroutine(scroll_to_position_lerped(0.5f, scroll_to_pos));
	}
	
	public void move_list_up()
	{
		// Targets the entry before the lowest location at or above the position; with locations 0,
		// 0.5 and 1 at position 0.5 the target is 0.
		float scroll_to_pos = m_scroll_locations[m_scroll_locations.Length - 1];
		for(int idx = m_scroll_locations.Length - 1; idx > 0; idx--)
		{
			if(m_scroll_list.ScrollPosition <= m_scroll_locations[idx])
			{
				if(idx <= 0) continue;
				scroll_to_pos = m_scroll_locations[idx - 1];

			}
		}
		StartCoroutine(scroll_to_position_lerped(0.5f, scroll_to_pos));
	}
	#endregion
}
