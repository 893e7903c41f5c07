/*
 * Base class for every test class. The constructor resets the engine, seeds Unity's random draws
 * with 7 and points the data folder at a new temporary directory named by a dashless GUID. Dispose
 * resets the engine again and deletes that folder. The assembly attribute turns off xUnit's
 * parallel runs, because the engine and app state are static and shared between tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts from a fresh engine, the same random draws and an empty data folder of its own.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		Application.dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// The folder is checked first, since a test may never write to it; the delete is
		// recursive.
		if (Directory.Exists(Application.dataFolder)) Directory.Delete(Application.dataFolder, true);
	}

	protected static void Frames(int n)
	{
		// Each step is one frame of Engine.FrameTime, while Engine.Run takes a span in seconds.
		for (int i = 0; i < n; i++) Engine.Step(Engine.FrameTime);
	}

	/// A new object with one component whose serialized fields the set-up action fills before Awake.
	protected static T Make<T>(Action<T> setUp = null, GameObject parent = null) where T : Component
	{
		return Engine.Batch(() =>
		{
			var go = new GameObject(typeof(T).Name);
			// With worldPositionStays false, the new object keeps its local transform under the
			// parent.
			if (parent != null) go.transform.SetParent(parent.transform, false);
			T c = go.AddComponent<T>();
			setUp?.Invoke(c);
			return c;
		});
	}

	protected static void Set(object target, string field, object value)
	{
		// The search walks from the runtime type up through its base types with DeclaredOnly, so
		// private fields declared on a base class are found too. The most derived match wins, and
		// a name found on no type throws ArgumentException naming the field.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException(field);
	}

	protected static T Get<T>(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			// Uses the same lookup as Set. The cast must match the stored type exactly; a boxed
			// float, for example, cannot be read as a double.
			if (f != null) return (T)f.GetValue(target);
		}
		throw new ArgumentException(field);
	}
}
