/*
 * Reads the one-time offer count from the "OneTimeOfferManager" remote config section on each
 * access, using 4 when the section is missing or cannot be decoded.
 */
using UnityEngine;


public class OneTimeOfferManager : MonoBehaviour
{
    public int OneTimeOfferCount
    {
        get { return GetConfig().OneTimeOfferCount; }
    }

    protected class Config
    {
        public int OneTimeOfferCount = 4;

        public static readonly Config Default = new Config();
    }

    protected Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("OneTimeOfferManager") ?? Config.Default;
    }

    void Start()
    {
    }
}
