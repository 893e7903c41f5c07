using UnityEngine;

/// An airplane: its prefabs (flying and hangar), its thumbnail, what it can do and how it's sold.
public class AirplaneData : InventoryItemData
{
	[SerializeField] private Texture2D _thumbnail2D;
	[SerializeField] private GameObject _airplaneHangar;
	[SerializeField] private GameObject _airplane;
	[SerializeField] private PowerupData _powerupData;
	[SerializeField] private int _passengersCapacity = 1;
	[SerializeField] private float _cruiseSpeedStart = 30;
	[SerializeField] private float _cruiseSpeedEnd = 60;
	[SerializeField] private bool _specificMissionOnly;
	[SerializeField] private bool _isGlider;
	[SerializeField] private bool _isWater;
	[SerializeField] private bool _isAmphibius;
	[SerializeField] private bool _landOnWater;
	[SerializeField] private bool _fixedLandingGear;
	[SerializeField] private bool _lotteryReward;
	/// Shipped with the game: needs no download from the catalog.
	[SerializeField] private bool _builtIn;
	/// Bytes of its bundle in the catalog.
	[SerializeField] private long _bundleSize = 2000000;

	public Texture2D Thumbnail2D { get { return _thumbnail2D; } }
	public GameObject AirplaneHangar { get { return _airplaneHangar; } }
	public GameObject Airplane { get { return _airplane; } }
	public PowerupData PowerupData { get { return _powerupData; } }
	public int PassengersCapacity { get { return _passengersCapacity; } }
	public float CruiseSpeedStart { get { return _cruiseSpeedStart; } }
	public float CruiseSpeedEnd { get { return _cruiseSpeedEnd; } }
	public bool SpecificMissionOnly { get { return _specificMissionOnly; } }
	public bool IsGlider { get { return _isGlider; } }
	public bool IsWater { get { return _isWater; } }
	public bool IsAmphibius { get { return _isAmphibius; } }
	public bool LandOnWater { get { return _landOnWater; } }
	public bool FixedLandingGear { get { return _fixedLandingGear; } }
	public bool LotteryReward { get { return _lotteryReward; } }
	public bool BuiltIn { get { return _builtIn; } }
	public long BundleSize { get { return _bundleSize; } }

	public bool IsIAP { get { return StoreItem != null && StoreItem.IapId != null; } }

	public bool CanBuyWithSoftCurrency { get { return StoreItem != null && StoreItem.IapId == null; } }

	/// Its bundle is on the device.
	public bool IsReady { get { return App.Bundles.IsReady(this); } }

	/// Asks the catalog for its bundle; Bundles raises EventFinishedRequest when it's ready.
	public void Request()
	{
		App.Bundles.Request(this);
	}
}
