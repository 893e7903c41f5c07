// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages),
// and the yield instructions. Written for this project from how the game's scripts call it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each component forwards its name, tag, lookups and messages to the GameObject that Attach
	/// gave it. MonoBehaviour keeps its own coroutines and timed Invoke entries, and the engine
	/// loop steps them each frame.
	/// </summary>
	public class Component : Object
	{
		GameObject _gameObject;
		internal bool awoken;
		internal bool autoFilled;

		internal void Attach(GameObject go)
		{
			_gameObject = go;
			go.components.Add(this);
		}

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, options); }

		// Unity 4 shortcuts.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }

		public void CancelInvoke() { invokes.Clear(); }

		internal void RunInvokes()
		{
			for (int i = 0; i < invokes.Count; i++)
			{
				if (invokes[i].Value > Time.time) continue;
				string method = invokes[i].Key;
				invokes.RemoveAt(i--);
				// A due Invoke whose name matches no method is dropped silently here, since Send
				// just returns false, unlike Unity, which logs an error.
				Engine.Send(this, method);
				if (destroyed) return;
			}
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// A running coroutine: it steps its enumerator and waits on what it yields.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		object _wait;
		float _resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		/// True when what it waits on is over.
		internal bool Ready()
		{
			if (_wait is WaitForSeconds) return Time.time >= _resumeAt;
			if (_wait is Coroutine c) return c.done;
			if (_wait is WWW www) return www.WaitDone();
			return true;
		}

		internal void Step()
		{
			if (done) return;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Stop();
				return;
			}
			_wait = routine.Current;
			if (_wait is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
			if (_wait is IEnumerator nested) _wait = owner.StartCoroutine(nested);
		}
	}
}
