using System;
using UnityEngine;

/// Lift, drag and pitching moment coefficients of a wing section over the angle of attack in degrees
/// (-180..180). The defaults are a plain symmetric section that stalls past 15 degrees (give the main
/// wings a few degrees of incidence).
[Serializable]
public class Aerofoil
{
	public AnimationCurve CL = Curve(-180, 0, -90, 0, -25, -0.8f, -15, -1.3f, 0, 0, 15, 1.3f, 25, 0.8f, 90, 0, 180, 0);
	public AnimationCurve CD = Curve(-180, 0.1f, -90, 1.3f, -25, 0.5f, -15, 0.12f, 0, 0.03f, 15, 0.12f, 25, 0.5f, 90, 1.3f, 180, 0.1f);
	public AnimationCurve CM = Curve(-180, 0, 180, 0);

	/// A smooth curve through (time, value) pairs: each key's tangent is the slope between its neighbours.
	public static AnimationCurve Curve(params float[] pairs)
	{
		int n = pairs.Length / 2;
		var keys = new Keyframe[n];
		for (int i = 0; i < n; i++)
		{
			int a = Mathf.Max(i - 1, 0), b = Mathf.Min(i + 1, n - 1);
			float slope = a == b ? 0 : (pairs[2 * b + 1] - pairs[2 * a + 1]) / (pairs[2 * b] - pairs[2 * a]);
			keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1], slope, slope);
		}
		return new AnimationCurve(keys);
	}
}
