/*
 * Routes pop-up panel navigation to a GameUIManager so that it knows when a pop-up covers the main
 * panel. Each override runs the base navigation first, then reports the resulting panel and marks
 * the main panel inactive. Dismiss reports no sub panel and marks the main panel active again. The
 * OK and cancel handlers play a sound before that same reactivation.
 */
using UnityEngine;
using System.Collections;

public class PopUpPanelManager : UIPanelManager
{
    private GameUIManager m_game_ui_manager;

    /// <summary>
    /// An invalid manager only logs a warning and leaves any earlier reference in place.
    /// </summary>
    public void init(GameUIManager gui_mgr)
    {
        if(gui_mgr)
        {
            m_game_ui_manager = gui_mgr;
        }
        else
        {
            Debug.LogWarning("initializing popup panel manager with invalid GameUIManager reference");
        }
    }

    public void on_panel_dismiss()
    {
        m_game_ui_manager.set_consider_main_panel_active(true);
    }

    public void on_panel_dismiss_with_ok()
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        // With no SoundManager instance the dismissal still goes ahead, only without sound.
        if(sound_mgr)
        {
            sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OK, false);
        }
        on_panel_dismiss();
    }
    public void on_panel_dismiss_with_cancel()
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_CANCEL, false);
        }
        on_panel_dismiss();
    }

    /// <summary>
    /// Coroutine for callers that must wait for the pop-up to close; it checks CurrentPanel once
    /// per frame, at the end of the frame.
    /// </summary>
    public IEnumerator wait_until_pop_up_is_dismissed()
    {
        while(CurrentPanel)
        {
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    public override bool MoveForward()
    {
        // The base call runs first so that curPanel already names the panel moved to when it is
        // reported.
        bool menu_moved = base.MoveForward();
        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(curPanel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }
        return menu_moved;
    }

    public override bool MoveBack()
    {
        bool menu_moved = base.MoveBack();
        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(curPanel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }
        return menu_moved;
    }

    public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
    {
        base.BringIn(panel, dir);
        if(m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(panel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }
    }

    public override void Dismiss(MENU_DIRECTION dir)
    {
        base.Dismiss(dir);
        if(m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(null);
            on_panel_dismiss();
        }
    }
}
