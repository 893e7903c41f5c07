/*
 * Shows the text of the remote "News" config and stores it in PlayerPrefs as read, so
 * HasUnreadNews can report text that differs from the last text shown. A missing config falls back
 * to a default with empty text. While enabled, the screen routes the top-bar back button to
 * EventBackPressed.
 */
using UnityEngine;

public class NewsScreen : UIScreen
{
    private class Config
    {
        public static readonly Config Default = new Config();

        public bool Enabled = false;
        public string Text = string.Empty;
    }

    public System.Action EventBackPressed;
    [SerializeField]
    private UILabel _newsLabel;

    [SerializeField]
    private string _emptyText;

    private TopBarController _topBar;

    private static Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("News") ?? Config.Default;
    }

    private static string LastReadText
    {
        get
        {
            return PlayerPrefs.GetString("NewsLastReadText", string.Empty);
        }

        set
        {
            PlayerPrefs.SetString("NewsLastReadText", value);
            PlayerPrefs.Save();
        }
    }

    public static bool HasUnreadNews
    {
        get
        {
            Config config = GetConfig();

            // Empty news text never counts as unread.
            if (string.IsNullOrEmpty(config.Text))
            {
                return false;
            }

            return LastReadText != config.Text;
        }
    }

    public void BackPressed()
    {
        if (EventBackPressed != null)
        {
            EventBackPressed();
        }
    }

    private void Awake()
    {
        _topBar = FindObjectOfType<TopBarController>();
    }

    private void OnEnable()
    {
        UpdateUI();
        _topBar.RegisterBack(BackPressed);
    }

    private void OnDisable()
    {
        _topBar.UnregisterBack(BackPressed);
    }

    private void OnRemoteConfigChanged()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        Config config = GetConfig();

        if (!string.IsNullOrEmpty(config.Text))
        {
            _newsLabel.text = config.Text;
            // Displaying the text counts as reading it, which clears the unread state.
            LastReadText = config.Text;
        }
        else
        {
            // With no news, the localized _emptyText key is shown and the stored text is cleared.
            _newsLabel.text = Localization.Get(_emptyText);
            LastReadText = string.Empty;
        }
    }
}
