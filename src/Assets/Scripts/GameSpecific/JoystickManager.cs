/*
 * Scene singleton that owns the active joystick. init sets up the default joystick and hides or
 * shows the joystick renderers on panel changes. update advances the easing timer and turns
 * one-finger drags into reorient or center calls. toggle_joystick swaps between the default
 * joystick and instantiated unlockable prefabs, tracked by index. The index is saved and restored
 * per scene through PlayerPrefs.
 */
using System;
using UnityEngine;

public class JoystickManager : MonoBehaviour
{

    [SerializeField]
    private Joystick m_default_joystick;

    [SerializeField]
    private JoystickParent[] m_unlockable_joysticks;

    [SerializeField]
    private bool m_y_is_up = true;

    [SerializeField]
    private float m_max_angle_of_rotation = 30.0f;

    [SerializeField]
    private float m_time_step = 3.0f;

    private Joystick m_current_joystick;
    /// <summary>
    /// Squared dead zone: the drag must exceed 25 units before the joystick tilts.
    /// </summary>
    private const int TOUCH_DRAG_DEAD_ZONE_SQR = 625;

    /// <summary>
    /// Starts at 1 so nothing eases until a reorient or center resets it to 0.
    /// </summary>
    private float m_timer = 1.0f;

    // Used for drag input
    private Vector2 m_delta_position;

    /// <summary>
    /// -1 means the default joystick is active.
    /// </summary>
    private int m_current_joystick_index = -1;

