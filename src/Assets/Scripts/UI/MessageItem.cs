using System.Collections;
using UnityEngine; 

public class MessageItem : MonoBehaviour
{

	// Can this message pop up when there is a UI outside of the main menu
	// We want some messages to not display if there is a pop up going on or something
	[SerializeField]
	private bool m_can_pop_up_outside_main = false;

	// Keep track of the size - so we can reach it via code
	private Vector3 m_final_size;
	private Vector3 m_start_size;
	private Vector3 m_max_size;

	[SerializeField]
	private MessageManager.MessageTypes m_message_type = MessageManager.MessageTypes.MSG_NONE;

	[SerializeField]
	private MessageManager.MessageLocations m_message_locations = MessageManager.MessageLocations.LOC_CENTER;

	// percent of total lifetime that the message will be animating in and out
	[SerializeField]
	private float m_percent_of_time_animating = 0.15f;

	[SerializeField]
	private float m_message_lifetime = 2.0f;

	private float m_start_scale = 0.75f;
	private float m_max_scale = 1.5f;

	/// <summary>
	/// Call after the item is placed under its location anchor. The current localScale is taken as
	/// the resting size. Example: localScale (2,2,1) with scales 0.75 and 1.5 gives a start of
	/// (1.5,1.5) and a peak of (3,3).
	/// </summary>
	public void init( float start_scale, float max_scale )
	{
		m_start_scale = start_scale;
		m_max_scale = max_scale;

		m_final_size = transform.localScale;
		m_start_size = m_final_size * m_start_scale;
		m_max_size = m_final_size * m_max_scale;

		// With a non-positive lifetime the item is never destroyed, and the manager's counter is
		// never decremented for it.
		if ( m_message_lifetime > 0.0f )
		{
			StartCoroutine( this.wait_for_destruction( m_message_lifetime, m_message_lifetime * m_percent_of_time_animating ) );
		}
		
		DepthManager.setup_render_queue( gameObject, DepthManager.DepthValues.DEPTH_UI10 );
	}

	public MessageManager.MessageTypes get_message_type()
	{
		return m_message_type;
	}

	// Accessor for message location
	public MessageManager.MessageLocations get_message_location()
	{
		return m_message_locations;
	}

	// get the value of m_can_pop_up_outside_main
	public bool can_pop_up_outside_main()
	{
		return m_can_pop_up_outside_main;
	}


	// wait until the message is done, then destroy it
	IEnumerator wait_for_destruction( float time_message_lasts, float time_animation_lasts )
	{
		if ( time_message_lasts > 0.0f )
		{
			float cur_time = 0.0f;
			while ( cur_time <= time_animation_lasts )
			{
				// Maps the animation span onto 0..2. The first half goes from start to max size
				// and the second half from max to final. Example: lifetime 2 and 0.15 gives 0.3s,
				// so the peak is at 0.15s.
				float scaled_time = 2.0f * cur_time / time_animation_lasts;
				Vector3 scale;
				scale.x = calc_cubic( scaled_time, m_start_size.x, m_max_size.x, m_final_size.x );
				scale.y = calc_cubic( scaled_time, m_start_size.y, m_max_size.y, m_final_size.y );
				// Z is forced to 1 during the animation, whatever the final z is.
				scale.z = 1.0f;
				transform.localScale = scale;

				yield return new WaitForEndOfFrame();
			
				cur_time += Time.deltaTime;
			}

			transform.localScale = m_final_size;

			// cur_time can overshoot the animation span by up to one frame. The remaining wait is
			// shortened to match.
			yield return new WaitForSeconds( time_message_lasts - cur_time );

			Destroy( gameObject );

			// Destroy takes effect at end of frame, so this line still runs.
			MessageManager.get_instance().decMessageCounter();
		}
	}

	/// <summary>
	/// Piecewise cubic through three keys: t=0 gives start, t=1 gives max, t=2 gives end. Each half
	/// blends its two keys, plus a tangent term that is zero at both ends.
	/// </summary>
	private float calc_cubic( float time_twice_over_duration, float start, float max, float end )
	{
		float t = time_twice_over_duration;
		float time = ( t < 1.0f ) ? 0.0f : 1.0f;
		float segment_start = ( t < 1.0f ) ? start : max;
		float segment_end = ( t < 1.0f ) ? max : end;
		float slope = ( t < 1.0f ) ? 0.75f : 0.0f;
		float out_slope = ( t < 1.0f ) ? 0.0f : -0.75f;

		float adjTime = t - time;
		float tangentSlope1 = slope - ( segment_end - segment_start );
		float tangentSlope2 = -out_slope - ( segment_end - segment_start );

		float value = ( 1.0f - adjTime ) * segment_start + adjTime * segment_end + ( adjTime ) * ( 1.0f - adjTime ) * ( tangentSlope1 * ( 1.0f - adjTime ) + tangentSlope2 * adjTime );

		return value;
	}
}
