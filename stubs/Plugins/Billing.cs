// Stand-in for the Android in-app billing plug-in: a store that takes no payment. Connecting and
// reading products succeed; a purchase fails unless a test has marked the item bought. Every
// callback comes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string LocalizedPrice;
}

public class BillingResult
{
    public int Response { get; }
    public string Message { get; }
    public GooglePurchaseTemplate Purchase { get; }

    public bool IsSuccess { get { return Response == 0; } }

    internal BillingResult(int response, string message, string sku = null)
    {
        Response = response;
        Message = message;
        if (sku != null)
            Purchase = new GooglePurchaseTemplate { SKU = sku };
    }
}

public class AndroidInventory
{
    internal readonly HashSet<string> m_Bought = new HashSet<string>();
    internal readonly Dictionary<string, GoogleProductTemplate> m_Details = new Dictionary<string, GoogleProductTemplate>();

    public bool IsProductPurchased(string sku) { return m_Bought.Contains(sku); }

    public GoogleProductTemplate GetProductDetails(string sku) { return m_Details.TryGetValue(sku, out GoogleProductTemplate p) ? p : null; }
}

public class AndroidInAppPurchaseManager
{
    public static Action<BillingResult> ActionProductPurchased, ActionProductConsumed;
    public static Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    public static AndroidInAppPurchaseManager Client { get; } = new AndroidInAppPurchaseManager();

    readonly List<string> m_Products = new List<string>();

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    /// <summary>For tests only: the store here never takes a payment.</summary>
    public static void MarkBought(string sku) { Client.Inventory.m_Bought.Add(sku); }

    public void AddProduct(string sku) { m_Products.Add(sku); }

    /// <summary>
    /// The key is ignored and nothing is verified.
    /// </summary>
    public void Connect(string base64Key)
    {
        Host.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(0, "Setup successful.")));
    }

    public void RetrieveProducDetails()
    {
        foreach (string sku in m_Products)
            Inventory.m_Details[sku] = new GoogleProductTemplate { SKU = sku, LocalizedPrice = "$0.99" };
        Host.Later(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(0, "Products retrieved.")));
    }

    public void Purchase(string sku)
    {
        Console.WriteLine("Store purchase dialog: " + sku);
        BillingResult result = Inventory.IsProductPurchased(sku)
            ? new BillingResult(0, "Purchase successful.", sku)
            : new BillingResult(1, "Payment not made.");
        Host.Later(() => ActionProductPurchased?.Invoke(result));
    }

    public void Consume(string sku)
    {
        BillingResult result = Inventory.m_Bought.Remove(sku)
            ? new BillingResult(0, "Consume successful.", sku)
            : new BillingResult(8, "Item not owned.");
        Host.Later(() => ActionProductConsumed?.Invoke(result));
    }
}
