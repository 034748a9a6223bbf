using System.Collections; 
using UnityEngine;

// this class will manage the messages that get added to the game 
// and what positions they get made at
public class MessageManager : MonoBehaviour
{
	// define how these messages should be positioned, 
	// and assume that an object will be instantiated there

	[SerializeField]
	private Transform m_top_message_location;
	[SerializeField]
	private Transform m_center_message_location;
	[SerializeField]
	private Transform m_bottom_message_location;

	[SerializeField]
	private Transform m_left_message_location;
	[SerializeField]
	private Transform m_right_message_location;

	[SerializeField]
	private Transform m_top_left_message_location;
	[SerializeField]
	private Transform m_top_right_message_location;
	[SerializeField]
	private Transform m_bottom_left_message_location;
	[SerializeField]
	private Transform m_bottom_right_message_location;

	[SerializeField]
	private Transform m_center_rotated_message_location;

	// This is the list of messages that can be displayed
	// Please add to the this list in the editor
	[SerializeField]
	private MessageItem[] m_display_messages;

	// this is basically the same array - it makes it easier to index the items
	private MessageItem[] m_messages;

	// this is an array made up of all the transform positions
	private Transform[] m_positions;

	// this is set in the editor
	[SerializeField]
	private float m_start_relative_scale = 0.75f;

	[SerializeField]
	private float m_max_relative_scale = 1.5f;

	/// <summary>
	/// Counts messages from the moment they are requested, including those still waiting for a free
	/// location. It is decremented when a message is destroyed or dropped.
	/// </summary>
	private int m_messages_showing;

	public enum MessageTypes
	{
		/// <summary>
		/// MSG_NONE is -1 so the real types start at 0 and MSG_SIZE equals their count. MSG_SIZE
		/// must stay last, because m_messages is sized from it.
		/// </summary>
		MSG_NONE = -1,
		MSG_PRIZE_COLLECTED,
		MSG_NEW_MISSION_INTERRUPTED,
		MSG_BONUS_FLICK_POWER_USED,
		MSG_BONUS_STRONG_GRIP_POWER_USED,
		MSG_BONUS_MAGNET_CLAW_POWER_USED,
		MSG_BONUS_LASER_POWER_USED,
		MSG_BONUS_PHASE_OUT_POWER_USED,
		MSG_BONUS_TRACTOR_BEAM_POWER_USED,
		MSG_EXTRA_GRABS,
		MSG_EXTRA_XP,
		MSG_EXTRA_COINS,
		MSG_COIN_SHOWER,
		MSG_FAST_CLAW,
		MSG_NEW_CLAW_AVAILABLE,
		MSG_NEW_FRAME_AVAILABLE,
		MSG_NEW_JOYSTICK_AVAILABLE,
		MSG_NEW_MACHINE_ITEM_AVAILABLE,
		MSG_OUT_OF_GRABS,
		MSG_COLLECTION_BONUS,
		MSG_PUZZLE_SCREEN_COMPLETE,
		MSG_PUZZLE_PIECE_COLLECTED,
		MSG_BONUS_MANA,
		MSG_MANA_MAX_INCREASE,
		MSG_X2_COINS_XP,
		MSG_GEM_COLLECTED,
		MSG_SPACE_MACHINE_UNLOCKED,
		MSG_SIZE,
	}

	/// <summary>
	/// LOC_CENTER_ROTATED must stay last: m_positions is sized as its value + 1.
	/// </summary>
	public enum MessageLocations
	{
	    LOC_TOP,
	    LOC_CENTER,
	    LOC_BOTTOM,
	    LOC_LEFT,
	    LOC_RIGHT,
	    LOC_TOP_LEFT,
	    LOC_TOP_RIGHT,
	    LOC_BOT_LEFT,
	    LOC_BOT_RIGHT,
		LOC_CENTER_ROTATED,
	}

	private static MessageManager s_instance = null;

