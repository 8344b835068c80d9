// Stand-in for the Android native plug-in (SA_Singleton, AndroidInAppPurchaseManager, BillingResult,
// GooglePlayConnectionResult, AndroidSocialGate): the phone's billing and share sheet, not rebuilt.
// The store answers on a later frame through its events; a purchase answers unpaid and nothing is
// owned, unless a test's own call to SetPaid has marked the product paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : MonoBehaviour, new()
{
    static T _instance;

    /// <summary>A MonoBehaviour on an object of its own, made on first use.</summary>
    public static T instance
    {
        get
        {
            if (!_instance) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return _instance;
        }
    }
}

public class BillingResult
{
    public bool isSuccess { get; }
    public int response { get; }
    public string message { get; }
    public BillingResult(bool success, string message)
    {
        isSuccess = success;
        response = success ? 0 : 1;
        this.message = message;
    }
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; set; }
    public int code { get; set; }
}

public class AndroidInventory
{
    internal bool loaded;
    public bool IsProductPurchased(string productId) => loaded && AndroidInAppPurchaseManager.paid.Contains(productId);
}

public class AndroidInAppPurchaseManager : MonoBehaviour
{
    internal static readonly HashSet<string> paid = new HashSet<string>();
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    readonly List<string> products = new List<string>();
    public AndroidInventory inventory { get; } = new AndroidInventory();
    public bool IsInventoryLoaded => inventory.loaded;

    /// <summary>Test side: marks the product paid on the phone's account (false takes it back).</summary>
    public static void SetPaid(string productId, bool isPaid)
    {
        if (isPaid) paid.Add(productId); else paid.Remove(productId);
    }

    public void addProduct(string productId) => products.Add(productId);

    public void loadStore(string base64Key = null) => Engine.Later(() =>
    {
        Console.WriteLine("Billing: store connected");
        ActionBillingSetupFinished?.Invoke(new BillingResult(true, "Setup successful"));
    });

    public void retrieveProducDetails() => Engine.Later(() =>
    {
        inventory.loaded = true;
        Console.WriteLine("Billing: products listed: " + string.Join(", ", products));
        ActionRetrieveProducsFinished?.Invoke(new BillingResult(true, "Inventory loaded"));
    });

    public void purchase(string productId) => Engine.Later(() =>
    {
        bool ok = paid.Contains(productId);
        Console.WriteLine("Billing: purchase of " + productId + (ok ? ": paid" : ": not paid"));
        ActionProductPurchased?.Invoke(new BillingResult(ok, ok ? "Purchased" : "Not paid"));
    });

    internal static void Reset() => ActionProductPurchased = ActionBillingSetupFinished = ActionRetrieveProducsFinished = null;
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) =>
        Console.WriteLine("Share: " + caption + ": " + message + " [screenshot " + texture.width + "x" + texture.height + "]");
}
