/*
 * Sets progress from the player's experience toward a target level. start registers
 * exp_gain_handler and then calls it once with the current level and XP, so progress is correct
 * immediately. pause unregisters the handler.
 */
using UnityEngine;

public class LevelReachedMission : Mission
{
    [SerializeField]
    private int m_level = 1;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
    }

    public override void start(bool restart)
    {
        base.start(restart);

        Player player = Player.get_instance();
        player.register_xp_gain_handler(exp_gain_handler);

        int cur_level = player.get_current_level();
        float cur_xp = player.get_current_xp();
        float xp_for_next_level = LevelManager.get_instance().get_xp_to_next(cur_level);

        exp_gain_handler(cur_level, 0, cur_xp, xp_for_next_level);
    }

    public override void pause()
    {
        base.pause();
        Player player = Player.get_instance();
        player.unregister_xp_gain_handler(exp_gain_handler);
    }
    #endregion

    public void exp_gain_handler(int cur_lvl, float exp_gained, float cur_exp, float max_exp)
    {
        // On the level just before the target, progress is the XP fraction. For example, with
        // m_level 5, level 4 and 30 of 120 XP give 0.25. At or above the target it is 1; lower
        // levels give 0.
        if (cur_lvl + 1 == m_level)
        {
            set_progress(cur_exp / max_exp);
        }
        else if (cur_lvl >= m_level)
        {
            set_progress(1.0f);
        }
        else
        {
            set_progress(0.0f);
        }
    }
}
