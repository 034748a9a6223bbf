/*
 * Tracks a shop purchase. init caches the shop screen from the UI manager, start subscribes
 * shop_item_purchased to it and pause unsubscribes it, so only purchases made between start and
 * pause count. init must run before start; otherwise the reference stays null and no subscription
 * is made.
 */
using UnityEngine;

public class BuyItemMission : Mission
{
    [SerializeField]
    private ShopItemUnlocked.UnlockTypes m_shop_item_bought;

    [SerializeField]
    private bool m_use_specific_shop_item;

    [SerializeField]
    private ShopItem m_specific_shop_item;

    private ShopScreen m_shop_screen_ref;
	
	#region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
        if (GameUIManager.get_instance())
        {
            m_shop_screen_ref = GameUIManager.get_instance().get_shop_screen();
        }
    }

    public override void start(bool restart)
    {
        base.start(restart);
        if (m_shop_screen_ref)
        {
            m_shop_screen_ref.register_shop_item_purchased_delegate(shop_item_purchased);
        }
    }

    public override void pause()
    {
        base.pause();
        if (m_shop_screen_ref)
        {
            m_shop_screen_ref.unregister_shop_item_purchased_delegate(shop_item_purchased);
        }
    }
    #endregion

    // Callback used when a shop item is purchased
    private void shop_item_purchased(ShopItem shop_item)
    {
        // With the specific-item flag set, the unlock type is ignored. A purchase of any other
        // item leaves progress unchanged.
        if (m_use_specific_shop_item)
        {
            if (shop_item == m_specific_shop_item)
            {
                set_progress(1.0f);
            }
        }
        else if (m_shop_item_bought == shop_item.get_unlock_type())
        {
            set_progress(1.0f);
        }
    }
}
