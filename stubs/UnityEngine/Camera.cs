// Plain stand-in for Unity's Camera (UnityEngine.dll): projection maths only, no renderer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		float fixedAspect = -1f;
		List<KeyValuePair<CameraEvent, CommandBuffer>> buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return fixedAspect > 0f ? fixedAspect : (float)pixelWidth / pixelHeight; } set { fixedAspect = value; } }

		// Unity's view matrix: camera space is right-handed, the camera looking down its -z.
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1)).inverse; } }

		// Screen x, y in pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			float d = -v.z, h = HalfHeight(d);
			return new Vector3((v.x / (h * aspect) * 0.5f + 0.5f) * pixelWidth, (v.y / h * 0.5f + 0.5f) * pixelHeight, d);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 v = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, -position.z);
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(v);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}

		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, where Render draws the camera's view into its
		/// target texture or the screen at once.
		/// </summary>
		public void Render() { }

		/// <summary>
		/// Buffers are only stored and listed back, and since nothing renders, none is ever
		/// executed, whereas Unity runs each one at its camera event.
		/// </summary>
		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer)); }
		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { buffers.RemoveAll(b => b.Key == evt && b.Value == buffer); }
		public CommandBuffer[] GetCommandBuffers(CameraEvent evt) { return buffers.Where(b => b.Key == evt).Select(b => b.Value).ToArray(); }
	}
}
