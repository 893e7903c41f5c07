/*
 * Downloads a cross-promotion campaign list for this device type, region and bundle, caches the
 * response in PlayerPrefs per build, and prefetches campaign images to local files. Start reuses
 * the cached list for the same build and always starts a download; Update refreshes it after
 * Notifications.Hour2seg seconds once idle. Each changed response is stored, re-parsed through
 * Get, and followed by image requests for at most the first five campaigns. A saved image marks
 * its campaign ready. GetCampaign returns the lowest-relevance campaign that is active, ready and
 * not yet shown, but only while the remote switch is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using Prime31.Reflection;
using UnityEngine;

public class CrossPromo : MonoBehaviour
{
    public class Campaign
    {   
        public bool active = false;
        /// <summary>
        /// isReady is set to true by this class once the campaign's image exists on disk.
        /// </summary>
        public bool isReady = false;
        public string id = string.Empty;
        public string app_id = string.Empty;
        public string bundle = string.Empty;
        public string image = string.Empty;
        /// <summary>
        /// GetCampaign sorts ascending by relevance, so a lower value is offered first.
        /// </summary>
        public int relevance = 1;
        public string type = "interstitial";
        /// <summary>
        /// The number of seconds CrossPromoScreen waits before showing the close button.
        /// </summary>
        public int close = 5;
        public int testGroup;

        public Texture2D Texture
        {
            get
            {
                // Builds a new Texture2D from the cached file on every access; LoadImage replaces
                // the 2x2 size. Returns null until the image has been saved.
                if (File.Exists(ImageCachePath))
                {
                    var textureData = File.ReadAllBytes(ImageCachePath);
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(textureData);
                    return texture;
                }
                return null;
            }
        }

        public string ImageURL(string deviceType)
        {
            if (id == null || image == null)
                return null;

            return string.Format(ImageUrlFormat, id, deviceType, image);
        }

        public void MarkAsShown()
        {
            PlayerPrefs.SetInt(PlayerPrefsKey, 1);
        }

        public bool HasShown
        {
            get { return PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1; }
        }
        private string PlayerPrefsKey
        {
            // Shown state persists in PlayerPrefs per campaign id.
            get { return "ShownCampaign" + id; }
        }

        public string ImageCachePath
        {
            get {
                if (this.id == null || this.image == null)
                    return null;
                
                // id and image are joined with no separator; id "12" with image "a.png" gives
                // "12a.png" inside the temporary cache folder.
                return Application.temporaryCachePath + '/' + id + image;
            }
        }

        public string AppUrl
        {
            // A market: link to the store page of the promoted bundle.
            get { return string.Format(@"market://details?id={0}", this.bundle); }
        }
    }

    private bool _downloading;
    private float _downloadTime;
    private string _data;

    private List<Campaign> _campaignsList;
    private Dictionary<string, object> _objectCache;

    private static readonly string PrefsKeyCacheVersion = "CrossPromo.CacheVersion";
    private static readonly string PrefsKeyCacheData    = "CrossPromo.CacheData";


    // the maximum campaigns to have a request in background
    private static readonly uint MAX_CAMPAIGNS_REQUEST = 5;

    // the download url for each device type
    private static readonly string ConfigUrlFormat = @"http://crosspromo.analytics.example/config?device={0}&locale={1}&bundleid={2}";
    private static readonly string ImageUrlFormat  = @"http://s3.promo-assets.example/mkt/{0}/{1}/{2}";
    
    private void Awake()
    {
        _objectCache = new Dictionary<string, object>();
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(BuildNumber) &&
            PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
        {
            _data = PlayerPrefs.GetString(PrefsKeyCacheData);
            ParseCampaigns();
            // Cached campaigns get their images requested immediately, so they can become ready
            // before the network answers.
            RequestCampaignImages();
        }

        Download();
    }

    private void Update()
    {
        if (!_downloading && Time.realtimeSinceStartup - _downloadTime > Notifications.Hour2seg)
        {
            Download();
        }
    }

    private void Download()
    {
        _downloading = true;
        _downloadTime = Time.realtimeSinceStartup;
        StartCoroutine(DoDownload());
    }

    private string BuildNumber
    {
        get { 
            return Framework.AppBase<App>.BuildInfo == null ? string.Empty : Framework.AppBase<App>.BuildInfo.BuildNumber;
        }
    }

    private float GetScreenSizeInches()
    {
        var dpi = (Screen.dpi == 0) ? 160 : Screen.dpi;
        var width = Screen.width / dpi;
        var height = Screen.height / dpi;

        return Mathf.Sqrt(width * width + height * height);
    }

    private string Region
    {
        get {
            AndroidJavaClass locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject defaultLocale = locale.CallStatic<AndroidJavaObject>("getDefault");
            string countryCode = defaultLocale.Call<string>("getCountry");
            Debug.Log("region: " + countryCode);
            return countryCode;
        }
    }

    public bool IsTablet
    {
        get {
            return GetScreenSizeInches() > 6;
        }
    }

    private string DeviceType
    {
        // This value goes into both the config URL and the image URLs, so tablets and phones get
        // separate data and assets.
        get { return this.IsTablet ? "AndroidTablet" : "AndroidPhone"; }
    }

    private string BundleId
    {
        get { return Framework.AppBase<App>.BuildInfo.iPhoneBundleIdentifier; }
    }

    private string ConfigURL
    {
        get {
            // A null return makes DoDownload end without making a request.
            if (BundleId == null || Region == null)
                return null;
            return string.Format(ConfigUrlFormat, DeviceType, Region, BundleId);
        }
    }

    private IEnumerator DoDownload()
    {
        var success = false;
        // retries-- > 0 tests before decrementing, so at most 5 requests are made.
        var retries = 5;
        var url = ConfigURL;

        if (url == null)
            yield break;

        while (retries-- > 0)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    var newData = www.text;
                    if (_data != newData)
                    {
                        _data = newData;
                        PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);
                        PlayerPrefs.SetString(PrefsKeyCacheData,    _data);
                        PlayerPrefs.Save();
                        // Must be cleared before ParseCampaigns; otherwise Get returns the list
                        // decoded from the old text.
                        _objectCache.Clear();

                        ParseCampaigns();
                        // Images are requested only after a changed response; an unchanged one
                        // relies on the requests already made from Start.
                        RequestCampaignImages();
                    }
                    success = true;
                    break;
                }
                else if (www.error.Contains("404") ||
                         www.error.Contains("403"))
                {
                    // A 403 or 404 ends the loop at once, without the 60-second wait.
                    break;
                }
            }
            // Reached after any other failure, including the fifth attempt.
            yield return new WaitForSeconds(60);
        }
        
        _downloading = false;
    }

    private void ParseCampaigns()
    {
        // On a failed decode, null comes back and the previous list stays in use.
        var searchResult = Get<List<Campaign>>("campaigns");
        if (searchResult != null)
        {
            _campaignsList = new List<Campaign>(searchResult);
        }
    }

    /// <summary>
    /// Uses list order, not relevance order. Campaigns after the fifth are never marked ready here,
    /// so GetCampaign cannot return them.
    /// </summary>
    private void RequestCampaignImages()
    {
        if (_campaignsList == null)
            return;
        
        int requested = 0;

        foreach (var campaign in this._campaignsList)
        {
            //just request a few ones in background
            if (requested++ >= MAX_CAMPAIGNS_REQUEST)
            {
                break;
            }

            // The counter also advances for campaigns that are already ready, so the limit of five
            // applies to list positions, not to downloads started.
            if (!campaign.isReady)
            {
                DownloadImageIfMissing(campaign);
            }
        }
    }

    private void DownloadImageIfMissing(Campaign campaign)
    {
        // A null ImageCachePath also fails File.Exists, but then ImageURL is null too, and
        // DownloadImage ends at once.
        if (!File.Exists(campaign.ImageCachePath))
        {
            StartCoroutine(DownloadImage(campaign));
        }
        else 
        {
            // A file left from an earlier session marks the campaign ready without any request.
            campaign.isReady = true;
        }
    }

    private IEnumerator DownloadImage(Campaign campaign)
    {
        var retries = 5;
        var url = campaign.ImageURL(DeviceType);
        
        if (url == null)
            yield break;

        while (retries-- > 0)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    var texture = new Texture2D(2, 2);
                    // LoadImageIntoTexture resizes the 2x2 texture to fit the downloaded image.
                    www.LoadImageIntoTexture(texture);
                    // The image is always written as PNG, whatever extension its name has; Texture
                    // reads it back with LoadImage.
                    SaveImageToFile(campaign.ImageCachePath, texture);
                    // The texture is only needed for encoding, so it is destroyed to free its
                    // memory.
                    Destroy(texture);
                    // Set only after the file is written, so a ready campaign always has a file
                    // for Texture to read.
                    campaign.isReady = true;
                    yield break;
                }
                else if (www.error.Contains("404") ||
                         www.error.Contains("403"))
                {
                    yield break;
                }
            }
            yield return new WaitForSeconds(60);
        }
    }

    private void SaveImageToFile(string path, Texture2D texture)
    {
        var imageBytes = texture.EncodeToPNG();
        File.WriteAllBytes(path, imageBytes);
    }

    public Campaign GetCampaign()
    {
        if (!CrossPromoEnabled)
            return null;
        if (_campaignsList == null)
            return null;

        // Sorts by relevance, then takes the first eligible campaign. Eligible campaigns with
        // relevance 3 and 1 yield the one with 1, and ties keep their list order.
        return _campaignsList.OrderBy(s => s.relevance).FirstOrDefault(s => s.active && s.isReady && !s.HasShown);
     }

    /// <summary>
    /// Returns the cached decode for this root if it has type T; otherwise decodes _data and caches
    /// any non-null result.
    /// </summary>
    private T Get<T>(string rootElement) where T : new()
    {
        object cached;
        if (_objectCache.TryGetValue(rootElement, out cached) &&
            cached is T)
        {
            return (T)cached;
        }

        if (string.IsNullOrEmpty(_data))
            return default(T);

        var savedStrategy = SimpleJson.currentJsonSerializerStrategy;
        // The shared static strategy is swapped only for this decode and restored in finally.
        SimpleJson.currentJsonSerializerStrategy = EnumSupportedStrategy.Instance;
        try
        {
            var result = SimpleJson.decode<T>(_data, rootElement);
            if (result != null)
            {
                _objectCache[rootElement] = result;
            }
            return result;
        }
        catch
        {
            // Any decode error yields default(T), which is null for the list type used here.
            return default(T);
        }
        finally
        {
            SimpleJson.currentJsonSerializerStrategy = savedStrategy;
        }
    }

    private Config GetConfig()
    {
        var config = App.RemoteConfig.Get<Config>("CrossPromo");
        // With no "CrossPromo" remote entry, Default is used; its Enabled is false, so the feature
        // stays off.
        return config != null ? config : Config.Default;
    }

    private bool CrossPromoEnabled
    {
        get { return this.GetConfig().Enabled; }
    }

    /// <summary>
    /// Writes enums as their names, and parses strings back into enum or nullable-enum fields.
    /// </summary>
    private class EnumSupportedStrategy : PocoJsonSerializerStrategy
    {
        new public static EnumSupportedStrategy Instance = new EnumSupportedStrategy();

        protected override object serializeEnum(Enum p)
        {
            return p.ToString();
        }

        public override object deserializeObject(object value, Type type)
        {
            var s = value as String;
            if (s != null)
            {
                if (type.IsEnum)
                {
                    // Enum.Parse is case-sensitive and throws on an unknown name, which Get turns
                    // into a failed decode.
                    return Enum.Parse(type, s);
                }
                if (ReflectionUtils.isNullableType(type))
                {
                    var underlyingType = Nullable.GetUnderlyingType(type);
                    if (underlyingType.IsEnum)
                    {
                        return Enum.Parse(underlyingType, s);
                    }
                }
            }
            return base.deserializeObject(value, type);
        }
    }

    private class Config
    {
        public bool Enabled;

        public static readonly Config Default = new Config();
    }
}
