/*
 * Downloads a build-specific JSON configuration, keeps the last copy in PlayerPrefs and decodes
 * named sections of it on demand. Awake loads the cached text when it was saved by the same build.
 * Start, and then Update every 15 minutes, launch a download coroutine that retries on network
 * errors and records the server time from the response Date header. When the downloaded text
 * changes, the coroutine saves it, clears the decoded sections and raises Changed. Get decodes one
 * root element into a type and caches the result by element name.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class RemoteConfig : MonoBehaviour 
{
    private static readonly string BaseUrl = "https://s3.amazonaws.com/s3.studio.example/flightsim/";
    private static readonly string ConfigFileName = "config{0}_android.json";

    private static readonly string PrefsKeyCacheVersion = "RemoteConfig.CacheVersion";
    private static readonly string PrefsKeyCacheData = "RemoteConfig.CacheData";

    /// <summary>
    /// JSON strategy that writes enums as their names and reads those names back into enum and
    /// nullable enum fields.
    /// </summary>
    public class EnumSupportedStrategy : PocoJsonSerializerStrategy
    {
        public static EnumSupportedStrategy Instance = new EnumSupportedStrategy();

        protected override object serializeEnum(Enum p)
        {
            return p.ToString();
        }

        public override object deserializeObject(object value, Type type)
        {
            string stringValue = value as string;
            if(stringValue != null)
            {
                if(type.IsEnum)
                {
                    // Enum.Parse is case-sensitive and throws on an unknown name; Get catches the
                    // exception and returns default.
                    return Enum.Parse(type, stringValue);
                }
                else if(Prime31.Reflection.ReflectionUtils.isNullableType(type))
                {
                    Type underlyingType = Nullable.GetUnderlyingType(type);
                    if(underlyingType.IsEnum)
                    {
                        return Enum.Parse(underlyingType, stringValue);
                    }
                }
            }
            // Non-string values and non-enum types use the default handling.
            return base.deserializeObject(value, type);
        }
    };

    public event Action Changed;

    public event Action ServerDateTimeUpdated;

  
    public bool HasInternetConnection
    {
        get { return _hasInternetConnection; }
    }

    public DateTime? ServerDateTime
    {
        // Null until a Date header has been parsed; the value is the server time at that response
        // plus half the round trip, and it does not advance afterwards.
        get { return _serverDateTime + _serverDateTimeAdjust; }
    }

    private DateTime?   _serverDateTime;
    private TimeSpan    _serverDateTimeAdjust;

    private bool _downloading;
    private float _downloadTime;
    private string _data;
    private Dictionary<string, object> _objectCache;
    private bool _hasInternetConnection;

    void Awake()
    {
        // The cache is used only when the current build number is non-empty and equals the one
        // saved with it, so a new build ignores an older build's config.
        if (!string.IsNullOrEmpty(BuildNumber) && PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
            _data = PlayerPrefs.GetString(PrefsKeyCacheData);
        _objectCache = new Dictionary<string, object>();
    }

    void Start()
    {
        Download();
    }

    void Update()
    {
        // A new download starts 15 minutes after the last one began, and only when no download is
        // running.
        if (!_downloading && Time.realtimeSinceStartup - _downloadTime > 15.0f * 60.0f)
            Download();
    }

    private void Download()
    {
        _downloading = true;
        _downloadTime = Time.realtimeSinceStartup;

        StartCoroutine(DoDownload());
    }

    private string BuildNumber
    {
        get { return Framework.AppBase<App>.BuildInfo == null ? string.Empty : Framework.AppBase<App>.BuildInfo.BuildNumber; }
    }

    private IEnumerator DoDownload()
    {
        int retries = 5;
        // The build number is part of the file name, e.g. build 120 gives config120_android.json.
        string url = BaseUrl + string.Format(ConfigFileName, BuildNumber);
        while (retries-- > 0)
        {
            float queryStartTime = Time.realtimeSinceStartup;
            using (WWW www = new WWW(url))
            {
                yield return www;

                // Any completed request counts as a connection; the flag is set false again below
                // for errors other than 404 and 403.
                _hasInternetConnection = true;

                string dateHeader;
                DateTime serverDate;
                if (www.responseHeaders.TryGetValue("DATE", out dateHeader) && DateTime.TryParse(dateHeader, out serverDate))
                {
                    _serverDateTime = serverDate.ToUniversalTime();
                    // Half the round trip is added to the server time; e.g. a 0.8 s request adds
                    // 0.4 s.
                    _serverDateTimeAdjust = TimeSpan.FromSeconds((Time.realtimeSinceStartup - queryStartTime) / 2.0f);

                    if (ServerDateTimeUpdated != null)
                        ServerDateTimeUpdated();
                }

                if (www.error == null)
                {
                    string newData = www.text;
                    // Identical text leaves the cache, the decoded sections and the listeners
                    // untouched.
                    if (_data != newData)
                    {
                        _data = newData;

                        PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);
                        PlayerPrefs.SetString(PrefsKeyCacheData, _data);
                        PlayerPrefs.Save();

                        // Cleared before Changed is raised, so handlers that call Get decode the
                        // new text.
                        _objectCache.Clear();

                        if (Changed != null)
                        {
                            Changed();
                        }

                        string hash = string.Empty;
                        string eTag;
                        if (www.responseHeaders.TryGetValue("ETAG", out eTag))
                        {
                            hash = eTag;
                        }

                        // The ETag header is logged as the version hash, or an empty string when
                        // the header is absent.
                        Analytics.LogRemoteConfigUpdated(hash);
                    }

                    break;
                }
                else if (www.error.Contains("404") || www.error.Contains("403"))
                {
                    break;
                }
                else
                {
                    _hasInternetConnection = false;
                }
            }
            yield return new WaitForSeconds(60.0f);
        }

        _downloading = false;
    }

    public T Get<T>(string rootElement) where T : new()
    {
        object obj;
        // The cache is keyed by element name only, so asking for a different T under the same name
        // misses the cache and decodes again.
        if (_objectCache.TryGetValue(rootElement, out obj) && obj is T)
            return (T)obj;

        if (string.IsNullOrEmpty(_data))
            return default(T);

        // The serializer strategy is global, so it is swapped only for this decode and restored in
        // finally, even when decoding throws.
        var savedStrategy = SimpleJson.currentJsonSerializerStrategy;

        SimpleJson.currentJsonSerializerStrategy = EnumSupportedStrategy.Instance;
        try
        {
            T result = SimpleJson.decode<T>(_data, rootElement);
            if (result != null)
                _objectCache[rootElement] = result;
            return result;
        }
        catch
        {
            return default(T);
        }
        finally
        {
            SimpleJson.currentJsonSerializerStrategy = savedStrategy;
        }
    }
}
