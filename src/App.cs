using UnityEngine;

/// The game's static facade: the one App object, made by the first scene and kept across scenes.
public class App : Framework.AppBase<App>
{
	protected override void Awake()
	{
		base.Awake();
		if (Instance != this) return;
		Debug.Log("App started, build " + BuildInfo.AppVersion + " (" + BuildInfo.BuildNumber + ")");
	}
}
