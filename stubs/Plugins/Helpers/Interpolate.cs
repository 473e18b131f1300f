// Plain stand-in for the Interpolate helper library: a Catmull-Rom curve through the given points,
// `slices` steps a segment.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] points, int slices, bool loop)
	{
		int count = points.Length;
		if (count < 2)
		{
			foreach (Vector3 p in points) yield return p;
			yield break;
		}
		int segments = loop ? count : count - 1;
		yield return points[0];
		for (int s = 0; s < segments; s++)
		{
			Vector3 p0 = Point(points, s - 1, loop), p1 = Point(points, s, loop), p2 = Point(points, s + 1, loop), p3 = Point(points, s + 2, loop);
			for (int i = 1; i <= slices; i++)
			{
				float t = i / (float)slices, t2 = t * t, t3 = t2 * t;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}

	static Vector3 Point(Vector3[] points, int i, bool loop)
	{
		int n = points.Length;
		if (loop) return points[((i % n) + n) % n];
		return points[Mathf.Clamp(i, 0, n - 1)];
	}
}
