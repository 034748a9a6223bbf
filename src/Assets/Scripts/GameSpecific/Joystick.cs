/*
 * A visual joystick whose tilt eases toward a target rotation. init stores the rest rotation and
 * pushes this joystick's mana and speed modifiers into BonusManager and PrizeClawManager.
 * reorient_joystick and center_joystick set the start and target rotations, and update(timer)
 * slerps between them. It also holds the latest move direction and the consumable count and timer
 * displays.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_consumable_count;

    [SerializeField]
    private PackedSprite m_consumable_timer;

    [SerializeField]
    private int m_max_mana_increase;

    [SerializeField]
    private float m_mana_cost_modifier = 1.0f;

    [SerializeField]
    private float m_speed_modifer = 1.0f;

    /// <summary>
    /// Rest rotation taken in init. Every target rotation is built relative to it, so init must run
    /// before reorienting.
    /// </summary>
    private Quaternion m_base_rotation;
    private Quaternion m_start_rotation;
    private Quaternion m_final_rotation;

    private Vector2 m_move_direction;

    public void init()
    {
        // Grab the base rotation of this joystick
        m_base_rotation = transform.localRotation;

        // Modify the mana
        BonusManager bonus_manager = BonusManager.get_instance();
        if (bonus_manager)
        {
            bonus_manager.set_max_mana_joystick_modifier(m_max_mana_increase);
            bonus_manager.set_mana_cost_joystick_modifier(m_mana_cost_modifier);
        }

        PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
        if (prize_claw_mgr)
        {
            prize_claw_mgr.set_joystick_speed_factor(m_speed_modifer);
        }
    }

    public GameObject get_parent()
    {
        return transform.parent.gameObject;
    }

    public void center_joystick()
    {
        // Return to zero
        m_move_direction = Vector2.zero;
        m_start_rotation = transform.localRotation;
        m_final_rotation = m_base_rotation;
    }

    public void reorient_joystick(float x, float y, bool is_y_up, float max_angle_of_rotation)
    {
        m_move_direction.x = x;
        m_move_direction.y = y;
        m_start_rotation = transform.localRotation;

        // With y up, tilt is about X by -y·max and about Y by -x·max; otherwise x rolls about Z
        // instead. For example, x = 1, y = 0 with a max of 30 gives (0, -30, 0).
        if (is_y_up)
            m_final_rotation = Quaternion.Euler(-y * max_angle_of_rotation, -x * max_angle_of_rotation, 0.0f);
        else
            m_final_rotation = Quaternion.Euler(-y * max_angle_of_rotation, 0.0f, x * max_angle_of_rotation);

        // The tilt is applied on top of the rest rotation.
        m_final_rotation = m_final_rotation * m_base_rotation;
    }

    public int get_max_mana_increase()
    {
        return m_max_mana_increase;
    }

    public float get_mana_cost_modifier()
    {
        return m_mana_cost_modifier;
    }

    public float get_speed_modifier()
    {
        return m_speed_modifer;
    }

    public Vector2 get_move_direction()
    {
        return m_move_direction;
    }

    public TextMesh get_consumable_count()
    {
        return m_consumable_count;
    }

    public void set_consumable_timer(float normalized_position)
    {
        if (m_consumable_timer && m_consumable_timer.GetCurAnim() != null)
        {
            // The frame index is normalized times frame count. For example, 0.5 with 10 frames
            // shows frame 5.
            int frame = (int)(normalized_position * m_consumable_timer.GetCurAnim().GetFrameCount());
            m_consumable_timer.SetCurFrame(frame);
        }
    }

    public void update(float timer)
    {
        // A timer of 0 gives the rotation when the move started, and 1 gives the target.
        transform.localRotation = Quaternion.Slerp(m_start_rotation, m_final_rotation, timer);
    }
}
