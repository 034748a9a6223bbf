/*
 * Controls one prize claw: its motion settings, the item it holds, and its open and shut
 * animations. attach_object asks PrizeClawManager to register the item and reports how far off
 * centre the grab was. play_drop_prize returns the item to physics under the Spawner and clears
 * the hold after a delay. Fall-check timings from the inspector are turned into waits in seconds
 * by the recalculate methods, which need init to have allocated the wait arrays and use the rise
 * distance and return vector from PrizeClawManager.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This is an object that has all the data and functions needed to control the prize claw
/// </summary>
public class PrizeClaw : MonoBehaviour 
{
	[SerializeField]
	private float						m_move_speed	= 0.15f;
	[SerializeField]
	private float						m_return_speed	= 0.25f;
	[SerializeField]
	private float						m_drop_distance	= 0.75f;
	[SerializeField]
	private float						m_drop_rate		= 1.0f;
	[SerializeField]
	private float						m_raise_rate	= 0.75f;
	[SerializeField]
	private Transform					m_grab_position;

	/// <summary>
	/// init clamps this into the range 0.05 to 1.
	/// </summary>
	[SerializeField]
	private float						m_instability_factor	= 0.5f;
	[SerializeField]
	private float						m_accuracy_factor		= 1.5f;

	/// <summary>
	/// Read as rising cumulative points along the path; the recalculate methods use the differences
	/// between neighbouring entries.
	/// </summary>
	[SerializeField]
	private float[]						m_rising_fall_check_timings;
	[SerializeField]
	private float[]						m_returning_fall_check_timings;

	
	private ItemBase					m_held_object 			= null;

	private bool						m_dropped_item			= false;
	
	/// <summary>
	/// Allocated in init, and only if a PrizeClawManager exists at that time.
	/// </summary>
	private float[]						m_rising_fall_check_waits;
	private float[]						m_returning_fall_check_waits;

	/// <summary>
	/// Pause between the "shut" and "open_full" animations on a normal drop.
	/// </summary>
	private float						m_time_to_open_after_drop = 0.5f;

	// Use this for initialization
	public void init() 
	{
		m_instability_factor 			= Mathf.Clamp(m_instability_factor, 0.05f, 1.0f);
		PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();

		if (prize_claw_mgr) {
			if (m_rising_fall_check_timings != null) {
				m_rising_fall_check_waits = new float[m_rising_fall_check_timings.Length];
			}
			if (m_returning_fall_check_timings != null) {
				m_returning_fall_check_waits = new float[m_returning_fall_check_timings.Length];
			}
		}
	}
	
	// play animation
	public void play_animation(string anim_name)
	{
		// Animation names are ignored unless the component has more than one clip.
		if (animation != null && animation.GetClipCount() > 1) {
			animation.Play(anim_name);
		}
	}
	// play animation to drop item
	public void play_drop_prize(bool collection_drop)
	{
		// The item goes back under the Spawner with physics on, zero velocity, and can be redeemed
		// again. The hold is cleared 0.75 seconds later, so is_holding_something stays true for
		// that short time.
		if (m_held_object != null) {
			Spawner	spawner = Spawner.get_instance();
			if (spawner) {
				m_held_object.gameObject.transform.parent = spawner.transform;
			}
			m_held_object.gameObject.rigidbody.isKinematic = false;
			m_held_object.gameObject.rigidbody.velocity = Vector3.zero;
			m_held_object.set_can_be_redeemed(true);
			StartCoroutine(reset_held_object(0.75f));
			
			m_dropped_item  = true;
		} 
		
		// A collection drop opens at once; other drops shut first, wait, then open fully.
		if (collection_drop) {
			play_animation("open");
		} else {
			StartCoroutine(wait_to_open_fully());
		}		
	}

	private IEnumerator wait_to_open_fully()
	{		
		play_animation("shut");
		yield return new WaitForSeconds(m_time_to_open_after_drop);
		play_animation("open_full");
	}

	// check if holding something
	public bool is_holding_something()
	{
		return m_held_object != null;
	}

	// set held item directly
	public void set_held_item(ItemBase item)
	{
		m_held_object = item;
	}

	// attach an item to the claw
	public void attach_object(ItemBase item)
	{
		// Grabs only when empty. If the manager refuses the item the claw stays empty; if no
		// manager exists the item is held with no accuracy reported.
		if (m_held_object == null) {
			PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
			if (prize_claw_mgr) {
				if (prize_claw_mgr.register_held_item(item, true)) {
					item.set_can_be_redeemed(false);

					Vector3 dist_diff = m_grab_position.position - item.transform.position;
					// Height is dropped so only the horizontal offset counts, and it is passed
					// squared with the item's x half-extent as its radius.
					dist_diff.y = 0.0f;
					float item_radius = 0.0f;
					if (item.collider) {
						item_radius = item.collider.bounds.extents.x;
					}
					prize_claw_mgr.set_grab_accuracy(dist_diff.sqrMagnitude, item_radius);
				} else {
					return;
				}
			}
			m_dropped_item	= false;
			
			m_held_object = item;
			item.rigidbody.isKinematic = true;
		}
	}

	
	// check if the animation is done
	public bool done_waiting_for_animation(string animation_string)
	{
		// Reports done at once whenever play_animation would have skipped; otherwise waits for a
		// full pass, then stops the clip.
		if (animation == null || animation.GetClipCount() < 2) {
			return true;
		}

		if (animation[animation_string].normalizedTime >= 1.0f) {
			animation.Stop(animation_string);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Restores the item's scale before letting go of the reference.
	/// </summary>
	private IEnumerator reset_held_object(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (m_held_object != null) {
			m_held_object.reset_scale();
		}
		m_held_object = null;
	}

	public Transform get_grab_position()
	{
		return m_grab_position;
	}

	public float get_move_speed()
	{
		return m_move_speed;
	}

	public float get_return_speed()
	{
		return m_return_speed;
	}

	public float get_drop_distance()
	{
		return m_drop_distance;
	}

	public float get_drop_rate()
	{
		return m_drop_rate;
	}

	public float get_raise_rate()
	{
		return m_raise_rate;
	}

	public int get_number_of_rising_fall_checks()
	{
		return m_rising_fall_check_timings.Length;
	}

	public int get_number_of_returning_fall_checks()
	{
		return m_returning_fall_check_timings.Length;
	}

	public float get_instability_factor()
	{
		return m_instability_factor;
	}

	public float get_accuracy_factor()
	{
		return m_accuracy_factor;
	}

	public float[] get_rising_fall_check_waits()
	{
		return m_rising_fall_check_waits;
	}

	public float[] get_returning_fall_check_waits()
	{
		return m_returning_fall_check_waits;
	}

	public bool get_did_dropped_prize()
	{
		return m_dropped_item;
	}

	public void recalculate_rising_fall_check_waits()
	{
		PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
		if (prize_claw_mgr && m_rising_fall_check_timings != null) {
			for (int i = 0; i < m_rising_fall_check_timings.Length; ++i) {
				// With timings {0.25, 0.5, 1.0}, rise distance 2 and raise rate 0.75, the waits
				// come to about 0.667, 0.667 and 1.333 seconds.
				float interval = (i == 0) ? m_rising_fall_check_timings[i] : m_rising_fall_check_timings[i] - m_rising_fall_check_timings[i - 1];
				m_rising_fall_check_waits[i] = interval * prize_claw_mgr.get_rise_distance() / m_raise_rate;
			}
		}
	}

	public void recalculate_return_fall_check_waits()
	{
		PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
		if (prize_claw_mgr && m_returning_fall_check_timings != null) {
			// Return waits use the length of the return vector and the return speed instead of the
			// rise distance and raise rate.
			float total_distance = prize_claw_mgr.get_return_target_vector().magnitude;
			for (int i = 0; i < m_returning_fall_check_timings.Length; ++i) {
				float interval = (i == 0) ? m_returning_fall_check_timings[i] : m_returning_fall_check_timings[i] - m_returning_fall_check_timings[i - 1];
				m_returning_fall_check_waits[i] = interval * total_distance / m_return_speed;
			}
		}
	}

	public ItemBase get_held_item()
	{
		return m_held_object;
	}

	public void lower_object(float amount, bool reset)
	{
		// Passes a zero offset to the held item; does nothing when the claw is empty.
		if (m_held_object != null) {
			m_held_object.lower_object(Vector3.zero, amount, reset);
		}
	}
}
