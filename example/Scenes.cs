// The host's part: the scenes and prefabs that the engine's scene files held, built in code as blank
// placeholders (objects with the game's components and the wiring a blank default can't give; no art).
using UnityEngine;

public static class Scenes
{
	public const string First = "Init";

	public static void Register()
	{
		Engine.RegisterScene(First, BuildInit);
	}

	/// The first scene: the App object, which lives on across scenes.
	static void BuildInit()
	{
		var app = new GameObject("App");
		app.AddComponent<App>();
	}
}
