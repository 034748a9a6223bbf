/*
 * Shows at most one puzzle frame prefab at a time under a scene parent, through a single instance
 * that other scripts reach with get_instance. set_frame works as a toggle: passing the index that
 * is already shown destroys that frame and stores -1, and passing any other valid index replaces
 * the current frame. The shown index is saved per scene in PlayerPrefs. Loading passes the stored
 * index back through set_frame, so it follows the same toggle rule.
 */
using UnityEngine;

public class PuzzleFrameManager : MonoBehaviour {
	private static PuzzleFrameManager s_instance = null;
	[SerializeField]private GameObject[] m_puzzle_frames;
	[SerializeField]private Transform m_puzzle_frame_parent;
	private GameObject m_current_puzzle_frame;
	private int m_current_puzzle_frame_index = -1;

	public void Awake()
	{
		// The first instance to wake becomes the shared one, and later instances only log an
		// error.
		if(!s_instance)
			s_instance = this;
		else
			Debug.LogError("More than one PuzzleFrameManager in scene");
	}

	public static PuzzleFrameManager get_instance()
	{
		return s_instance;
	}

	public void set_frame(int frame_id)
	{
		if(MathHelper.within(frame_id, 0, m_puzzle_frames.Length)){
			// Selecting the frame that is already shown switches it off and leaves no frame.
			if(m_current_puzzle_frame_index == frame_id){
				if(m_current_puzzle_frame)
					Destroy(m_current_puzzle_frame);
				m_current_puzzle_frame_index = -1;
			}
			else{
				if(m_current_puzzle_frame)
					Destroy(m_current_puzzle_frame);
				m_current_puzzle_frame_index = frame_id;
				m_current_puzzle_frame = (GameObject)Instantiate(m_puzzle_frames[frame_id]);
				// The prefab's local values are read before reparenting and then written back,
				// because assigning transform.parent keeps the world pose. Without this, the
				// prefab's own offsets would not apply relative to the parent.
				Vector3 lp = m_current_puzzle_frame.transform.localPosition;
				Quaternion lr = m_current_puzzle_frame.transform.localRotation;
				Vector3 ls = m_current_puzzle_frame.transform.localScale;
				m_current_puzzle_frame.transform.parent = m_puzzle_frame_parent;
				m_current_puzzle_frame.transform.localPosition = lp;
				m_current_puzzle_frame.transform.localRotation = lr;
				m_current_puzzle_frame.transform.localScale = ls;
			}
		}
	}

	public int get_current_puzzle_frame_idx()
	{
		return m_current_puzzle_frame_index;
	}

	public void save_instance_data(int scene)
	{
		PlayerPrefs.SetInt("PuzzleFrameManager::scene_" + scene + "::current_frame", m_current_puzzle_frame_index);
	}
	
	public void load_instance_data(int scene)
	{
		// The current index is the fallback when nothing is stored. An index that is out of range,
		// such as -1, is ignored by set_frame.
		int current_frame = PlayerPrefs.GetInt("PuzzleFrameManager::scene_" + scene + "::current_frame", m_current_puzzle_frame_index);
		set_frame(current_frame);
	}
}
