/*
 * Drives whole free-flight levels through the real app start. Fly starts the host, marks the
 * airplane ready in PlayerPrefs, selects it with region 0's free-flight mission, plays it and runs
 * 5 seconds. LandAt can force a spot's mission type through the private SetMissionType and then
 * lands there with FlightShortcut. Accept taps a numbered accept button and returns whatever
 * objective the FreeFlightController then holds. Dispose fails a test if the engine recorded any
 * exception during it.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// Free flight: the objectives window at a spot, passengers, rescue, drop, coin spots, level-up, the glider.
public class FreeFlightTests : GameTest
{
	public override void Dispose()
	{
		// The messages are copied before base.Dispose resets the engine. They are asserted only
		// afterwards, so the data folder is still deleted when the assert fails.
		var errors = Engine.Exceptions.Select(e => e.Message + e.StackTrace).ToList();
		base.Dispose();
		Assert.Empty(errors);
	}

	static AirplaneData Plane(string name) { return Resources.Load<AirplaneData>("Airplanes/" + name); }

	/// <summary>
	/// Returns the first live component of that type, or null when there is none.
	/// </summary>
	static T Active<T>() where T : Component { return Object.FindObjectOfType<T>(); }

	/// Free flight of the first region with that airplane, past the overview.
	static void Fly(string airplane)
	{
		Host.Start();
		// The same ready flag is set in Equip for airplanes picked later.
		PlayerPrefs.SetInt("Bundles.Ready." + Plane(airplane).UniqueId, 1);
		App.User.SelectedAirplane = Plane(airplane);
		App.User.Regions.SelectedLevel = App.User.Regions[0].FreeFlightMission;
		App.PlayLevel(App.User.Regions.SelectedLevel);
		Engine.Run(5);
	}

	/// The spot offers that mission type; the airplane is put at rest on its runway and its physics lands it.
	static void LandAt(string spot, MissionSpot.MissionType type = MissionSpot.MissionType.None)
	{
		MissionSpot s = GameObject.Find(spot).GetComponent<MissionSpot>();
		// None leaves the spot's own mission type in place.
		if (type != MissionSpot.MissionType.None)
			typeof(MissionSpot).GetMethod("SetMissionType", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s, new object[] { type });
		Active<FlightShortcut>().LandAt(spot);
		Engine.Run(1);
	}

	static string[] Labels(string name)
	{
		// The texts of every label with exactly that object name. Their order is whatever
		// FindObjectsOfType gives, so callers sort before comparing.
		return Object.FindObjectsOfType<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
	}

	static FreeFlightObjective Accept(int n)
	{
		Host.Tap("Accept" + n);
		// Returns null when the accept is refused, as with too few seats.
		return Active<FreeFlightController>().GetObjective();
	}

	[Fact]
	public void LandingAtASpotOpensTheWindowWithThreeObjectivesTheirRewardsAndDistances()
	{
		Fly("Jet");
		LandAt("SpotFarm", MissionSpot.MissionType.Rescue);
		// The offers are keyed by description, so two equal descriptions would make ToDictionary
		// throw. Each value is the reward text and the number of active distance markers, for
		// example "291/2".
		var items = Object.FindObjectsOfType<FreeFlightMissionButton>().ToDictionary(
			b => Get<UILabel>(b, "_descriptionLabel").text,
			b => Get<UILabel>(b, "_rewardLabel").text + "/" + Get<GameObject[]>(b, "_distanceRangesObjects").Count(o => o.activeSelf));
		// These exact values hold because GameTest seeds the random draws with 7 before every
		// test.
		Assert.Equal("291/2", items["Hikers are stranded on the mountain."]);
		Assert.Equal("667/3", items["A boat is adrift near the coast."]);
		Assert.Equal("696/3", items["Campers are cut off by a flood."]);
	}

	[Fact]
	public void PassengersBoardAtTheSpotAndLandingAtTheDestinationPaysCoinsAndXp()
	{
		Fly("Jet");
		LandAt("SpotAirport", MissionSpot.MissionType.Passenger);
		var objective = (PassengersObjective)Accept(1);
		// All passengers board on accepting, so the number on board already equals the total.
		Assert.Equal(objective.ProgressTotal, objective.GetPassengersOnBoard());
		Assert.Equal(objective.ProgressTotal.ToString(), Labels("passengerFluxLabel")[0]);
		// Throttle goes to full through the HUD's own call, the same path a player's input takes.
		Host.Call("HudScreen.SetThrottle", new[] { "1" });
		Engine.Run(5);
		Assert.True(Active<Airplane>().rigidbody.velocity.magnitude > 10);
		int coins = App.User.SoftCurrency, xp = App.User.XP;
		LandAt(objective._to.name);
		Assert.Equal(coins + objective.GetReward(), App.User.SoftCurrency);
		// The XP gain is a fixed 50, while the coins follow the objective's own reward.
		Assert.Equal(xp + 50, App.User.XP);
		Assert.Equal(objective.ProgressTotal, objective.ProgressPartial);
		Assert.False(Active<FreeFlightController>().IsObjectiveActive());
	}

	/// In the airplane select scene: that airplane owned and ready, picked and equipped, which plays the level.
	static void Equip(string airplane)
	{
		// Must be called from the airplane select scene. Tapping the airplane and then EquipButton
		// is what plays the level again.
		Assert.Equal(App.AirplaneSelectScene, Application.loadedLevelName);
		App.User.Inventory.Add(Plane(airplane));
		PlayerPrefs.SetInt("Bundles.Ready." + Plane(airplane).UniqueId, 1);
		Host.Tap(airplane);
		Host.Tap("EquipButton");
		Frames(3);
	}

	[Fact]
	public void TooFewSeatsAsksToSwitchAndTheOfferedListComesBackWithTheOtherAirplane()
	{
		Fly("Starter");
		LandAt("SpotAirport", MissionSpot.MissionType.Passenger);
		string[] offered = Labels("descriptionLabel").OrderBy(t => t).ToArray();
		// The Starter has too few seats, so the accept returns no objective and a switch prompt
		// appears instead.
		Assert.Null(Accept(1));
		Assert.Contains("This mission needs an airplane with more seats", Host.Screen());
		Host.Tap("ButtonRight");
		Frames(2);
		// Agreeing keeps the three offers in App.SavedObjectives while the player picks another
		// airplane.
		Assert.Equal(3, App.SavedObjectives.Count);
		Equip("Jet");
		Assert.Equal("Jet", Get<UILabel>(Active<FreeFlightMissionScreen>(), "_planeName").text);
		// The new airplane sees the same offers, sorted to ignore their order, and the saved list
		// is used up.
		Assert.Equal(offered, Labels("descriptionLabel").OrderBy(t => t).ToArray());
		Assert.Null(App.SavedObjectives);
		// The new airplane starts within 1 of the airport spot's spawn point.
		Assert.True(Vector3.Distance(GameObject.Find("SpotAirport/SpawnPoint").transform.position, Active<Airplane>().Position) < 1);
		Assert.True(Accept(1) is PassengersObjective);
	}

	[Fact]
	public void TheHangarButtonKeepsTheOfferedDropsForTheNextAirplane()
	{
		Fly("Starter");
		LandAt("SpotIsland", MissionSpot.MissionType.Drop);
		// Reward texts are compared along with the descriptions, so an offer kept with a changed
		// reward would fail.
		string[] offered = Labels("descriptionLabel").Concat(Labels("rewardLabel")).OrderBy(t => t).ToArray();
		Host.Tap("HangarButton");
		Frames(2);
		Equip("Cub");
		Assert.Equal(offered, Labels("descriptionLabel").Concat(Labels("rewardLabel")).OrderBy(t => t).ToArray());
		Assert.True(Accept(1) is DropObjective);
	}

	[Fact]
	public void FlyingIntoTheRescueAreaCompletesItAndXpPastALevelShowsTheLevelUpPopup()
	{
		Fly("Jet");
		// At 990 XP, the 50 from one completed objective brings the total to 1040, crossing a
		// level boundary.
		App.User.XP = 990;
		LandAt("SpotVillage", MissionSpot.MissionType.Rescue);
		var objective = (RescueObjective)Accept(1);
		int coins = App.User.SoftCurrency;
		Active<FlightShortcut>().FlyToObjective();
		Engine.Run(6);
		Assert.Equal(coins + objective.GetReward(), App.User.SoftCurrency);
		Assert.Equal(1040, App.User.XP);
		Assert.NotNull(Active<LevelUpPopup>());
		// A game-time delta of zero shows the game is halted while the popup is open.
		Assert.Equal(0, GameTime.DeltaTime);
		Host.Tap("LevelUpCloseButton");
		Assert.Contains("[HudScreen]", Host.Screen());
	}

	[Fact]
	public void InsideTheDropAreaTheDropButtonDropsTheCrateAndCompletesIt()
	{
		Fly("Jet");
		LandAt("SpotIsland", MissionSpot.MissionType.Drop);
		// The second offer is taken; the spot was forced to Drop, so it is a DropObjective.
		var objective = (DropObjective)Accept(2);
		GameObject button = Get<UIButton>(Active<HudScreen>(), "_dropButton").gameObject;
		// The drop button stays hidden until the airplane is inside the drop area.
		Assert.False(button.activeSelf);
		int coins = App.User.SoftCurrency;
		Active<FlightShortcut>().FlyToObjective();
		Engine.Run(4);
		Assert.True(button.activeSelf);
		Host.Tap("DropButton");
		Frames(2);
		Assert.NotNull(Active<DropObject>());
		Assert.Equal(coins + objective.GetReward(), App.User.SoftCurrency);
		Assert.False(button.activeSelf);
	}

	[Fact]
	public void ACoinSpotPaysTheFlightTimeAndTheGliderFliesAgainFromItsStart()
	{
		Fly("Glider");
		// The glider flies for 10 seconds before landing, so the flight time must exceed 10.
		Engine.Run(10);
		int coins = App.User.SoftCurrency;
		LandAt("SpotFarm", MissionSpot.MissionType.Coin);
		Assert.True(App.User.TotalFlightTime > 10);
		// The coin spot pays the rounded flight time; for example, 12.4 seconds pays 12 coins.
		Assert.Equal(Mathf.RoundToInt(App.User.TotalFlightTime), App.User.SoftCurrency - coins);
		Host.Tap("GliderFlyAgainButton");
		Frames(1);
		Airplane glider = Active<Airplane>();
		Assert.Equal(Airplane.State.Flying, glider.GetCurrentState());
		// One frame after Fly Again, the glider is flying again within 5 of (0, 400, -2000).
		Assert.True(Vector3.Distance(new Vector3(0, 400, -2000), glider.Position) < 5);
	}
}
