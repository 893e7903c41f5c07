// Stand-in for Interpolate, the community script (Unify wiki) of path and easing helpers: only the
// Catmull-Rom path through transforms. Written for this project from how the game's scripts call it.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	/// The points of a Catmull-Rom spline through the nodes' positions: each node followed by slices
	/// points on the way to the next, then the last node (the first again when looping).
	public static IEnumerable<Vector3> NewCatmullRom(Transform[] nodes, int slices, bool loop)
	{
		if (nodes == null || nodes.Length == 0)
		{
			yield break;
		}
		int n = nodes.Length;
		int segments = loop ? n : n - 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = Node(nodes, i - 1, loop), p1 = Node(nodes, i, loop), p2 = Node(nodes, i + 1, loop), p3 = Node(nodes, i + 2, loop);
			for (int s = 0; s <= slices; s++)
			{
				yield return CatmullRom(p0, p1, p2, p3, s / (float)(slices + 1));
			}
		}
		yield return Node(nodes, segments, loop);
	}

	static Vector3 Node(Transform[] nodes, int i, bool loop)
	{
		int n = nodes.Length;
		i = loop ? ((i % n) + n) % n : Mathf.Clamp(i, 0, n - 1);
		return nodes[i].position;
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t, t3 = t2 * t;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
