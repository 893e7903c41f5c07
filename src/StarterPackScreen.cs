/*
 * Shows one package's name, thumbnail and price, and buys it through App.Store; a successful
 * purchase raises EventBoughtPack and hides the screen. While enabled it holds the top bar's back
 * button, which closes it.
 */
using System;
using UnityEngine;

/// The starter pack: one package for real money, offered over mission select for a limited time.
public class StarterPackScreen : UIScreen
{
	[SerializeField] private PackageData _package;
	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _price;
	[SerializeField] private UITexture _thumbnail;

	public Action EventBoughtPack;

	private TopBarController _topBar;

	private void Awake()
	{
		_topBar = FindObjectOfType<TopBarController>();
	}

	private void OnEnable()
	{
		_topBar.RegisterBack(Close);
	}

	private void OnDisable()
	{
		_topBar.UnregisterBack(Close);
	}

	public override void Show()
	{
		_name.text = _package.Name;
		_thumbnail.mainTexture = _package.Thumbnail2D;
		Iap.ProductInfo info = App.Store.ProductInfo(_package.StoreItem, 1);
		// The price comes from the store's product info when there is some; otherwise from
		// SetProductsPrice, and when that gives null, the localized "PopupButtonGetIt" text.
		_price.text = info != null ? info.CurrencyCode + " " + info.Price : Adunion4Unity.Instance.SetProductsPrice(_package) ?? Localization.Get("PopupButtonGetIt");
		base.Show();
	}

	public void Buy()
	{
		int before = App.User.SoftCurrency;
		App.Store.Buy(_package.StoreItem, result => {
			// The callback can come after the screen is destroyed, when Unity's == null holds; a
			// failed purchase leaves the screen open.
			if (this == null || result != Store.BuyResult.Succeeded)
			{
				return;
			}
			if (App.User.SoftCurrency > before)
			{
				Analytics.CurrencyVariation("IAP", _package.StoreItem, App.User.SoftCurrency - before);
			}
			if (EventBoughtPack != null)
			{
				EventBoughtPack();
			}
			Hide();
		});
	}

	public void Close()
	{
		Hide();
	}
}
