/*
 * Rescales a mesh by scale, working from vertices copied in Awake.
 */
using UnityEngine;

/// <summary>
/// Scales the object's mesh from its original vertices.
/// </summary>
public class MeshModifier : MonoBehaviour {

	public Vector3 scale = Vector3.one;

	private Vector3[] originalVertices;

	void Awake() {
		originalVertices = GetComponent<MeshFilter>().mesh.vertices;
	}

	public void ApplyChanges() {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = new Vector3[originalVertices.Length];
		for(int i = 0; i < vertices.Length; i++) {
			// Vertex (0.5, 0, 1) with scale (2, 1, 1) becomes (1, 0, 1). Repeated calls do not
			// compound, because each starts from the originals.
			vertices[i] = Vector3.Scale(originalVertices[i], scale);
		}
		mesh.vertices = vertices;
		// Bounds are recalculated so culling matches the new size.
		mesh.RecalculateBounds();
	}
}
