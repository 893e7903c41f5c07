// The host's part: the airplane select scene (the hangar where the player picks, buys and equips an airplane
// for the selected level) and the store box with its coin pack and package cards, built as blank placeholders.
using System;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// Registers the airplane select scene; Scenes.Register calls it.
	public static void RegisterAirplaneSelect()
	{
		Engine.RegisterScene(App.AirplaneSelectScene, BuildAirplaneSelect);
	}

	static void BuildAirplaneSelect()
	{
		GameObject spawn = Object("SpawnPoint");
		HangarCamera camera = HangarCamera();

		GameObject root = UIRoot();
		TopBar(root);
		StoreBox(root);
		CoinsPopUp coinsPopUp = Screen<CoinsPopUp>(root);
		Set(coinsPopUp, "coinItems", CoinCards(coinsPopUp.transform));
		// These two are set up before they first show (and wake): their parts are wired as the scene file held them.
		AirplaneOffer offer = Parts(Screen<AirplaneOffer>(root), "_title", "_image");
		Button(offer.gameObject, "BuyOfferButton", offer.Buy);
		Parts(Popup(root), "_title", "_description", "_middleButtonLabel", "_leftButtonLabel", "_rightButtonLabel");

		// The screen is active: its Start shows it and fills the list.
		AirplaneSelectUIController screen = Child<AirplaneSelectUIController>(root, "AirplaneSelectScreen");
		BuyButton buy = null;
		buy = Button(screen.gameObject, "BuyButton", () => buy.ButtonPress()).gameObject.AddComponent<BuyButton>();
		GameObject offerGroup = Object("Offer", buy.gameObject);
		Set(buy, "_Offer", offerGroup, "_percentage", Child<UILabel>(offerGroup, "percentage"), "_originalPrice", Child<UILabel>(offerGroup, "originalPrice"));
		GameObject specific = Object("specificMissionsButton", screen.gameObject);
		Child<UILabel>(specific, "specificMissionsLabel");
		UIScrollView list = Child<UIScrollView>(screen.gameObject, "AirplaneList");
		list.gameObject.AddComponent<CenterScrollView>();
		list.horizontalScrollBar = Child<UIScrollBar>(screen.gameObject, "AirplaneListScrollBar");
		AirplaneDownloadStatus status = DownloadStatus(screen.gameObject);
		GameObject info = Object("infoWindow", screen.gameObject);
		Set(screen,
			"_infoWindow", info, "_seatsLabel", Child<UILabel>(info, "seatsLabel"), "_maxSpeedBar", Child<UIProgressBar>(info, "maxSpeedBar"),
			"_handlingBar", Child<UIProgressBar>(info, "handlingBar"), "_weightBar", Child<UIProgressBar>(info, "weightBar"),
			"_hangarCamera", camera, "_spawnPoint", spawn.transform, "_buyButton", buy, "_specificMissionsButton", specific,
			"_equipButton", Button(screen.gameObject, "EquipButton", screen.EquipAirplane).gameObject,
			"_listItem", AirplaneButtonPrefab(), "_listAnchor", list,
			"_buyParticle", Child<ParticleSystem>(screen.gameObject, "BuyParticle"),
			"_airplaneDownloadStatus", status);
	}

	/// An airplane's download status with its parts under its root: the progress, or the error it met.
	static AirplaneDownloadStatus DownloadStatus(GameObject parent)
	{
		AirplaneDownloadStatus status = Child<AirplaneDownloadStatus>(parent, "DownloadStatus");
		GameObject shown = Object("StatusRoot", status.gameObject), progress = Object("progressRoot", shown), errors = Object("errorRoot", shown);
		UILabel noConnection = Child<UILabel>(errors, "NoConnection"), failed = Child<UILabel>(errors, "DownloadFailed");
		noConnection.text = "No internet connection";
		failed.text = "Download failed";
		Set(status, "_root", shown, "_progressRoot", progress, "_errorRoot", errors,
			"_progressBar", Child<UIProgressBar>(progress, "progressBar"), "_progressLabel", Child<UILabel>(progress, "progressLabel"),
			"_errorNoConnectionLabel", noConnection, "_errorDownloadLabel", failed);
		return status;
	}

	/// The template of the list's buttons: one copy per airplane, named after the airplane it shows.
	static GameObject AirplaneButtonPrefab()
	{
		return Engine.Prefab("AirplaneButton", go =>
		{
			AirplaneButton button = go.AddComponent<AirplaneButton>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(200, 120);
			UILabel title = Child<UILabel>(go, "Title");
			GameObject offer = Object("offer", go);
			GameObject powerup = Object("PowerupThumbnail", go, typeof(UITexture), typeof(UIButton), typeof(TapCalls));
			GameObject lottery = Object("LotteryIcon", go, typeof(UIButton), typeof(TapCalls));
			Set(powerup.GetComponent<TapCalls>(), "_target", button, "_method", "PowerupThumbnailPressed");
			Set(lottery.GetComponent<TapCalls>(), "_target", button, "_method", "LotteryIconPressed");
			Set(go.AddComponent<NamedAfterLabel>(), "_label", title);
			Set(button, "_titleLabel", title, "_powerupThumbnail", powerup, "_lotteryIcon", lottery, "_offer", offer, "_offerLabel", Child<UILabel>(offer, "offerLabel"));
		});
	}

	/// The store: the coins page with a card per coin pack and the packages page with a card per package.
	public static StoreBoxScreen StoreBox(GameObject uiRoot)
	{
		StoreBoxScreen store = Screen<StoreBoxScreen>(uiRoot);
		GameObject coins = Object("coinsPage", store.gameObject), packages = Object("packagesPage", store.gameObject);
		Set(store, "_coinsPage", coins, "_packagesPage", packages);
		CoinCards(coins.transform);
		foreach (PackageData package in Resources.LoadAll<PackageData>("Store"))
		{
			PackageCard card = Set(Object(package.name, packages).AddComponent<PackageCard>(), "_packagePack", package);
			Tappable(card, "Buy");
		}
		return store;
	}

	/// A card per coin pack under the parent, each bought by a tap on it; returned as the CoinPackCard[] of a popup
	/// (CoinPackCard is internal to the game's assembly: reached by its name).
	static Array CoinCards(Transform parent)
	{
		Type cardType = typeof(CoinsPopUp).Assembly.GetType("CoinPackCard");
		CoinsPackData[] packs = Resources.LoadAll<CoinsPackData>("Store");
		Array cards = Array.CreateInstance(cardType, packs.Length);
		for (int i = 0; i < packs.Length; i++)
		{
			Component card = Set(Object(packs[i].name, parent.gameObject).AddComponent(cardType), "_coinPacks", packs[i]);
			Tappable(card, "Buy");
			cards.SetValue(card, i);
		}
		return cards;
	}

	static void Tappable(Component target, string method)
	{
		target.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => target.SendMessage(method)));
	}
}

/// A button inside a prefab, wired as the inspector did: a tap calls the method on the target of the same copy.
class TapCalls : MonoBehaviour
{
	[SerializeField] private MonoBehaviour _target;
	[SerializeField] private string _method;

	void OnClick()
	{
		if (GetComponent<UIButton>().isEnabled) _target.SendMessage(_method);
	}
}

/// Names a copied list item after the text of its label, so that a person taps it by what it shows.
class NamedAfterLabel : MonoBehaviour
{
	[SerializeField] private UILabel _label;

	void Start()
	{
		name = _label.text;
	}
}
