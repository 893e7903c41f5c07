/*
 * Shows download progress or an error for the selected airplane's bundle. Setting SelectedAirplane
 * to a new value refreshes the panel at once, and Update refreshes it every frame after that. Once
 * the airplane reports IsReady, OnDownloadFinishEvent fires, the panel hides and the selection is
 * cleared, so the event fires once per selection. Until then, the bundle state from App.Bundles
 * chooses between the progress bar with a byte label and one of two error labels.
 */
using System;
using UnityEngine;

public class AirplaneDownloadStatus : MonoBehaviour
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
    private UILabel _errorNoConnectionLabel;
    [SerializeField]
    private UILabel _errorDownloadLabel;

    private AirplaneData _selectedAirplane;

    public event Action OnDownloadFinishEvent;

    public AirplaneData SelectedAirplane
    {
        get
        {
            return _selectedAirplane;
        }
        set
        {
            // Assigning the same airplane again skips the immediate refresh, but Update still
            // refreshes the panel on the next frame.
            if (_selectedAirplane == value)
            {
                return;
            }

            _selectedAirplane = value;
            UpdateUI();
        }
    }

    void Update()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_selectedAirplane == null)
        {
            _root.SetActive(false);
            return;
        }

        if (_selectedAirplane.IsReady)
        {
            if (OnDownloadFinishEvent != null)
                OnDownloadFinishEvent();
            
            _root.SetActive(false);
            // Clearing the selection here keeps the event from firing again on later frames.
            _selectedAirplane = null;
            return;
        }

        var state = App.Bundles.GetAirplaneState(_selectedAirplane);
        // Non-negative statuses count as in progress and negative ones as errors. No internet
        // connection gets its own label; every other error shares the download label.
        if (state.CurrentStatus >= 0)
        {
            _progressBar.value = state.Progress;
            _progressLabel.text = FormatBytes(state.ReadySize, state.TotalSize);

            _progressRoot.SetActive(true);
            _errorRoot.SetActive(false);
        }
        else
        {
            _progressRoot.SetActive(false);
            _errorRoot.SetActive(true);
            if (state.CurrentStatus == Bundles.AirplaneBundleState.Status.ErrorNoInternetConnection)
            {
                _errorNoConnectionLabel.gameObject.SetActive(true);
                _errorDownloadLabel.gameObject.SetActive(false);
            }
            else
            {
                _errorNoConnectionLabel.gameObject.SetActive(false);
                _errorDownloadLabel.gameObject.SetActive(true);
            }
        }
        
        _root.SetActive(true);
    }

    /// <summary>
    /// The unit is chosen from total alone and switches once total reaches 512 of the smaller unit.
    /// Example: 300000 / 1048576 bytes. Total is at least 524288, so both values are divided down
    /// to 292 and 1024 KB, which display as "0.29 / 1.0 MB".
    /// </summary>
    private string FormatBytes(long current, long total)
    {
        // A negative size on either side yields an empty label.
        if (current < 0 || total < 0)
        {
            return string.Empty;
        }

        if (total < 512)
        {
            return string.Format("{0} / {1} B", current, total);
        }

        if (total < 1024 * 512)
        {
            return string.Format("{0:0.00} / {1:0.0} KB", (double)current / 1024, (double)total / 1024);
        }

        // Integer division drops the remainder before the MB and GB steps, so the displayed values
        // can be slightly low.
        current = current / 1024;
        total = total / 1024;
        if (total < 1024 * 512)
        {
            return string.Format("{0:0.00} / {1:0.0} MB", (double)current / 1024, (double)total / 1024);
        }

        current = current / 1024;
        total = total / 1024;
        return string.Format("{0:0.00} / {1:0.00} GB", (double)current / 1024, (double)total / 1024);
    }
}
