/*
 * Applies the configured render-queue depth to its own GameObject once at Start, through
 * DepthManager.setup_render_queue.
 */
using UnityEngine;

public class UISettings : MonoBehaviour
{
    [SerializeField]
    private DepthManager.DepthValues m_ui_depth = DepthManager.DepthValues.DEPTH_UI;

    public UISettings()
    {
    }

    private void Start()
    {
        if (base.gameObject)
        {
            DepthManager.setup_render_queue(base.gameObject, this.m_ui_depth);
        }
    }
}
