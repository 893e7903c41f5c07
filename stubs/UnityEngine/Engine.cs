// Stand-in for the Unity engine: the player loop. It keeps the live objects, calls the scripts' messages by
// name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, ...), runs
// coroutines and Invoke, destroys at frame end and loads scenes through builders that the host registers.
// Written for this project; the host (example/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> _live = new List<GameObject>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> _destroyLater = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		static int _batch;
		static string _pendingScene;
		static float _fixedAccumulator;

		/// Exceptions the scripts threw; the engine logs them and goes on, as Unity does.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// Game time one frame of the host lasts.
		public static float FrameTime = 1f / 30f;

		internal static bool BuildingAsset { get; private set; }

		public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

		/// Builds a prefab: a GameObject that is no part of any scene and runs no script until instantiated.
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			bool was = BuildingAsset;
			BuildingAsset = true;
			try
			{
				var go = new GameObject(name);
				build(go);
				return go;
			}
			finally
			{
				BuildingAsset = was;
			}
		}

		/// Runs the build with Awake and OnEnable held back, then calls them on every new active script,
		/// in creation order, as a scene load does once all its objects exist.
		public static T Batch<T>(Func<T> build)
		{
			_batch++;
			try
			{
				return build();
			}
			finally
			{
				if (--_batch == 0) Flush();
			}
		}

		public static void Batch(Action build) { Batch<object>(() => { build(); return null; }); }

		/// Loads a scene now (the host's first scene); during play Application.LoadLevel loads at frame end.
		public static void LoadScene(string name)
		{
			_pendingScene = null;
			foreach (GameObject go in _live.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.isAsset).ToList())
				DestroyNow(go);
			Application.loadedLevelName = name;
			Action build;
			if (!_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Time.levelStart = Time.time;
			Batch(build);
		}

		internal static void RequestScene(string name) { _pendingScene = name; }

		/// Runs frames for that much game time (at least one frame).
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !Application.quitRequested; i++) Step(FrameTime);
		}

		/// Destroys every object, forgets the queues, the loaded assets and unsaved PlayerPrefs: a fresh start,
		/// as a new run of the program would have.
		public static void Reset()
		{
			foreach (GameObject go in _live.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			_live.Clear();
			_destroyQueue.Clear();
			_destroyLater.Clear();
			_pendingScene = null;
			_fixedAccumulator = 0;
			Exceptions.Clear();
			Time.Reset();
			Application.Reset();
			Input.ResetInputAxes();
			Resources.Clear();
			PlayerPrefs.Reload();
			Physics.Reset();
			AudioListener.pause = false;
			AudioListener.volume = 1;
		}

		/// One frame of the player loop.
		public static void Step(float dt)
		{
			Time.BeginFrame(dt);
			RunStarts();
			_fixedAccumulator += dt * Time.timeScale;
			while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				ForEachScript(b => Send(b, "FixedUpdate"));
				Physics.Simulate(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			ForEachScript(b => Send(b, "Update"));
			ForEachScript(b => b.RunInvokes());
			RunCoroutines();
			ForEachScript(b => Send(b, "LateUpdate"));
			ForEachScript(b => Send(b, "OnGUI"));
			EndFrame();
		}

		static void EndFrame()
		{
			for (int i = 0; i < _destroyLater.Count; i++)
				if (_destroyLater[i].Value <= Time.time)
				{
					Object.Destroy(_destroyLater[i].Key);
					_destroyLater.RemoveAt(i--);
				}
			while (_destroyQueue.Count > 0)
			{
				Object o = _destroyQueue[0];
				_destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (_pendingScene != null) LoadScene(_pendingScene);
		}

		static void RunStarts()
		{
			for (int round = 0; round < 10; round++)
			{
				var pending = Scripts().Where(b => !b.started && b.awoken).ToList();
				if (pending.Count == 0) return;
				foreach (MonoBehaviour b in pending)
				{
					if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		static IEnumerable<MonoBehaviour> Scripts()
		{
			foreach (GameObject go in _live.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour b && b.enabled && !b.destroyed) yield return b;
			}
		}

		static void ForEachScript(Action<MonoBehaviour> action)
		{
			foreach (MonoBehaviour b in Scripts().ToList())
				if (!b.destroyed && b.started && b.isActiveAndEnabled) action(b);
		}

		static void RunCoroutines()
		{
			foreach (GameObject go in _live.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour b && !b.destroyed)
						foreach (Coroutine co in b.coroutines.ToList())
							if (!co.done && co.Ready()) co.Step();
			}
		}

		internal static void Register(GameObject go) { if (!go.isAsset) _live.Add(go); }

		public static IEnumerable<GameObject> LiveObjects() { return _live.Where(g => !g.destroyed).ToList(); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy);
			return LiveObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled));
		}

		internal static void ComponentAdded(Component c)
		{
			if (_batch == 0 && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Awaken(c);
		}

		/// A scene's objects get their parts before any of them wakes, active or not, as a scene file's
		/// wiring would have been there.
		static void Flush()
		{
			foreach (GameObject go in _live.ToList())
				foreach (Component c in go.components.ToList())
					if (!c.awoken && !c.destroyed) AutoFill(c);
			foreach (GameObject go in _live.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList())
						if (!c.awoken && !c.destroyed && go.activeInHierarchy) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (!(c is MonoBehaviour)) return;
			AutoFill(c);
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
		}

		/// Fills a game script's still-null serialized fields of NGUI part types, and GameObject groups
		/// (not prefabs), with new blank children named after the field: the wiring the scene file held.
		static void AutoFill(Component c)
		{
			if (c.autoFilled || c.GetType().Assembly == typeof(Engine).Assembly) return;
			c.autoFilled = true;
			foreach (FieldInfo f in Object.InstanceFields(c.GetType()))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
				Type t = f.FieldType;
				bool part = typeof(Component).IsAssignableFrom(t) && t.IsDefined(typeof(StandInAutoFillAttribute), true);
				bool group = t == typeof(GameObject) && f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0;
				if (!(part || group) || f.GetValue(c) as Object) continue;
				if (t.IsAbstract) t = t.Assembly.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.Name).First();
				var child = new GameObject(f.Name.TrimStart('_'));
				child.transform.SetParent(c.transform, false);
				f.SetValue(c, part ? (object)child.AddComponent(t) : child);
			}
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.isAsset) return;
			if (active)
			{
				foreach (GameObject g in go.Descendants(false).ToList())
					foreach (Component c in g.components.ToList())
					{
						if (!c.awoken) { if (_batch == 0) Awaken(c); }
						else if (c is MonoBehaviour b && b.enabled && !c.destroyed) Send(c, "OnEnable");
					}
				return;
			}
			foreach (GameObject g in go.Descendants(true).Where(d => WasActiveUnder(d, go)).ToList())
				foreach (Component c in g.components.ToList())
					if (c is MonoBehaviour b && b.awoken && !c.destroyed)
					{
						b.StopAllCoroutines();
						if (b.enabled) Send(c, "OnDisable");
					}
		}

		static bool WasActiveUnder(GameObject d, GameObject top)
		{
			for (Transform t = d.transform; t != null && t.gameObject != top; t = t.parent)
				if (!t.gameObject.activeSelfFlag) return false;
			return true;
		}

		internal static void QueueDestroy(Object o) { _destroyQueue.Add(o); }

		internal static void DestroyLater(Object o, float t) { _destroyLater.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				var all = go.Descendants(true).ToList();
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToList())
						if (c is MonoBehaviour b && b.awoken && b.enabled && g.activeInHierarchy) Send(b, "OnDisable");
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToList())
					{
						if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
						if (c is MonoBehaviour m) m.StopAllCoroutines();
					}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
					_live.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			if (o is Component comp && !(comp is Transform))
			{
				if (comp is MonoBehaviour b && b.awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
					Send(b, "OnDestroy");
					b.StopAllCoroutines();
				}
				comp.gameObject.components.Remove(comp);
			}
			if (!(o is Transform)) o.destroyed = true;
		}

		/// Calls a message with no arguments on one object, whatever its access level; an IEnumerator that
		/// it returns runs as a coroutine. False when the object has no such method.
		public static bool Send(object target, string method)
		{
			MethodInfo m = Find(target.GetType(), method, 0);
			if (m == null) return false;
			object result = Invoke(target, m, null);
			if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			return true;
		}

		/// SendMessage's call: a method with one parameter gets the value, one without drops it.
		internal static bool SendArgument(object target, string method, object value)
		{
			MethodInfo m = Find(target.GetType(), method, 1) ?? Find(target.GetType(), method, 0);
			if (m == null) return false;
			object result = Invoke(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			return true;
		}

		/// Sends a message with an argument to every live script (OnApplicationPause, OnApplicationQuit).
		public static void SendAll(string method, object value = null)
		{
			foreach (MonoBehaviour b in Scripts().ToList()) SendArgument(b, method, value);
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static MethodInfo Find(Type type, string name, int parameterCount)
		{
			MethodInfo found;
			if (_methods.TryGetValue((type, name + "/" + parameterCount), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
			_methods[(type, name + "/" + parameterCount)] = found;
			return found;
		}
	}
}
