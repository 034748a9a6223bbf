// Stand-in for the IAB (Google in-app billing) Android plug-in: no store is reached, every purchase is answered
// as not paid ("purchase_failed") unless a test has called test_make_next_purchase_paid for that product
// ("purchase_complete" with the product id); restoring transactions restores nothing.
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
    static readonly HashSet<string> s_paid_by_test = new HashSet<string>();

    // Starts a purchase; its answer reaches the scripts through the IABAndroidManager object, as the plug-in's does.
    public static void purchaseProduct(string productId)
    {
        IABAndroidManager manager = IABAndroidManager.instance;
        if (!manager)
        {
            Debug.LogWarning("IABAndroid: no IABAndroidManager in the scene, the purchase of " + productId + " gets no answer");
            return;
        }
        manager.answer_next_frame(productId, s_paid_by_test.Remove(productId));
    }

    public static void restoreTransactions() { }

    // A test's own call, never the game's: the next purchase of this product is answered as paid.
    public static void test_make_next_purchase_paid(string productId) { s_paid_by_test.Add(productId); }
}
