// The host's part: the mode-select scene (mode screen, the regions' carousel, the briefing, the lottery and the
// screens of the promotion chain), built in code as blank placeholders with the wiring the scene file held.
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	static partial void RegisterMenus()
	{
		GameObject regionItem = Engine.Prefab("RegionItem", go =>
		{
			ListItem(go, 1000);
			MissionButton mission = Lock(Child<MissionButton>(go, "MissionButton"), null);
			Set(Lock(go.AddComponent<MissionButtonsListItem>(), "_starsNeededLabel"),
				"_missionButton", mission, "_freeflightButton", Lock(Child<FreeflightButton>(go, "FreeFlightButton"), "_starsNeededlabel"),
				"_unlockFeedback", Label(go, "UnlockFeedback", "Region unlocked!"));
		});
		GameObject comingSoon = Engine.Prefab("ComingSoon", go => ListItem(go, 600).gameObject.AddComponent<UILabel>().text = "Coming soon");
		Engine.RegisterScene(App.ModeSelectScene, () => BuildModeSelect(regionItem, comingSoon));
	}

	static UIWidget ListItem(GameObject go, int width)
	{
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, 600);
		UIWidget widget = go.AddComponent<UIWidget>();
		widget.width = width;
		return widget;
	}

	static void BuildModeSelect(GameObject regionItem, GameObject comingSoon)
	{
		GameObject root = UIRoot();
		TopBar(root);
		foreach (string tip in new[] { "StartMission", "FirstSpecialMission", "LandMission" })
		{
			Set(Child<ObjectEnablerTip>(root, tip), "_tipObject", Object(tip + "Arrow", root));
		}

		ModeSelectController mode = Lock(Child<ModeSelectController>(root, "ModeSelect",
			"_freeflightMission", App.User.Regions.Selected.FreeFlightMission), "_starsNeededlabel");
		Button(mode.gameObject, "MissionsButton", mode.OnMissionsSelected);
		Button(mode.gameObject, "FreeFlightButton", mode.OnFreeflightSelected);
		Set(Child<ObjectEnablerTip>(root, "StartRegion"), "_tipObject", Object("StartRegionArrow", mode.gameObject));

		CrossPromoScreen crossPromo = Screen<CrossPromoScreen>(root);
		Set(crossPromo, "_closeButton", Button(crossPromo.gameObject, "CrossPromoCloseButton", crossPromo.Close).gameObject);
		Button(crossPromo.gameObject, "CrossPromoShowAppButton", crossPromo.ShowApp);

		MissionSelectController missions = Screen<MissionSelectController>(root, "_listItem", regionItem, "_ComingSoonlistItem", comingSoon, "_crossPromoScreen", crossPromo);
		UIScrollView list = Child<UIScrollView>(missions.gameObject, "RegionList");
		list.gameObject.AddComponent<UICenterOnChild>();
		// The scroll bar's thumb takes drags itself (its collider keeps its size).
		UIScrollBar bar = Child<NoAutoResizeScrollBar>(missions.gameObject, "RegionScrollBar");
		UISprite thumb = Child<UISprite>(bar.gameObject, "RegionScrollThumb");
		thumb.gameObject.AddComponent<BoxCollider>();
		thumb.width = 1280;
		list.horizontalScrollBar = Set(bar, "mFG", thumb);
		Set(missions, "_listAnchor", list);
		Button(missions.gameObject, "NextButton", missions.Next);
		Button(missions.gameObject, "PreviousButton", missions.Previous);

		MissionBriefingController briefing = Screen<MissionBriefingController>(root);
		MissionDownloadStatus status = Child<MissionDownloadStatus>(briefing.gameObject, "MissionDownloadStatus");
		GameObject shown = Object("StatusRoot", status.gameObject), progress = Object("ProgressRoot", shown), errors = Object("ErrorRoot", shown);
		Set(status, "_root", shown, "_progressRoot", progress, "_errorRoot", errors,
			"_progressBar", Child<UIProgressBar>(progress, "ProgressBar"), "_progressLabel", Child<UILabel>(progress, "ProgressLabel"),
			"_errorNoConnectionLabel", Label(errors, "NoConnection", "No internet connection"),
			"_errorDownloadLabel", Label(errors, "DownloadFailed", "Download failed"));
		Set(briefing, "_summaryPanel", Child<MissionSummaryPanel>(briefing.gameObject, "SummaryPanel"), "_downloadStatus", status);
		Button(briefing.gameObject, "PlayButton", briefing.Play);
		Button(briefing.gameObject, "CloseBriefingButton", briefing.Close);
		VideoPlayer video = Child<VideoPlayer>(briefing.gameObject, "VideoBonus");
		GameObject play = Button(video.gameObject, "VideoBonusButton", video.Play).gameObject;
		play.AddComponent<UISprite>();
		Set(video, "_playButton", play);
		Set(briefing, "_videoPlayer", video);

		Lottery(root);
		Popup(root);
		PromotionScreens(root);
	}

	/// The top bar's buttons, wired to its handlers; the special pack shows only while its countdown runs.
	static void TopBar(GameObject root)
	{
		TopBarController bar = root.GetComponentInChildren<TopBarController>();
		Button(bar.gameObject, "MoreCoinsButton", bar.MoreCoinsPressed);
		UIButton pack = Button(bar.gameObject, "SpecialPackButton", bar.SpecialPackPressed);
		pack.gameObject.SetActive(false);
		Set(bar,
			"_backButton", Button(bar.gameObject, "BackButton", bar.BackPressed).gameObject,
			"_lotteryButton", Button(bar.gameObject, "LotteryButton", bar.LotteryPressed).gameObject,
			"_specialPackButton", pack.gameObject,
			"_specialPackTimeLabel", Child<UILabel>(pack.gameObject, "SpecialPackTime"));
	}

	/// The lottery: the strip's cell templates (hidden), the spin, more-spins and close buttons, and its sounds' source.
	static LotteryScreen Lottery(GameObject root)
	{
		LotteryScreen lottery = Screen<LotteryScreen>(root);
		lottery.gameObject.AddComponent<AudioSource>();
		Button(lottery.gameObject, "CloseLotteryButton", lottery.Close);
		return Set(lottery,
			"_baseCell", LotteryCellTemplate(lottery.gameObject, "LotteryCell"),
			"_baseResultCell", LotteryCellTemplate(lottery.gameObject, "LotteryResultCell"),
			"_spinButton", Button(lottery.gameObject, "SpinButton", lottery.Spin).gameObject,
			"_getMoreSpinsButton", Button(lottery.gameObject, "GetMoreSpinsButton", lottery.PurchaseSpins).gameObject,
			"_rewardLabel", Child<UILabel>(lottery.gameObject, "RewardLabel").gameObject,
			"_lotteryStoreItem", Resources.Load<LotteryTicketsStoreItem>("Store/LotteryTickets"));
	}

	/// The lock over a button or region: its stars-needed label (or a plain "Locked") shows only while it is locked.
	static T Lock<T>(T component, string starsField) where T : Component
	{
		GameObject group = Object("Locked", component.gameObject);
		UILabel label = Child<UILabel>(group, starsField != null ? "StarsNeeded" : "Lock");
		if (starsField != null) Set(component, starsField, label);
		else label.text = "Locked";
		return Set(component, "_lockedGroup", group);
	}

	/// Fills those fields now with new children named after them, as the engine does for a scene once it is built.
	static T Parts<T>(T component, params string[] fields) where T : Component
	{
		foreach (string field in fields)
		{
			System.Type type = Field(component.GetType(), field).FieldType;
			GameObject part = Object(field.TrimStart('_'), component.gameObject);
			Set(component, field, type == typeof(GameObject) ? (object)part : part.AddComponent(type));
		}
		return component;
	}

	static GameObject Label(GameObject parent, string name, string text)
	{
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label.gameObject;
	}

	static GameObject LotteryCellTemplate(GameObject parent, string name)
	{
		GameObject cell = Object(name, parent, typeof(UIWidget));
		cell.GetComponent<UIWidget>().height = 120;
		cell.AddComponent<LotteryCell>();
		cell.SetActive(false);
		return cell;
	}

	/// The screens mission select shows on entering (starter pack, roulette and its discount store, one-time
	/// offer) and the store screens its top bar and offers open.
	static void PromotionScreens(GameObject root)
	{
		StarterPackScreen starter = Screen<StarterPackScreen>(root, "_package", Resources.Load<PackageData>("Store/PackageStarter"));
		Button(starter.gameObject, "StarterPackBuyButton", starter.Buy);
		Button(starter.gameObject, "StarterPackCloseButton", starter.Close);

		RouletteScreen roulette = Screen<RouletteScreen>(root);
		Set(roulette, "_spinButton", Button(roulette.gameObject, "RouletteSpinButton", roulette.Spin).gameObject);

		// Both A/B groups' airplanes: each at 40% then 50% off.
		string[] discounts = { "Glider", "Seaplane", "Jet" };
		AirplaneStoreItem[] planes = discounts.Concat(discounts)
			.SelectMany(a => new[] { "40", "50" }.Select(p => Resources.Load<AirplaneStoreItem>("Store/Discount" + a + p))).ToArray();
		DiscountStoreScreen discount = Screen<DiscountStoreScreen>(root, "_planes", planes, "_planeTextures", new Texture[6]);
		Set(discount, "Items", Enumerable.Range(1, 3).Select(i =>
		{
			DiscountCard card = Child<DiscountCard>(discount.gameObject, "DiscountCard" + i);
			Button(card.gameObject, "DiscountBuy" + i, card.Buy);
			return card;
		}).ToArray());

		OneTimeOfferScreen offer = Screen<OneTimeOfferScreen>(root);
		Set(offer,
			"_spawnPoint", Object("OfferSpawnPoint", offer.gameObject).transform,
			"_possibleOffers", new[] { "Cub", "Glider", "Seaplane" }.Select(a =>
				Set(new OneTimeOfferScreen.Offer(), "_storeItem", Resources.Load<StoreItem>("Store/Airplane" + a), "_modelScale", 1f)).ToList());
		Button(offer.gameObject, "OfferBuyButton", offer.ButtonPressed);
		// The offered airplane's own camera covers the screen area between two markers of the offer, as the UI camera sees them.
		Camera ui = Camera("UICamera", root).GetComponent<Camera>();
		ui.orthographic = true;
		GameObject topLeft = Object("ModelTopLeft", offer.gameObject), bottomRight = Object("ModelBottomRight", offer.gameObject);
		topLeft.transform.localPosition = new Vector3(-4, 3, 0);
		bottomRight.transform.localPosition = new Vector3(4, -3, 0);
		Set(Camera("OfferModelCamera", offer.gameObject).AddComponent<UIViewport>(), "sourceCamera", ui, "topLeft", topLeft.transform, "bottomRight", bottomRight.transform);

		StoreBox(root);
		CoinsPopUp coins = Screen<CoinsPopUp>(root);
		Set(coins, "coinItems", CoinCards(coins.transform));
	}
}
