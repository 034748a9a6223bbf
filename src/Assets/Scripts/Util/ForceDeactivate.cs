/*
 * Keeps a GameObject switched off. Once stay_disabled is set, either through the property or
 * through m_stay_off_forever at Start, any later enable deactivates it again.
 */
using UnityEngine;

public class ForceDeactivate : MonoBehaviour
{
    [SerializeField] bool m_stay_off_forever = false;
    bool m_stay_disabled = false;

    [SerializeField] bool m_affect_children = true;

    void Start()
    {
        if (m_stay_off_forever)
        {
            m_stay_disabled = true;
            gameObject.active = false;
        }
    }

    public bool stay_disabled
    {
        get { return m_stay_disabled; }
        set { m_stay_disabled = value; }
    }

    public void OnEnable()
    {
        // Unity calls OnEnable before Start, so the first enable is blocked only if stay_disabled
        // was set beforehand.
        if (m_stay_disabled)
        {
            if (m_affect_children)
            {
                gameObject.SetActiveRecursively(false);
            }
            else
            {
                gameObject.active = false;
            }
        }
    }
}
