/*
 * Mode select screen that offers the mission list or a single free-flight mission and shows the
 * player's top region title and balloon count. While enabled it routes the top-bar back and coins
 * buttons to its own handlers. Start jumps straight to mission select when App.InitialRegion is
 * set.
 */
using UnityEngine;

public class ModeSelectController : UIScreen
{
    public static readonly string ModeFirstTime = "ModeFirstTime";

    [SerializeField]
    private MissionData _freeflightMission;

    [SerializeField]
    private UILabel _pilotLicence;

    [SerializeField]
    private UILabel _collectedBallons;

    [SerializeField]
    private GameObject _lockedGroup;

    [SerializeField]
    private UILabel _starsNeededlabel;

    private TopBarController _topbar;

    void Awake()
    {
        _topbar = FindObjectOfType<TopBarController>();

        TipSystemManager.Enabled = true;
    }

    private void OnEnable()
    {
        _topbar.RegisterBack(TopBarBackPressed);
        _topbar.EventMoreCoinsPressed += MoreCoinsPressed;

        // The [dca500] and [-] markers are NGUI colour tags placed around the values.
        _pilotLicence.text = "Pilot Licence: [dca500]" + App.User.Regions.Top.Title + "[-]";
        _collectedBallons.text = "Collected balloons: [dca500]" + App.User.TotalLoons + "[-]";
    }

    private void OnDisable()
    {
        _topbar.UnregisterBack(TopBarBackPressed);
        _topbar.EventMoreCoinsPressed -= MoreCoinsPressed;
    }

    private void Start()
    {
        GetComponentInParent<ScreenController>().ShowScreen<ModeSelectController>();

        TipSystemManager.ShowTip("StartRegion", 0.2f);

        // A preset initial region skips this screen and opens mission select directly.
        if (App.InitialRegion != null)
        {
            OnMissionsSelected();
        }

        // The lock overlay and the star count shown reflect the free-flight mission's region.
        _lockedGroup.SetActive(!_freeflightMission.Region.IsUnlocked);

        _starsNeededlabel.text = _freeflightMission.Region.StarsNeeded.ToString();

        MusicContainer.PlayMusic();
    }

    public void OnMissionsSelected()
    {
        GetComponentInParent<ScreenController>().ShowScreen<MissionSelectController>();

        // Records that mission select has been opened from this screen at least once.
        PlayerPrefs.SetInt(ModeFirstTime, 1);

        TipSystemManager.Hide("StartRegion", 0.0f);
    }

    public void OnFreeflightSelected()
    {
        // Unlike the free-flight entry in the mission list, only the region unlock is checked
        // here, not the star count.
        if (_freeflightMission.Region.IsUnlocked)
        {
            App.User.Regions.Selected = _freeflightMission.Region;
            App.User.Regions.SelectedLevel = _freeflightMission;
            App.GotoAirplaneSelect();
        }
    }

    private void TopBarBackPressed()
    {
        // Goes home when this screen is active; otherwise steps back in the screen controller.
        if (gameObject.activeInHierarchy)
        {
            App.GotoHome();
        }
        else
        {
            GetComponentInParent<ScreenController>().Back();
        }
    }

    private void MoreCoinsPressed()
    {
        StoreBoxScreen store = GetComponentInParent<ScreenController>().GetScreen<StoreBoxScreen>();

        if (!store.IsActive())
        {
            GetComponentInParent<ScreenController>().ShowScreen<StoreBoxScreen>();

            store.ShowCoins();
        }
    }
}
