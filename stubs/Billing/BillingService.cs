// Stand-in for the platform's in-app billing service (Google Play billing behind the game's Iap): off a device
// nobody pays, so every purchase comes back cancelled, a restore finds nothing and no product is known.
// BillingService.Backend is the seam: only a test may put a paying backend there, from its own code.
// Written for this project from how the game's scripts call it.
using System;
using UnityEngine;

namespace Billing
{
	public enum PurchaseState
	{
		Purchased,
		Cancelled,
	}

	public class SkuDetails
	{
		public string ProductId;
		public float Price;
		public string CurrencyCode;
	}

	public class Purchase
	{
		public string ProductId;
		public string OrderId;
		public string Receipt;
	}

	public interface IBillingBackend
	{
		/// The product as the store lists it; null when the store doesn't know it.
		SkuDetails GetSkuDetails(string productId);

		void Purchase(string productId, Action<PurchaseState, Purchase> done);

		/// The non-consumable products this account already bought.
		void RestorePurchases(Action<Purchase[]> done);
	}

	public static class BillingService
	{
		public static IBillingBackend Backend = new UnpaidBackend();
	}

	public class UnpaidBackend : IBillingBackend
	{
		public SkuDetails GetSkuDetails(string productId)
		{
			return null;
		}

		public void Purchase(string productId, Action<PurchaseState, Purchase> done)
		{
			Debug.Log("Billing: no billing service here, purchase of " + productId + " cancelled");
			done(PurchaseState.Cancelled, null);
		}

		public void RestorePurchases(Action<Purchase[]> done)
		{
			Debug.Log("Billing: no billing service here, nothing to restore");
			done(new Purchase[0]);
		}
	}
}
