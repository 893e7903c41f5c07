/*
 * Mission select screen that lays out one scroll item per visible region in a horizontal NGUI
 * scroll view, scrolls to the starting region, and shows tips and one-time unlock feedback each
 * time centering finishes. Awake first unlocks regions whose conditions are now met, then builds
 * the list, schedules AutoScroll after 0.1 s and schedules the offer chain in ShowAppRate after 1
 * s. OnEnable and OnDisable register and remove the top-bar callbacks. OnEnable also grants a
 * daily lottery ticket and prepares the timed special pack, whose top-bar widget Update refreshes
 * every frame. Offers that find the lottery open wait for its close event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MissionSelectController : UIScreen
{
    [SerializeField]
    private GameObject _listItem;

    [SerializeField]
    private GameObject _ComingSoonlistItem;

    [SerializeField]
    private UIScrollView _listAnchor;

    [SerializeField]
    private CrossPromoScreen _crossPromoScreen;


    private TopBarController _topbar;
    private bool _started = false;
    /// <summary>
    /// Set by ScrollActive; blocks Next and Previous while a tip holds the list still.
    /// </summary>
    private bool _scrollDisabled;
    /// <summary>
    /// Maps each non-hidden region to its list item. BuildHorizontalList fills it, and it is used
    /// to scroll to a region and to find the item that shows unlock feedback.
    /// </summary>
    private Dictionary<RegionData, Transform> _regions;
    public static readonly string StarterPackDisplayedSaveKey = "StarterPackDisplayed";
    public static readonly string RouletteDisplayedSaveKey1 = "Roulette1Displayed";
    public static readonly string RouletteDisplayedSaveKey2 = "Roulette2Displayed";

    // Starter pack
    bool _canDisplaySpecialPack = false;
    DateTime _specialPackInitialTime;
    /// <summary>
    /// End of the special pack display window, computed in SetupSpecialPack from the stored first
    /// display time.
    /// </summary>
    DateTime _specialPackEndTime;

    void Awake()
    {
        _topbar = FindObjectOfType<TopBarController>();
        // Runs before BuildList so the items are set up with the regions unlocked on this visit.
        CheckRegionUnlocked();

        TipSystemManager.Enabled = true;

        Invoke("ShowAppRate", 1.0f);

        BuildList();

        // ScrollFinished runs after every centering animation, including the ones started by
        // AutoScroll, Next and Previous.
        _listAnchor.GetComponent<UICenterOnChild>().onFinished += ScrollFinished;

        // Delayed by 0.1 s instead of being called directly, so it runs after BuildList has placed
        // the items.
        Invoke("AutoScroll", 0.1f);

        App.SavedObjectives = null;
    }

    void Start()
    {
        GetComponentInParent<ScreenController>().ShowScreen<MissionSelectController>();
        MusicContainer.PlayMusic();

        // BuildList disabled the scroll view while items were placed; it is turned back on here.
        _listAnchor.enabled = true;
    }

    public void OnFreeflightSelected(MissionData freeflightMission)
    {
        // Requires both the region unlock and the free-flight star threshold; otherwise the
        // selection is ignored.
        if (freeflightMission.Region.IsUnlocked && (App.User.TotalStars() >= freeflightMission.Region.FreeFlight.StarsNeeded))
        {
            App.User.Regions.Selected = freeflightMission.Region;
            App.User.Regions.SelectedLevel = freeflightMission;
            App.GotoAirplaneSelect();
        }
    }

    private void BuildList()
    {
        _regions = new Dictionary<RegionData, Transform>();

        _listAnchor.enabled = false;
        float pos = 0;

        BuildHorizontalList(App.User.Regions, ref pos);

        // One step per visible region plus the coming-soon item; for example five visible regions
        // and a coming-soon prefab give six steps.
        _listAnchor.horizontalScrollBar.numberOfSteps = _regions.Count + ((_ComingSoonlistItem != null) ? 1 : 0);
    }

    private bool ScrollToRegion(RegionData region, bool instant = false)
    {
        Transform regionItem;

        // Returns false for regions missing from _regions, such as hidden ones, so the caller can
        // fall back to another region.
        if (_regions.TryGetValue(region, out regionItem))
        {
            if (!instant)
            {
                _listAnchor.GetComponent<UICenterOnChild>().CenterOn(regionItem);
            }
            else
            {
                // For an item at local x 1200 with scale 1, the content moves by -1200, which
                // brings the item to the centre at once; CenterOn then settles it.
                Vector3 offset = regionItem.localPosition;
                offset.x = -offset.x * regionItem.localScale.x; // magia
                offset.y = 0;
                offset.z = 0;

                _listAnchor.MoveRelative(offset);

                _listAnchor.GetComponent<UICenterOnChild>().CenterOn(regionItem);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    private void ScrollFinished()
    {
        // The checks below always use the top region, not the region now centred.
        RegionData  region = App.User.Regions.Top;

        // A missing or zero PlayerPrefs flag means the unlock of this region has not been shown
        // yet.
        bool newlyUnlocked = PlayerPrefs.GetInt("regionUnlocked" + region.Number, 0) == 0;

        // Special case for Pilot school
        if (App.User.Regions.Top.Number == 0)
        {
            TipSystemManager.ShowTip("StartMission", 0.2f);

            if (App.User.Regions.Top.Levels.GetCompletedCount() >= 3)
            {
                TipSystemManager.ShowTip("FirstSpecialMission", 0.2f);
            }
        }

        // Disable tip for landing
        if (App.User.Regions[1][1].IsCompleted)
        {
            // Once Regions[1][1] is completed the landing tip is marked done, which also stops the
            // Countryside block below from showing it.
            TipSystemManager.GetTip("LandMission").TipDone();
        }

        // Special case for Countryside region
        if (App.User.Regions.Top.Number == 1 && !TipSystemManager.IsTipDone("LandMission"))
        {
            // Scrolling is blocked while the landing tip is pending. The tip appears after 2.5 s
            // for a region that was just unlocked and after 0.2 s otherwise.
            ScrollActive(false);
            TipSystemManager.ShowTip("LandMission", newlyUnlocked ? 2.5f : 0.2f);
        }

        // Region 0 never gets unlock feedback. For the other regions the flag is written the first
        // time, so the feedback plays on the first centering only.
        if (region.Number > 0 && region.IsUnlocked)
        {
            if (newlyUnlocked)
            {
                PlayerPrefs.SetInt("regionUnlocked" + region.Number, 1);

                Transform obj;

                if (_regions.TryGetValue(region, out obj))
                {
                    obj.GetComponent<MissionButtonsListItem>().ShowUnlockFeedback();
                }
            }
        }
    }

    public void Next()
    {
        ScrollRegion(true);
    }

    public void Previous()
    {
        ScrollRegion(false);
    }

    private void ScrollRegion(bool next)
    {
        if (_scrollDisabled)
        {
            return;
        }

        UICenterOnChild centerOnChild = _listAnchor.GetComponent<UICenterOnChild>();
        // Only children that carry MissionButtonsListItem are stepped through, in hierarchy order.
        MissionButtonsListItem[] regions = _listAnchor.GetComponentsInChildren<MissionButtonsListItem>();

        for (int i = 0; i < regions.Length; i++)
        {
            // At either end of the list the call does nothing, and when no item is centred no
            // match is found and nothing moves.
            if (regions[i].gameObject == centerOnChild.centeredObject)
            {
                if (next)
                {
                    if (i < regions.Length - 1)
                    {
                        centerOnChild.CenterOn(regions[i + 1].transform);
                    }
                }
                else
                {
                    if (i > 0)
                    {
                        centerOnChild.CenterOn(regions[i - 1].transform);
                    }
                }
                break;
            }
        }
    }

    private void ScrollActive(bool active)
    {
        // Also disables the scroll view itself, so dragging stops along with Next and Previous.
        _scrollDisabled = !active;
        _listAnchor.enabled = active;
    }

    private void CheckRegionUnlocked()
    {
        int totalStars = App.User.TotalStars();

        bool newRegions = false;

        foreach (var region in App.User.Regions)
        {
            // A region gated by a level unlocks as soon as that level is completed, whatever the
            // star count. Other regions unlock once the total star count reaches StarsNeeded.
            if (region.LevelRequiredToUnlock != null)
            {
                if (!region.IsUnlocked && region.LevelRequiredToUnlock.IsCompleted)
                {
                    region.Unlock();
                    newRegions = true;
                }
            }
            else if ((totalStars >= region.StarsNeeded) && !region.IsUnlocked)
            {
                region.Unlock();
                newRegions = true;
            }
        }

        // Saves only when at least one region changed state.
        if (newRegions)
        {
            App.SaveGame();
        }
    }

    private void OnDisable()
    {
        // _topbar comes from a scene search in Awake. The special pack callback is removed here as
        // well, matching its registration in SetupSpecialPack.
        if (_topbar != null)
        {
            _topbar.UnregisterBack(TopBarBackPressed);
            _topbar.EventMoreCoinsPressed -= MoreCoinsPressed;
            _topbar.UnregisterLottery(ShowLottery);
            _topbar.UnregisterSpecialPack(ShowStarterPackScreen);
        }
    }

    private void AutoScroll()
    {
        if (App.InitialRegion != null)
        {
            // An initial region that is not in the list, such as a hidden one, falls back to the
            // top region.
            if (!ScrollToRegion(App.InitialRegion, true))
            {
                ScrollToRegion(App.User.Regions.Top, true);
            }
        }
        else
        {
            ScrollToRegion(App.User.Regions.Top, true);
        }
    }

    private void TopBarBackPressed()
    {
        ScreenController controller = GetComponentInParent<ScreenController>();

        // Back is ignored while the info popup, the mission briefing or the lottery is open,
        // leaving those screens to handle it.
        if (controller.GetScreen<InfoPopupScreen>().IsActive())
        {
            return;
        }

        MissionBriefingController briefing = controller.GetScreen<MissionBriefingController>();

        if ((briefing != null) && briefing.IsActive())
        {
            return;
        }

        LotteryScreen lottery = controller.GetScreen<LotteryScreen>();

        if ((lottery != null) && lottery.IsActive())
        {
            return;
        }

        // Goes home only when this screen is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            App.GotoHome();
        }
    }

    private void MoreCoinsPressed()
    {
        StoreBoxScreen store = GetComponentInParent<ScreenController>().GetScreen<StoreBoxScreen>();

        // Opens the store on its coins section only when the store is not already showing.
        if (!store.IsActive())
        {
            GetComponentInParent<ScreenController>().ShowScreen<StoreBoxScreen>();
            store.ShowCoins();
        }
    }

    private void OnEnable()
    {
        AdVedioCallBack.Instance.ShowDelayFullScreen("16");

        Debug.Log("+++ MissionSelectController.OnEnable()");
        // Awake has already set _topbar, because Unity calls Awake before OnEnable on the same
        // object.
        _topbar.RegisterBack(TopBarBackPressed);
        _topbar.EventMoreCoinsPressed += MoreCoinsPressed;
        _topbar.RegisterLottery(ShowLottery);
        SetupSpecialPack();

        // Check for lottery ticket
        if (AppDateTime.Validated)
        {
            // A ticket is granted only when the clock is validated. Once the stored reward time
            // has passed, one ticket is added and the next reward is set one day after now; for
            // example, opening at 15:00 past a 10:00 reward moves it to 15:00 the next day.
            DateTime now = AppDateTime.UtcNow;

            DateTime rewardDate = App.User.LotteryRewardDate;

            if (now >= rewardDate)
            {
                ++App.User.LotteryTickets;

                rewardDate = now.AddDays(1);

                App.User.LotteryRewardDate = rewardDate;

                App.SaveGame();
            }
        }
    }

    private void BuildHorizontalList(User.RegionList regions, ref float pos)
    {
        // Hidden regions get no item and no dictionary entry. Each region may appear only once,
        // because Dictionary.Add throws on a duplicate key.
        foreach (RegionData region in regions)
        {
            if (region.Hidden)
            {
                continue;
            }

            GameObject newButton = InstantiateListItem(ref pos, _listItem, _listAnchor.transform);
            MissionButtonsListItem listItem = newButton.GetComponent<MissionButtonsListItem>();

            listItem.Setup(region);
            listItem.EventFreeFlightSelected += OnFreeflightSelected;
            _regions.Add(region, newButton.transform);

            // Add tips
            if (region.Number == 0)
            {
                // The tips are reparented onto the items for regions 0 and 1 so they scroll with
                // them; the special mission tip sits at a fixed offset inside the first item.
                GameObject tip = ((ObjectEnablerTip)TipSystemManager.GetTip("StartMission")).TipObject;
                tip.transform.parent = newButton.transform;
                tip.transform.localPosition = Vector3.zero;

                GameObject tip2 = ((ObjectEnablerTip)TipSystemManager.GetTip("FirstSpecialMission")).TipObject;
                tip2.transform.parent = newButton.transform;
                tip2.transform.localPosition = new Vector3(269, -230, 0);
            }
            else if (region.Number == 1)
            {
                GameObject tip = ((ObjectEnablerTip)TipSystemManager.GetTip("LandMission")).TipObject;
                tip.transform.parent = newButton.transform;
                tip.transform.localPosition = Vector3.zero;
            }
        }

        // The coming-soon item is placed after all regions and is not added to _regions.
        if (_ComingSoonlistItem != null)
        {
            InstantiateListItem(ref pos, _ComingSoonlistItem, _listAnchor.transform);
        }
    }

    /// <summary>
    /// Places a copy of item at pos along x under parent and advances pos by its collider width, so
    /// items sit edge to edge; for example, three items 400 wide land at 0, 400 and 800.
    /// </summary>
    private GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent)
    {
        GameObject newButton = (GameObject)Instantiate(item);
        newButton.SetActive(true);

        newButton.transform.parent = parent;

        newButton.transform.localPosition = Vector3.zero;
        newButton.transform.localScale = Vector3.one;

        // Calculate width
        float width;

        Bounds bounds = newButton.collider2D.bounds;
        Vector3 boundSize = bounds.size;
        // Scale was just reset to one, so the width equals the x size of the collider bounds.
        width = boundSize.x * newButton.transform.localScale.x;

        // Translate
        newButton.transform.Translate(new Vector3(pos, 0, 0));
        pos += width;

        return newButton;
    }

    private void ShowAppRate()
    {
        // Encodes progress as region number times ten plus level number, so region 2 level 3 gives
        // 23; the rating prompt uses this value.
        int missionNumber = 10 * App.User.Regions.Top.Number + App.User.Regions.Top.Levels.Top.Number;
        LotteryScreen screen = GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();

        if (screen.IsActive())
        {
            // Do nothing, screen will control this
            return;
        }

        // Each step runs only when the one before it showed nothing, so at most one of the rating,
        // cross promo, starter pack, roulette, one-time offer or ad steps acts per visit.
        if (!AppRater.AskForRating(missionNumber, App.User.TotalStars()))
        {
            // Try auto cross promo
            if (!AutoShowCrossPromo())
            {
                // Try adventure screen
                if (!AutoShowStarterPack())
                {
                    // Try roulette
                    if (!AutoShowRoulette())
                    {
                        if (!AutoShowOneTimeOffer())
                        {
                            // Flirt show ads
                            if (!App.ShowAds)
                            {
                                // When ads are off they are switched on instead of one being
                                // shown; only a later visit that reaches this point shows the
                                // interstitial.
                                App.ShowAds = true;
                            }
                            else
                            {
                                App.Ads.ShowInterstitial("MissionSelect");
                            }
                        }
                    }
                }
            }
        }
    }

    public bool AutoShowCrossPromo()
    {
        // Cross promotion is tried only after the rating prompt has been asked.
        if (AppRater.AskedForRating)
        {
            if (_crossPromoScreen.Setup())
            {
                _crossPromoScreen.Show();
                return true;
            }
        }

        return false;
    }

    public bool AutoShowRoulette()
    {
        if (!GetComponentInParent<ScreenController>().GetScreen<DiscountStoreScreen>().PlanesAvailable())
        {
            return false;
        }

        if (App.User.Regions.Top.Number > 0)
        {
            int levelsPlayed = PlayerPrefs.GetInt("RouletteCount", 0);

            int levelsNeeded = App.RouletteManager.RouletteCount;

            // The counter must exceed the needed count, so with RouletteCount 3 the roulette
            // triggers at 4. The counter is reset here, not incremented.
            if (levelsPlayed > levelsNeeded)
            {
                PlayerPrefs.SetInt("RouletteCount", 0);
                // Deferred with Invoke, so the screen opens after this call chain returns.
                Invoke("ShowRouletteScreen", 0.0f);
                return true;
            }
        }

        return false;
    }

    public bool AutoShowOneTimeOffer()
    {
        if (App.User.Regions.Top.Number > 0)
        {
            int levelsPlayed = PlayerPrefs.GetInt("OneTimeOfferCount", 0);

            int levelsNeeded = App.OneTimeOfferManager.OneTimeOfferCount;

            if (levelsPlayed > levelsNeeded)
            {
                // The counter is reset only when an offer is found, so a visit with no offer
                // leaves it in place and the offer is tried again on the next visit.
                if (GetComponentInParent<ScreenController>().GetScreen<OneTimeOfferScreen>().FindOffer())
                {
                    PlayerPrefs.SetInt("OneTimeOfferCount", 0);
                    Invoke("ShowOntTimeOfferScreen", 0.0f);
                    return true;
                }
            }
        }

        return false;
    }

    private bool AutoShowStarterPack()
    {
        bool wasSpecialDisplayed = PlayerPrefs.GetInt(StarterPackDisplayedSaveKey, 0) == 1;

        // Shown at most once: the flag is saved before the screen opens 1.5 s later.
        if (App.User.Regions.Top.Number > 0 && !wasSpecialDisplayed)
        {
            PlayerPrefs.SetInt(StarterPackDisplayedSaveKey, 1);
            Invoke("ShowStarterPackScreen", 1.5f);
            return true;
        }

        return false;
    }

    private void ShowOntTimeOfferScreen()
    {
        LotteryScreen screen = GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();

        // While the lottery is open, this method subscribes itself to the lottery's close event
        // and runs again then. The removal at the end keeps it from running on later closes.
        if (screen.IsActive())
        {
            screen.EventLotteryClosed += ShowOntTimeOfferScreen;
            return;
        }
        else
        {
            if (GetComponentInParent<ScreenController>().GetScreen<OneTimeOfferScreen>().FindOffer())
            {
                GetComponentInParent<ScreenController>().ShowScreen<OneTimeOfferScreen>();
            }
        }

        screen.EventLotteryClosed -= ShowOntTimeOfferScreen;
    }

    private void ShowRouletteScreen()
    {
        LotteryScreen screen = GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();

        // Same wait-for-lottery pattern as ShowOntTimeOfferScreen; plane availability is checked
        // again when the screen is about to open.
        if (screen.IsActive())
        {
            screen.EventLotteryClosed += ShowRouletteScreen;
            return;
        }
        else
        {
            if (GetComponentInParent<ScreenController>().GetScreen<DiscountStoreScreen>().PlanesAvailable())
            {
                GetComponentInParent<ScreenController>().ShowScreen<RouletteScreen>();
            }
        }

        screen.EventLotteryClosed -= ShowRouletteScreen;
    }

    private void ShowStarterPackScreen()
    {
        LotteryScreen screen = GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();

        // Same wait-for-lottery pattern; the starter pack opens once the lottery has closed.
        if (screen.IsActive())
        {
            screen.EventLotteryClosed += ShowStarterPackScreen;
            return;
        }
        else
        {
            StarterPackScreen starterPack = GetComponentInParent<ScreenController>().GetScreen<StarterPackScreen>();
            starterPack.Show();

            // Always cleanup previous registrations
            starterPack.EventBoughtPack -= SpecialPackBought;
            // Removing first keeps exactly one SpecialPackBought subscription, however often the
            // pack is shown.
            starterPack.EventBoughtPack += SpecialPackBought;
        }

        screen.EventLotteryClosed -= ShowStarterPackScreen;
    }

    private void ShowLottery()
    {
        LotteryScreen screen = GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();

        screen.Show();
    }

    private void SetupSpecialPack()
    {
        // Check condition
        _canDisplaySpecialPack = App.User.Regions.Top.Number > 0
            && PlayerPrefs.GetInt(Notifications.SpecialPackBoughtSaveKey, 0) == 0;

        // Eligible only past region 0 and before the pack is bought. When the player is not
        // eligible, no top-bar callback is registered and Update does nothing.
        if (_canDisplaySpecialPack)
        {
            // If first time, save datetime (sucks that lacks of nullable datetime variables as playerprefs)
            if (!PlayerPrefs.HasKey(Notifications.FirstDisplayDateTimeSaveKey))
            {
                // Stored once as short date and time text, so the window is measured from the
                // first display and not from each visit.
                PlayerPrefs.SetString(Notifications.FirstDisplayDateTimeSaveKey, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                PlayerPrefs.Save();
            }

            // Calc end time starter pack
            string savedDateTime = PlayerPrefs.GetString(Notifications.FirstDisplayDateTimeSaveKey, String.Empty);
            DateTime firstTimeDateTime = DateTime.Parse(savedDateTime);

            // For example, a first display at 09:00 with a 24-hour duration ends the window at
            // 09:00 the next day.
            _specialPackEndTime = firstTimeDateTime.AddHours(Notifications.SpecialPackDurationHours);

            _topbar.RegisterSpecialPack(ShowStarterPackScreen);
        }
    }

    private void SpecialPackBought()
    {
        _canDisplaySpecialPack = false;
        // Hides the widget and clears the flag so Update stops driving it; the saved flag keeps
        // SetupSpecialPack from enabling the pack on later visits.
        _topbar.ShowSpecialPack(false);

        /* Set saved data */
        PlayerPrefs.SetInt(Notifications.SpecialPackBoughtSaveKey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Gives the time remaining until _specialPackEndTime and returns true while that moment has
    /// not passed; afterwards it gives zero and returns false.
    /// </summary>
    private bool SpecialPackElapsedTime(out TimeSpan timeSpan)
    {
        timeSpan = TimeSpan.Zero;

        if (DateTime.Now <= _specialPackEndTime)
        {
            timeSpan = _specialPackEndTime - DateTime.Now;
            return true;
        }
        else
        {
            return false;
        }
    }

    private void Update()
    {
        if (_canDisplaySpecialPack)
        {
            TimeSpan timeSpan;

            // Runs every frame: inside the window the widget shows with a live countdown, and once
            // the window ends it is hidden.
            bool inTime = SpecialPackElapsedTime(out timeSpan);

            // Only display widget in booked time
            _topbar.ShowSpecialPack(inTime);

            if (inTime)
            {
                _topbar.SetSpecialPackRemaningTime(timeSpan);
            }
        }
    }
}
