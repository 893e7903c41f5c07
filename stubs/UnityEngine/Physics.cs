// Placeholder until the physics stand-in lands.
namespace UnityEngine
{
	public static partial class Physics
	{
		internal static void Simulate(float dt) { }
	}
}
// Placeholder types (the physics colleague replaces this whole file).
namespace UnityEngine
{
	public class Rigidbody : Component { }
	public class Collider : Component { }
	public class Collider2D : Component { }
}
