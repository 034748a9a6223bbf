/*
 * Swaps the machine's decorative frame between a default scene object and spawned copies of
 * unlockable prefabs, and stores the choice per scene. init must run first, because it installs
 * the default frame that toggle_machine_frame later hides or restores. An index of -1 stands for
 * the default; choosing the index already shown, or any out-of-range index, brings the default
 * back. load_instance_data reads the saved index and sends it through toggle_machine_frame.
 */
using UnityEngine;

public class MachineFrameManager : MonoBehaviour
{
	private static MachineFrameManager s_instance = null;
	
	[SerializeField] private MachineFrame m_default_machine_frame;		
	[SerializeField] private MachineFrame[] m_unlockable_machine_frames;
	
	private MachineFrame m_current_machine_frame;
	/// <summary>
	/// -1 while the default frame is showing; otherwise the index into m_unlockable_machine_frames
	/// of the spawned copy.
	/// </summary>
	private int m_current_machine_frame_index = -1;
	
	public void Awake()
	{
		//
		// singleton enforcement
		//
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one MachineFrameManager in scene");
		}
	}
	
	public static MachineFrameManager get_instance() { return s_instance; }	
	
	public void init()
	{
		m_current_machine_frame = m_default_machine_frame;
		
		if (!m_current_machine_frame)
		{
			Debug.LogError("No Machine Frame hooked up to manager!");
			return;
		}
		
		m_current_machine_frame.init();
	}
	
	public void toggle_machine_frame(int index)
	{
		// An empty list leaves the current frame untouched and skips the final init call.
		if (m_unlockable_machine_frames != null && m_unlockable_machine_frames.Length == 0)
		{
			return;
		}
		
		if (MathHelper.within(index, 0, m_unlockable_machine_frames.Length) == true)
		{
			if (m_unlockable_machine_frames[index])
			{
				// Choosing the frame already shown acts as a toggle: the copy is destroyed and the
				// hidden default is reactivated.
				if (m_current_machine_frame_index == index)
				{
					GameObject.Destroy(m_current_machine_frame.gameObject);
					
					// go back to the default item
					m_current_machine_frame = m_default_machine_frame;
					m_current_machine_frame.gameObject.SetActiveRecursively(true);
					m_current_machine_frame_index = -1;
				}
				else
				{
					// A previous unlockable is a spawned copy and is destroyed, while the default
					// is a scene object that is only hidden so it can be restored.
					if (m_current_machine_frame_index != -1)
					{
						GameObject.Destroy(m_current_machine_frame.gameObject);
					}
					else
					{
						m_current_machine_frame.gameObject.SetActiveRecursively(false);	
					}
					
					MachineFrame frame_inst = (MachineFrame)GameObject.Instantiate(m_unlockable_machine_frames[index]);
					
					// Setting parent keeps the world transform and so alters the local values;
					// saving them here and reassigning them below keeps the prefab's own offsets
					// relative to this manager.
					Quaternion frame_rotation = frame_inst.transform.localRotation;
					Vector3 frame_position = frame_inst.transform.localPosition;
					Vector3 frame_scale = frame_inst.transform.localScale;
					 
					frame_inst.transform.parent = this.gameObject.transform;
									
					// restore the rotation, position and scale the object had before
					// parenting, having the correct values is really important
					frame_inst.transform.localRotation = frame_rotation;
					frame_inst.transform.localPosition = frame_position;
					frame_inst.transform.localScale = frame_scale;					
					
					m_current_machine_frame = frame_inst;
					m_current_machine_frame_index = index;				
				}
			}
		}
		else
		{
			if (m_current_machine_frame && m_current_machine_frame != m_default_machine_frame)
			{
				GameObject.Destroy(m_current_machine_frame.gameObject);
			}

			m_current_machine_frame = m_default_machine_frame;
			m_current_machine_frame.gameObject.SetActiveRecursively(true);
			m_current_machine_frame_index = -1;				
		}
		
		m_current_machine_frame.init();
	}
	
	public int get_current_machine_frame_idx()
	{
		return m_current_machine_frame_index;
	}
	
	public void save_instance_data(int scene)
	{
		PlayerPrefs.SetInt("MachineFrameManager::scene_" + scene + "::current_frame", m_current_machine_frame_index);
	}
	
	public void load_instance_data(int scene)
	{
		// With no saved key the current index is the fallback, -1 right after init, which keeps
		// the default; a saved 2 spawns unlockable frame 2.
		int frame_index = PlayerPrefs.GetInt("MachineFrameManager::scene_" + scene + "::current_frame", m_current_machine_frame_index);
		toggle_machine_frame(frame_index);
	}
}
