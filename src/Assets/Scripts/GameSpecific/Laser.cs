/*
 * Draws a line from the claw straight down three world units with the LineRenderer on this object.
 * init must run before update or set_laser_enabled, since both use the cached renderer. update
 * keeps an enabled line following the claw each call.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{

    [SerializeField]
    private Transform m_claw_transform;

    private Vector3 m_laser_endpoint_offset = new Vector3(0.0f, -3.0f, 0.0f);

    private LineRenderer m_line_renderer;

    public void init()
    {
        m_line_renderer = GetComponent<LineRenderer>();
    }

    public void update()
    {
        // Strong claw hold position
        if (m_line_renderer.enabled)
        {
            m_line_renderer.SetPosition(0, m_claw_transform.position);
            m_line_renderer.SetPosition(1, m_claw_transform.position + m_laser_endpoint_offset);
        }
    }

    public void set_laser_enabled(bool new_val)
    {
        if (new_val)
        {
            // Endpoints are set before the renderer is shown, so the line appears at the claw's
            // current position rather than where it was last drawn.
            m_line_renderer.SetPosition(0, m_claw_transform.position);
            m_line_renderer.SetPosition(1, m_claw_transform.position + m_laser_endpoint_offset);
        }
        m_line_renderer.enabled = new_val;
    }
}
