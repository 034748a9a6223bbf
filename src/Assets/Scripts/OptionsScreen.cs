/*
 * Keeps the music and sound toggle buttons in step with the SoundManager and sends their presses
 * back to it. init must run before the buttons are used: it shows each assigned button, sets its
 * state from the manager, and registers this component's toggle methods as callbacks. Each toggle
 * method then asks the manager to flip its setting.
 */
using UnityEngine;

public class OptionsScreen : MonoBehaviour
{
    [SerializeField]
    private UIStateToggleBtn m_music_switch;

    [SerializeField]
    private UIStateToggleBtn m_sound_switch;

    public void init()
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        // Without a sound manager, both buttons are left exactly as they were, including their
        // visibility and callbacks.
        if(sound_mgr)
        {
            if(m_music_switch)
            {
                m_music_switch.gameObject.active = true;
                if(sound_mgr.is_music_on())
                {
                    m_music_switch.SetToggleState("true");
                }
                else
                {
                    m_music_switch.SetToggleState("false");
                }
                // The callback is stored as a method name string, so renaming either toggle method
                // means updating these strings too.
                m_music_switch.methodToInvoke = "toggle_music_on_off";
                m_music_switch.scriptWithMethodToInvoke = this;
            }
            
            if(m_sound_switch)
            {
                m_sound_switch.gameObject.active = true;
                if(sound_mgr.is_sound_on())
                {
                    m_sound_switch.SetToggleState("true");
                }
                else
                {
                    m_sound_switch.SetToggleState("false");
                }
                m_sound_switch.methodToInvoke = "toggle_sound_on_off";
                m_sound_switch.scriptWithMethodToInvoke = this;

            }
        }

    }

    public void toggle_music_on_off()
    {
        // The manager is looked up on every press, so a missing manager turns the press into a
        // no-op.
        SoundManager sound_mgr= SoundManager.get_instance();
        if(sound_mgr)
        {
            sound_mgr.toggle_music();
        }
    }

    public void toggle_sound_on_off()
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.toggle_sound();
        }
    }

}
