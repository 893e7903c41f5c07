using UnityEngine;

namespace Framework
{
	/// One instance of T, the one in the scene: a second copy destroys itself. IsValid is false before the
	/// instance wakes and once it is torn down (application quit or its object destroyed).
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		static T _instance;
		static bool _quitting;

		public static T Instance { get { return _instance; } }

		public static bool IsValid { get { return !_quitting && _instance != null; } }

		protected virtual void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(gameObject);
				return;
			}
			_instance = (T)this;
			_quitting = false;
		}

		protected virtual void OnApplicationQuit()
		{
			_quitting = true;
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this) _instance = null;
		}
	}

	/// A singleton that creates its own object, kept across scenes, the first time it is asked for.
	public abstract class AutoCreateSingleton<T> : Singleton<T> where T : AutoCreateSingleton<T>
	{
		public new static T Instance
		{
			get
			{
				if (Singleton<T>.Instance == null)
				{
					var go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					go.AddComponent<T>();
				}
				return Singleton<T>.Instance;
			}
		}
	}
}
