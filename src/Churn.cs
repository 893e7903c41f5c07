/*
 * Fetches a per-user segment list from a remote endpoint, keeps the last response in PlayerPrefs
 * tagged with the build number, and exposes one entry when a remote config switch allows. Start
 * reuses the cached text only if it was saved by the same build, then always starts a download.
 * Update starts another download after Notifications.Hour2seg seconds of real time, once the
 * previous one has finished. A successful response that differs from the stored text is saved, the
 * parse cache is cleared, and the text is re-parsed into _churnsList through Get.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using Prime31.Reflection;
using UnityEngine;

public class Churn : MonoBehaviour
{
    /// <summary>
    /// One decoded entry of the "churn" array; SimpleJson fills the public fields by name.
    /// </summary>
    public class UserInfo
    {
        public bool isReady = false;
        public string fiu = string.Empty;
        public string segment = string.Empty;

        public void MarkAsShown()
        {
            // Shown state lives in PlayerPrefs under a key built from fiu, so it survives restarts
            // and is tracked per fiu.
            PlayerPrefs.SetInt(PlayerPrefsKey, 1);
        }

        public bool HasShown
        {
            get { return PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1; }
        }
        private string PlayerPrefsKey
        {
            get { return "ShownUserInfo" + fiu; }
        }
    }

    /// <summary>
    /// While _downloading is true, Update starts no new download, so only one DoDownload runs at a
    /// time.
    /// </summary>
    private bool _downloading;
    private float _downloadTime;
    private string _data;

    private List<UserInfo> _churnsList;
    /// <summary>
    /// Decoded results keyed by root element name. They are valid only for the current _data, and
    /// DoDownload clears them whenever _data changes.
    /// </summary>
    private Dictionary<string, object> _objectCache;

    private static readonly string PrefsKeyCacheVersion = "Churn.CacheVersion";
    private static readonly string PrefsKeyCacheData    = "Churn.CacheData";

    // the maximum campaigns to have a request in background
    private static readonly uint MAX_CAMPAIGNS_REQUEST = 5;

    private static readonly string ConfigUrlFormat = @"http://203.0.113.10:5000/request_segment?fiu={0}";



    private void Awake()
    {
        _objectCache = new Dictionary<string, object>();
    }

    private void Start()
    {
        // An empty build number never matches, so in that case the cache is skipped.
        if (!string.IsNullOrEmpty(BuildNumber) &&
            PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
        {
            _data = PlayerPrefs.GetString(PrefsKeyCacheData);
            ParseUserInfo();
        }

        // Runs even after a cache hit, so cached data only covers the time until the network
        // answers.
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
        // Screen.dpi is 0 when unknown, and 160 is used instead. For example, 1080x1920 at 480 dpi
        // gives 2.25 by 4 inches, a diagonal of about 4.59.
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
            // For example, 1600x2560 at 320 dpi gives 5 by 8 inches, a diagonal of about 9.43, so
            // the device counts as a tablet.
            return GetScreenSizeInches() > 6;
        }
    }

    private string DeviceType
    {
        get { return this.IsTablet ? "iPad" : "iPhone"; }
    }

    private string BundleId
    {
        get { return Framework.AppBase<App>.BuildInfo.iPhoneBundleIdentifier; }
    }

    private string ConfigURL
    {
        get {
            // Both values are only preconditions; the URL carries just App.UserId. A null return
            // makes DoDownload end without a request.
            if (BundleId == null || Region == null)
                return null;
            return string.Format(ConfigUrlFormat, App.UserId);
        }
    }

    private IEnumerator DoDownload()
    {
        var success = false;
        // retries-- > 0 tests before decrementing, so at most 5 requests are made, and after five
        // failures retries ends at -1.
        var retries = 5;
        var url = ConfigURL;

        Debug.Log("[Churn] download file at: " + url);

        if (url == null)
            yield break;

        while (retries-- > 0)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    Debug.Log("[Churn] download success");

                    var newData = www.text;
                    if (_data != newData)
                    {
                        _data = newData;
                        PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);
                        PlayerPrefs.SetString(PrefsKeyCacheData,    _data);
                        PlayerPrefs.Save();
                        // Clearing must come before ParseUserInfo; otherwise Get would return the
                        // list decoded from the previous text.
                        _objectCache.Clear();

                        ParseUserInfo();
                        BringChurnResults ();
                    }
                    success = true;
                    break;
                }
                else if (www.error.Contains("404") ||
                         www.error.Contains("403"))
                {
                    // A 403 or 404 ends the loop at once, with no 60-second wait and no
                    // max-attempts warning.
                    Debug.LogWarning("[Churn] download failed - file not found");
                    break;
                }
            }
            // Reached after any other failure, including the fifth, so the coroutine ends 60
            // seconds after its last failed attempt.
            yield return new WaitForSeconds(60);
        }
        
        _downloading = false;
        if (!success && retries < 0)
        {
            Debug.LogWarning("[Churn] download failed - maximum attempts reached");
        }
    }

    private void ParseUserInfo()
    {
        // A failed or empty decode returns null, and the previous list stays in use.
        var searchResult = Get<List<UserInfo>>("churn");
        if (searchResult != null)
        {
            _churnsList = new List<UserInfo>(searchResult);
        }
    }

    private void BringChurnResults()
    {
        if (_churnsList == null)
            return;
        
        int count = 0;

        foreach (var userInfo in _churnsList)
        {
            // The comparison happens before the increment, so entries 1 to 5 are logged and the
            // sixth iteration breaks.
            if (count++ >= MAX_CAMPAIGNS_REQUEST)
            {
                break;
            }
            Debug.Log("usuario está no segmento: " + userInfo.segment);
        }
    }

    public UserInfo GetUserInfo()
    {
        if (!ChurnEnabled)
            return null;
        if (_churnsList == null)
            return null;

        // Returns the entry with the smallest fiu by default string ordering, or null for an empty
        // list. For example, fiu values "b" and "a" yield "a".
        return _churnsList.OrderBy(s => s.fiu).FirstOrDefault(s => true);
    }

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

        // The strategy is a static shared by all SimpleJson callers. It is swapped only for this
        // decode, and finally restores it even when decoding throws.
        var savedStrategy = SimpleJson.currentJsonSerializerStrategy;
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
            // Any decode error, including an unknown enum name, yields default(T), which is null
            // for the list types used here.
            return default(T);
        }
        finally
        {
            SimpleJson.currentJsonSerializerStrategy = savedStrategy;
        }
    }

    private Config GetConfig()
    {
        var config = App.RemoteConfig.Get<Config>("Churn");
        // With no "Churn" remote entry, Default is used; its Enabled is false, so the feature
        // stays off.
        return config != null ? config : Config.Default;
    }

    private bool ChurnEnabled
    {
        get { return this.GetConfig().Enabled; }
    }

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
