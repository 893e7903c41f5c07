/*
 * Drives the home hangar scene: once the bundle manifest is loaded it spawns the selected
 * airplane, requesting its download first unless it is ready or is the start plane, and sets the
 * hangar camera's zoom limits from that plane. Start wires top-bar, options, news and store
 * events, starts music, enables tips only before any first-region level is completed, and shows
 * the hangar screen. A quit popup, purchase restore and the path into the first level are handled
 * here as well, with popup handlers attached on show and removed by the reply.
 */
using UnityEngine;

public class HomeUIController : MonoBehaviour
{
    [SerializeField]
    private HangarCamera _hangarCamera;

    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private AirplaneData _startPlane;

    [SerializeField]
    private AirplaneDownloadStatus _downloadStatus;

    private TopBarController _topbar;
    private ScreenController _screenController;

    /// <summary>
    /// Serves both as a direct call and as the bundle request callback, whose string argument is
    /// ignored. It spawns only when the plane has a hangar prefab and is ready or is the start
    /// plane; otherwise it does nothing and stays subscribed until a later request finish finds the
    /// plane ready.
    /// </summary>
    private void SpawnAirplane(string airplaneName)
    {
        if (App.User.SelectedAirplane != null && App.User.SelectedAirplane.AirplaneHangar != null)
        {
            if (App.User.SelectedAirplane.IsReady || App.User.SelectedAirplane == _startPlane)
            {
                GameObject go = Instantiate(App.User.SelectedAirplane.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
                HangarAirplane airplane = go.GetComponent<HangarAirplane>();

                _hangarCamera.DistanceMax = airplane.CameraDistanceMax;
                _hangarCamera.DistanceMin = airplane.CameraDistanceMin;

                // Ends the wait started in CreatePlane; on the direct call path the handler was
                // never added, so removing it has no effect.
                App.Bundles.EventFinishedRequest -= SpawnAirplane;
            }
        }
    }

    void OnBundlesManifestLoad()
    {
        CreatePlane();

        // One-shot handler: it removes itself so a later manifest event does not spawn a second
        // plane.
        App.Bundles.EventManifestSet -= OnBundlesManifestLoad;
    }

    void CreatePlane()
    {
        if (App.User.SelectedAirplane.IsReady || App.User.SelectedAirplane == _startPlane)
        {
            _downloadStatus.SelectedAirplane = null;
            SpawnAirplane(string.Empty);
        }
        else
        {
            // The callback is attached before the request starts, so the finish event cannot fire
            // before anyone listens; the download status is then given the plane being fetched.
            App.Bundles.EventFinishedRequest += SpawnAirplane;
            App.User.SelectedAirplane.Request();
            _downloadStatus.SelectedAirplane = App.User.SelectedAirplane;
        }
    }

	// Use this for initialization
	private void Start () 
	{
        if (!App.Bundles.ManifestLoaded)
        {
            App.Bundles.EventManifestSet += OnBundlesManifestLoad;
        }
        else
        {
            CreatePlane();
        }

       _topbar = FindObjectOfType<TopBarController>();
        _topbar.EventMoreCoinsPressed += MoreCoinsPressed;

        _screenController = FindObjectOfType<ScreenController>();

        OptionsScreen options = _screenController.GetScreen<OptionsScreen>();
        options.EventBackPressed += BackPressedHide;
        options.EventRestorePurchasesPressed += RestorePurchases;

        NewsScreen news = _screenController.GetScreen<NewsScreen>();
        news.EventBackPressed += BackPressedHide;

        StoreBoxScreen storeBox = _screenController.GetScreen<StoreBoxScreen>();
        storeBox.EventBackPressed += BackPressed;

	    MusicContainer.PlayMusic();
		
		// Tips stay enabled only while no level of the first region has been completed.
		TipSystemManager.Enabled = App.User.Regions[0].Levels.GetCompletedCount() == 0;

        AutoShowPrizePopUp();
		TipSystemManager.ShowTip("TapToPlayAndroid", 0.0f);

        _screenController.ShowScreen<HangarScreen>();
	}
    
    private void Awake()
    {
        // Paired with OnDisable, which removes the handler only while App.IsValid is true.
        App.RemoteConfig.Changed += OnRemoteConfigChanged;
    }

    private void OnDisable() 
    {
        if (App.IsValid)
        {
            App.RemoteConfig.Changed -= OnRemoteConfigChanged;
        }
    }

    private void OnRemoteConfigChanged()
    {
        // Relays the remote config change through UIRoot.Broadcast as a message named
        // OnRemoteConfigChanged.
        UIRoot.Broadcast("OnRemoteConfigChanged");
    }

    private void MoreCoinsPressed()
    {
        StoreBoxScreen storeBoxController = _screenController.GetScreen<StoreBoxScreen>();
        // Opens the store on its coins page only if it is not already active, so repeated presses
        // do nothing.
        if (!storeBoxController.IsActive())
        {
            _screenController.ShowScreen<StoreBoxScreen>();
            storeBoxController.ShowCoins();
        }
    }

	public void AirplaneSelect()
	{
        StoreBoxScreen storeBoxController = _screenController.ShowScreen<StoreBoxScreen>();
        storeBoxController.ShowPackages();
	}

	public void Options()
	{
        _screenController.ShowScreen<OptionsScreen>();
	}

	public void News()
	{
        _screenController.ShowScreen<NewsScreen>();
	}

    public void Achievements()
	{
        UnityEngine.Social.ShowAchievementsUI();
    }

    // Using these instead of the 'On' event (from UIRoot) to avoid order of button press execution problems (exit popup closing exiting region screen due to click event propagation problems)
    private void BackPressed()
    {
        _screenController.Back();
    }

    private void BackPressedHide()
    {
        _screenController.ShowScreen<HangarScreen>();
    }

    private void OnClick()
    {
        InfoPopupScreen infoPopup = _screenController.GetScreen<InfoPopupScreen>();
        // The quit prompt appears only when the top bar has no back handler registered and the
        // popup is not already open, so clicks do not stack handlers or override another screen's
        // back action.
        if (!_topbar.IsBackRegistered() && !infoPopup.IsActive())
        {
            Debug.Log("+++ HomeUIController.OnClick()");
			AdVedioCallBack.Instance.ShowDelayFullScreen("13");
			
            infoPopup.Show();
            infoPopup.Setup(Localization.Get("PopupTitleQuit"), Localization.Get("PopupQuit"), InfoPopupScreen.PopupButtonQuit, InfoPopupScreen.PopupButtonReturn);
            // ExitGame answers cancel and ReturnGame the main button; only ReturnGame unsubscribes
            // both, since ExitGame quits the application.
            infoPopup.EventCancelPressed += ExitGame;
            infoPopup.EventButtonPressed += ReturnGame;
        }
    }

    private void ReturnGame()
    {
        InfoPopupScreen infoPopup = _screenController.GetScreen<InfoPopupScreen>();
        infoPopup.EventCancelPressed -= ExitGame;
        infoPopup.EventButtonPressed -= ReturnGame;
    }

    private void ExitGame()
    {
        Application.Quit();
    }
	
	private void RestorePurchases()
	{
        // The popup is shown from the restore callback, and its text depends on whether anything
        // was restored.
        App.Store.Restore(restored => {
            InfoPopupScreen infoPopup = _screenController.GetScreen<InfoPopupScreen>();
            infoPopup.Show();
            infoPopup.Setup(Localization.Get("PopupTitleInfo"), Localization.Get(restored ? "PopupPurchasesRestored" : "PopupNothingToRestore"), InfoPopupScreen.PopupButtonOK);
        });
	}
	
	public bool AutoShowPrizePopUp()
	{
        return false;
	}

    private void DeclinedCoinsOffer()
    {
        CoinsPopUp coinsPopUp = _screenController.GetScreen<CoinsPopUp>();
        coinsPopUp.EventCancelled -= DeclinedCoinsOffer;

        Invoke("NoCoinstTip", 0.3f);
    }

	
	public void MissionSelect()
	{
        // Stops waiting for a pending hangar plane, so a bundle that finishes later does not spawn
        // one.
        App.Bundles.EventFinishedRequest -= SpawnAirplane;

        // Once the first level of the first region is completed this goes to mode select; before
        // that, music is stopped and the player goes straight into that level with the start
        // plane.
        if (App.User.Regions[0].Levels[0].IsCompleted)
        {
            App.GotoModeSelect(null);
        }
        else
        {
            MusicContainer.StopMusic();

            App.User.SelectedAirplane = _startPlane;
            App.User.Regions.SelectedLevel = App.User.Regions[0].Levels[0];
            App.PlayLevel(App.User.Regions.SelectedLevel);
        }
	}
}