	// --------------------------------------------------------------------------------------
	// Awake() -- Singleton instantiation
	//
	// --------------------------------------------------------------------------------------
	public void Awake()
	{
		// A second manager only logs an error. The first stays the instance, and the second is not
		// destroyed.
		if ( !s_instance )
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError( "More than one MessageManager in scene" );
		}
	}

	// --------------------------------------------------------------------------------------
	// get_instance() -- accessor method for singleton instance
	//
	// Returns: GameObject -- singleton instance
	// --------------------------------------------------------------------------------------
	public static MessageManager get_instance()
	{
		return s_instance;
	}

	public void init()
	{
		// With no prefabs assigned, m_messages stays null and display_message ignores every
		// request.
		if ( m_display_messages != null && m_display_messages.Length > 0 )
		{
			m_messages = new MessageItem[(int)MessageManager.MessageTypes.MSG_SIZE];

			foreach ( MessageItem msg in m_display_messages )
			{
				if ( msg && msg.get_message_type() != MessageManager.MessageTypes.MSG_NONE && msg.get_message_type() != MessageManager.MessageTypes.MSG_SIZE )
				{
					m_messages[(int)msg.get_message_type()] = msg;
				}
			}
		}

		// copy the transforms from above 
		m_positions = new Transform[(int)MessageManager.MessageLocations.LOC_CENTER_ROTATED + 1];

		m_positions[(int)MessageManager.MessageLocations.LOC_TOP] = m_top_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_CENTER] = m_center_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_BOTTOM] = m_bottom_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_LEFT] = m_left_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_RIGHT] = m_right_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_TOP_LEFT] = m_top_left_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_TOP_RIGHT] = m_top_right_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_BOT_LEFT] = m_bottom_left_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_BOT_RIGHT] = m_bottom_right_message_location;
		m_positions[(int)MessageManager.MessageLocations.LOC_CENTER_ROTATED] = m_center_rotated_message_location;
	}

	public static void display_message_static( MessageManager.MessageTypes message_type )
	{
		MessageManager msgMgr = get_instance();
		if ( msgMgr )
		{
			msgMgr.display_message( message_type, null );
		}
	}

	public static void display_message_static( MessageManager.MessageTypes message_type, string message_text )
	{
		MessageManager msgMgr = get_instance();
		if ( msgMgr )
		{
			msgMgr.display_message( message_type, message_text );
		}
	}

	public void display_message( MessageManager.MessageTypes message_type, string message_text )
	{
		// The range checks must come before indexing m_messages. The null check covers calls made
		// before init.
		if ( message_type != MessageManager.MessageTypes.MSG_NONE 
			&& message_type != MessageManager.MessageTypes.MSG_SIZE 
			&& m_messages != null && m_messages[(int)message_type] )
		{
			// Incremented before the coroutine so that queued messages count as showing.
			incMessageCounter();
			// Instantiate the object in the proper way
			StartCoroutine( wait_to_display( message_type, message_text ) );
		}
	}

	// This ensures that we don't try to display a message at the same time or anything
	IEnumerator wait_to_display( MessageManager.MessageTypes message_type, string message_text )
	{
		if ( m_messages[(int)message_type] )
		{
			// The copy exists from this point, even while it waits for its location to free up.
			MessageItem message_item = (MessageItem)Instantiate( m_messages[(int)message_type] );
			message_item.transform.position = Vector3.zero;

			// need to move this to the default layer to get the GUI camera to pick it up
			int previous_layer = message_item.gameObject.layer;
			// Layer 0 is the default layer.
			message_item.gameObject.layer = 0;

			if ( message_text != null )
			{
				// find the text item - for now, we have one per message. 
				// If we end up with more than one variant per className, we will change this code
				TextMesh message_text_mesh = message_item.gameObject.GetComponentInChildren<TextMesh>();
				if ( message_text_mesh )
				{
					message_text_mesh.text = message_text;
				}
			}

			// instantiate directly into the correct place again
			if ( m_positions[(int)message_item.get_message_location()] )
			{
				// wait until any previous messages in the location have completed
				while ( m_positions[(int)message_item.get_message_location()].childCount > 0 )
				{
					yield return new WaitForEndOfFrame();
				}

				// Parenting must follow the wait, or childCount would never reach zero.
				message_item.transform.parent = m_positions[(int)message_item.get_message_location()];

				// if this message cannot pop up while a UI is up, we must check
				if ( !message_item.can_pop_up_outside_main() )
				{
					GameUIManager gui_mgr = GameUIManager.get_instance();
					if ( gui_mgr )
					{
						yield return new WaitForSeconds( 0.25f );
						yield return StartCoroutine( gui_mgr.wait_until_main_panel_is_active() );
					}
				}

				// zero out its position and orientation
				message_item.transform.localRotation = Quaternion.identity;
				message_item.transform.localPosition = Vector3.zero;

				// start the message display animation coroutine
				message_item.init( m_start_relative_scale, m_max_relative_scale );

				// move it back to whatever layer it was on before
				message_item.gameObject.layer = previous_layer;
			}
			else
			{
				// This item never reaches init, so its count is released here instead.
				decMessageCounter();
				Destroy( message_item.gameObject );
			}
		}
	}

	// Get accessor for number of messages showing
	public int getMessageCounter()
	{
		return m_messages_showing;
	}

	// increment the number of messages showing at one time
	public void incMessageCounter()
	{
		++m_messages_showing;
	}

	// decrement the number of messages showing at one time
	public void decMessageCounter()
	{
		--m_messages_showing;
	}
}
