// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB): a store that answers on a later frame; nothing is paid here.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static readonly HashSet<string> s_bought = new HashSet<string>();
	static bool s_autoVerify;

	static GoogleIAB()
	{
		Engine.Resetting += () =>
		{
			s_bought.Clear();
			s_autoVerify = false;
		};
	}

	/// <summary>Tests only: the store treats the sku as paid for (it shows in the inventory and its purchase succeeds).</summary>
	public static void MarkBought(string sku)
	{
		s_bought.Add(sku);
	}

	/// <summary>Connects to the store: billing is supported.</summary>
	public static void init(string publicKey)
	{
		Later.Do(GoogleIABManager.RaiseBillingSupported);
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		s_autoVerify = shouldVerify;
	}

	/// <summary>Answers with one sku entry per asked product and the purchases of marked skus.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			infos.Add(new GoogleSkuInfo(sku));
			if (s_bought.Contains(sku))
			{
				purchases.Add(new GooglePurchase(sku, null));
			}
		}
		Later.Do(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	/// <summary>Fails, unpaid, unless a test marked the sku as bought.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (s_bought.Contains(sku))
		{
			GooglePurchase p = new GooglePurchase(sku, developerPayload);
			Later.Do(() => GoogleIABManager.RaisePurchaseSucceeded(p));
			return;
		}
		Later.Do(() => GoogleIABManager.RaisePurchaseFailed("Unable to buy item (response: 6:Error): payment not completed"));
	}
}

/// <summary>Stand-in for Prime31's GoogleIABManager: the billing answers, as static events.</summary>
#pragma warning disable 0414 // the game subscribes to every event; this store never has cause to raise some of them
public static class GoogleIABManager
{
	public static event System.Action billingSupportedEvent;
	public static event System.Action<string> billingNotSupportedEvent;
	public static event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event System.Action<string> queryInventoryFailedEvent;
	public static event System.Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event System.Action<GooglePurchase> purchaseSucceededEvent;
	public static event System.Action<string> purchaseFailedEvent;
	public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event System.Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager()
	{
		// The listeners belong to the objects a reset forgets.
		Engine.Resetting += () =>
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
		};
	}

	internal static void RaiseBillingSupported()
	{
		billingSupportedEvent?.Invoke();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		queryInventorySucceededEvent?.Invoke(purchases, skus);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		purchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		purchaseFailedEvent?.Invoke(error);
	}
}
