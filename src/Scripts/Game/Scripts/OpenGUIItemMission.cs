/*
 * Completes when the UI manager reports a change to the configured panel. start registers
 * panel_change_handler for m_panel_changed and pause unregisters it. Both steps are skipped when
 * there is no UI manager instance, and the handler sets progress to 1.
 */
using UnityEngine;

public class OpenGUIItemMission : Mission
{
    [SerializeField]
    private GameUIManager.PanelChange m_panel_changed;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
    }

    public override void start(bool restart)
    {
        base.start(restart);

        GameUIManager ui_mgr = GameUIManager.get_instance();
        if (ui_mgr)
        {
            ui_mgr.register_panel_change_delegate(panel_change_handler, m_panel_changed);
        }
    }

    public override void pause()
    {
        base.pause();

        GameUIManager ui_mgr = GameUIManager.get_instance();
        if (ui_mgr)
        {
            ui_mgr.unregister_panel_change_delegate(panel_change_handler, m_panel_changed);
        }
    }
    #endregion

    // Callback used when the register panel has changed to the specified screen
    private void panel_change_handler()
    {
        set_progress(1.0f);
    }
}
