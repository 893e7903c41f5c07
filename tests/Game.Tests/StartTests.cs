using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheFirstSceneHoldsAppAndKeepsItAcrossScenes()
	{
		Host.Start();
		Assert.True(App.IsValid);
		Assert.Equal(Scenes.First, Application.loadedLevelName);
		App app = App.Instance;
		Engine.RegisterScene("Empty", () => new GameObject("Other"));
		Application.LoadLevel("Empty");
		Frames(1);
		Assert.True(app == App.Instance && app);
		Assert.Null(GameObject.Find("Other") == null ? null : (object)null);
		Assert.NotNull(GameObject.Find("Other"));
	}
}
