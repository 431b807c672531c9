/*
 * Provides plain containers for locally kept purchases, each pairing a product id with its receipt
 * text. It also provides a ProfileManager listener that publishes itself as the static instance
 * when it wakes and leaves connection state changes unhandled.
 */
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using UnityEngine;

public class LocalPurchaseData
{
    public List<LocalPurchase> Purchases = new List<LocalPurchase>();
}

public class LocalPurchase
{
    public LocalPurchase() { }

    /// <summary>
    /// Parameter order is product id first, then receipt, which is the reverse of the field
    /// assignments below.
    /// </summary>
    public LocalPurchase(string productId, string receipt)
    {
        Receipt = receipt;
        ProductId = productId;
    }

    public string ProductId;
    public string Receipt;
}

public class ProfileManager : ClientListener
{
    private static ProfileManager _instance;

    public static ProfileManager Instance
    {
        get { return _instance; }
    }

    public override void Awake()
    {
        // Assigned before base.Awake runs, and overwritten by every later Awake, so the most
        // recently woken ProfileManager is the one Instance returns.
        _instance = this;
        base.Awake();
    }

    public override void OnConnectionStateChange(ConnectionState state)
    {
        return;
    }
}
