// Stand-in for Prime31's GoogleIABManager: the billing events; as with the plugin, the store's answers arrive on a later frame through a manager object that lives across scenes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing raises billingNotSupportedEvent or queryInventoryFailedEvent, because a C# event can
	/// only be raised from its own class; the plugin raises them when billing is unavailable or an
	/// inventory query fails.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance;
	List<Action> answers = new List<Action>();

	static void answer(Action raise)
	{
		if (instance == null)
		{
			GameObject managerObject = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(managerObject);
			instance = managerObject.AddComponent<GoogleIABManager>();
		}
		instance.answers.Add(raise);
	}

	void Update()
	{
		List<Action> due = new List<Action>(answers);
		answers.Clear();
		foreach (Action raise in due)
		{
			raise();
		}
	}

	internal static void answerBillingSupported()
	{
		answer(delegate
		{
			if (billingSupportedEvent != null)
			{
				billingSupportedEvent();
			}
		});
	}

	internal static void answerQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		answer(delegate
		{
			if (queryInventorySucceededEvent != null)
			{
				queryInventorySucceededEvent(purchases, skus);
			}
		});
	}

	internal static void answerPurchaseSucceeded(GooglePurchase purchase)
	{
		answer(delegate
		{
			if (purchaseSucceededEvent != null)
			{
				purchaseSucceededEvent(purchase);
			}
		});
	}

	internal static void answerPurchaseFailed(string error)
	{
		answer(delegate
		{
			if (purchaseFailedEvent != null)
			{
				purchaseFailedEvent(error);
			}
		});
	}

	internal static void answerConsumePurchaseFailed(string error)
	{
		answer(delegate
		{
			if (consumePurchaseFailedEvent != null)
			{
				consumePurchaseFailedEvent(error);
			}
		});
	}
}
