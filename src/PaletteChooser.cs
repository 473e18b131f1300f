/*
 * Rebuilds the mesh as one submesh in which every vertex's first UV is set to the sample given for
 * the submesh it came from, so one material can color each former submesh differently. The fourth
 * UV channel is copied over unchanged, and the renderer keeps only its first material.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaletteChooser : MonoBehaviour {
    private Mesh originalMesh;
    public List<Vector2> samples;

    // Use this for initialization
    void Start() {
        originalMesh = GetComponent<MeshFilter>().sharedMesh;
        UpdateMesh();
    }

    private void UpdateMesh() {
        if (originalMesh == null) {
            originalMesh = GetComponent<MeshFilter>().sharedMesh;
        }

        Vector2[] newUv = new Vector2[originalMesh.vertexCount];
        List<int> newTriangles = new List<int>();

        for (int i = 0; i < originalMesh.subMeshCount; i++) {
            // samples needs at least one entry per submesh; a vertex shared by several submeshes
            // keeps the sample of the last one.
            Vector2 s = samples[i];
            var inx = originalMesh.GetIndices(i);
            for (int j = 0; j < inx.Length; j++) {
                newTriangles.Add(inx[j]);
                newUv[inx[j]] = s;
            }
        }

        Mesh newMesh = new Mesh();
        newMesh.SetVertices(new List<Vector3>(originalMesh.vertices));
        newMesh.SetNormals(new List<Vector3>(originalMesh.normals));
        newMesh.SetUVs(0, new List<Vector2>(newUv));
        newMesh.SetUVs(3, new List<Vector2>(originalMesh.uv4));
        newMesh.SetIndices(newTriangles.ToArray(), MeshTopology.Triangles, 0);
        newMesh.RecalculateBounds();
        GetComponent<MeshFilter>().mesh = newMesh;

        var r = GetComponent<MeshRenderer>();
        r.materials = new Material[] { r.materials[0] };
    }

    void OnValidate() {
    }
}
