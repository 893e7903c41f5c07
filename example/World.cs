// The host's part: the world around the flight, built as blank placeholders for the level scenes: balloons,
// rising air currents, AI traffic on tracks (a tanker with its fuel cable), the weather a mission asks for
// (turbulence, crosswind, rain), a bridge to fly under and the wreck an airplane leaves at a crash.
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// Balloons under a BalloonManager, in a row until the level places them at random above the ground.
	public static BalloonManager Balloons(GameObject parent, int count)
	{
		GameObject root = Object("Balloons", parent);
		Material[] colours = { new Material((Shader)null) { name = "Red" }, new Material((Shader)null) { name = "Yellow" } };
		for (int i = 0; i < count; i++)
		{
			GameObject balloon = Object("Balloon" + (i + 1), root, typeof(MeshRenderer));
			balloon.transform.position = new Vector3(i * 100, 500, 0);
			SphereCollider sphere = balloon.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 10;
			Set(balloon.AddComponent<Balloon>(), "_materials", colours);
		}
		return root.AddComponent<BalloonManager>();
	}

	/// Rising air currents under PushUpAirCurrents, one near each point on the ground: trigger columns 2 km high
	/// (a glider's level places them at random near there, another airplane's level turns them off).
	public static PushUpAirCurrents AirCurrents(GameObject parent, params Vector3[] near)
	{
		GameObject root = Object("AirCurrents", parent);
		for (int i = 0; i < near.Length; i++)
		{
			GameObject current = Object("AirCurrent" + (i + 1), root);
			current.transform.position = near[i];
			CapsuleCollider column = current.AddComponent<CapsuleCollider>();
			column.isTrigger = true;
			column.radius = 150;
			column.height = 2000;
			column.direction = 1;
			column.center = new Vector3(0, 1000, 0);
			current.AddComponent<PushUpAirTrigger>();
		}
		return root.AddComponent<PushUpAirCurrents>();
	}

	/// A bridge with a trigger under its span: flying through it registers the UnderTheBridge achievement.
	public static TriggerAchievement Bridge(GameObject parent, Vector3 at, float span)
	{
		GameObject under = Object("UnderTheBridge", Object("Bridge", parent));
		under.transform.position = at + new Vector3(0, 15, 0);
		BoxCollider box = under.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(span, 30, 20);
		return Set(under.AddComponent<TriggerAchievement>(), "_achievement", Social.AchievementManager.AchievementType.UnderTheBridge);
	}

	/// An object that follows a Track through the points (a Catmull-Rom path, 8 nodes between two points) at that
	/// speed and starts again at its end; the level pauses it with the game.
	public static FollowTrackAI AiTraffic(GameObject parent, string name, float speed, params Vector3[] points)
	{
		Track track = Child<Track>(parent, name + "Track", "_betweenNodeCount", 8);
		for (int i = 0; i < points.Length; i++)
		{
			Child<TrackControlPoint>(track.gameObject, "Point" + (i + 1)).transform.position = points[i];
		}
		FollowTrackAI ai = Child<FollowTrackAI>(parent, name, "_track", track, "_speed", speed);
		ai.transform.position = points[0];
		return ai;
	}

	/// A tanker on its track with a fuel cable attached to the receiver flying in formation behind and below it.
	public static FuelCable Tanker(GameObject parent, float speed, params Vector3[] points)
	{
		GameObject tanker = AiTraffic(parent, "Tanker", speed, points).gameObject;
		Object("Receiver", tanker).transform.localPosition = new Vector3(0, -12, -40);
		FuelCable cable = Child<FuelCable>(tanker, "FuelCable", "_scale", 0.2f);
		cable.transform.localPosition = new Vector3(0, -1, -8);
		cable.Target = tanker.transform.Find("Receiver");
		cable.Attach = true;
		return cable;
	}

	/// The weather of a mission: turbulence of that intensity (it shakes the airplane's model, the more the higher it
	/// flies above 750 m), a crosswind of that intensity blowing toward that heading (degrees; 0 north, 90 east)
	/// within 3 km of the point, and rain that follows the airplane. Also the world shortcuts (FlyIntoWind).
	public static void Weather(MissionController mission, float turbulence, float crosswind, Vector3 windAt, float windToward)
	{
		GameObject wind = Object("Crosswind");
		wind.transform.position = windAt;
		wind.transform.rotation = Quaternion.Euler(0, windToward + 90, 0);
		Set(mission, "_turbulence", new MissionController.TurbulenceSettings { Intensity = turbulence },
			"_crosswind", new MissionController.CrosswindSettings { Direction = wind.transform, Intensity = crosswind });
		Object("Rain", null, typeof(ParticleSystem), typeof(Rain));
		Object("WorldShortcut", null, typeof(WorldShortcut));
	}

	/// The wreck an airplane leaves at a crash, given to every airplane prefab: its parts under an Exploder that
	/// scatters them and a fire; the scene's pool keeps it and puts the parts back when the airplane is restored.
	static void RegisterWreck()
	{
		GameObject wreck = Engine.Prefab("Wreck", go =>
		{
			GameObject parts = Object("Parts", go);
			string[] names = { "Fuselage", "LeftWing", "RightWing", "Tail" };
			Vector3[] places = { Vector3.zero, new Vector3(-3, 0.5f, 0), new Vector3(3, 0.5f, 0), new Vector3(0, 0.5f, -4) };
			for (int i = 0; i < names.Length; i++)
			{
				GameObject part = Object(names[i], parts);
				part.transform.localPosition = places[i];
				part.AddComponent<Rigidbody>().mass = 50;
				part.AddComponent<BoxCollider>().size = i == 0 ? new Vector3(1.2f, 1.4f, 4) : new Vector3(2, 0.3f, 1.2f);
			}
			GameObject fire = Object("Fire", parts, typeof(ParticleSystem));
			Set(parts.AddComponent<Exploder>(), "_explosionDirection", new Vector3(0, 300, 0), "_directionRandomness", new Vector3(600, 100, 600),
				"_rotationRandomness", new Vector3(100, 100, 100), "_showChance", 1f, "_effectTransform", fire.transform);
		});
		foreach (string airplane in Airplanes)
		{
			Set(Resources.Load<GameObject>("Prefabs/Airplanes/" + airplane).GetComponent<Airplane>(), "_wreckPrefab", wreck);
		}
	}
}

