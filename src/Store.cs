using System;
using System.Linq;
using UnityEngine;

/// Sells store items: for coins, or for real money through Iap, with the receipt checked before the goods are given.
public class Store
{
	public enum BuyResult
	{
		Succeeded,
		FailedNotEnoughCurrency,
		FailedCantBuyApply,
		FailedIap,
	}

	/// Where the store items' data assets lie under Resources.
	const string ItemsPath = "Store";

	readonly Iap _iap = new Iap();
	readonly ReceiptValidator _receiptValidator;

	public Store(App app)
	{
		_receiptValidator = app.GetComponent<ReceiptValidator>();
		if (_receiptValidator == null)
		{
			_receiptValidator = app.gameObject.AddComponent<ReceiptValidator>();
		}
	}

	static Iap.Id IdOf(StoreItem item)
	{
		return item.IapId;
	}

	/// The product as the billing service sells it; null for coin items and products it doesn't know.
	public Iap.ProductInfo ProductInfo(StoreItem item, int quantity)
	{
		return item.IapId == null ? null : _iap.GetProductInfo(IdOf(item));
	}

	/// Gives the item and takes its price; the callback says how it went.
	public void Buy(StoreItem item, Action<BuyResult> callback)
	{
		if (item.IapId == null)
		{
			if (App.User.SoftCurrency < item.SoftCurrencyCost)
			{
				callback(BuyResult.FailedNotEnoughCurrency);
			}
			else if (!item.Apply(1))
			{
				callback(BuyResult.FailedCantBuyApply);
			}
			else
			{
				App.User.SoftCurrency -= item.SoftCurrencyCost;
				App.SaveGame();
				callback(BuyResult.Succeeded);
			}
			return;
		}

		Iap.Id id = IdOf(item);
		Analytics.PurchaseIapStart(id);
		_iap.Buy(id, (result, transaction) => {
			if (result != Iap.BuyResult.Succeeded)
			{
				Analytics.PurchaseIapFailed(id, result);
				callback(BuyResult.FailedIap);
				return;
			}
			_receiptValidator.ValidateReceipt(transaction, valid => {
				if (!valid)
				{
					Analytics.IapReceiptValidationFail("InvalidReceipt");
					callback(BuyResult.FailedIap);
					return;
				}
				Analytics.IapReceiptValidationSuccess();
				Analytics.PurchaseIapSucceeded(id, _iap.GetProductInfo(id));
				bool applied = item.Apply(1);
				App.SaveGame();
				callback(applied ? BuyResult.Succeeded : BuyResult.FailedCantBuyApply);
			});
		});
	}

	/// Gives back the real-money items the account bought and the player lacks; true when any came back.
	public void Restore(Action<bool> callback)
	{
		_iap.Restore(transactions => {
			StoreItem[] items = Resources.LoadAll<StoreItem>(ItemsPath);
			int restored = 0;
			foreach (Iap.Transaction transaction in transactions)
			{
				StoreItem item = items.FirstOrDefault(i => i.IapId != null && IdOf(i)[Iap.Platform] == transaction.ProductId);
				if (item != null && Restorable(item.Item) && item.Apply(1))
				{
					restored++;
				}
			}
			if (restored > 0)
			{
				App.SaveGame();
			}
			callback(restored > 0);
		});
	}

	/// Airplanes, and packs of them, are bought once: they come back while the player lacks one. Coins and tickets are spent.
	static bool Restorable(InventoryItemData data)
	{
		ItemPackData pack = data as ItemPackData;
		if (pack != null)
		{
			return pack.Items.Any(p => Restorable(p.Item));
		}
		return data is AirplaneData && !App.User.Inventory.Contains(data);
	}
}
