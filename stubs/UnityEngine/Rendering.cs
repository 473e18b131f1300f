// Plain stand-in for Unity's rendering state (UnityEngine.dll): renderers, materials, shaders,
// textures, sprites, text meshes, Graphics, Gizmos and UnityEngine.Rendering. No renderer: values are kept, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Property values of a Material or MaterialPropertyBlock (textures are not kept: nothing reads them). Replaced, never changed, once handed to a Renderer.
	internal class PropertyStore
	{
		internal Dictionary<int, float> floats = new Dictionary<int, float>();
		internal Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

		internal PropertyStore Copy()
		{
			return new PropertyStore { floats = new Dictionary<int, float>(floats), vectors = new Dictionary<int, Vector4>(vectors) };
		}
		internal float F(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
		internal Vector4 V(int id) { Vector4 v; return vectors.TryGetValue(id, out v) ? v : new Vector4(); }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static Dictionary<string, int> ids = new Dictionary<string, int>();

		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}
		/// <summary>
		/// Global values are dropped in this stub; Unity keeps them for all shaders and returns
		/// them from Shader.GetGlobalVector and Shader.GetGlobalTexture.
		/// </summary>
		public static void SetGlobalVector(string name, Vector4 value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}

	public class Material : Object
	{
		internal PropertyStore props = new PropertyStore();
		internal Renderer owner;
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; props = source.props.Copy(); name = source.name; }

		public void SetColor(int id, Color value) { props.vectors[id] = new Vector4(value.r, value.g, value.b, value.a); }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int id, float value) { props.floats[id] = value; }
		public void SetInt(int id, int value) { SetFloat(id, value); }
		public void SetTexture(string name, Texture value) { }
		public float GetFloat(string name) { return props.F(Shader.PropertyToID(name)); }
	}

	public class MaterialPropertyBlock
	{
		internal PropertyStore props = new PropertyStore();

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int id, Color value) { props.vectors[id] = new Vector4(value.r, value.g, value.b, value.a); }
		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int id, Vector4 value) { props.vectors[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int id, float value) { props.floats[id] = value; }
		public void SetTexture(string name, Texture value) { }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { Vector4 v = props.V(id); return new Color(v.x, v.y, v.z, v.w); }
		public float GetFloat(string name) { return props.F(Shader.PropertyToID(name)); }
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		PropertyStore block = new PropertyStore();
		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { Material[] a = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; a[0] = value; mats = a; }
		}

		// As Unity: the first get gives this renderer its own copy of the shared material.
		public Material material
		{
			get { Material m = sharedMaterial; if (m != null && (object)m.owner != this) sharedMaterial = m = Instance(m); return m; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				Material[] a = (Material[])mats.Clone();
				for (int i = 0; i < a.Length; i++)
					if (a[i] != null && (object)a[i].owner != this) a[i] = Instance(a[i]);
				mats = a;
				return (Material[])a.Clone();
			}
			set { mats = (Material[])value.Clone(); }
		}
		Material Instance(Material m) { return new Material(m) { name = m.name + " (Instance)", owner = this }; }

		public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.props = block.Copy(); }
		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties == null ? new PropertyStore() : properties.props.Copy(); }

		// World box of the MeshFilter's mesh bounds; a unit box at the position when there is no mesh.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.one);
				return mf.sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }

		// Reads the size from a PNG header; anything else gives Unity's 8x8 stand-in and false.
		public bool LoadImage(byte[] data)
		{
			// A JPG, which Unity also decodes, falls to the 8x8 case here, and no pixels are kept
			// from either format.
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			w = 8; h = 8;
			return false;
		}
	}

	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; }
		public void DiscardContents() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		/// <summary>
		/// Rect and pivot are ignored here; a Unity sprite keeps them as its rect and pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class Graphics
	{
		/// <summary>
		/// Empty here; Unity draws source into dest through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
	public enum CameraEvent { AfterImageEffects = 19 }
	public enum BuiltinRenderTextureType { CameraTarget = 2 }

	public struct RenderTargetIdentifier
	{
		/// <summary>
		/// Both conversions drop the target, so every identifier is the same empty value, unlike
		/// Unity, where each one names its texture or built-in target.
		/// </summary>
		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(); }
		public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier(); }
	}

	public class CommandBuffer
	{
		/// <summary>
		/// Records nothing here; a Unity command buffer queues the blit to run when the buffer
		/// executes.
		/// </summary>
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
		public void Release() { }
	}
}
