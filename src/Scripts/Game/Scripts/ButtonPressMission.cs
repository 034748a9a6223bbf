/*
 * A mission that is complete once each listed UI button has been tapped at least once. init checks
 * the buttons and spawns one hidden pointing-finger object per button. start hooks a tap delegate
 * on each button that sets that button's bit and recomputes progress, then starts a per-frame
 * coroutine that keeps fingers over unpressed, active buttons. pause clears the delegates and ends
 * the coroutine's loop, and the pressed bits are saved and restored through PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class ButtonPressMission : Mission
{
    [SerializeField]
    private UIButton[] m_buttons_to_press;
	
	[SerializeField]
	private GameObject m_pointing_finger_prefab;
	
	[SerializeField]
	private Vector3[] m_pointing_finger_offset;
	
	[SerializeField]
	private bool m_pulsate_rotate_buttons;
	
	private GameObject[] m_pointing_fingers;

    /// <summary>
    /// One bit per button index; start hooks only the first 128 buttons, matching the bit width.
    /// </summary>
    private uint128 m_has_buttons_been_pressed;

    private int m_num_buttons_pressed;
	
	private bool m_should_poll_button_state;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
        m_has_buttons_been_pressed = new uint128();
        
        foreach(UIButton button in m_buttons_to_press)
        {
            if(button == null)
            {
                Debug.LogError( "There is a null button reference in ButtonPressMission " + name);
            }
        }
		
		if(m_pointing_finger_prefab)
		{
			// One finger per button, even for null entries, so finger i always belongs to button
			// i.
			m_pointing_fingers = new GameObject[m_buttons_to_press.Length];
			for(int i = 0; i < m_pointing_fingers.Length; ++i)
			{
				m_pointing_fingers[i] = Instantiate(m_pointing_finger_prefab) as GameObject;
				m_pointing_fingers[i].active = false;
			}
		}
    }

    public override void start(bool restart)
    {
        base.start(restart);

        for (int i = 0; i < m_buttons_to_press.Length && i < 128; ++i)
        {
            UIButton button = m_buttons_to_press[i];
            if(button)
            {
                // Copied into a per-iteration local so each delegate keeps its own button index
                // rather than sharing the loop variable.
                int index = i;
                button.AddInputDelegate(
                    delegate(ref POINTER_INFO ptr)
                    {
                        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
                        {
                            m_has_buttons_been_pressed.set_index(index, true);
                            refresh_progress();
                        }
                    }
                );
            }
        }
		
		// The coroutine loops while this flag is true; pause clears it to end the loop and hide
		// the fingers.
		m_should_poll_button_state = true;
		StartCoroutine(make_sure_fingers_are_on_when_appropriate());
		
		if(m_pulsate_rotate_buttons)
		{
			(GameBase.get_instance() as GameClawz).pulsateRotateButtonsForTutorial();
		}
    }

    public override void pause()
    {
        base.pause();
        foreach(UIButton button in m_buttons_to_press)
        {
            if(button)
            {
                button.SetInputDelegate(null);
            }
        }
		
		if(m_pulsate_rotate_buttons)
		{
			(GameBase.get_instance() as GameClawz).stopPulsatingRotateButtonsForTutorial();
		}
		
		m_should_poll_button_state = false;
    }
	
	//private method
    private IEnumerator make_sure_fingers_are_on_when_appropriate()
    {
        if (m_pointing_fingers == null)
        {
            yield break;
        }

        while(m_should_poll_button_state)
        {
			for(int i = 0; i < m_pointing_fingers.Length; ++i)
			{
				if(m_buttons_to_press[i] != null)
				{
					m_pointing_fingers[i].transform.rotation = m_buttons_to_press[i].transform.rotation;
	                // m_pointing_finger_offset needs an entry for each button index that has a
	                // button.
	                m_pointing_fingers[i].transform.position = m_buttons_to_press[i].transform.position + m_pointing_finger_offset[i];
	                // A finger shows only while its button is unpressed and its game object is
	                // active, so pressed or hidden buttons get no finger.
	                m_pointing_fingers[i].active = !m_has_buttons_been_pressed.get_index(i) && m_buttons_to_press[i].gameObject.active;
				}
			}
            yield return new WaitForEndOfFrame();
        }
		
		foreach(GameObject finger in m_pointing_fingers)
		{
			finger.active = false;
		}
    }
    #endregion

    public override string get_progress_text()
    {
        return m_num_buttons_pressed + "/" + m_buttons_to_press.Length;
    }
	
	//private method
    private void refresh_progress()
    {
        // Recounts from the bit set rather than incrementing, so repeated taps on one button count
        // once; e.g. buttons 0 and 2 of 3 pressed give progress 2/3.
        m_num_buttons_pressed = 0;
        for (int i = 0; i < m_buttons_to_press.Length; ++i)
        {
            if (m_has_buttons_been_pressed.get_index(i))
            {
                ++m_num_buttons_pressed;
            }
        }
        set_progress((float)m_num_buttons_pressed / m_buttons_to_press.Length);
    }

    #region persistance
    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);
        // persist the buttons that were pressed.
        for (int i = 0; i < 4; ++i )
        {
            // Stores words 0 to 3 of the bit set's value_array as ints under per-scene keys.
            PlayerPrefs.SetInt(make_player_prefs_prefix(scene) + "buttons_pressed_" + i, (int)m_has_buttons_been_pressed.value_array[i]);
        }
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        for (int i = 0; i < 4; ++i)
        {
            // Missing keys read as 0, meaning no button pressed; refresh_progress then rebuilds
            // the count and progress.
            m_has_buttons_been_pressed.value_array[i] = (uint)PlayerPrefs.GetInt(make_player_prefs_prefix(scene) + "buttons_pressed_" + i, 0);
        }
        refresh_progress();
    }
    #endregion
}
