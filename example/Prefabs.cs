// The host's part: the flying airplane prefabs (one per airplane of the data, under "Prefabs/Airplanes/<Name>")
// and the drop-object prefab, built as blank placeholders: body, gear, wings with control surfaces, camera, powerup.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// The powerup each airplane carries, as its data's _powerupData says.
	static readonly Dictionary<string, Type> AirplanePowerups = new Dictionary<string, Type>
	{
		{ "Starter", typeof(FlarePowerup) }, { "Cub", typeof(SmokePowerup) }, { "Seaplane", typeof(WaterPowerup) },
		{ "Glider", typeof(DropPowerup) }, { "Jet", typeof(SmokePowerup) },
	};

	/// <summary>
	/// Registers the crate before the airplanes, because each airplane's drop powerup keeps the
	/// crate's DropObject as the thing it drops.
	/// </summary>
	static partial void RegisterPrefabs()
	{
		GameObject crate = Engine.Prefab("Crate", go =>
		{
			go.AddComponent<DropObject>();
			go.AddComponent<Rigidbody>().mass = 50;
			go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
		});
		Resources.Register("Prefabs/DropObjects/Crate", crate);
		// Each name must also be a key of AirplanePowerups, or the dictionary lookup in
		// AirplanePrefab throws KeyNotFoundException for that airplane.
		foreach (string name in Airplanes)
		{
			// A foreach variable is fresh on each pass, so every builder lambda keeps its own name
			// even if Engine.Prefab runs it later.
			Resources.Register("Prefabs/Airplanes/" + name, Engine.Prefab(name, go => AirplanePrefab(go, name, crate.GetComponent<DropObject>())));
		}
	}

	static void AirplanePrefab(GameObject go, string name, DropObject crate)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		// The Jet's 2000 kg against 1000 for the rest matches its weight bar of 1 against 0.5 in
		// HangarFigures.
		body.mass = name == "Jet" ? 2000 : 1000;
		body.drag = 0;
		body.angularDrag = 0.5f;
		go.AddComponent<Aircraft>();
		Airplane airplane = go.AddComponent<Airplane>();

		GameObject model = Object("Model", go);
		GameObject hull = Object("Body", go);
		hull.tag = "AirplaneBody";
		hull.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.4f, 7f);
		GameObject gear = Object("LandingGear", go);
		// One nose wheel ahead and two main wheels either side behind, all 1.3 below the origin
		// with radius 0.3, so their bottoms sit 1.6 below it. That is the same 1.6 m the mission
		// spawn point stands above the ground.
		foreach (Vector3 wheel in new[] { new Vector3(0, -1.3f, 2.2f), new Vector3(-1.2f, -1.3f, -0.3f), new Vector3(1.2f, -1.3f, -0.3f) })
		{
			GameObject w = Object("Wheel", gear);
			w.transform.localPosition = wheel;
			w.AddComponent<SphereCollider>().radius = 0.3f;
		}
		// The two ailerons differ only in side and in the sign of their maximum deflection. Both
		// are pitched -4 degrees about x.
		Wing(go, "LeftWing", new Vector3(-2.6f, 0.5f, 0), Quaternion.Euler(-4, 0, 0), new Vector2(5, 1.6f), ControlSurface.SurfaceType.Aileron, -10);
		Wing(go, "RightWing", new Vector3(2.6f, 0.5f, 0), Quaternion.Euler(-4, 0, 0), new Vector2(5, 1.6f), ControlSurface.SurfaceType.Aileron, 10);
		Wing(go, "Stabilizer", new Vector3(0, 0.3f, -4.5f), Quaternion.identity, new Vector2(3.6f, 1f), ControlSurface.SurfaceType.Elevator, 40);
		// The 90 degree roll about z stands the fin's surface upright for the rudder.
		Wing(go, "Fin", new Vector3(0, 1, -4.5f), Quaternion.Euler(0, 0, 90), new Vector2(1.5f, 1f), ControlSurface.SurfaceType.Rudder, 30);

		GameObject camera = Object("Camera", go);
		camera.transform.localPosition = new Vector3(0, 3, -15);
		camera.AddComponent<Camera>().enabled = false;
		camera.AddComponent<OrbitCamera1>().enabled = false;

		GameObject anchor = Object("DropAnchor", go);
		anchor.transform.localPosition = new Vector3(0, -1.5f, 0);
		// The powerup sits at the tail, 3.5 m behind the origin, on an object that carries a
		// particle system.
		GameObject powerupObject = Object("Powerup", go, typeof(ParticleSystem));
		powerupObject.transform.localPosition = new Vector3(0, 0, -3.5f);
		// The component type comes from AirplanePowerups by the airplane's name, and
		// AddComponent(Type) returns a Component, hence the cast.
		Powerup powerup = (Powerup)powerupObject.AddComponent(AirplanePowerups[name]);
		// Only the drop powerup gets the airplane's rigidbody, the drop anchor and a one-crate
		// list; the others get none of these.
		if (powerup is DropPowerup)
		{
			Set(powerup, "_airplaneRigidBody", body, "_dropAnchor", anchor.transform, "_dropObjects", new List<DropObject> { crate });
		}
		powerupObject.SetActive(false);

		// Thrust is 8000 for the Jet, 0 for the Glider (so it has no engine) and 3000 for the
		// rest. Only the Seaplane may land on water.
		Set(airplane, "_model", model, "_landingGear", gear, "_powerup", powerup, "_dropAnchor", anchor.transform,
			"_maxThrust", name == "Jet" ? 8000f : name == "Glider" ? 0f : 3000f, "_wingSpan", 10.4f, "_landOnWater", name == "Seaplane");
	}

	/// <summary>
	/// Puts one lifting surface at the given local pose, with a SimpleWing of that rectangle and a
	/// default Aerofoil plus a ControlSurface of that type and maximum deflection on the same
	/// object.
	/// </summary>
	static void Wing(GameObject airplane, string name, Vector3 position, Quaternion rotation, Vector2 size, ControlSurface.SurfaceType type, float maxDeflection)
	{
		GameObject wing = Object(name, airplane);
		wing.transform.localPosition = position;
		wing.transform.localRotation = rotation;
		Set(wing.AddComponent<SimpleWing>(), "_wingRect", size, "_aerofoil", new Aerofoil());
		Set(wing.AddComponent<ControlSurface>(), "_type", type, "_maxDeflection", maxDeflection);
	}
}
