using UnityEngine;

/// Small vector helpers for the tilt controllers: rotations about one axis (radians) and a 2D dot product.
public static class VectorUtil
{
	public static void RotateX(ref Vector3 v, float angle)
	{
		float s = Mathf.Sin(angle), c = Mathf.Cos(angle);
		v = new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
	}

	public static void RotateY(ref Vector3 v, float angle)
	{
		float s = Mathf.Sin(angle), c = Mathf.Cos(angle);
		v = new Vector3(v.x * c + v.z * s, v.y, -v.x * s + v.z * c);
	}

	public static float Dot2d(float x1, float y1, float x2, float y2)
	{
		return x1 * x2 + y1 * y2;
	}
}