/// The host's shortcuts in place of flying there by hand, and a report of the world:
/// `call WorldShortcut.FlyToBalloon` puts the airplane in flight 150 m south of the nearest balloon, heading for it;
/// `call WorldShortcut.FlyIntoAirCurrent` puts it 300 m up in the nearest air current; `call WorldShortcut.FlyIntoWind`
/// puts it where the mission's crosswind blows; `call WorldShortcut.Report` prints the airplane, the balloons, the
/// currents, the traffic, the fuel cable and the wreck.
public class WorldShortcut : MonoBehaviour
{
	public void FlyToBalloon()
	{
		Fly(Nearest(FindObjectsOfType<Balloon>()), new Vector3(0, 0, -150), 40, "balloon");
	}

	public void FlyIntoAirCurrent()
	{
		Fly(Nearest(FindObjectsOfType<PushUpAirTrigger>()), new Vector3(0, 300, 0), 30, "air current");
	}

	public void FlyIntoWind()
	{
		GameObject wind = GameObject.Find("Crosswind");
		Fly(wind != null ? wind.transform : null, Vector3.zero, 40, "crosswind");
	}

	public void Report()
	{
		Airplane airplane = FindObjectOfType<Airplane>();
		if (airplane != null)
		{
			Debug.Log(string.Format("airplane {0} at {1}, {2:0} m up, velocity {3}, model shaken by {4}", airplane.GetCurrentState(), airplane.Position,
				airplane.GetRelativeAltitude(), airplane.rigidbody.velocity, airplane.Model.transform.localPosition));
		}
		Debug.Log("balloons up: " + FindObjectsOfType<Balloon>().Length + ", collected in all: " + App.User.TotalLoons + "; air currents on: " + FindObjectsOfType<PushUpAirTrigger>().Length);
		foreach (FollowTrackAI ai in FindObjectsOfType<FollowTrackAI>())
		{
			Debug.Log(ai.name + " at " + ai.transform.position);
		}
		foreach (FuelCable cable in FindObjectsOfType<FuelCable>())
		{
			Debug.Log("fuel cable " + (cable.Attach ? "attached" : "loose") + ", " + cable.transform.localScale.z.ToString("0.0") + " m long");
		}
		foreach (Rigidbody part in FindObjectsOfType<Rigidbody>())
		{
			if (part.transform.parent == null && part.GetComponent<Airplane>() == null) Debug.Log("wreck part " + part.name + " at " + part.transform.position);
		}
	}

	static Transform Nearest(Component[] all)
	{
		Airplane plane = FindObjectOfType<Airplane>();
		Transform best = null;
		foreach (Component c in plane != null ? all : new Component[0])
		{
			if (best == null || Vector3.Distance(c.transform.position, plane.Position) < Vector3.Distance(best.position, plane.Position)) best = c.transform;
		}
		return best;
	}

	static void Fly(Transform to, Vector3 offset, float speed, string what)
	{
		if (to == null || FindObjectOfType<Airplane>() == null)
		{
			Debug.Log("no " + what + " here");
			return;
		}
		FindObjectOfType<Airplane>().RestoreSnapshot(new AirplaneSnapshot(to.position + offset, Quaternion.identity, new Vector3(0, 0, speed), 1f, Airplane.State.Flying));
	}
}