    private static JoystickManager s_instance = null;
    public void Awake()
    {
        // The first instance becomes the singleton; any later one only logs an error.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one PrizeClawManager in scene");
        }
    }

    public static JoystickManager get_instance()
    {
        return s_instance;
    }

    public void init(GameUIManager game_ui_manager)
    {
        m_current_joystick = m_default_joystick;
        if (!m_current_joystick)
        {
            Debug.LogError("No Joystick hooked up to manager!");
            return;
        }

        // This will init the stats of our joystick
        m_current_joystick.init();

        // Hook up delegates so we can disable joystick renderer's when we're not on the main panel
        if (game_ui_manager)
        {
            game_ui_manager.register_panel_change_delegate(turn_on_joystick_renderer, GameUIManager.PanelChange.PANEL_MAIN);

            // Turn off
            game_ui_manager.register_panel_change_delegate(turn_off_joystick_renderer, GameUIManager.PanelChange.PANEL_PRIZE);
            game_ui_manager.register_panel_change_delegate(turn_off_joystick_renderer, GameUIManager.PanelChange.PANEL_HELP);
        }
    }

    public void update(bool accepting_input)
    {
        // With a time step of 3, the timer goes from 0 to 1 in about a third of a second.
        if (m_timer < 1.0f)
        {
            m_timer += m_time_step * Time.deltaTime;

            if (m_current_joystick)
                m_current_joystick.update(m_timer);
        }

        if (accepting_input && InputHelper.get_touch_count() > 0)
        {
            // Grab the change in positions
            m_delta_position += InputHelper.get_touch_delta_position(0);

            // Set the offsets
            if (InputHelper.get_touch_phase(0) == TouchPhase.Began)
            {
                // Reset the change in position
                m_delta_position = Vector2.zero;
            }
            else if (InputHelper.get_touch_phase(0) == TouchPhase.Moved)
            {
                // Past the dead zone only the drag's direction is used, because it is normalized.
                if (Mathf.Abs(m_delta_position.sqrMagnitude) > TOUCH_DRAG_DEAD_ZONE_SQR)
                {
                    Vector2 normalized = m_delta_position;
                    normalized.Normalize();
                    reorient_joystick(normalized.x, normalized.y);

                }
                else
                {
                    // A drag still inside the dead zone recenters the joystick.
                    center_joystick();
                }
            }
            else if (InputHelper.get_touch_phase(0) == TouchPhase.Ended)
            {
                center_joystick();
            }
        }
    }

    public Vector2 get_move_direction()
    {
        if (m_current_joystick)
        {
            return m_current_joystick.get_move_direction();
        }

        return new Vector2(0.0f, 0.0f);
    }

    public void toggle_joystick(int index)
    {
        // First just check if the array is empty
        if (m_unlockable_joysticks != null && m_unlockable_joysticks.Length == 0)
            return;

        // To empty the box, send in an invalid index
        if (MathHelper.within(index, 0, m_unlockable_joysticks.Length))
        {
            // Disable the current joystick
            if (m_unlockable_joysticks[index])
            {
                // Then we are trying to reactivate the default joystick
                if (m_current_joystick_index == index)
                {
                    Destroy(m_current_joystick.get_parent());
                    m_current_joystick = m_default_joystick;
                    m_current_joystick.get_parent().SetActiveRecursively(true);
                    m_current_joystick_index = -1;
                }
                else
                {
                    // Coming from another unlockable destroys its instance; coming from the
                    // default only hides it.
                    if (m_current_joystick_index != -1)
                        Destroy(m_current_joystick.get_parent());
                    else
                        m_current_joystick.get_parent().SetActiveRecursively(false);

                    // Create a prototype of the desired joystick
                    JoystickParent current = (JoystickParent)Instantiate(m_unlockable_joysticks[index]);
                    current.transform.parent = this.gameObject.transform;
                    current.transform.localRotation = Quaternion.identity;
                    current.transform.localPosition = Vector3.zero;
                    current.transform.localScale = Vector3.one;

                    // Grab the joystick
                    m_current_joystick = current.get_joystick();
                    m_current_joystick_index = index;
                }
            }
        }
        else
        {
            // Make sure we haven't already set the m_current_joystick to default
            if (m_current_joystick && m_current_joystick != m_default_joystick)
                Destroy(m_current_joystick.get_parent());

            m_current_joystick = m_default_joystick;
            m_current_joystick.get_parent().SetActiveRecursively(true);
            m_current_joystick_index = -1;
        }

        // Initialize our new joystick
        m_current_joystick.init();
    }

    public int get_current_joystick_idx()
    {
        return m_current_joystick_index;
    }

    public TextMesh get_current_consumable_counter()
    {
        if (m_current_joystick)
        {
            return m_current_joystick.get_consumable_count();
        }

        return null;
    }

    public void set_current_consumable_timer(float normalized_position)
    {
        if (m_current_joystick)
            m_current_joystick.set_consumable_timer(normalized_position);
    }

    public void save_instance_data(int scene)
    {
        // The key includes the scene number, so each scene keeps its own choice.
        PlayerPrefs.SetInt(String.Format("JoystickwManager::scene_{0}::current_joystick", scene), m_current_joystick_index);
    }

    public void load_instance_data(int scene)
    {
        // With no saved key, the current index is used. For example, -1 with the default active
        // selects the default again.
        int idx = PlayerPrefs.GetInt(String.Format("JoystickwManager::scene_{0}::current_joystick", scene), m_current_joystick_index);
        toggle_joystick(idx);
    }

    private void reorient_joystick(float delta_x, float delta_y)
    {
        if (m_current_joystick)
        {
            m_current_joystick.reorient_joystick(delta_x, delta_y, m_y_is_up, m_max_angle_of_rotation);
            // Restarts easing toward the new tilt.
            m_timer = 0.0f;
        }
    }

    private void center_joystick()
    {
        if (m_current_joystick)
        {
            m_current_joystick.center_joystick();
            // Restarts easing back to the rest rotation.
            m_timer = 0.0f;
        }
    }

    public void set_joystick_hidden(bool hidden)
    {
        UnityHelper.set_renderer_recursively(transform, !hidden);
    }

    private void turn_off_joystick_renderer()
    {
        UnityHelper.set_renderer_recursively(transform, false);
    }

    private void turn_on_joystick_renderer()
    {
        UnityHelper.set_renderer_recursively(transform, true);
    }

}
