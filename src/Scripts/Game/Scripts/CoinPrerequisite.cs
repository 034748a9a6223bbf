/*
 * Passes when the player's bonus currency is at least m_coins_required; false if no player
 * instance exists.
 */
using UnityEngine;

public class CoinPrerequisite : PrerequisiteBase
{
    [SerializeField]
    private int m_coins_required;

    public override bool meets_requirement()
    {
        Player player = Player.get_instance();
        if(player && player.get_current_bonus_currency() >= m_coins_required)
        {
            return true;
        }
        return false;
    }
}
