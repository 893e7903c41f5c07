/*
 * Checks the level world systems in flight: each test starts the host, loads a level with a chosen
 * airplane whose bundle is marked ready, then places the airplane by snapshot or a WorldShortcut
 * host call and advances engine time for the game's code to react. Dispose collects exceptions the
 * engine caught and fails the test if there were any. Some tests build objects by hand and set
 * private fields through Set and Get to drive one component alone.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The world around the flight as the level scenes join it: balloons, air currents, AI traffic, weather, the wreck,
/// the fuel cable. The airplane is put where the job is (the host's WorldShortcut) and the game's code sees it there.
public class WorldTests : GameTest
{
	public WorldTests()
	{
		Host.Start();
		Frames(2);
	}

	public override void Dispose()
	{
		// Messages are copied before base.Dispose and asserted after it, so cleanup still runs
		// when the assert fails.
		var errors = Engine.Exceptions.Select(e => e.Message + e.StackTrace).ToList();
		base.Dispose();
		Assert.Empty(errors);
	}

	static Airplane Plane { get { return Object.FindObjectOfType<Airplane>(); } }

	static void Play(string airplane, LevelData level)
	{
		App.User.SelectedAirplane = Resources.Load<AirplaneData>("Airplanes/" + airplane);
		// The ready flag for the selected airplane's bundle is set before the level loads.
		PlayerPrefs.SetInt("Bundles.Ready." + App.User.SelectedAirplane.UniqueId, 1);
		App.User.Regions.SelectedLevel = level;
		App.PlayLevel(level);
		Engine.Run(5);
	}

	static void FreeFlight(string airplane) { Play(airplane, App.User.Regions[0].FreeFlightMission); }

	static void FlyAt(Vector3 at, float sink = 0, float speed = 40)
	{
		// Velocity runs along +z at speed while falling by sink; no frames are run here, so
		// callers advance time themselves.
		Plane.RestoreSnapshot(new AirplaneSnapshot(at, Quaternion.identity, new Vector3(0, -sink, speed), 1, Airplane.State.Flying));
	}

	static void Shortcut(string method) { Host.Call("WorldShortcut." + method, new string[0]); }

	/// <summary>
	/// Every rigidbody that does not belong to the airplane counts as a wreck part.
	/// </summary>
	static Rigidbody[] WreckParts() { return Object.FindObjectsOfType<Rigidbody>().Where(b => b.GetComponent<Airplane>() == null).ToArray(); }

	[Fact]
	public void BalloonsArePlacedAboveTheGroundAndFlyingIntoOnePaysCoinsAndXpAndCountsItSaved()
	{
		FreeFlight("Jet");
		Balloon[] balloons = Object.FindObjectsOfType<Balloon>();
		// Twenty balloons sit between 80 and 800 high at more than ten distinct heights. Frames
		// run until TotalLoons is nonzero, up to 300; after two more seconds one balloon is gone,
		// coins rise by 100, XP by 5, and the count of 1 survives a restart.
		Assert.Equal(20, balloons.Length);
		Assert.All(balloons, b => Assert.InRange(b.transform.position.y, 80f, 800f));
		Assert.True(balloons.Select(b => b.transform.position.y).Distinct().Count() > 10);
		int coins = App.User.SoftCurrency, xp = App.User.XP;
		Shortcut("FlyToBalloon");
		for (int i = 0; i < 300 && App.User.TotalLoons == 0; i++) Frames(1);
		FlyAt(Plane.Position - new Vector3(0, 0, 20));
		Engine.Run(2);
		Assert.Equal(19, Object.FindObjectsOfType<Balloon>().Length);
		Assert.Equal(coins + 100, App.User.SoftCurrency);
		Assert.Equal(xp + 5, App.User.XP);
		Engine.Reset();
		Host.Start();
		Assert.Equal(1, App.User.TotalLoons);
	}

	[Fact]
	public void FlyingUnderTheBridgeRegistersItsAchievementAndTheAchievementsViewIsAskedFor()
	{
		// The achievements view request count must rise by one after the home call.
		int views = UnityEngine.Social.AchievementsUIRequests;
		Host.Call("HomeUIController.Achievements", new string[0]);
		Assert.Equal(views + 1, UnityEngine.Social.AchievementsUIRequests);
		FreeFlight("Jet");
		TriggerAchievement trigger = Object.FindObjectOfType<TriggerAchievement>();
		// Starting 100 behind the trigger at 60 per second, the airplane has covered 60 after one
		// second and 180 after three, so it registers only in the second check.
		FlyAt(trigger.transform.position - new Vector3(0, 0, 100), 0, 60);
		Engine.Run(1);
		Assert.False(Get<bool>(trigger, "_registered"));
		Engine.Run(2);
		Assert.True(Get<bool>(trigger, "_registered"));
	}

	[Fact]
	public void AirCurrentsLiftAGliderWhileInsideAndAreOffForOtherAirplanes()
	{
		FreeFlight("Jet");
		// With the jet none of the 6 triggers is active; with the glider all 6 are active at
		// height 0, the glider sinks at (6500, 300, 6500) and climbs faster than 4 inside a
		// current.
		Assert.Empty(Object.FindObjectsOfType<PushUpAirTrigger>());
		Assert.Equal(6, Object.FindObjectOfType<PushUpAirCurrents>().GetComponentsInChildren<PushUpAirTrigger>(true).Length);
		FreeFlight("Glider");
		Assert.Equal(6, Object.FindObjectsOfType<PushUpAirTrigger>().Count(c => c.transform.position.y == 0));
		FlyAt(new Vector3(6500, 300, 6500), 0, 30);
		Engine.Run(2);
		Assert.True(Plane.rigidbody.velocity.y < 0);
		Shortcut("FlyIntoAirCurrent");
		Engine.Run(2);
		Assert.True(Plane.rigidbody.velocity.y > 4);
	}

	[Fact]
	public void AiTrafficFollowsItsCatmullRomPathAndPausesWithTheGame()
	{
		FreeFlight("Jet");
		Transform traffic = GameObject.Find("Traffic").transform;
		Track track = GameObject.Find("TrafficTrack").GetComponent<Track>();
		Vector3[] path = track.GetPath();
		// path[9] falls on control point 1, and point 4 lies more than 600 from the vertical axis.
		Assert.Equal(track.ControlPoints[1].transform.position, path[9]);
		Assert.True(new Vector2(path[4].x, path[4].z).magnitude > 600);
		Vector3 before = traffic.position;
		Engine.Run(2);
		Assert.True(Vector3.Distance(before, traffic.position) > 80);
		// The traffic must lie within 0.01 of some segment of the sampled path.
		Assert.True(Enumerable.Range(1, path.Length - 1).Min(i => Distance(traffic.position, path[i - 1], path[i])) < 0.01f);
		Host.Tap("PauseButton");
		before = traffic.position;
		Engine.Run(2);
		Assert.Equal(before, traffic.position);
		Host.Tap("ResumeButton");
		Engine.Run(1);
		Assert.NotEqual(before, traffic.position);
	}

	/// <summary>
	/// Distance from p to segment ab: the projection factor is clamped to 0..1 so points past an
	/// end use that end; for a=(0,0,0), b=(10,0,0), p=(15,3,0) the factor 1.5 becomes 1, giving
	/// about 5.83.
	/// </summary>
	static float Distance(Vector3 p, Vector3 a, Vector3 b)
	{
		Vector3 ab = b - a;
		return Vector3.Distance(p, a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude));
	}

	[Fact]
	public void TheAirportMissionsTurbulenceShakesAndItsCrosswindPushesTheAirplaneHighUp()
	{
		Play("Starter", App.User.Regions[0][2]);
		Engine.Run(1);
		// Before the wind the model sits at its local origin with no sideways speed; in it the
		// model shakes differently from frame to frame, is pushed toward negative x faster than 3,
		// and the rain stays within 30.
		Assert.Equal(Vector3.zero, Plane.Model.transform.localPosition);
		Assert.Equal(0, Plane.rigidbody.velocity.x, 1);
		Shortcut("FlyIntoWind");
		Engine.Run(3);
		Vector3 shaken = Plane.Model.transform.localPosition;
		Frames(3);
		Assert.True(shaken != Vector3.zero && shaken != Plane.Model.transform.localPosition);
		Assert.True(Plane.rigidbody.velocity.x < -3);
		Assert.True(Vector3.Distance(GameObject.Find("Rain").transform.position, Plane.Position) < 30);
	}

	[Fact]
	public void ACrashScattersTheWreckARetryGivesItBackToThePoolAndTheNextCrashTakesItAgain()
	{
		FreeFlight("Jet");
		// The airplane flies high for six seconds, then is crashed from 10 sinking at 20; four
		// parts come loose, more than 8 apart, and the model is hidden.
		FlyAt(new Vector3(0, 300, 0));
		Engine.Run(6);
		FlyAt(new Vector3(0, 10, 0), 20);
		Engine.Run(1);
		Rigidbody[] parts = WreckParts();
		Assert.Equal(4, parts.Length);
		Assert.All(parts, p => Assert.Null(p.transform.parent));
		Assert.True(parts.Max(p => parts.Max(q => Vector3.Distance(p.transform.position, q.transform.position))) > 8);
		Assert.False(Plane.Model.activeSelf);
		Engine.Run(2);
		Host.Tap("RetryButton");
		Assert.Equal(Airplane.State.Flying, Plane.GetCurrentState());
		Assert.True(Plane.Model.activeSelf);
		// Retry returns every part under Parts, inactive, with the fuselage back at zero.
		Assert.All(parts, p => Assert.True(p.transform.parent.name == "Parts" && !p.gameObject.activeInHierarchy));
		Assert.Equal(Vector3.zero, parts.Single(p => p.name == "Fuselage").transform.localPosition);
		FlyAt(new Vector3(0, 10, 0), 20);
		Engine.Run(1);
		// Ordering by index in the first crash's array checks the second crash detaches the same
		// four bodies.
		Assert.Equal(parts, WreckParts().OrderBy(p => System.Array.IndexOf(parts, p)));
		Assert.All(parts, p => Assert.Null(p.transform.parent));
	}

	[Fact]
	public void AnExploderPutsPartsItHidOrSentAfterTheAirplaneBackWhereTheyWere()
	{
		foreach (bool follow in new[] { false, true })
		{
			// For each follow setting a body at (0, 500, 0) moving at 50 along z gets an inactive
			// Parts child holding a wing; the exploder's fields are set while inactive, and
			// activating Parts sets it off.
			Rigidbody plane = Make<Rigidbody>();
			plane.transform.position = new Vector3(0, 500, 0);
			plane.velocity = new Vector3(0, 0, 50);
			var parts = new GameObject("Parts");
			parts.SetActive(false);
			parts.transform.SetParent(plane.transform, false);
			Rigidbody wing = new GameObject("Wing").AddComponent<Rigidbody>();
			wing.transform.SetParent(parts.transform, false);
			wing.transform.localPosition = new Vector3(-3, 0.5f, 0);
			Exploder exploder = parts.AddComponent<Exploder>();
			Set(exploder, "_explosionDirection", new Vector3(0, 10, 0));
			Set(exploder, "_toFollowAirplaneDirection", follow);
			Set(exploder, "_planeBody", plane);
			parts.SetActive(true);
			Frames(2);
			// Without follow the wing is hidden; with follow it stays active, moving up faster
			// than 5 and forward faster than 45.
			Assert.Equal(follow, wing.gameObject.activeSelf);
			Assert.True(!follow || wing.velocity.y > 5 && wing.velocity.z > 45);
			// RestoreBodies must put the wing back at its local pose in both cases.
			exploder.RestoreBodies();
			Assert.Equal(new Vector3(-3, 0.5f, 0), wing.transform.localPosition);
			Assert.Equal(Quaternion.identity, wing.transform.localRotation);
		}
	}

	[Fact]
	public void TheTankersFuelCableStretchesToItsReceiverWhileAttached()
	{
		FreeFlight("Jet");
		FuelCable cable = Object.FindObjectOfType<FuelCable>();
		// The cable starts 3 below its transform; its z scale equals the distance to the target
		// within 3 decimals, its forward is within half a degree of it, and detaching sets the
		// length to 0 after a frame.
		Vector3 toTarget = cable.Target.position - (cable.transform.position - Vector3.up * 3);
		Assert.Equal(toTarget.magnitude, cable.transform.localScale.z, 3);
		Assert.True(Vector3.Angle(cable.transform.forward, toTarget) < 0.5f);
		cable.Attach = false;
		Frames(1);
		Assert.Equal(0, cable.transform.localScale.z);
	}
}
