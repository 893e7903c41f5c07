/*
 * Shows one coin pack (coin amount, picture, name, real price) each time it is enabled, and buys
 * it with real money. A successful purchase raises EventBoughtItem and logs the coins gained.
 */
using UnityEngine;

using System;

class CoinPackCard : MonoBehaviour
{
	//----------------------------------------------------------------------
	// Inspector
	//----------------------------------------------------------------------
	
	[SerializeField]
	private CoinsPackData _coinPacks;	
	
	[SerializeField]
	private UILabel _realPrices;
	
	[SerializeField]
	private UILabel _gameCoins;
	
	[SerializeField]
	private UITexture _textures;
	
	[SerializeField]
	private UILabel _packName;
	
	//----------------------------------------------------------------------
	// Events
	//----------------------------------------------------------------------
	
	public Action EventBoughtItem;
	
	//----------------------------------------------------------------------
	// Lifecycle
	//----------------------------------------------------------------------
	
	void OnEnable()
	{
		_gameCoins.text = string.Format("{0:N0}", ((SoftCurrencyStoreItem)_coinPacks.StoreItem).Amount);
		_textures.mainTexture = _coinPacks.Thumbnail2D;
		_packName.text = _coinPacks.Name;

		// Without product info from the store, the localized placeholder is replaced straight away
		// by the plugin's price text.
		var info = App.Store.ProductInfo(_coinPacks.StoreItem, 1);
		if (info != null)
		{

			Debug.Log("+++ info != null");
			_realPrices.text = info.CurrencyCode + " " + info.Price;
		}
		else
		{
			_realPrices.text = Localization.Get("PopupButtonGetIt");
			Debug.Log("+++ info == null !!!");

			_realPrices.text = Adunion4Unity.Instance.SetProductsPrice(_coinPacks);
		}
	}
	
	public void Buy()
	{
		Debug.Log("+++ CoinPackCard.Buy()");
		
		// this == null is Unity's destroyed-object check, so results that arrive after the card is
		// gone are dropped; only success has an effect.
		App.Store.Buy(_coinPacks.StoreItem, (result) => {
            if (this == null)
            {
                return;
            }
			if (result == Store.BuyResult.Succeeded)
			{
				if (EventBoughtItem != null)
					EventBoughtItem();
                Analytics.CurrencyVariation("IAP", _coinPacks.StoreItem, ((SoftCurrencyStoreItem)_coinPacks.StoreItem).Amount);
			}

		});
	}
}
