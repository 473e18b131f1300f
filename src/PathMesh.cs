/*
 * Bends a mesh along a Spline between the fractions start and end of its length. Start maps each
 * vertex's x across the mesh bounds to 0..1, and each Update turns that into a path position and
 * normal, rotates the vertex's y and z by the normal's angle and places it there. With
 * isBlendShape, blend shape frame 0 vertex deltas scaled by blendWeight are added first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathMesh : MonoBehaviour {
	public Spline path;
	MeshFilter mf;
	[Range(0f, 1f)]
	public float start = 0f;
	[Range(0f, 1f)]
	public float end = 1f;

	public bool isBlendShape;
	[Range(0f, 1f)]
	public float blendWeight = 0f;

	Vector3[] verts;
	Vector3[] newVerts;
	Bounds bounds;
	Mesh m;

	Vector3[] deltaVerts;
	Vector3[] deltaNormals;
	Vector3[] deltaTangents;

	float[] factors;

	// Use this for initialization
	void Start() {
		mf = GetComponent<MeshFilter>();
		// mf.mesh gives this object its own mesh instance, which Update rewrites every frame.
		m = mf.mesh;

		if (isBlendShape) {
			deltaVerts = new Vector3[m.vertexCount];
			deltaNormals = new Vector3[m.vertexCount];
			deltaTangents = new Vector3[m.vertexCount];
			m.GetBlendShapeFrameVertices(0, 0, deltaVerts, deltaNormals, deltaTangents);
		}

		m.MarkDynamic();
		verts = m.vertices;
		bounds = m.bounds;
		newVerts = new Vector3[verts.Length];

		factors = new float[m.vertexCount];
		for (int i = 0; i < m.vertexCount; i++) {
			// Example: bounds x from -1 to 1 put a vertex at x 0 at 0.5; with start 0.2 and end
			// 0.4 it follows the path at 0.3.
			float factor = (verts[i].x - bounds.min.x) / (bounds.max.x - bounds.min.x);
			factors[i] = factor;
		}
	}

	// Update is called once per frame
	void Update() {
		if (path == null) return;
		int segment = path.GetPoint(start);

		Vector3 p, n;
		int c = m.vertexCount;
		for (int i = 0; i < c; i++) {
			float factor = Mathf.Lerp(start, end, factors[i]);
			path.GetPositionNormal(factor,out p, out n, segment);
			float angle = Mathf.Atan2(n.y, n.x) * Mathf.Rad2Deg;
			Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);

			Vector3 v = verts[i];
			if(isBlendShape)
				v += deltaVerts[i] * blendWeight;

			// x is dropped because the path supplies the lengthwise position; y and z go to world
			// scale, are rotated and offset by the path point, then return to local space.
			Vector3 pp = transform.TransformVector(new Vector3(0f, v.y, v.z));
			Vector3 newVert = (rot * pp) + p - transform.position;
			newVert = transform.InverseTransformVector(newVert);
			newVerts[i] = newVert;
		}

		m.vertices = newVerts;

		m.RecalculateBounds();
		// Normals are recalculated after each bend.
		m.RecalculateNormals();
	}

	void ComputeFlatNormals(Mesh m) {
		Vector3[] v = m.vertices;

		List<Vector3> normals = new List<Vector3>();
		for (int i = 0; i < v.Length / 3; i++) {
			var v1 = v[i * 3];
			var v2 = v[i * 3 + 1];
			var v3 = v[i * 3 + 2];

			Vector3 normal = Vector3.Cross(v2 - v1, v3 - v1);

			normals.Add(normal);
			normals.Add(normal);
			normals.Add(normal);
		}

		m.SetNormals(normals);
	}
}
