/*
 * Checks that starting the host creates App, which loads the home scene after one frame and stays
 * the same instance.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheFirstSceneMakesAppWhichGoesHomeAndStaysAcrossScenes()
	{
		Host.Start();
		Assert.True(App.IsValid);
		App app = App.Instance;
		Frames(1);
		Assert.Equal(App.HomeScene, Application.loadedLevelName);
		Assert.True(app == App.Instance && app);
		Assert.NotNull(Object.FindObjectOfType<HomeUIController>());
	}
}
