/*
 * Drives the mission levels end to end: each test starts the host, loads a level of region 0
 * through the same calls airplane select makes, then moves the airplane by snapshot into objective
 * triggers, onto runways or into crashes, and checks HUD labels, screens and saved progress. The
 * helpers follow one pattern: a snapshot is restored, then frames or engine time run so the game's
 * own update and trigger code reacts before anything is asserted. Plane is looked up on every
 * access, so after a restart or retry it refers to the airplane that exists then.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The mission scenes: objectives, HUD, pause, failure, retry and completion. The airplane is put into the
/// objectives' triggers (or on the runway) and the game's own code sees it there.
public class MissionTests : GameTest
{
	/// <summary>
	/// Each test gets a started host with two frames run, so App and the home scene exist before
	/// Play or Host.Call is used.
	/// </summary>
	public MissionTests()
	{
		Host.Start();
		Frames(2);
	}

	static Airplane Plane { get { return Object.FindObjectOfType<Airplane>(); } }

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	static bool Shown<T>() where T : Component { return Object.FindObjectOfType<T>() != null; }

	/// Plays that level of region 0 as airplane select does, through the overview until the HUD shows.
	static void Play(int level)
	{
		// SelectedLevel is set first and PlayLevel is handed that same level, as airplane select
		// does; four seconds of engine time let the overview finish so the HUD is up when Play
		// returns.
		App.User.Regions.SelectedLevel = App.User.Regions[0][level];
		App.PlayLevel(App.User.Regions.SelectedLevel);
		Engine.Run(4);
	}

	/// Puts the airplane there in flight, heading north.
	static void FlyTo(Vector3 at, float sink = 0)
	{
		// The velocity (0, -sink, 40) points along +z, which is north under the identity rotation,
		// at 40 per second while falling by sink; two frames then let the trigger code see the new
		// position.
		Plane.RestoreSnapshot(new AirplaneSnapshot(at, Quaternion.identity, new Vector3(0, -sink, 40), 1, Airplane.State.Flying));
		Frames(2);
	}

	/// <summary>
	/// Uses the object's own position, so the airplane ends up inside that object's trigger.
	/// </summary>
	static void FlyTo(string name) { FlyTo(GameObject.Find(name).transform.position); }

	static void LandAt(Vector3 runway)
	{
		// The airplane is put 1.6 above the runway point at rest in the landing state, and one
		// second runs so the landing can be detected.
		Plane.RestoreSnapshot(new AirplaneSnapshot(runway + new Vector3(0, 1.6f, 0), Quaternion.identity, Vector3.zero, 0, Airplane.State.LandingReduceSpeed));
		Engine.Run(1);
	}

	/// <summary>
	/// Ten above the origin sinking at 20, the airplane reaches the ground at once; three seconds
	/// let the crash and its fail screen follow.
	/// </summary>
	static void Crash() { FlyTo(new Vector3(0, 10, 0), 20); Engine.Run(3); }

	[Fact]
	public void TheTutorialsObjectivesInOrderCompleteItPayOnceSaveAndContinueToModeSelect()
	{
		// The tutorial opens from home's mission select; the tilt hint shows first and the HUD
		// stays hidden until three more seconds have run.
		Host.Call("HomeUIController.MissionSelect", new string[0]);
		Engine.Run(5);
		Assert.Contains("Hold the device level", Host.Screen());
		Assert.False(Shown<HudScreen>());
		Engine.Run(3);
		Assert.Equal("Take off and fly through the waypoint ahead", Label("currentObjective"));
		Assert.Contains("Push the throttle up to take off", Host.Screen());
		Host.Call("HudScreen.SetThrottle", new[] { "1" });
		int coins = App.User.SoftCurrency, xp = App.User.XP;
		// Objective2 is passed before Objective1 here; only after Objective1, the checkpoint and
		// seven seconds does the label read the ring step.
		FlyTo("Objective2");
		FlyTo("Objective1");
		FlyTo("Checkpoint1");
		Engine.Run(7);
		Assert.Equal("Fly through the ring", Label("currentObjective"));
		// Objective3 is entered twice with Objective2 between, and after eight seconds the landing
		// step is shown.
		FlyTo("Objective3");
		FlyTo("Objective2");
		FlyTo("Objective3");
		Engine.Run(8);
		Assert.Equal("Land back on the runway and stop", Label("currentObjective"));
		Assert.False(Shown<MissionCompleteScreen>());
		// Landing on the runway at the origin ends the tutorial with all three stars and a reward
		// label of 300.
		LandAt(Vector3.zero);
		Assert.True(Shown<MissionCompleteScreen>() && GameObject.Find("star3").activeSelf);
		Assert.Equal("300", Label("rewardLabel"));
		Engine.Run(2);
		// Coins and XP, recorded before the flight, must each be exactly 300 higher after two more
		// seconds, so the reward is paid once.
		Assert.Equal(coins + 300, App.User.SoftCurrency);
		Assert.Equal(xp + 300, App.User.XP);
		Host.Tap("ContinueButton");
		Frames(1);
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
		// Quitting, resetting the engine and starting again reloads the save, so the completion
		// and third star must have been stored; replaying level 0 then skips the tilt hint and
		// enables steering at once.
		Application.Quit();
		Engine.Reset();
		Host.Start();
		Assert.True(App.User.Regions[0][0].IsCompleted && App.User.Regions[0][0].Star3IsCompleted);
		Play(0);
		Assert.DoesNotContain("Hold the device level", Host.Screen());
		Assert.True(Shown<HudScreen>() && Plane.SteerEnabled);
	}

	[Fact]
	public void LandingAtTheNeighbourAirportUnlocksTheNextRegionAndContinueShowsIt()
	{
		// With levels 0 and 1 marked won, level 2 is played; a landing 500 behind the origin after
		// Objective1 does not complete it, while landing at the neighbour airport does, unlocks
		// region 1 and makes Continue open it as the initial region.
		App.User.Regions[0][0].Win(true, true, true);
		App.User.Regions[0][1].Win(true, true, false);
		Play(2);
		FlyTo("Objective1");
		LandAt(new Vector3(0, 0, -500));
		Assert.False(Shown<MissionCompleteScreen>());
		LandAt(GameObject.Find("Neighbour Airport").transform.position);
		Assert.True(Shown<MissionCompleteScreen>() && App.User.Regions[1].IsUnlocked);
		Host.Tap("ContinueButton");
		Frames(1);
		Assert.Same(App.User.Regions[1], App.InitialRegion);
	}

	[Fact]
	public void TheHudFollowsSpeedAltitudeClimbTimerAndRadar()
	{
		Play(1);
		Airplane a = Plane;
		// Each HUD value is the flight model's reading floored and zero-padded, speed and climb to
		// four digits and altitude in feet to five; for example 87.9 knots shows as 0087.
		Assert.Equal(string.Format("{0:0000}", Mathf.FloorToInt(a.Aircraft.GetAirspeedKnots())), Label("speed"));
		Assert.Equal(string.Format("{0:0000}", Mathf.FloorToInt(a.Aircraft.GetRateOfClimbFPM())), Label("rateofClimb"));
		Assert.Equal(string.Format("{0:00000}ft", Mathf.FloorToInt(a.GetRelativeAltitude() * Conversions.MetersToFeet)), Label("altitudeLabel"));
		Assert.Equal("Fly through ring 1 of 3", Label("currentObjective"));
		// The timer starts at 01:29 and ten seconds of engine time bring it to 01:19; the radar
		// holds four children with exactly one green sprite.
		Assert.Equal("01:29", Label("objectiveTime"));
		Transform radar = GameObject.Find("RadarAnchor").transform;
		Assert.Equal(4, radar.childCount);
		Assert.Single(radar.GetComponentsInChildren<UISprite>(), s => s.color == Color.green);
		Engine.Run(10);
		Assert.Equal("01:19", Label("objectiveTime"));
		Assert.Equal(string.Format("{0:0000}", Mathf.FloorToInt(a.Aircraft.GetAirspeedKnots())), Label("speed"));
	}

	[Fact]
	public void PauseStopsTimeAndAirplaneChangesControlsCalibratesResumesRestartsAndExits()
	{
		Play(1);
		MissionController mission = Object.FindObjectOfType<MissionController>();
		Host.Tap("PauseButton");
		// The clock and position are read right after the pause tap and must be unchanged two
		// seconds later, with the HUD hidden and audio muted.
		float time = mission.RemaningTime;
		Vector3 at = Plane.transform.position;
		Engine.Run(2);
		Assert.True(Shown<PauseScreen>() && !Shown<HudScreen>() && AudioListener.volume == 0);
		Assert.Equal(time, mission.RemaningTime);
		Assert.Equal(at, Plane.transform.position);
		// Switching to simulation controls and calibrating enables the simulation controller and
		// clears the user's arcade flag.
		Host.Tap("SimulationButton");
		Host.Tap("CalibrateButton");
		Assert.True(Object.FindObjectOfType<SimulationAirplaneController>().enabled && !App.User.ControlTypeArcade);
		Host.Tap("ResumeButton");
		Engine.Run(1);
		// One second after resume the clock has dropped below the paused value and the airplane
		// has moved further along +z.
		Assert.True(Shown<HudScreen>() && AudioListener.volume == 1 && mission.RemaningTime < time && Plane.transform.position.z > at.z);
		// Restart must spawn a new Airplane, so the old reference is kept for the comparison.
		Airplane first = Plane;
		Host.Tap("PauseButton");
		Host.Tap("RestartButton");
		Engine.Run(4);
		Assert.True(Plane != first && Shown<HudScreen>());
		Host.Tap("PauseButton");
		Host.Tap("ExitButton");
		Frames(1);
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
	}

	[Fact]
	public void ACrashFailsRetryStartsAtTheCheckpointRestartReloadsAndContinueLeaves()
	{
		Play(1);
		// Passing Ring1 and then Checkpoint1 records a checkpoint; after the crash, Retry must put
		// the airplane within 5 of it, flying, with the HUD back.
		FlyTo("Ring1");
		FlyTo("Checkpoint1");
		Vector3 checkpoint = Plane.transform.position;
		Crash();
		Assert.Equal(Airplane.State.Crashed, Plane.GetCurrentState());
		Assert.Contains("You crashed!", Host.Screen());
		Host.Tap("RetryButton");
		Assert.True(Vector3.Distance(checkpoint, Plane.transform.position) < 5 && Plane.GetCurrentState() == Airplane.State.Flying);
		Assert.True(Shown<HudScreen>() && !Shown<MissionFailScreen>());
		Crash();
		// After Restart mission no checkpoint has been passed in the new run, and the next crash's
		// fail screen offers no Retry button.
		Host.Tap("RestartMissionButton");
		Engine.Run(4);
		Assert.Equal(Airplane.State.Flying, Plane.GetCurrentState());
		Crash();
		Assert.False(GameObject.Find("RetryButton"));
		Host.Tap("ContinueButton");
		Frames(1);
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
	}

	[Fact]
	public void TheMissionClockRunningOutFails()
	{
		Play(1);
		// The airplane is parked far from the rings with the throttle at zero; 90 seconds exceed
		// the 01:29 shown at start, so the clock runs out.
		FlyTo(new Vector3(2000, 300, 0));
		Host.Call("HudScreen.SetThrottle", new[] { "0" });
		Engine.Run(90);
		Assert.Contains("Out of time!", Host.Screen());
		Assert.True(Shown<MissionFailScreen>() && !Shown<HudScreen>());
	}

	[Fact]
	public void LeavingTheBoundsOrStayingOverTheCeilingWarnsThenFailsWithoutRetry()
	{
		Play(1);
		FlyTo("Ring1");
		FlyTo("Checkpoint1");
		// At 5000 along x the airplane is outside the area and after five seconds the warning
		// counts down at 15; flying back to (0, 300, 500) clears it.
		FlyTo(new Vector3(5000, 300, 0));
		Engine.Run(5);
		Assert.Contains("Return to the area: 15", Host.Screen());
		FlyTo(new Vector3(0, 300, 500));
		Assert.False(Shown<WarningOutOfBounds>());
		FlyTo(new Vector3(5000, 300, 0));
		// A second exit held for 21 seconds fails the mission, and even though a checkpoint was
		// passed no Retry is offered.
		Engine.Run(21);
		Assert.Contains("You left the mission area!", Host.Screen());
		Assert.False(GameObject.Find("RetryButton"));
		Host.Tap("RestartMissionButton");
		Engine.Run(4);
		// After a restart, a height of 900 raises the ceiling warning within a second, and ten
		// more seconds there fail the mission.
		FlyTo(new Vector3(0, 900, 0));
		Engine.Run(1);
		Assert.True(Shown<WarningMaxAltitude>());
		Engine.Run(10);
		Assert.Contains("You flew too high!", Host.Screen());
	}
}
