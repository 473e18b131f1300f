// Plain stand-in for Unity's Mesh and MeshFilter (UnityEngine.dll): mesh data is kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0 }

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Color[] cols = new Color[0];
		Vector4[][] uvs = { new Vector4[0], new Vector4[0], new Vector4[0], new Vector4[0] };
		List<int[]> subs = new List<int[]> { new int[0] };
		List<string> shapeNames = new List<string>();
		List<List<Vector3[][]>> shapeFrames = new List<List<Vector3[][]>>();
		internal MeshFilter owner;
		public Bounds bounds;

		internal Mesh Copy()
		{
			Mesh m = new Mesh { name = name, verts = verts, norms = norms, cols = cols, uvs = (Vector4[][])uvs.Clone(), subs = new List<int[]>(subs), bounds = bounds };
			m.shapeNames = new List<string>(shapeNames);
			foreach (List<Vector3[][]> frames in shapeFrames) m.shapeFrames.Add(new List<Vector3[][]>(frames));
			return m;
		}

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } }
		public Vector2[] uv { get { return GetUV(0); } }
		public Vector2[] uv4 { get { return GetUV(3); } }
		Vector2[] GetUV(int c) { return System.Array.ConvertAll(uvs[c], v => new Vector2(v.x, v.y)); }
		void SetUV(int c, IList<Vector2> v) { Vector4[] a = new Vector4[v.Count]; for (int i = 0; i < a.Length; i++) a[i] = new Vector4(v[i].x, v[i].y, 0, 0); uvs[c] = a; }

		public int vertexCount { get { return verts.Length; } }
		public int subMeshCount { get { return subs.Count; } }
		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] s in subs) all.AddRange(s); return all.ToArray(); }
			set { subs = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); }
		}

		public void SetVertices(List<Vector3> inVertices) { verts = inVertices.ToArray(); }
		public void SetNormals(List<Vector3> inNormals) { norms = inNormals.ToArray(); }
		public void SetColors(List<Color> inColors) { cols = inColors.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs) { SetUV(channel, uvs); }
		public void SetUVs(int channel, List<Vector3> uvs) { this.uvs[channel] = uvs.ConvertAll(v => new Vector4(v.x, v.y, v.z, 0)).ToArray(); }
		public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh); }
		/// <summary>
		/// A submesh index past the end grows the list with empty submeshes in this stub, whereas
		/// Unity logs an error and sets nothing until subMeshCount is raised.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			while (subs.Count <= submesh) subs.Add(new int[0]);
			subs[submesh] = (int[])indices.Clone();
			RecalculateBounds();
		}
		public int[] GetIndices(int submesh) { return (int[])subs[submesh].Clone(); }

		/// <summary>
		/// frameWeight is dropped in this stub, whereas Unity keeps it as the weight of the added
		/// frame.
		/// </summary>
		public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
		{
			int s = shapeNames.IndexOf(shapeName);
			if (s < 0) { shapeNames.Add(shapeName); shapeFrames.Add(new List<Vector3[][]>()); s = shapeNames.Count - 1; }
			shapeFrames[s].Add(new[] { (Vector3[])deltaVertices?.Clone(), (Vector3[])deltaNormals?.Clone(), (Vector3[])deltaTangents?.Clone() });
		}
		public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
		{
			Vector3[][] f = shapeFrames[shapeIndex][frameIndex];
			Vector3[][] outs = { deltaVertices, deltaNormals, deltaTangents };
			for (int i = 0; i < 3; i++) if (f[i] != null && outs[i] != null) System.Array.Copy(f[i], outs[i], System.Math.Min(f[i].Length, outs[i].Length));
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the average of the face normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			foreach (int[] s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(verts[s[i + 1]] - verts[s[i]], verts[s[i + 2]] - verts[s[i]]).normalized;
					n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		/// <summary>
		/// Empty here; in Unity it is only a hint for frequent updates and changes no mesh data.
		/// </summary>
		public void MarkDynamic() { }

		// Stand-in only: blank placeholder meshes for the example (Unity's cube and quad primitives, 1 unit, centred).
		public static Mesh CreateQuad()
		{
			Mesh m = new Mesh { name = "Quad" };
			m.verts = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
			m.norms = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
			m.SetUV(0, new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) });
			m.triangles = new[] { 0, 3, 1, 3, 0, 2 };
			return m;
		}
		public static Mesh CreateCube()
		{
			Mesh m = new Mesh { name = "Cube" };
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> t = new List<int>();
			foreach (Vector3 d in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
			{
				Vector3 a = d.y != 0 ? Vector3.right : Vector3.up, b = Vector3.Cross(d, a);
				int k = v.Count;
				for (int i = 0; i < 4; i++)
				{
					float s = (i & 1) == 0 ? -0.5f : 0.5f, r = (i & 2) == 0 ? -0.5f : 0.5f;
					v.Add(d * 0.5f + a * s + b * r); n.Add(d); uv.Add(new Vector2(s + 0.5f, r + 0.5f));
				}
				t.AddRange(new[] { k, k + 1, k + 2, k + 2, k + 1, k + 3 });
			}
			m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// As Unity: the first get gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get { if (sharedMesh != null && (object)sharedMesh.owner != this) { sharedMesh = sharedMesh.Copy(); sharedMesh.name += " Instance"; sharedMesh.owner = this; } return sharedMesh; }
			set { sharedMesh = value; }
		}
	}
}
