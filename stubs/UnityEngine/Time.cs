// Stand-in for the Unity engine: Time, Input (values set by the host) and Screen.
// Written for this project from how the game's scripts call it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float _deltaTime;
		internal static bool inFixedStep;
		internal static float levelStart;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			_deltaTime = dt * timeScale;
			time += _deltaTime;
		}

		internal static void Reset()
		{
			time = unscaledTime = realtimeSinceStartup = unscaledDeltaTime = _deltaTime = levelStart = 0;
			frameCount = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Input
	{
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

		/// Set by the host: what the keyboard axes or the device tilt would give.
		public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		public static float GetAxis(string axisName)
		{
			float v;
			return _axes.TryGetValue(axisName, out v) ? v : 0;
		}

		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);

		public static void ResetInputAxes()
		{
			_axes.Clear();
			_keys.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}
}
