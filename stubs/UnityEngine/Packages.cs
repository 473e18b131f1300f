// Plain stand-in for Unity's packages Analytics, Advertisements (Unity Ads) and Purchasing (Unity IAP, codeless
// IAPButton). Nothing leaves the machine: events go nowhere, ads answer with a set result, purchases are never paid.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Stand-in only: the result every Show reports, set by the host or a test.
		public static ShowResult showResult = ShowResult.Finished;

		public static bool isInitialized { get; internal set; }
		internal static string gameId;
		public static void Initialize(string gameId) { Advertisement.gameId = gameId; isInitialized = true; }
		public static bool IsReady(string placementId) { return isInitialized; }
		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(showResult);
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseFailureReason { PurchasingUnavailable }

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; }
		public string id { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; private set; }
	}

	// The codeless IAP button. No store here: a purchase always fails, unless a test switches paid purchases on.
	public class IAPButton : MonoBehaviour
	{
		[Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
		[Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

		public string productId;
		public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
		public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

		// Only the tests (InternalsVisibleTo) may make purchases succeed.
		internal static bool purchasesSucceed;

		public void PurchaseProduct()
		{
			Product product = new Product(new ProductDefinition(productId, ProductType.Consumable));
			if (purchasesSucceed) onPurchaseComplete.Invoke(product);
			else onPurchaseFailed.Invoke(product, PurchaseFailureReason.PurchasingUnavailable);
		}
	}
}
