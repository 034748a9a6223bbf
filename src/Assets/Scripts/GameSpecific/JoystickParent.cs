/*
 * Hands out the Joystick reference set in the Unity inspector.
 */
using UnityEngine;

public class JoystickParent : MonoBehaviour
{

    [SerializeField]
    private Joystick m_child_joystick;

    public Joystick get_joystick()
    {
        return m_child_joystick;
    }
}
