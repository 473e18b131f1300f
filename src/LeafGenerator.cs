/*
 * Builds one mesh at Start from randomly placed quads scattered over the triangles of supportMesh,
 * and gives it to a MeshFilter and a MeshRenderer added to this object. Each quad sits at a random
 * point of a random triangle, with a random tilt, heading and size, and takes the vertex colour
 * found at that point. All quads go into shared vertex, index, UV and colour lists that are
 * uploaded in one step.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeafGenerator : MonoBehaviour
{

    public MeshFilter supportMesh;

    /// <summary>
    /// Within this inspector range the mesh has at most 500 × 4 = 2000 vertices.
    /// </summary>
    [Range(1, 500)] public int numberOfLeaves = 50;

    public Vector2 leafSizeMinMax;
    public Material leafMaterial;

    MeshFilter mf;
    MeshRenderer mr;

    void Start()
    {
        mf = gameObject.AddComponent<MeshFilter>();
        mr = gameObject.AddComponent<MeshRenderer>();

        BuildLeaves();
    }

    void BuildLeaves()
    {

        //Mesh used as grass parent( actual board model)
        Vector3[] verts = supportMesh.sharedMesh.vertices;
        int[] tris = supportMesh.sharedMesh.triangles;
        Color[] colors = supportMesh.sharedMesh.colors;

        Matrix4x4 mat = new Matrix4x4();

        // The unit quad template is 1 wide and centred on x, and runs from 0 to 1 high, so the
        // placement point lies on its bottom edge.
        Vector3 vtl = new Vector3(-.5f, 1, 0);
        Vector3 vtr = new Vector3(.5f, 1, 0);
        Vector3 vbl = new Vector3(-.5f, 0, 0);
        Vector3 vbr = new Vector3(.5f, 0, 0);

        Vector3 uvtl = new Vector3(0, 1);
        Vector3 uvtr = new Vector3(1, 1);
        Vector3 uvbl = new Vector3(0, 0);
        Vector3 uvbr = new Vector3(1, 0);

        List<Vector3> verticies = new List<Vector3>(4 * numberOfLeaves);
        List<int> indices = new List<int>(6 * numberOfLeaves);
        List<Vector2> uvs = new List<Vector2>(4 * numberOfLeaves);
        List<Color> col = new List<Color>(4 * numberOfLeaves);


        var meshB = supportMesh.mesh.bounds;

        for (int i = 0; i < numberOfLeaves; i++)
        {
            // Triangles are picked by index with equal odds, whatever their area.
            int randomTriangle = Random.Range(0, tris.Length / 3);

            Vector3 a = verts[tris[randomTriangle * 3]];
            Vector3 b = verts[tris[randomTriangle * 3 + 1]];
            Vector3 c = verts[tris[randomTriangle * 3 + 2]];

            float t1 = Random.value;
            float t2 = Random.value;

            Vector3 p = Vector3.Lerp(a, b, t1);
            // The two lerps give a, b and c the weights (1-t2)(1-t1), (1-t2)t1 and t2. For
            // example, t1 = t2 = 0.5 gives 0.25a + 0.25b + 0.5c.
            p = Vector3.Lerp(p, c, t2);

            Vector3 scale = Vector3.one * Random.Range(leafSizeMinMax.x, leafSizeMinMax.y);

            // An X tilt of 120 to 170 degrees makes the quad's top edge point below horizontal.
            // Its y share runs from -0.5 to about -0.98 of the height, and Y gives any heading.
            mat.SetTRS(p, Quaternion.Euler(new Vector3(Random.Range(120f, 170f), Random.Range(0f, 360f), 0)), scale);

            int at = verticies.Count;

            verticies.Add(mat.MultiplyPoint(vtl));
            verticies.Add(mat.MultiplyPoint(vtr));
            verticies.Add(mat.MultiplyPoint(vbl));
            verticies.Add(mat.MultiplyPoint(vbr));

            Color colorP;
            // Colours use the same t1 and t2 weights as the position. A support mesh without
            // vertex colours gives black leaves.
            if (colors.Length > 0)
            {
                Color ca = colors[tris[randomTriangle * 3]];
                Color cb = colors[tris[randomTriangle * 3 + 1]];
                Color cc = colors[tris[randomTriangle * 3 + 2]];

                colorP = Color.Lerp(ca, cb, t1);
                colorP = Color.Lerp(colorP, cc, t2);
            }
            else
            {
                colorP = Color.black;
            }

            col.Add(colorP);
            col.Add(colorP);
            col.Add(colorP);
            col.Add(colorP);


            uvs.Add(uvtl); uvs.Add(uvtr);
            uvs.Add(uvbl); uvs.Add(uvbr);

            // Each quad gets two triangles, tl-tr-bl and bl-tr-br. They are offset by at, which
            // was read before this leaf's four vertices were added.
            indices.Add(at); indices.Add(at + 1); indices.Add(at + 2);
            indices.Add(at + 2); indices.Add(at + 1); indices.Add(at + 3);
        }

        Mesh m = new Mesh();
        m.SetVertices(verticies);
        // Can make assumption that all grass shares same indice pattern
        m.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
        m.SetUVs(0, uvs);
        m.SetColors(col);
        m.RecalculateNormals();
        m.RecalculateBounds();

        mf.mesh = m;
        mr.material = leafMaterial;

    }
}
