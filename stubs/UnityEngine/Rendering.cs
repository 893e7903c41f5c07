// Stand-in for the Unity engine: cameras, renderers, materials, textures, particles, animation and
// audio components, quality and device settings, GUI and Gizmos. Nothing is drawn or played: each keeps the
// state the scripts set and read. Written for this project from how the game's scripts call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// A Camera component that is disabled still counts here, while Unity's main is the
				// first enabled camera tagged MainCamera.
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null);
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}

		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float[] layerCullDistances { get; set; } = new float[32];
		public bool layerCullSpherical { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Setting aspect is ignored here and it always follows the screen size, while in Unity a
		/// set aspect holds until ResetAspect.
		/// </summary>
		public float aspect { get { return pixelWidth / (float)pixelHeight; } set { } }
		/// <summary>
		/// Both pixel sizes are the whole screen whatever rect holds, while Unity gives the size of
		/// the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// A plain perspective (or orthographic) projection onto the screen; z is the distance along the view.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			if (Mathf.Approximately(halfHeight, 0)) halfHeight = 0.0001f;
			float x = local.x / (halfHeight * aspect);
			float y = local.y / halfHeight;
			return new Vector3((x + 1) * 0.5f * pixelWidth, (y + 1) * 0.5f * pixelHeight, local.z);
		}
	}

	public class Renderer : Component
	{
		Material _material;

		public Material material
		{
			get { return _material ?? (_material = new Material((Shader)null)); }
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object> { { "_Color", Color.white } };

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		/// <summary>
		/// True only for _Color and names passed to SetColor, and the shader is never consulted,
		/// while Unity answers from the shader's properties.
		/// </summary>
		public bool HasProperty(string name) { return _properties.ContainsKey(name); }
		public Color GetColor(string name) { object v; return _properties.TryGetValue(name, out v) && v is Color c ? c : Color.white; }
		public void SetColor(string name, Color value) { _properties[name] = value; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// Keeps the bytes it was given: LoadImage reads a PNG's size from its header, EncodeToPNG gives them back.
	public class Texture2D : Texture
	{
		byte[] _png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public bool LoadImage(byte[] data)
		{
			// Only PNG data loads here, while Unity's LoadImage also takes JPG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			_png = data;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		/// <summary>
		/// Gives back the bytes LoadImage kept, or null before any successful load, while Unity
		/// encodes the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return _png; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool enableEmission { get; set; } = true;

		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; if (withChildren) foreach (var p in Children()) p.isPlaying = true; }
		public void Stop(bool withChildren) { isPlaying = false; if (withChildren) foreach (var p in Children()) p.isPlaying = false; }
		public void Clear(bool withChildren) { }

		IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	/// Plays clips in name only: the playing state's time moves with game time at its speed; past either end
	/// a clip stops and rewinds, unless its wrap mode loops or clamps forever.
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		AnimationState _playing;
		float _advancedAt;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// Any name yields a state, made on first use, while Unity gives null for an animation it
		/// does not have.
		/// </summary>
		public AnimationState this[string name] { get { Advance(); return State(name); } }

		AnimationState State(string name)
		{
			AnimationState s;
			if (!_states.TryGetValue(name, out s))
			{
				AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				_states[name] = s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode };
			}
			return s;
		}

		public void AddClip(AnimationClip c, string name)
		{
			AnimationState s = State(name);
			s.clip = c;
			s.wrapMode = c.wrapMode;
		}

		public bool isPlaying { get { Advance(); return _playing != null; } }

		public bool IsPlaying(string name) { return isPlaying && _playing.name == name; }

		/// <summary>
		/// Any name plays and true is returned, while Unity returns false when there is no such
		/// animation.
		/// </summary>
		public bool Play(string name)
		{
			Advance();
			if (_playing != null && _playing.name != name) Stop();
			_playing = State(name);
			_playing.enabled = true;
			_advancedAt = Time.time;
			return true;
		}

		public void Stop()
		{
			if (_playing == null) return;
			_playing.time = 0;
			_playing.enabled = false;
			_playing = null;
		}

		public void Stop(string name) { if (_playing != null && _playing.name == name) Stop(); }
		public IEnumerator GetEnumerator() { return _states.Values.ToList().GetEnumerator(); }

		void Advance()
		{
			if (_playing == null) return;
			_playing.time += (Time.time - _advancedAt) * _playing.speed;
			_advancedAt = Time.time;
			WrapMode mode = _playing.wrapMode != WrapMode.Default ? _playing.wrapMode : wrapMode;
			bool past = _playing.time > _playing.length || _playing.time < 0;
			// A PingPong clip keeps playing with its time running on past its length instead of
			// turning back as in Unity.
			if (mode == WrapMode.Loop && _playing.length > 0) _playing.time = Mathf.Repeat(_playing.time, _playing.length);
			else if (past && mode != WrapMode.ClampForever && mode != WrapMode.PingPong) Stop();
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	/// Plays in name only: isPlaying stays true for a looping clip until Stop, else for the clip's length.
	public class AudioSource : Behaviour
	{
		float _endsAt;
		bool _playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool isPlaying { get { return _playing && (loop || Time.time < _endsAt) && !(AudioListener.pause && !ignoreListenerPause); } }

		public void Play()
		{
			_playing = true;
			_endsAt = Time.time + (clip != null ? clip.length : 0);
		}

		public void Stop() { _playing = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public static class QualitySettings
	{
		public static string[] names { get; set; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;

		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { _level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values that can also be set here, while in Unity these are read-only and describe
		/// the real device.
		/// </summary>
		public static string deviceModel { get; set; } = "Stand-in Device";
		public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
	}

	public class GUISkin : Object
	{
		public GUIStyle textArea = new GUIStyle();
	}

	public class GUIStyle { }

	/// Immediate-mode GUI: records nothing, draws nothing, returns what it was given.
	public static class GUI
	{
		public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Gizmos draw nothing here, while Unity draws them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
