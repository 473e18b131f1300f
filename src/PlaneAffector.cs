/*
 * Pushes a plane mesh downward around a tracked object and lets the dents fade. Start splits the
 * mesh so each triangle has its own three vertices, which lets the per-triangle flat normals apply
 * unshared. Each Update moves every Affector into the plane's local space, caps vertex depth under
 * it, relaxes all depths toward zero and recomputes normals.
 */
using System.Collections.Generic;
using UnityEngine;

public class Affector {
	public GameObject source;
	public float radius;

	Vector3 relPos;
	float relRadius;
	AnimationCurve curve;

	public void Update(Transform space) {
		curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		relPos = space.InverseTransformPoint(source.transform.position);
		// The radius is divided by the source's x scale.
		relRadius = radius / source.transform.localScale.x;
	}

	public Vector3 Apply(Vector3 pos) {
		Vector3 p = pos;
		Vector3 p1 = new Vector3(pos.x, pos.y, 0f);
		Vector3 p2 = new Vector3(relPos.x, relPos.y, 0f);
		// offset is 1 at the source and 0 at the radius edge, e.g. halfway out gives 0.5.
		float offset = (1f - (p1-p2).magnitude / (relRadius)) ;
		float height = -curve.Evaluate(offset);
		// Only lowers z: at the center the cap is -0.003, falling to 0 at the edge.
		p.z = Mathf.Min(p.z, height * 0.003f);
		return p;
	}
}

public class PlaneAffector : MonoBehaviour {
	List<Affector> affectors = new List<Affector>();

	// Use this for initialization
	void Start() {
		Mesh m = GetComponent<MeshFilter>().mesh;
		var triangles = m.triangles;
		var verts = m.vertices;
		var uv = m.uv;
		var newVerts = new List<Vector3>(triangles.Length * 3);
		var newUv = new List<Vector2>(triangles.Length * 3);
		var newTriangles = new List<int>(triangles.Length);

		for (int i = 0; i < triangles.Length / 3; i++) {
			var inx = newVerts.Count;
			newVerts.Add(verts[triangles[i * 3]]);
			newVerts.Add(verts[triangles[i * 3 + 1]]);
			newVerts.Add(verts[triangles[i * 3 + 2]]);

			newUv.Add(uv[triangles[i * 3]]);
			newUv.Add(uv[triangles[i * 3 + 1]]);
			newUv.Add(uv[triangles[i * 3 + 2]]);

			newTriangles.Add(inx);
			newTriangles.Add(inx + 1);
			newTriangles.Add(inx + 2);
		}
		
		m.SetVertices(newVerts);
		m.SetTriangles(newTriangles, 0);
		m.SetUVs(0, newUv);
		m.RecalculateBounds();
		m.MarkDynamic();

		Affector affector = new Affector();
		// The single affector follows the object named "Cube".
		affector.source = GameObject.Find("Cube");
		affector.radius = 0.01f;
		affectors.Add(affector);
	}

	// Update is called once per frame
	void Update () {
		Mesh m = GetComponent<MeshFilter>().mesh;
		var verts = m.vertices;

		foreach(Affector a in affectors) {
			a.Update(transform);
		}

		for (int i = 0; i < m.vertexCount; i++) {
			for (int j = 0; j < affectors.Count; j++) {
				verts[i] = affectors[j].Apply(verts[i]);
			}
			// Each frame depth shrinks by 1 percent and z is kept at or below 0, so dents fade
			// back toward the flat plane.
			verts[i].z = Mathf.Min(verts[i].z*0.99f, 0f);
		}

		m.vertices = verts;
		ComputeFlatNormals(m);
	}

	void ComputeFlatNormals(Mesh m) {
		Vector3[] v = m.vertices;

		List<Vector3> normals = new List<Vector3>();
		for (int i = 0; i < v.Length / 3; i++) {
			var v1 = v[i * 3];
			var v2 = v[i * 3 + 1];
			var v3 = v[i * 3 + 2];

			// The unnormalized cross product of two edges is shared by all three vertices of the
			// triangle.
			Vector3 normal = Vector3.Cross(v2 - v1, v3 - v1);

			normals.Add(normal);
			normals.Add(normal);
			normals.Add(normal);
		}

		m.SetNormals(normals);
	}
}
