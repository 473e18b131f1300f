/*
 * Rebuilds a UI Image's mesh so that the first six vertices, the two triangles of a quad, carry
 * corner coordinates from -1 to 1 in their uv1 channel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class JumpyImage : Image
{
    List<UIVertex> vertices = new List<UIVertex>();

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        base.OnPopulateMesh(vh);

        vertices.Clear();
        vh.GetUIVertexStream(vertices);

        // UIVertex is a struct, so each vertex is copied out, edited and written back; indices 2
        // and 3, and 5 and 0, share a corner, and any vertices past index 5 keep the uv1 the base
        // produced.
        UIVertex vertex = vertices[0];
        vertex.uv1 = new Vector2(-1f, 1f);
        vertices[0] = vertex;

        vertex = vertices[1];
        vertex.uv1 = new Vector2(-1f, -1f);
        vertices[1] = vertex;

        vertex = vertices[2];
        vertex.uv1 = new Vector2(1f, -1f);
        vertices[2] = vertex;

        vertex = vertices[3];
        vertex.uv1 = new Vector2(1f, -1f);
        vertices[3] = vertex;

        vertex = vertices[4];
        vertex.uv1 = new Vector2(1f, 1f);
        vertices[4] = vertex;

        vertex = vertices[5];
        vertex.uv1 = new Vector2(-1f, 1f);
        vertices[5] = vertex;

        // The helper is cleared before the edited stream is added back, or both meshes would be
        // drawn.
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertices);
    }
}
