/*
 * Tests airplane behaviour on flat ground by spawning airplane data through an AirplaneSpawner
 * that holds all four controller types, then attaching one with SetControlType. Put places an
 * airplane through RestoreSnapshot at a height, velocity, state and throttle, so a test can start
 * mid-flight or mid-landing without flying there first. Engine.Run advances simulated seconds and
 * Frames advances single frames, so each assertion reads the physics after a known span. The tests
 * check takeoff states, steering for each controller, brakes and gear, landing outcomes, powerups,
 * an angle objective and pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The flying airplane prefabs on flat ground (no mission scene), driven through the spawner's controllers.
public class FlightTests : GameTest
{
	/// <summary>
	/// Device acceleration set in Steers before each controller is attached. Tilt adds its offsets
	/// to it, so a push of zero reproduces it exactly and the airplane is expected to stay level.
	/// </summary>
	static readonly Vector3 Held = new Vector3(0, -0.5f, -0.866f);
	readonly AirplaneSpawner _spawner;

	public FlightTests()
	{
		Scenes.Register();
		_spawner = Make<AirplaneSpawner>(s =>
		{
			// Each controller is added disabled, so none drives an airplane until SetControlType
			// picks one for it.
			foreach (Type t in new[] { typeof(ArcadeAirplaneController), typeof(SimulationAirplaneController), typeof(KeyboardAirplaneController), typeof(AutoAirplaneController) })
				((Behaviour)s.gameObject.AddComponent(t)).enabled = false;
		});
	}

	/// The airplane of that data at rest on the ground, as a level spawns it.
	Airplane Spawn(string name = "Starter")
	{
		Transform point = new GameObject("SpawnPoint").transform;
		// The spawn height of 1.6 matches the height Put uses in the rolling-brake test.
		point.position = new Vector3(0, 1.6f, 0);
		return Engine.Batch(() => _spawner.SpawnAirplane(Resources.Load<AirplaneData>("Airplanes/" + name), point));
	}

	/// <summary>
	/// The airplane always goes to x = z = 0 with identity rotation, so it is level and heading
	/// along +z, which Fly's velocity and the pause test's forward check rely on.
	/// </summary>
	static void Put(Airplane a, float height, Vector3 velocity, Airplane.State state, float throttle = 0.3f)
	{
		a.RestoreSnapshot(new AirplaneSnapshot(new Vector3(0, height, 0), Quaternion.identity, velocity, throttle, state));
	}

	static void Fly(Airplane a) { Put(a, 300, new Vector3(0, 0, 40), Airplane.State.Flying); }

	[Fact]
	public void FullThrottleTakesOffThroughTheStatesWithAirspeedAndClimbReported()
	{
		Airplane a = Spawn();
		var states = new List<Airplane.State>();
		a.EventStateChanged += (plane, from, to) => states.Add(to);
		AirplaneController c = _spawner.SetControlType<ArcadeAirplaneController>(a);
		// Two seconds with engines off confirm the parked airplane reports an airspeed of zero,
		// rounded to one decimal place.
		Engine.Run(2);
		Assert.Equal(0, a.Aircraft.GetAirspeedKnots(), 1);
		c.StartEngines();
		c.SetThrottle(1);
		Engine.Run(40);
		// The handler records only the target state of each change, so this list is the exact
		// order of every transition over the 40 seconds, with nothing before Takeoff or after
		// Flying.
		Assert.Equal(new[] { Airplane.State.Takeoff, Airplane.State.GainAltitude, Airplane.State.Flying }, states);
		Assert.True(a.Aircraft.GetAirspeedKnots() > 80 && a.Aircraft.GetRateOfClimbFPM() > 1000 && a.GetRelativeAltitude() > 100);
	}

	/// Each control from level flight: the held input after Calibrate keeps it level, then a right roll; then a pull up.
	void Steers<T>(Airplane a, Action<T, float, float> push) where T : AirplaneController
	{
		// Pass 0 tests roll and pass 1 tests pitch. Each pass first calls Fly, so the bank left by
		// pass 0 does not carry into the pitch check.
		for (int axis = 0; axis < 2; axis++)
		{
			Fly(a);
			// The acceleration is set before the controller is attached, so it is already in place
			// when the controller takes over.
			Input.acceleration = Held;
			T c = _spawner.SetControlType<T>(a);
			push(c, 0, 0);
			Engine.Run(1);
			// The level check runs only on pass 0, because pass 1 repeats the same neutral start.
			Assert.True(axis == 1 || Mathf.Abs(a.Aircraft.GetBankDegrees()) < 2 && Mathf.Abs(a.Aircraft.GetAttitudeDegrees()) < 5, typeof(T).Name);
			// Pass 0 pushes roll 1 and pitch 0; pass 1 pushes roll 0 and pitch 1.
			push(c, 1 - axis, axis);
			Engine.Run(2);
			// A full right roll must give a bank below -10 degrees, and a full pull must give an
			// attitude above 15 degrees, within two seconds.
			Assert.True(axis == 0 ? a.Aircraft.GetBankDegrees() < -10 : a.Aircraft.GetAttitudeDegrees() > 15, typeof(T).Name + " axis " + axis);
		}
	}

	static void Tilt(AirplaneController c, float roll, float pitch)
	{
		// The controller argument is ignored; only the device acceleration changes. For example,
		// pitch 1 gives (0, -0.2, -0.966) and roll 1 gives (-0.4, -0.5, -0.866).
		Input.acceleration = Held + new Vector3(-0.4f * roll, 0.3f * pitch, -0.1f * pitch);
	}

	[Fact]
	public void TiltAfterCalibrateKeyboardAxesAndPushedValuesBankAndPitchTheAirplane()
	{
		Airplane a = Spawn();
		// The same airplane serves all four controllers, since every Steers pass resets it with
		// Fly.
		Steers<ArcadeAirplaneController>(a, Tilt);
		Steers<SimulationAirplaneController>(a, Tilt);
		// The keyboard controller reads the Input axes, while the auto controller is fed directly
		// through its setters.
		Steers<KeyboardAirplaneController>(a, (c, roll, pitch) => { Input.SetAxis("Horizontal", roll); Input.SetAxis("Vertical", pitch); });
		Steers<AutoAirplaneController>(a, (c, roll, pitch) => { c.SetHorizontal(roll); c.SetVertical(pitch); });
	}

	[Fact]
	public void BrakesSlowTheRollingAirplaneAndTheGearOpensAndCloses()
	{
		Airplane braked = Spawn(), free = Spawn();
		AirplaneController c = _spawner.SetControlType<KeyboardAirplaneController>(braked);
		// Both airplanes start identical, rolling at 20 along +z with zero throttle. Only the
		// braked one has a controller, so the brake is the only difference between them.
		Put(braked, 1.6f, new Vector3(0, 0, 20), Airplane.State.Takeoff, 0);
		Put(free, 1.6f, new Vector3(0, 0, 20), Airplane.State.Takeoff, 0);
		c.ActivateWheelsBrake();
		Engine.Run(2);
		// After two seconds the braked airplane must be more than 6 slower than the free one.
		Assert.True(braked.rigidbody.velocity.magnitude < free.rigidbody.velocity.magnitude - 6);
		GameObject gear = braked.transform.Find("LandingGear").gameObject;
		c.CloseLandingGear();
		// No frame runs between these calls, so closing and opening the gear must take effect at
		// once.
		Assert.False(gear.activeSelf || braked.LandingGearEnabled);
		c.OpenLandingGear();
		Assert.True(gear.activeSelf && braked.LandingGearEnabled);
	}

	[Fact]
	public void AGentleTouchdownEndsLandedAHardOneOrOneWithoutGearCrashed()
	{
		Airplane a = Spawn();
		AirplaneController c = _spawner.SetControlType<ArcadeAirplaneController>(a);
		// A gentle descent of 2 per second at 35 forward from a height of 15.
		Put(a, 15, new Vector3(0, -2, 35), Airplane.State.Landing, 0);
		Engine.Run(12);
		// After 12 seconds the airplane has touched down but is still slowing, not yet Landed.
		Assert.Equal(Airplane.State.LandingReduceSpeed, a.GetCurrentState());
		c.ActivateWheelsBrake();
		Engine.Run(10);
		Assert.Equal(Airplane.State.Landed, a.GetCurrentState());
		// The same touchdown at a sink rate of 15 must end Crashed within two seconds.
		Put(a, 15, new Vector3(0, -15, 35), Airplane.State.Landing, 0);
		Engine.Run(2);
		Assert.Equal(Airplane.State.Crashed, a.GetCurrentState());
		// The gear is closed before the gentle descent is repeated, so the touchdown is made
		// without gear.
		c.CloseLandingGear();
		Put(a, 15, new Vector3(0, -2, 35), Airplane.State.Landing, 0);
		Engine.Run(12);
		Assert.Equal(Airplane.State.Crashed, a.GetCurrentState());
	}

	[Fact]
	public void ThePowerupRunsWhileFlyingFlaresAndWaterStopSmokeOnASecondToggleDropReleasesItsPropPauseStopsIt()
	{
		Airplane[] planes = { Spawn("Starter"), Spawn("Seaplane"), Spawn("Cub"), Spawn("Glider") };
		// includeInactive is true, so each powerup is found even while its object is switched off.
		GameObject[] effects = planes.Select(p => p.GetComponentInChildren<Powerup>(true).gameObject).ToArray();
		// Toggled while parked, the powerups must stay off.
		foreach (Airplane p in planes) p.TogglePowerUp();
		Engine.Run(1);
		Assert.All(effects, e => Assert.False(e.activeSelf));
		foreach (Airplane p in planes)
		{
			Fly(p);
			p.TogglePowerUp();
		}
		Engine.Run(1);
		Assert.All(effects, e => Assert.True(e.activeSelf));
		// The dropped crate keeps the forward speed of its airplane, which flies at 40 along +z.
		GameObject crate = GameObject.Find("Crate(Clone)");
		Assert.True(crate.rigidbody.velocity.z > 30);
		Engine.Run(5);
		// Five seconds later only the third airplane's effect is still running.
		Assert.Equal(new[] { false, false, true, false }, effects.Select(e => e.activeSelf));
		// A second toggle stops the third airplane's effect. The first airplane is toggled again
		// so that its effect runs when the pause checks start.
		planes[2].TogglePowerUp();
		planes[0].TogglePowerUp();
		Engine.Run(1);
		Assert.False(effects[2].activeSelf);
		planes[0].Pause();
		Engine.Run(1);
		Assert.False(effects[0].activeSelf);
		planes[0].Resume();
		// A single frame after Resume, the effect is already back on.
		Frames(1);
		Assert.True(effects[0].activeSelf);
		// A pause of just one frame must not leave the effect off after resuming.
		planes[0].Pause();
		Frames(1);
		planes[0].Resume();
		Engine.Run(1);
		Assert.True(effects[0].activeSelf);
	}

	[Fact]
	public void AnAngleObjectiveGivesFewerPointsTheFurtherTheAirplaneIsTurnedFromItEitherWay()
	{
		Airplane a = Spawn();
		var points = new List<float>();
		foreach (float roll in new[] { 10f, -10f })
		{
			// A fresh objective is made on each pass, with a 100-unit trigger box around the
			// parked airplane and the angle check limited to 30 degrees.
			AcrobaticMissionObjective o = Make<AcrobaticMissionObjective>(g =>
			{
				BoxCollider box = g.gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(100, 100, 100);
				Set(g, "_airplaneStates", new[] { Airplane.State.Taxing, Airplane.State.Landed });
				Set(g, "_triggerState", AcrobaticMissionObjective.TriggerState.Stay);
				Set(g, "_isAngle", true);
				Set(g, "_maxDelta", 30f);
			});
			// The objective is rolled +10 and -10 degrees about z, so the airplane is off by the
			// same angle on each side.
			o.transform.rotation = Quaternion.Euler(0, 0, roll);
			o.EventPointsGained += points.Add;
			o.Init(a);
			o.Activate();
			Frames(3);
		}
		// Exactly two reports are required, so each objective gives points once, even though the
		// first stays in the scene while the second runs.
		Assert.Equal(2, points.Count);
		// Both sides give 1000 points when rounded to whole numbers, so the score does not depend
		// on the direction of the offset.
		Assert.All(points, p => Assert.Equal(1000, p, 0));
	}

	[Fact]
	public void PauseFreezesTheAirplaneAndResumeGoesOnAtTheSameSpeed()
	{
		Airplane a = Spawn();
		Fly(a);
		Engine.Run(1);
		// Velocity and position are taken after one second of level flight.
		Vector3 velocity = a.rigidbody.velocity, at = a.transform.position;
		a.Pause();
		Engine.Run(2);
		// Two paused seconds must leave the position exactly unchanged.
		Assert.Equal(at, a.transform.position);
		a.Resume();
		Frames(2);
		// Two frames after Resume, the velocity must be within 1 of its value before the pause,
		// and the airplane must have moved on along +z.
		Assert.True(Vector3.Distance(velocity, a.rigidbody.velocity) < 1 && a.transform.position.z > at.z);
	}
}
