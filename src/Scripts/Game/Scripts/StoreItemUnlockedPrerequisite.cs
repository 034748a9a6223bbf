/*
 * Passes once the player's level reaches the level at which the assigned shop item unlocks; false
 * if either is missing.
 */
using UnityEngine;

public class StoreItemUnlockedPrerequisite : PrerequisiteBase
{
    [SerializeField]
    private ShopItem m_shop_that_unlocked;

    public override bool meets_requirement()
    {
        Player player = Player.get_instance();
        if (player && m_shop_that_unlocked && player.get_current_level() >= m_shop_that_unlocked.get_level_item_unlocks())
        {
            return true;
        }
        return false;
    }
}
