/*
 * Reads the roulette count from the "RouletteManager" remote config section on each access; when
 * that lookup yields null, the default config supplies 4.
 */
using UnityEngine;
using Prime31;


public class RouletteManager : MonoBehaviour
{
    public int RouletteCount
    {
        get { return GetConfig().RouletteCount; }
    }

    protected class Config
    {
        public int RouletteCount = 4;

        public static readonly Config Default = new Config();
    }

    protected Config GetConfig()
    {
        var cfg = App.RemoteConfig.Get<Config>("RouletteManager");

        if (cfg == null)
        {
            cfg = Config.Default;
        }

        return cfg;
    }

    void Start()
    {
    }
}
