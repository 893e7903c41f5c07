/*
 * Picks a quality level from the device at startup and copies the matching entry of _levels into
 * properties that other code reads. Awake runs the device detection, stores the resulting Unity
 * quality level and applies that level's entry. Update polls the level every frame; when anything
 * has changed it, Update applies the new entry and raises LevelChanged. The fog, target frame rate
 * and shader LOD setters push their values to engine globals; the other values are only stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Quality : MonoBehaviour
{
    /// <summary>
    /// Settings for one quality level, set in the inspector and only read at runtime.
    /// </summary>
    [Serializable]
    public class Level
    {
        [SerializeField]
        private bool _audioDsp;
        [SerializeField]
        private bool _audioAmbient;
        [SerializeField]
        private bool _levelFog;
        [SerializeField]
        private bool _projectedShadow;
        [SerializeField]
        private int _targetFrameRate;
        [SerializeField]
        private int _shaderLod;
        [SerializeField]
        private int _terrainPixelError;
        [SerializeField]
        private int _terrainBaseMapDist;
        [SerializeField]
        private bool _terrainDetail;
        [SerializeField]
        private float[] _terrainDetailLayerDistances;

        public bool AudioDsp { get { return _audioDsp; } }

        public bool AudioAmbient { get { return _audioAmbient; } }

        public bool LevelFog { get { return _levelFog; } }

        public bool ProjectedShadow { get { return _projectedShadow; } }

        public int TargetFrameRate { get { return _targetFrameRate; } }

        public int ShaderLod { get { return _shaderLod; } }

        public int TerrainPixelError { get { return _terrainPixelError; } }

        public int TerrainBaseMapDist { get { return _terrainBaseMapDist; } }

        public bool TerrainDetail { get { return _terrainDetail; } }

        public float[] TerrainDetailLayerDistances { get { return _terrainDetailLayerDistances; } }
    }

    /// <summary>
    /// Indexed by Unity quality level, so there must be an entry for every level in use, including
    /// level 3, which platforms other than iPhone and Android get.
    /// </summary>
    [SerializeField]
    private List<Level> _levels;

    /// <summary>
    /// Quality level the current settings were applied for; Update compares it with Unity's current
    /// level.
    /// </summary>
    private int _level;
    private bool _audioDsp;
    private bool _audioAmbient;
    private bool _levelFog;
    private bool _projectedShadow;
    private int _targetFrameRate;
    private int _shaderLod;
    private int _terrainPixelError;
    private int _terrainBaseMapDist;
    private bool _terrainDetail;
    private float[] _terrainDetailLayerDistances;

    public event Action LevelChanged;

    void Awake()
    {
        // Must run before the level is read, so that the first ApplyLevel uses the detected level.
        AutoSetLevel();

        _level = QualitySettings.GetQualityLevel();
        ApplyLevel();
    }

    private void AutoSetLevel()
    {
        const int LowLevel = 0;
        const int MediumLevel = 1;
        const int HighLevel = 2;

        // On iPhone the level configured in the project is kept.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                // The GPU name sets a first guess, and unknown GPUs get the low level; the
                // device-model checks below run afterwards and can override it.
                switch (SystemInfo.graphicsDeviceName)
                {
                    case "Adreno (TM) 320":
                    case "Adreno (TM) 330":
                    case "PowerVR SGX 543":
                    case "PowerVR SGX 540":
                    case "ULP GeForce 2":
                    case "Mali-T760":
                    case "Adreno (TM) 420":
                        // Passing true applies expensive changes, such as anti-aliasing,
                        // immediately.
                        QualitySettings.SetQualityLevel(HighLevel, true);
                        break;
                    case "Mali-400 MP":
                    case "Adreno (TM) 220":
                    case "Adreno (TM) 305":
                    case "ULP GeForce":
                    case "NVIDIA Tegra":
                        QualitySettings.SetQualityLevel(MediumLevel, true);
                        break;
                    default:
                        QualitySettings.SetQualityLevel(LowLevel, true);
                        break;
                }

                // Listed models replace the GPU-based choice; e.g. a model in the low list ends
                // low even when its GPU is in the high list.
                switch (SystemInfo.deviceModel)
                {
                    case "HTC HTC One":
                    case "asus Nexus 7":
                    case "samsung SAMSUNG-SGH-I337":
                    case "motorola DROID RAZR HD":
                        QualitySettings.SetQualityLevel(HighLevel, true);
                        break;
                    case "motorola DROID RAZR":
                    case "samsung SAMSUNG-SGH-I727":
                    case "samsung GT-P3113":
                    case "samsung GT-P5113":
                    case "samsung GT-P7500":
                    case "samsung GT-P5210":
                    case "samsung SM-T210R":
                    case "samsung SM-T310":
                        QualitySettings.SetQualityLevel(LowLevel, true);
                        break;
                }

                // These substring checks come last and only ever raise the level to high,
                // overriding both switches above.
                if (SystemInfo.deviceModel.Contains("SM-G900"))
                    QualitySettings.SetQualityLevel(HighLevel, true);

                if (SystemInfo.deviceModel.Contains("samsung GT-I95"))
                    QualitySettings.SetQualityLevel(HighLevel, true);

                if (SystemInfo.deviceModel.Contains("samsung GT-I93"))
                    QualitySettings.SetQualityLevel(HighLevel, true);

                // Google Nexus 5X
                if (SystemInfo.deviceModel.Contains("Nexus 5X") || SystemInfo.deviceModel.Contains("Bullhead") || SystemInfo.deviceModel.Contains("H790") || SystemInfo.deviceModel.Contains("H791"))
                    QualitySettings.SetQualityLevel(HighLevel, true);

                // Huawei Nexus 6P
                if (SystemInfo.deviceModel.Contains("Nexus 6P") || SystemInfo.deviceModel.Contains("Angler") || SystemInfo.deviceModel.Contains("H1511") || SystemInfo.deviceModel.Contains("H1512"))
                    QualitySettings.SetQualityLevel(HighLevel, true);
                break;
            default:
                // All other platforms use level 3.
                QualitySettings.SetQualityLevel(3, true);
                break;
        }
    }

    void Update()
    {
        // Polling catches level changes made anywhere, not only changes made through this
        // component.
        int qualityLevel = QualitySettings.GetQualityLevel();
        if (_level != qualityLevel)
        {
            _level = qualityLevel;
            ApplyLevel();

            // Subscribers are notified after the new settings are applied, so they read the
            // updated values.
            if (LevelChanged != null)
                LevelChanged();
        }
    }

    private void ApplyLevel()
    {
        // Assigning through the properties lets the fog, frame-rate and shader LOD setters update
        // engine state.
        AudioDsp = CurrentLevel.AudioDsp;
        AudioAmbient = CurrentLevel.AudioAmbient;
        LevelFog = CurrentLevel.LevelFog;
        ProjectedShadow = CurrentLevel.ProjectedShadow;
        TargetFrameRate = CurrentLevel.TargetFrameRate;
        ShaderLod = CurrentLevel.ShaderLod;
        TerrainPixelError = CurrentLevel.TerrainPixelError;
        TerrainBaseMapDist = CurrentLevel.TerrainBaseMapDist;
        TerrainDetailLayerDistances = CurrentLevel.TerrainDetailLayerDistances;
        TerrainDetail = CurrentLevel.TerrainDetail;

        // The log uses the Unity quality-level name at the same index.
        Debug.Log("Quality applied: " + QualitySettings.names[_level]);
    }

    private Level CurrentLevel
    {
        // Throws if _levels has fewer entries than the current quality level index requires.
        get { return _levels[_level]; }
    }

    public bool AudioDsp
    {
        get { return _audioDsp; }
        set { _audioDsp = value; }
    }

    public bool AudioAmbient
    {
        get { return _audioAmbient; }
        set { _audioAmbient = value; }
    }

    public bool LevelFog
    {
        get { return _levelFog; }
        set 
        { 
            _levelFog = value;
            // Turns scene fog on or off together with the stored value.
            RenderSettings.fog = _levelFog;
        }
    }

    public bool ProjectedShadow
    {
        get { return _projectedShadow; }
        set { _projectedShadow = value; }
    }

    public int TargetFrameRate
    {
        get { return _targetFrameRate; }
        set
        {
            _targetFrameRate = value;
            // Unity's frame-rate target follows this value.
            Application.targetFrameRate = _targetFrameRate;
        }
    }

    public int ShaderLod
    {
        get { return _shaderLod; }
        set
        {
            _shaderLod = value;
            // Shaders and subshaders above this LOD are skipped globally.
            Shader.globalMaximumLOD = _shaderLod;
        }
    }

    public int TerrainPixelError
    {
        get { return _terrainPixelError; }
        set { _terrainPixelError = value; }
    }

    public int TerrainBaseMapDist
    {
        get { return _terrainBaseMapDist; }
        set { _terrainBaseMapDist = value; }
    }

    public float[] TerrainDetailLayerDistances
    {
        get { return _terrainDetailLayerDistances; }
        set { _terrainDetailLayerDistances = value; }
    }

    public bool TerrainDetail
    {
        get { return _terrainDetail; }
        set { _terrainDetail = value; }
    }
}
