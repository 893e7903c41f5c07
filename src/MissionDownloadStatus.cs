/*
 * Shows download progress or an error for the asset bundles a selected mission still needs, and
 * reports the mission through EventMissionIsReady once it is ready. Assigning SelectedMission runs
 * Setup, which requests each missing airplane and records it in _downloadingPlanes, and then runs
 * UpdateUI. Update repeats UpdateUI every frame, summing per-plane byte counts taken from
 * App.Bundles. When the mission becomes ready the event fires once and _selectedMission is
 * cleared, so the next UpdateUI hides the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionDownloadStatus : MonoBehaviour
{
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private GameObject _progressRoot;
    [SerializeField]
    private UIProgressBar _progressBar;
    [SerializeField]
    private UILabel _progressLabel;
    [SerializeField]
    private GameObject _errorRoot;
    [SerializeField]
    private GameObject _errorNoConnectionLabel;
    [SerializeField]
    private GameObject _errorDownloadLabel;

    private MissionData _selectedMission = null;
    /// <summary>
    /// Planes requested by the latest Setup; UpdateUI sums progress over this list only, not over
    /// every required asset.
    /// </summary>
    private List<AirplaneData> _downloadingPlanes = new List<AirplaneData>();

    /// <summary>
    /// Raised at most once per selection, either from Setup or from UpdateUI, right before the
    /// selection is cleared.
    /// </summary>
    public event Action<MissionData> EventMissionIsReady;

    public MissionData SelectedMission
    {
        get
        {
            return _selectedMission;
        }

        set
        {
            // Reassigning the current mission is ignored, so its planes are not requested a second
            // time.
            if (_selectedMission == value)
            {
                return;
            }

            _selectedMission = value;
            Setup();

            UpdateUI();
        }
    }

    private void Setup()
    {
        _downloadingPlanes.Clear();

        if (_selectedMission == null)
        {
            return;
        }

        if (_selectedMission.IsReady)
        {
            if (EventMissionIsReady != null)
            {
                EventMissionIsReady(_selectedMission);
            }

            // Cleared after notifying, so the UpdateUI call that follows in the setter hides the
            // root instead of showing progress.
            _selectedMission = null;
        }
        else
        {
            for (int i = 0; i < _selectedMission.RequiredAssets.Count; i++)
            {
                AirplaneData plane = _selectedMission.RequiredAssets[i];

                // The Contains check keeps a plane listed twice in RequiredAssets from being
                // requested twice.
                if (plane.IsReady == false && !_downloadingPlanes.Contains(plane))
                {
                    plane.Request();
                    _downloadingPlanes.Add(plane);
                }
            }
        }
    }

    private void Update()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_selectedMission == null)
        {
            _root.SetActive(false);
            return;
        }

        if (_selectedMission.IsReady)
        {
            if (EventMissionIsReady != null)
            {
                EventMissionIsReady(_selectedMission);
            }

            _selectedMission = null;

            return;
        }

        long totalBytes = 0;
        long readyBytes = 0;

        bool showProgress = true;

        for (int i = 0; i < _downloadingPlanes.Count; i++)
        {
            AirplaneData airplane = _downloadingPlanes[i];
            Bundles.AirplaneBundleState airplaneState = App.Bundles.GetAirplaneState(airplane);


            // Statuses ordered at or after LoadingFromCatalog count toward progress. Any status
            // ordered before it is treated as a failure, and the first such plane stops the loop
            // and switches to the error view.
            if (airplaneState.CurrentStatus >= Bundles.AirplaneBundleState.Status.LoadingFromCatalog)
            {
                readyBytes += airplaneState.ReadySize;
                totalBytes += airplaneState.TotalSize;
            }
            else
            {
                _progressRoot.SetActive(false);
                _errorRoot.SetActive(true);

                // Only the no-connection status gets its own label; every other failure shows the
                // generic download error.
                if (airplaneState.CurrentStatus == Bundles.AirplaneBundleState.Status.ErrorNoInternetConnection)
                {
                    _errorNoConnectionLabel.SetActive(true);
                    _errorDownloadLabel.SetActive(false);
                }
                else
                {
                    _errorNoConnectionLabel.SetActive(false);
                    _errorDownloadLabel.SetActive(true);
                }

                showProgress = false;

                break;
            }
        }

        if (showProgress)
        {
            // When no byte count is known yet the bar shows full, which avoids dividing by zero;
            // for example 3 MB ready of 12 MB gives 0.25.
            _progressBar.value = totalBytes > 0 ? (float)readyBytes / totalBytes : 1.0f;
            _progressLabel.text = FormatBytes(readyBytes, totalBytes);

            _progressRoot.SetActive(true);
            _errorRoot.SetActive(false);
        }
        else
        {
            _progressRoot.SetActive(false);
        }

        _root.SetActive(true);
    }

    /// <summary>
    /// Picks the unit from total alone: bytes below 512 B, KB below 512 KB, MB below 512 MB,
    /// otherwise GB. Negative input yields an empty string.
    /// </summary>
    private string FormatBytes(long current, long total)
    {
        if (current < 0 || total < 0)
        {
            return string.Empty;
        }

        long Kilo = 1024;
        long Mega = Kilo * 1024;

        if (total < 0.5 * Kilo)
        {
            return string.Format("{0} / {1} B", current, total);
        }
        else if (total < 0.5 * Mega)
        {
            // For example 5,000 ready of 10,000 bytes prints "4.88 / 9.8 KB".
            return string.Format("{0:0.00} / {1:0.0} KB", current / (double)Kilo, total / (double)Kilo);
        }

        // Integer division truncates before each larger unit. For 2,000,000 of 2,000,000 bytes,
        // total becomes 1953 KB, which is below 512 MB, so the result is "1.91 / 1.9 MB".
        current /= Kilo;
        total /= Kilo;

        if (total < 0.5 * Mega)
        {
            return string.Format("{0:0.00} / {1:0.0} MB", current / (double)Kilo, total / (double)Kilo);
        }

        current /= Kilo;
        total /= Kilo;

        return string.Format("{0:0.00} / {1:0.00} GB", current / (double)Kilo, total / (double)Kilo);
    }
}
