using System.Collections.Generic;

/// Coin items on sale, as the remote config lists them: the item and the price it had before the sale
/// (the store item's SoftCurrencyCost is the sale price).
public class Offers
{
	public class Offer
	{
		public Offer(InventoryItemData item, int originalPrice)
		{
			Item = item;
			OriginalPrice = originalPrice;
		}

		public InventoryItemData Item { get; private set; }

		public int OriginalPrice { get; private set; }

		/// The part of the original price taken off: 0.25 for a quarter.
		public float SoftCurrencyDiscount { get { return (float)(OriginalPrice - Item.StoreItem.SoftCurrencyCost) / OriginalPrice; } }

		public static implicit operator bool(Offer offer)
		{
			return offer != null;
		}
	}

	public class OfferConfig
	{
		public string ItemId;
		public int OriginalPrice;
	}

	protected class Config
	{
		public List<OfferConfig> Items = new List<OfferConfig>();
	}

	Config _config;
	List<Offer> _offers = new List<Offer>();

	public List<Offer> OffersList
	{
		get
		{
			Config config = App.RemoteConfig == null ? null : App.RemoteConfig.Get<Config>("Offers");
			if (config != _config)
			{
				_config = config;
				_offers = Build(config);
			}
			return _offers;
		}
	}

	static List<Offer> Build(Config config)
	{
		var offers = new List<Offer>();
		if (config == null)
		{
			return offers;
		}
		List<InventoryItemData> known = App.User.Inventory.GetItemsData<InventoryItemData>();
		foreach (OfferConfig entry in config.Items)
		{
			InventoryItemData item = known.Find(x => x.UniqueId == entry.ItemId);
			if (item != null && item.StoreItem != null && item.StoreItem.IapId == null && entry.OriginalPrice > item.StoreItem.SoftCurrencyCost)
			{
				offers.Add(new Offer(item, entry.OriginalPrice));
			}
		}
		return offers;
	}
}
