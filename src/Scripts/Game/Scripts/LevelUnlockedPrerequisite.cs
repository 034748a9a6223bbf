/*
 * Passes when the player's current level is at or above m_level_to_reach, and false without a
 * player.
 */
using UnityEngine;

public class LevelUnlockedPrerequisite : PrerequisiteBase
{
    [SerializeField]
    private int m_level_to_reach;

    public override bool meets_requirement()
    {
        Player player = Player.get_instance();
        if (player && player.get_current_level() >= m_level_to_reach)
        {
            return true;
        }
        return false;
    }
}
