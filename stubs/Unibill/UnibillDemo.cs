// Stand-in for the Unibill billing plug-in (the game's modified demo component): a purchase is asked for
// and never paid, so no purchase completes. Only a test's own call to CompletePurchase finishes one.
using System;
using UnityEngine;

public class UnibillDemo : MonoBehaviour
{
    /// <summary>The purchasable diamond packs, by the index the mall's buttons pass.</summary>
    public static readonly string[] ItemIds = { "diamond_pack_0", "diamond_pack_1", "diamond_pack_2", "diamond_pack_3", "diamond_pack_4" };

    private string pendingId;
    private Action<string> pendingCallback;

    /// <summary>Asks the store for the pack; the store answers unpaid, so onPurchased is not called.</summary>
    public void BuyItem(int index, Action<string> onPurchased)
    {
        pendingId = ItemIds[index];
        pendingCallback = onPurchased;
    }

    /// <summary>For tests only: the store reports the asked-for pack as paid.</summary>
    public void CompletePurchase()
    {
        if (pendingCallback != null)
            pendingCallback(pendingId);
        pendingCallback = null;
    }
}
