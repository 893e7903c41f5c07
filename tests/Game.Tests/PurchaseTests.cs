/*
 * Exercises real-money and coin purchases: each test starts the host with the airplane select
 * scene registered, opens store, offer, roulette and package screens, taps their buttons and
 * checks coins, owned airplanes and what the billing backend was asked for. BillingService.Backend
 * is shared static state, so a test may swap in PayingBackend and Dispose puts an UnpaidBackend
 * back. Owned lists owned airplanes in scene order, and an engine reset with a fresh start shows
 * what was saved.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using Billing;
using UnityEngine;
using Xunit;

/// Real-money purchases through Iap and the billing stand-in, and the offer screens.
public class PurchaseTests : GameTest
{
	/// A billing service that charges every purchase and knows every product.
	class PayingBackend : IBillingBackend
	{
		/// <summary>
		/// Product ids in the order Purchase was called; the order id is built from this count, so
		/// the first order is order1.
		/// </summary>
		public readonly List<string> Bought = new List<string>();

		public SkuDetails GetSkuDetails(string productId) { return new SkuDetails { ProductId = productId, Price = 1.99f, CurrencyCode = "USD" }; }

		public void Purchase(string productId, Action<PurchaseState, Purchase> done)
		{
			Bought.Add(productId);
			// The callback runs before Purchase returns, so the game grants the purchase within
			// the tap.
			done(PurchaseState.Purchased, new Purchase { ProductId = productId, OrderId = "order" + Bought.Count, Receipt = "receipt" });
		}

		public void RestorePurchases(Action<Purchase[]> done) { done(new Purchase[0]); }
	}

	public PurchaseTests()
	{
		Host.Start();
		Scenes.RegisterAirplaneSelect();
		Frames(2);
	}

	public override void Dispose()
	{
		// Resetting the static backend keeps a PayingBackend from carrying into later tests.
		BillingService.Backend = new UnpaidBackend();
		base.Dispose();
	}

	static AirplaneData Airplane(string name) { return Resources.Load<AirplaneData>("Airplanes/" + name); }

	/// <summary>
	/// Keeps the order of Scenes.Airplanes, so tests can compare ordered name arrays.
	/// </summary>
	static string[] Owned() { return Scenes.Airplanes.Where(a => App.User.Inventory.Contains(Airplane(a))).ToArray(); }

	static T Screen<T>() where T : UIScreen { return Object.FindObjectOfType<ScreenController>().GetScreen<T>(); }

	static T Show<T>() where T : UIScreen { return Object.FindObjectOfType<ScreenController>().ShowScreen<T>(); }

	static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	static void EnterModeSelect()
	{
		App.GotoModeSelect(null);
		Frames(2);
	}

	[Fact]
	public void EveryRealMoneyButtonIsCancelledAndChangesNothing()
	{
		// The jet's bundle is marked ready so its card can be chosen; with the default backend
		// every real-money tap leaves its screen open, coins stay at 500 and only Starter is
		// owned.
		PlayerPrefs.SetInt("Bundles.Ready.airplane.jet", 1);
		AirplaneSelectTests.Open(App.User.Regions[0][3]);
		Host.Tap("Jet");
		Host.Tap("BuyButton");
		Assert.NotNull(GameObject.Find("BuyButton"));
		Screen<AirplaneOffer>().ShowOffer();
		Host.Tap("BuyOfferButton");
		Assert.True(Screen<AirplaneOffer>().IsActive());
		Host.Tap("MoreCoinsButton");
		Host.Tap("CoinsPackSmall");
		Screen<StoreBoxScreen>().ShowPackages();
		Host.Tap("PackageStarter");
		Assert.True(Screen<StoreBoxScreen>().IsActive());
		EnterModeSelect();
		Show<StarterPackScreen>();
		Host.Tap("StarterPackBuyButton");
		Assert.True(Screen<StarterPackScreen>().IsActive());
		Show<DiscountStoreScreen>().setDiscount(true);
		Host.Tap("DiscountBuy1");
		Assert.True(Screen<DiscountStoreScreen>().IsActive());
		Assert.Equal(500, App.User.SoftCurrency);
		Assert.Equal(new[] { "Starter" }, Owned());
	}

	[Fact]
	public void TheOneTimeOfferSellsTheNearestAirplaneForCoinsOrAsksForMoreCoins()
	{
		PlayerPrefs.SetInt("Bundles.Ready.airplane.glider", 1);
		EnterModeSelect();
		// The offer found is the Glider at 750 coins; showing the screen a second time must not
		// add another model, so the spawn point keeps one child.
		Assert.True(Screen<OneTimeOfferScreen>().FindOffer());
		Show<OneTimeOfferScreen>();
		Assert.Equal("Glider", Text("OneTimeOfferScreen/name"));
		Assert.Equal("750", Text("OneTimeOfferScreen/price"));
		Show<OneTimeOfferScreen>();
		Frames(1);
		Assert.Equal(1, Get<Transform>(Screen<OneTimeOfferScreen>(), "_spawnPoint").childCount);
		Host.Tap("OfferBuyButton");
		// With too few coins the tap only raises the more-coins popup; with 1000 set, buying
		// leaves 1000 - 750 = 250, and the restart shows inventory and coins were saved.
		Assert.Contains(Localization.Get("PopupMoreCoinsNeeded"), Host.Screen());
		Assert.Equal(new[] { "Starter" }, Owned());
		Host.Tap("ButtonLeft");
		App.User.SoftCurrency = 1000;
		Host.Tap("OfferBuyButton");
		Assert.Equal(250, App.User.SoftCurrency);
		Engine.Reset();
		Host.Start();
		Assert.Equal(new[] { "Starter", "Glider" }, Owned());
		Assert.Equal(250, App.User.SoftCurrency);
	}

	[Fact]
	public void TheRouletteSpinsIntoTheDiscountStoreWhereOwnedAirplanesShowAsOwned()
	{
		// Owning the Seaplane makes its discount card show the owned text, and tapping that pack
		// reports that all its items are owned.
		App.User.Inventory.Add(Airplane("Seaplane"));
		EnterModeSelect();
		Show<RouletteScreen>();
		Host.Tap("RouletteSpinButton");
		Engine.Run(5);
		DiscountCard[] cards = Screen<DiscountStoreScreen>().GetComponentsInChildren<DiscountCard>();
		Assert.True(Screen<DiscountStoreScreen>().IsActive());
		Assert.Equal(new[] { "Glider", "Seaplane", "Jet" }, cards.Select(c => Text(c.name + "/aiplaneName")));
		// The first card's discount must be one of two values, 0.4 or 0.5.
		Assert.Contains(cards[0].Discount, new[] { 0.4f, 0.5f });
		Assert.Equal(Localization.Get("AirplaneSelectOwned"), Text("DiscountCard2/realPrice"));
		Host.Tap("DiscountBuy2");
		Assert.Contains(Localization.Get("PopupAllPackItensOwned"), Host.Screen());
		// With a paying backend the bought-pack event fires once for the first discount pack; the
		// handler is attached to the screen returned by showing it again.
		BillingService.Backend = new PayingBackend();
		Show<MissionSelectController>();
		int bought = 0;
		Show<DiscountStoreScreen>().EventBoughtPack += () => bought++;
		Host.Tap("DiscountBuy1");
		Assert.Equal(1, bought);
	}

	[Fact]
	public void APackageWithAnOwnedAirplaneAsksBeforeBuying()
	{
		var billing = new PayingBackend();
		BillingService.Backend = billing;
		App.User.Inventory.Add(Airplane("Seaplane"));
		AirplaneSelectTests.Open(App.User.Regions[0][0]);
		Show<StoreBoxScreen>().ShowPackages();
		Host.Tap("PackageStarter");
		// The starter pack holds the owned Seaplane, so a confirm popup comes first; the left
		// button declines and nothing is bought, the right one buys the pack's product id once.
		Assert.Contains(string.Format(Localization.Get("PopupOneItemPackOwned"), "Seaplane"), Host.Screen());
		Host.Tap("ButtonLeft");
		Assert.Empty(billing.Bought);
		Host.Tap("PackageStarter");
		Host.Tap("ButtonRight");
		Assert.Equal(new[] { "com.example.flightpilot.starter_pack" }, billing.Bought);
	}

	[Fact]
	public void PaidCoinPacksAddTheirCoinsAndPackagesGrantTheirAirplanes()
	{
		BillingService.Backend = new PayingBackend();
		AirplaneSelectTests.Open(App.User.Regions[0][0]);
		Host.Tap("MoreCoinsButton");
		// Prices come from GetSkuDetails as currency code and price, giving USD 1.99. From 500
		// coins the small pack adds 5000 and the starter package 3000 more plus the Seaplane,
		// which becomes selected and then shows as owned.
		Assert.Equal("USD 1.99", Text("CoinsPackSmall/realPrices"));
		Host.Tap("CoinsPackSmall");
		Assert.Equal(5500, App.User.SoftCurrency);
		Screen<StoreBoxScreen>().ShowPackages();
		Host.Tap("PackageStarter");
		Assert.Equal(8500, App.User.SoftCurrency);
		Assert.Same(Airplane("Seaplane"), App.User.SelectedAirplane);
		Assert.Equal(Localization.Get("AirplaneSelectOwned"), Text("PackageStarter/realPrices"));
		Engine.Reset();
		Host.Start();
		Assert.Equal(new[] { "Starter", "Seaplane" }, Owned());
		Assert.Equal(8500, App.User.SoftCurrency);
	}
}
