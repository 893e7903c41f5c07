/*
 * Drives the hangar screen where the player picks an airplane for the selected level. Start orders
 * the airplanes, builds one button per airplane in a horizontal scroll list and previews one of
 * them. Picking a button calls SpawnAirplane, which either builds the hangar model at once or
 * requests its bundle and waits for InstantiatePlane to be called back. SetupBuyButton then shows
 * at most one action button (specific missions, equip, lottery or buy) for _selected, and
 * RefreshItems reruns it after every purchase attempt. Equipping saves the choice and starts the
 * level, while LateUpdate sweeps the list's scroll bar back and forth until the player touches it.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class AirplaneSelectUIController : UIScreen
{
	//----------------------------------------------------------------------
	// Constants
	//----------------------------------------------------------------------

	public static readonly string StartAutoScrollSaveKey = "StartAutoScrollSaveKey";

	//----------------------------------------------------------------------
	// Inspector
	//----------------------------------------------------------------------
	
	[SerializeField]
	private HangarCamera _hangarCamera;

	[SerializeField]
	private Transform _spawnPoint;
	[SerializeField]
	private BuyButton _buyButton;
	[SerializeField]
	private GameObject _equipButton;
	[SerializeField]
	private GameObject _equippedButton;
	[SerializeField]
	private GameObject _specificMissionsButton;
	[SerializeField]
	private GameObject _lotteryPrizeButton;
	[SerializeField]
	private GameObject _infoWindow;
	[SerializeField]
	private UIProgressBar _maxSpeedBar;
	[SerializeField]
	private UIProgressBar _handlingBar;
	[SerializeField]
	private UIProgressBar _weightBar;	
	[SerializeField]
	private UILabel _seatsLabel;

	[SerializeField]
	private GameObject _listItem;
	[SerializeField]
	private UIScrollView _listAnchor;

	[SerializeField] 
	private GameObject _requiredLabel;
	
	[SerializeField] 
	private ParticleSystem _buyParticle;

	[SerializeField]
	private AirplaneDownloadStatus _airplaneDownloadStatus;
	
	//----------------------------------------------------------------------
	// Private variables
	//----------------------------------------------------------------------
	
	private AirplaneData _selected;
	/// <summary>
	/// The spawned hangar model of _selected; it is destroyed whenever another airplane is spawned.
	/// </summary>
	private GameObject _instance;
	private TopBarController _topbar;
	private ScreenController _screenController;
	private MissionData _mission;
	private AirplaneData _recommended;
	/// <summary>
	/// _autoScroll switches the LateUpdate sweep on; _autoScrollTime runs from 0 to 1 between
	/// _autoScrollInitial and _autoScrollTarget, and the two ends swap each time it reaches 1.
	/// </summary>
	private bool _autoScroll;
	
	private float _autoScrollTime;
	private float _autoScrollTarget;
	private float _autoScrollInitial;
	
	//----------------------------------------------------------------------
	// Lifecycle
	//----------------------------------------------------------------------
	
	private void Awake()
	{
		// Both controllers are looked up once here; Start relies on _screenController being set,
		// since Awake runs before Start.
		_topbar = FindObjectOfType(typeof(TopBarController)) as TopBarController;
		_topbar.RegisterBack(TopBarBackPressed);
		_topbar.EventMoreCoinsPressed += MoreCoinsPressed;
		_screenController = FindObjectOfType(typeof(ScreenController)) as ScreenController;
		
		_buyButton.EventButtonPressed += BuyAirplane;
	}
	
	private void Start()
	{
		_screenController.ShowScreen<AirplaneSelectUIController>();

		var listPos = 0f;
		
		// The selected level is cast to MissionData; every later step reads its airplane list and
		// environment flags.
		_mission = (MissionData)App.User.Regions.Selected.SelectedLevel;

		// The first mission airplane is marked as recommended in the list; with no mission
		// airplanes _recommended stays null and no button is marked.
		if (_mission.MissionAirplanes.Count() != 0)
		{
			_recommended = _mission.MissionAirplanes[0];
		}

		List<AirplaneData> list;

		// Levels that require specific airplanes list only those; otherwise every airplane in the
		// inventory is listed.
		if (!_mission.AirplanesRequired)
		{
			list = new List<AirplaneData>(App.User.Inventory.GetItemsData<AirplaneData>());
		}
		else
		{
			list = new List<AirplaneData>(_mission.MissionAirplanes);
		}

		// Groups 2 and 3 of this test pull the required IAP airplanes to the front; any other
		// group pulls the required non-IAP ones.
		var testGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst);
		var validGroup = (testGroup  == 2 ||  testGroup  == 3);

		// Each mission airplane is removed and reinserted at index 0, so they end up first in
		// reverse order: mission [A,B] with list [X,A,Y,B] gives [A,X,Y,B], then [B,A,X,Y]. If
		// Find returns null, Remove does nothing and the airplane is still inserted.
		foreach (var item in _mission.MissionAirplanes)
		{
			list.Remove(list.Find(x => x.UniqueId == item.UniqueId));
			list.Insert(0, item);
		}

		// A second pass over the same airplanes moves only the IAP ones (or only the non-IAP ones)
		// to index 0 again, so that kind comes first within the front block.
		if (_mission.AirplanesRequired)
		{
		    if (validGroup)
		    {
		        foreach (AirplaneData item in _mission.MissionAirplanes)
		        {
                    if(item.IsIAP)
                    {
                        list.Remove(list.Find(x => x.UniqueId == item.UniqueId));
                        list.Insert(0, item);
                    }
		        }
		    }
		    else
		    {
		        foreach (AirplaneData item in _mission.MissionAirplanes)
		        {
                    if(item.IsIAP == false)
                    {
                        list.Remove(list.Find(x => x.UniqueId == item.UniqueId));
                        list.Insert(0, item);
                    }
		        }
		    }
			
		}

		// The equipped airplane, when it is in the list, is moved to the front last, so it comes
		// before every ordering above.
		var equipped = list.Find(x => x.UniqueId == App.User.SelectedAirplane.UniqueId);
		if (equipped)
		{
			list.Remove(equipped);
			list.Insert(0, equipped);
		}
		
		// listPos starts at 0 and is advanced by each button's width.
		BuildHorizontalList(list, ref listPos);

		// The view is reset after filling, and the scroll bar is set to its start only when the
		// content is wider than the view.
		_listAnchor.ResetPosition();
		if (_listAnchor.shouldMoveHorizontally)
			_listAnchor.horizontalScrollBar.value = 0;
		
		_requiredLabel.SetActive(_mission.AirplanesRequired);

		// The preview starts on the first mission airplane the player owns (Amount > 0). If none
		// is owned, it starts on index 0, which is the equipped airplane when that is in the list.
		var index = 0;
		foreach (var item in _mission.MissionAirplanes)
		{
			if (App.User.Inventory[item].Amount > 0)
			{
				index = list.IndexOf(item);
				break;
			}
		}
		
		SpawnAirplane(list[index]);

		// Buying a plane pack in the store reruns RefreshItems, so owned states and the action
		// button update.
		_screenController.GetScreen<StoreBoxScreen>().EventBoughtPlanePack += RefreshItems;

		// Play music
		MusicContainer.PlayMusic();
		
		// Auto-scroll starts only after the list is built, because StartAutoScroll checks
		// shouldMoveHorizontally, which depends on the list's content.
		StartAutoScroll();
	}
	
	private void TopBarBackPressed()
	{
		// Back is ignored while the info or coins popup is open, and an open store is closed
		// first. Otherwise the game returns to mode select, passing the region only when it is not
		// hidden.
		if (_screenController.GetScreen<InfoPopupScreen>().IsActive() ||
		    _screenController.GetScreen<CoinsPopUp>().IsActive())
		{
			return;
		}

		if (_screenController.GetScreen<StoreBoxScreen>().IsActive())
		{
			_screenController.Back();
			return;
		}

		if (App.User.Regions.Selected.Hidden)
		{
			App.GotoModeSelect(null);
		}

		else
		{
			App.GotoModeSelect(App.User.Regions.Selected);

		}
	}
	
	private void MoreCoinsPressed()
	{
		// Opens the store on its coins page; the press is ignored when the store is already open.
		var store = _screenController.GetScreen<StoreBoxScreen>();
		if (store.IsActive())
			return;
		
		_screenController.ShowScreen<StoreBoxScreen>();
		store.ShowCoins();
	}
	
	private void SpawnAirplane(AirplaneData airplane)
	{
		// The old model is destroyed and the download status is cleared before the new airplane
		// becomes _selected, so the previous airplane's model or download never shows next to the
		// new one.
		Destroy(_instance);

		_selected = airplane;
		_airplaneDownloadStatus.SelectedAirplane = null;
		
		HighlightSelected();		
		SetupBuyButton(airplane);
		
		// Stop listening for non existing downloads
		App.Bundles.EventFinishedRequest -= InstantiatePlane;		
				
		// Removing InstantiatePlane first and adding it back only here keeps at most one handler,
		// since removing a delegate that was never added does nothing. Switching away from a
		// downloading airplane therefore also stops waiting for its bundle.
		if (airplane.IsReady)
		{
			_instance = Instantiate(airplane.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
			
			var airplaneHangar = _instance.GetComponent<HangarAirplane>();
		
			// The model's HangarAirplane component supplies the camera zoom limits and the three
			// stat bar values.
			_hangarCamera.DistanceMax = airplaneHangar.CameraDistanceMax;
			_hangarCamera.DistanceMin = airplaneHangar.CameraDistanceMin;
		
			_maxSpeedBar.value = airplaneHangar.MaxSpeed;
			_handlingBar.value = airplaneHangar.Handling;
			_weightBar.value = airplaneHangar.Weight;
			
			_seatsLabel.text = airplane.PassengersCapacity.ToString();
			
			_infoWindow.SetActive(true);
		}
		else
		{
			// For an airplane that is not ready, the stats window stays hidden and the download
			// status tracks this airplane until InstantiatePlane builds it.
			_infoWindow.SetActive(false);
			
			// Trigger download
			airplane.Request();
			_airplaneDownloadStatus.SelectedAirplane = airplane;

			// Start listening to when the bundle is ready
			App.Bundles.EventFinishedRequest += InstantiatePlane;
			
		}
	}


	/// <summary>
	/// Compares a finished bundle name with the selected airplane's name after stripping every
	/// "Iap" and "_1". Identical names match. A name equal to the other one stripped does not match
	/// ("PlaneIap" against "Plane" gives false). Otherwise the names match when both stripped forms
	/// are equal ("PlaneIap" against "Plane_1" both become "Plane", so true).
	/// </summary>
	private bool DoBundleNamesMatch( string bundle1, string bundle2 )
	{
		if( bundle1 == bundle2 )
		{
			return true;
		}

		string trimmed1 = TrimString(bundle1);
		string trimmed2 = TrimString(bundle2);

		if( trimmed1 == bundle2 || trimmed2 == bundle1 )
		{
			return false;
		}

		if (TrimString(bundle1) == TrimString(bundle2))
		{
			return true;
		}
		return false;
	}

	private string TrimString(string s)
	{
		// Replace removes every occurrence, not only a trailing one.
		s = s.Replace("Iap", string.Empty);
		s = s.Replace("_1", string.Empty);
		return s;
	}
	
	/// <summary>
	/// Called for every finished bundle request while subscribed. Other bundles, and data that is
	/// still not ready, are ignored and the handler stays subscribed; it unsubscribes only once the
	/// selected airplane is built.
	/// </summary>
	private void InstantiatePlane(string bundleName)
	{
		// Check that the instance was requested by the selected item
		if (!DoBundleNamesMatch(bundleName, _selected.name))
		{
			Debug.Log("[BundleTest] Bundle names did not match: "+ bundleName + " and " + _selected.name);
			return;
		}
		
		if (_selected.IsReady == false)
		{
			Debug.Log("[BundleTest] Bundle received is not ready");

			return;
		}

		Debug.Log("[BundleTest] Instantiating bundle: "+ bundleName);

		SetupBuyButton(_selected);
		
		App.Bundles.EventFinishedRequest -= InstantiatePlane;

		// Same setup as the ready branch of SpawnAirplane, so both places must change together.
		_instance = Instantiate(_selected.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
			
		var airplaneHangar = _instance.GetComponent<HangarAirplane>();
		
		_hangarCamera.DistanceMax = airplaneHangar.CameraDistanceMax;
		_hangarCamera.DistanceMin = airplaneHangar.CameraDistanceMin;
		
		_maxSpeedBar.value = airplaneHangar.MaxSpeed;
		_handlingBar.value = airplaneHangar.Handling;
		_weightBar.value = airplaneHangar.Weight;
			
		_seatsLabel.text = _selected.PassengersCapacity.ToString();
			
		_infoWindow.SetActive(true);
	}
	
	/// <summary>
	/// Checks run in order and the first one that applies wins. Not ready hides every action
	/// button. Specific-mission-only (on a level that doesn't require airplanes), or a glider, sea
	/// or amphibious airplane this mission doesn't support, shows the specific-missions button.
	/// Owned shows equip. A lottery reward not buyable with coins shows the lottery button.
	/// Anything else shows the buy button for its store item.
	/// </summary>
	private void SetupBuyButton(AirplaneData airplane)
	{
		var specificMission = _mission.AirplanesRequired == false && airplane.SpecificMissionOnly;
		bool specificEnvironment;
		// The environment passes only if every special kind of the airplane is supported; a glider
		// on a mission without glider support, for example, sets specificEnvironment.
		if ((_mission.SupportsGlider || !airplane.IsGlider) &&
		    (_mission.SupportsSeaAirplanes || !airplane.IsWater) &&
		    (_mission.SupportsAmphibiusAirplanes || !airplane.IsAmphibius))
		{
			specificEnvironment = false;
		}
		else
		{
			specificEnvironment = true;
		}
		
		
		if (airplane.IsReady == false)
		{
			// La espera a que se cargue el archivo...
			_specificMissionsButton.SetActive(false);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(false);
		}
		else if (specificMission || specificEnvironment)
		{
			_specificMissionsButton.SetActive(true);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(false);

            if(specificEnvironment)
            {
                // The label names the first region whose mission at index 4 supports one of the
                // airplane's kinds; if no region matches, the label keeps its previous text.
                foreach(RegionData region in App.User.Regions)
                {
                    var mission = region[4] as MissionData;
                    if((airplane.IsGlider && mission.SupportsGlider) ||
                        (airplane.IsWater && mission.SupportsSeaAirplanes) ||
                        (airplane.IsAmphibius && mission.SupportsAmphibiusAirplanes))
                    {
                        UILabel label = _specificMissionsButton.GetComponentInChildren<UILabel>();
                        if(label != null)
                        {
                            label.text = string.Format(Localization.Get("AirplaneSelectUnlocksOn"), region.Title);
                        }
                        break;
                    }
                }
            }
		}
		else if (App.User.Inventory[airplane].Amount > 0)
		{
			_specificMissionsButton.SetActive(false);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(true);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(false);
		}
		else if (airplane.LotteryReward && !airplane.CanBuyWithSoftCurrency)
		{
			_specificMissionsButton.SetActive(false);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(true);
		}
		else
		{
			_specificMissionsButton.SetActive(false);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(true);
			_buyButton.Setup(airplane.StoreItem);
			_lotteryPrizeButton.SetActive(false);
		}
	}
	
	//----------------------------------------------------------------------
	// Public methods
	//----------------------------------------------------------------------
	
	public void EquipAirplane()
	{
		EquipAndPlay(_selected);
	}
	
	public void BuyAirplane()
	{
		Debug.Log("+++ AirplaneSelectUIController.BuyAirplane()");
		
		// The store answers through this callback. this == null is Unity's destroyed-object check,
		// so a result that arrives after the screen is gone is dropped.
		App.Store.Buy(_selected.StoreItem, (result) => {
            if (this == null)
            {
                return;
            }
            
			switch (result)
			{
			case Store.BuyResult.Succeeded:
				_buyParticle.Play();
				RefreshItems();
                
                Analytics.PurchaseItem(_selected.StoreItem);
                // Coin purchases (no IAP id) also log the coins spent as a negative currency
                // variation.
                if (_selected.StoreItem.IapId == null)
                {
                    // Add a Soft Currency Variation Event
                    Analytics.CurrencyVariation("Airplane", _selected.StoreItem, -_selected.StoreItem.SoftCurrencyCost);
                }                
                break;
			
            case Store.BuyResult.FailedNotEnoughCurrency:
				// If the player cancels the coins popup, DeclinedCoinsOffer shows the earn-coins
				// tip.
				var coinsPopUp = _screenController.GetScreen<CoinsPopUp>();
				coinsPopUp.Show();
				coinsPopUp.EventCancelled -= DeclinedCoinsOffer;
				coinsPopUp.EventCancelled += DeclinedCoinsOffer;
				RefreshItems();
				break;
			case Store.BuyResult.FailedCantBuyApply:
			case Store.BuyResult.FailedIap:
				RefreshItems();
				break;
			}
		});
	}
	
	private void DeclinedCoinsOffer()
	{
		// Unsubscribes itself so that one cancel gives one tip, 0.3 s later. Invoke finds the
		// method by its name string, so renaming NoCoinstTip breaks this with no compile error.
		CoinsPopUp popUp = _screenController.GetScreen<CoinsPopUp>();
		popUp.EventCancelled -= DeclinedCoinsOffer;
		Invoke("NoCoinstTip", 0.3f);
	}
	
	private void NoCoinsRegisters()
	{
		InfoPopupScreen popUp = _screenController.GetScreen<InfoPopupScreen>();
		popUp.EventButtonPressed -= MoreCoinsPressed;
		popUp.EventCancelPressed -= NoCoinsRegisters;
		Invoke("NoCoinstTip", 0.3f);
	}
	
	private void NoCoinstTip()
	{
		// The tip shows at most twice, across sessions: stored counts 0 and 1 show it and save 1
		// and 2, and from 2 on nothing is shown.
		var noCoinsTimes = PlayerPrefs.GetInt("NoCoinsTipCount", 0);
		if (noCoinsTimes < 2)
        {
            PlayerPrefs.SetInt("NoCoinsTipCount", noCoinsTimes + 1);
            PlayerPrefs.Save();
		
            var info = _screenController.GetScreen<InfoPopupScreen>();
            info.Setup(Localization.Get("PopupTitleInfo"), Localization.Get("PopupEarnCoins"), InfoPopupScreen.PopupButtonGotIt);
            info.Show();
        }
	}
	
	private void OnAirplaneSelected(AirplaneData airplane)
	{
		SpawnAirplane(airplane);
	}
	
	//----------------------------------------------------------------------
	// Input feedback
	//----------------------------------------------------------------------
	
	private void OnPress()
	{
		// Any press on a list button stops the running sweep and may turn auto-scroll off for
		// later visits.
		StopAutoScroll();
		DisableAutoScroll();
	}
	
	//----------------------------------------------------------------------
	// Auto Scroll
	//----------------------------------------------------------------------
	
	private void LateUpdate()
	{
		if(_autoScroll)
		{
			// _autoScrollTime grows by 0.01 of GameTime.DeltaTime, so one sweep takes 100
			// accumulated delta units (100 s if DeltaTime is in seconds); then the ends swap and
			// the bar sweeps back.
			_listAnchor.horizontalScrollBar.value = Mathf.Lerp(_autoScrollInitial, _autoScrollTarget, _autoScrollTime);
			_autoScrollTime += GameTime.DeltaTime * 0.01f;
			if(_autoScrollTime >= 1f)
			{
				_autoScrollTime = 0f;
				float swap = _autoScrollInitial;
				_autoScrollInitial = _autoScrollTarget;
				_autoScrollTarget = swap;
			}
		}
	}
	
	public void StartAutoScroll()
	{
		// The saved flag defaults to 1 (on), and the content must be wider than the view, or there
		// is no scroll bar to move.
		var autoScrollActive = PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1;
		
		if(autoScrollActive && _listAnchor.shouldMoveHorizontally)
		{
			_autoScrollTime = 0f;
			_autoScrollInitial = 0f;
			_autoScrollTarget = 1f;
			_autoScroll = true;
		}
	}
	
	public void StopAutoScroll()
	{
		_autoScroll = false;
	}
	
	public void DisableAutoScroll()
	{
		var autoScrollActive = PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1;
			
		// The off setting is saved only once the top region's number is above 0, so players still
		// in region 0 get auto-scroll again on their next visit.
		if(autoScrollActive && App.User.Regions.Top.Number > 0)
		{
			// If the player pressed on the screen then don't do anything,
			// the slider will be manually managed by the user
			PlayerPrefs.SetInt(StartAutoScrollSaveKey, 0);
			PlayerPrefs.Save();
		}																
	}
	
	/// <summary>
	/// Builds one button per airplane, left to right; water airplanes are skipped whenever
	/// App.SavedObjectives is set. EventPress is assigned, not added, so it replaces any earlier
	/// press handler.
	/// </summary>
	private void BuildHorizontalList( IEnumerable<AirplaneData> items, ref float pos )
	{
		foreach( var item in items )
		{
            if(App.SavedObjectives != null && item.IsWater)
            {
                continue;
            }

			var newItem = InstantiateListItem( ref pos, _listItem, _listAnchor.transform );

			// Set up button image for each item
			var button = newItem.GetComponent<AirplaneButton>();

			if(item == _recommended)
				button.Setup( item, true );
			else
				button.Setup( item, false );
	
			button.EventAirplaneSelected += OnAirplaneSelected;
			button.EventPress = OnPress;
		}
	}
	
	private GameObject InstantiateListItem( ref float pos, GameObject item, Transform parent )
	{
		// Places a copy of the template under parent at x = pos and advances pos by the width of
		// its 2D collider bounds. With widths of 2, items land at 0, 2 and 4 and pos ends at 6.
		// Translate moves in the item's own space.
		var newItem = Instantiate( item ) as GameObject;
		newItem.SetActive(true);
		newItem.transform.parent = parent;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;

		float width;
		
		var bounds = newItem.collider2D.bounds;
		
		var size = bounds.size;
		
		width = size.x * newItem.transform.localScale.x;

		newItem.transform.Translate( new Vector3( pos, 0, 0 ) );

		pos += width;

		return newItem;
	}
	
	private void RefreshItems()
	{
		// Refreshes every button in the list, then redoes the action button for the current
		// selection.
		var buttons = _listAnchor.GetComponentsInChildren<AirplaneButton>();
		
		foreach (var button in buttons)
		{
			button.Refresh();
		}
		
		SetupBuyButton(_selected);
	}
	
	private void HighlightSelected()
	{
		var buttons = _listAnchor.GetComponentsInChildren<AirplaneButton>();
		
		foreach (var button in buttons)
		{
			button.SetSelected(_selected);
		}		
	}
	
	/// <summary>
	/// The game is saved before PlayLevel, so the equipped airplane is already stored when the
	/// level loads.
	/// </summary>
	private void EquipAndPlay(AirplaneData airplane)
	{
		// Stop music
		MusicContainer.StopMusic();
		
		// Equip selected airplane
		App.User.SelectedAirplane = airplane;
		
		// Save state
		App.SaveGame();

		// Start the new level
		App.PlayLevel(App.User.Regions.SelectedLevel);
	}
}
