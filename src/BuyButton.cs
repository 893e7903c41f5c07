/*
 * Sets up a store button for one StoreItem. Items with an IAP id show a real-money price. Coin
 * items show their coin cost and, when a current offer covers the same item, the discount percent
 * and the original price. Presses are forwarded through EventButtonPressed.
 */
using UnityEngine;

using System;

public class BuyButton : MonoBehaviour
{
	[SerializeField]
	private UILabel _price;

	[SerializeField]
	private UILabel _priceIap;

	[SerializeField]
	private GameObject _iapBG;

	[SerializeField]
	private GameObject _softBG;

	[SerializeField]
	private GameObject _Offer;
	
	[SerializeField]
	private UILabel _percentage;
	
	[SerializeField]
	private UILabel _originalPrice;
	
	//----------------------------------------------------------------------
	// Events
	//----------------------------------------------------------------------
	
	public Action EventButtonPressed;
	
	//----------------------------------------------------------------------
	// Public methods
	//----------------------------------------------------------------------
	
	public void Setup(StoreItem storeItem)
	{
		if (storeItem.IapId != null)
		{
			_iapBG.SetActive(true);
			_softBG.SetActive(false);
			_Offer.SetActive(false);

			// When the store returns no product info, the AdUnion plugin supplies the price text.
			var info = App.Store.ProductInfo(storeItem, 1);
			if (info != null)
			{
				_priceIap.text = info.CurrencyCode + " " +info.Price;

			}
			else
			{

                _priceIap.text = Adunion4Unity.Instance.SetProductsPrice(storeItem.Item);
			}
		}
		else
		{
			_iapBG.SetActive(false);
			_softBG.SetActive(true);
			_Offer.SetActive(false);
			

			// Offers are matched by the item's UniqueId. The percent is truncated, so a discount
			// of 0.255 shows 25%.
			var offer = App.Offers.OffersList.Find(x => x.Item.UniqueId == storeItem.Item.UniqueId);
			if (offer)
			{
				_Offer.SetActive(true);
				_price.text = string.Format("{0:N0}", storeItem.SoftCurrencyCost);
				_percentage.text = ((int)(offer.SoftCurrencyDiscount * 100f)).ToString()+"%";
				_originalPrice.text = string.Format("{0:N0}", offer.OriginalPrice); 

			}
			else
			{
				_price.text = string.Format("{0:N0}", storeItem.SoftCurrencyCost);
			}
		}
	}
	
	public void ButtonPress()
	{
		if (EventButtonPressed != null)
			EventButtonPressed();
	}
}
