/*
 * Holds an inspector-set change kind, a value vector and a start delay in seconds, which other
 * code reads through getters only.
 */
using UnityEngine;

public class Change : MonoBehaviour
{
    [SerializeField] ChangeType m_change_type;
    [SerializeField] Vector3 m_change_values;
    [SerializeField] float m_start_later_seconds;

    public enum ChangeType
    {
        LocalPosition,
        LocalScale,
    }

    public ChangeType get_change_type()
    {
        return m_change_type;
    }

    public Vector3 get_change_values()
    {
        return m_change_values;
    }

    public float get_start_later()
    {
        return m_start_later_seconds;
    }
}
