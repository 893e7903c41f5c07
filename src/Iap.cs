using System;
using System.Linq;
using Billing;

/// In-app purchases with real money, through the platform's billing service.
public class Iap
{
	public enum BuyResult
	{
		Succeeded,
		Cancelled,
		Failed,
	}

	/// A product: its id in each store and a short name.
	public class Id
	{
		public const int AppStore = 0;
		public const int GooglePlay = 1;

		readonly string[] _productIds;

		public Id(string name, params string[] productIds)
		{
			Name = name;
			_productIds = productIds;
		}

		public string Name { get; private set; }

		public string this[int store] { get { return _productIds[store]; } }

		/// One product id for every store; the name is its last part ("com.studio.coins_small" is "coins_small").
		public static implicit operator Id(string productId)
		{
			return productId == null ? null : new Id(productId.Substring(productId.LastIndexOf('.') + 1), productId, productId);
		}
	}

	public class ProductInfo
	{
		public float Price { get; set; }
		public string CurrencyCode { get; set; }
	}

	/// A finished purchase, with the receipt to validate.
	public class Transaction
	{
		public string ProductId { get; set; }
		public string OrderId { get; set; }
		public string Receipt { get; set; }
	}

	/// The products are those of the Android store.
	public const int Platform = Id.GooglePlay;

	public ProductInfo GetProductInfo(Id id)
	{
		SkuDetails sku = BillingService.Backend.GetSkuDetails(id[Platform]);
		return sku == null ? null : new ProductInfo { Price = sku.Price, CurrencyCode = sku.CurrencyCode };
	}

	public void Buy(Id id, Action<BuyResult, Transaction> done)
	{
		BillingService.Backend.Purchase(id[Platform], (state, purchase) => {
			if (state != PurchaseState.Purchased)
			{
				done(state == PurchaseState.Cancelled ? BuyResult.Cancelled : BuyResult.Failed, null);
				return;
			}
			done(BuyResult.Succeeded, ToTransaction(purchase));
		});
	}

	public void Restore(Action<Transaction[]> done)
	{
		BillingService.Backend.RestorePurchases(purchases => done(purchases.Select(ToTransaction).ToArray()));
	}

	static Transaction ToTransaction(Purchase purchase)
	{
		return new Transaction { ProductId = purchase.ProductId, OrderId = purchase.OrderId, Receipt = purchase.Receipt };
	}
}
