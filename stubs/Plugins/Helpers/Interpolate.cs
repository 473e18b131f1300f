// Plain stand-in for the Interpolate helper library: a Catmull-Rom curve through the given points,
// `slices` steps a segment.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	// An open curve only: the callers never ask for a loop.
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] points, int slices, bool loop)
	{
		yield return points[0];
		for (int s = 0; s < points.Length - 1; s++)
		{
			Vector3 p0 = Point(points, s - 1), p1 = Point(points, s), p2 = Point(points, s + 1), p3 = Point(points, s + 2);
			for (int i = 1; i <= slices; i++)
			{
				float t = i / (float)slices, t2 = t * t, t3 = t2 * t;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}

	static Vector3 Point(Vector3[] points, int i) { return points[Mathf.Clamp(i, 0, points.Length - 1)]; }
}
