using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	/// Makes and removes scene objects: plainly, or through a pool that keeps them for reuse.
	public interface IUnityObjectManager
	{
		Object Instantiate(Object original, Vector3 position, Quaternion rotation);
		void Destroy(GameObject instance);
	}

	public class UnityObjectManager : IUnityObjectManager
	{
		public static readonly IUnityObjectManager Default = new UnityObjectManager();

		public Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Object.Instantiate(original, position, rotation);
		}

		public void Destroy(GameObject instance)
		{
			Object.Destroy(instance);
		}
	}

	/// Keeps destroyed copies inactive and hands them out again for the same original. A copy's
	/// IPoolable components are told their pool when made and reset when they return to it.
	public class GameObjectPool : IUnityObjectManager
	{
		public interface IPoolable
		{
			void PoolReset(GameObject original);
			GameObjectPool Pool { set; }
		}

		readonly Dictionary<Object, Stack<GameObject>> _free = new Dictionary<Object, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<GameObject, Object> _originals = new Dictionary<GameObject, Object>(ReferenceEqualityComparer.Instance);
		readonly Transform _parent;

		public GameObjectPool(Transform parent = null)
		{
			_parent = parent;
		}

		public Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Stack<GameObject> free;
			while (_free.TryGetValue(original, out free) && free.Count > 0)
			{
				GameObject pooled = free.Pop();
				if (pooled == null)
				{
					_originals.Remove(pooled);
					continue;
				}
				pooled.transform.parent = null;
				pooled.transform.position = position;
				pooled.transform.rotation = rotation;
				pooled.SetActive(true);
				return pooled;
			}
			var copy = (GameObject)Object.Instantiate(original, position, rotation);
			_originals[copy] = original;
			foreach (IPoolable poolable in copy.GetComponentsInChildren<IPoolable>(true))
			{
				poolable.Pool = this;
			}
			return copy;
		}

		public void Destroy(GameObject instance)
		{
			Object original;
			if (!_originals.TryGetValue(instance, out original))
			{
				Object.Destroy(instance);
				return;
			}
			foreach (IPoolable poolable in instance.GetComponentsInChildren<IPoolable>(true))
			{
				poolable.PoolReset(original as GameObject);
			}
			instance.SetActive(false);
			instance.transform.parent = _parent;
			Stack<GameObject> free;
			if (!_free.TryGetValue(original, out free))
			{
				_free[original] = free = new Stack<GameObject>();
			}
			free.Push(instance);
		}
	}

	/// The pool of the scene loaded now: made on first use, gone with the scene and what it kept.
	public class SceneGameObjectPool : MonoBehaviour
	{
		static SceneGameObjectPool _current;
		GameObjectPool _pool;

		public static GameObjectPool Pool
		{
			get
			{
				if (_current == null)
				{
					_current = new GameObject("SceneGameObjectPool").AddComponent<SceneGameObjectPool>();
					_current._pool = new GameObjectPool(_current.transform);
				}
				return _current._pool;
			}
		}
	}
}
