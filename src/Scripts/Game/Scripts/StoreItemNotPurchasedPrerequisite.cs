/*
 * Passes while the assigned shop item's unlock state is false; with no item assigned it fails.
 */
using UnityEngine;

public class StoreItemNotPurchasedPrerequisite : PrerequisiteBase
{
    [SerializeField]
    private ShopItem m_shop_that_is_purchased;

    public override bool meets_requirement()
    {
        if (m_shop_that_is_purchased)
        {
            return !m_shop_that_is_purchased.get_unlock_state();
        }
        return false;
    }
}
