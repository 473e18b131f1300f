// Plain stand-in for Unity's UI package (UnityEngine.UI) and the canvas parts of UnityEngine.dll
// (Canvas, RectTransformUtility, UIVertex). Drawing nothing: a graphic only builds its vertex stream,
// which is kept for reading; raycasts test the pointer against the graphics' rectangles.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	// The GameObject needs a RectTransform (new GameObject(name, typeof(RectTransform))).
	public sealed class Canvas : Behaviour
	{
		// Unity's canvas update before rendering: here, every dirty graphic rebuilds its mesh now.
		public static void ForceUpdateCanvases()
		{
			foreach (Graphic g in FindObjectsOfType<Graphic>()) g.RebuildIfDirty();
		}
	}

	public static class RectTransformUtility
	{
		// With no camera (Screen Space Overlay), world coordinates are screen pixels.
		static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			Vector3 pos = screenPos;
			pos.z -= 100f;
			return new Ray(pos, Vector3.forward);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float dist;
			if (!plane.Raycast(ray, out dist)) return false;
			worldPoint = ray.GetPoint(dist);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint)) return false;
			localPoint = rect.InverseTransformPoint(worldPoint);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}
	}

	[Serializable]
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv1;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_Verts.Add(new UIVertex { position = position, color = color }); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

		// A flat triangle list: every three vertices make a triangle.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null) return;
			int start = m_Verts.Count;
			for (int i = 0; i < verts.Count; i++) { m_Verts.Add(verts[i]); m_Indices.Add(start + i); }
		}

		// Replaces the stream's contents with one vertex per index: three per triangle.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Verts[i]);
		}
	}

	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		bool m_VertsDirty;

		// Stand-in only: the vertex stream (three vertices per triangle) of the last mesh rebuild, after
		// the BaseMeshEffects: what Unity would hand to the CanvasRenderer.
		public List<UIVertex> lastVertices = new List<UIVertex>();

		public virtual Color color
		{
			get { return m_Color; }
			set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); }
		}

		// None set (null) means the default UI material.
		public virtual Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
				return s_DefaultUI;
			}
			set { m_Material = value; }
		}

		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// The nearest active and enabled Canvas above (or on) this object.
		public Canvas canvas
		{
			get
			{
				foreach (Canvas c in GetComponentsInParent<Canvas>())
					if (c.isActiveAndEnabled) return c;
				return null;
			}
		}

		public virtual void SetVerticesDirty()
		{
			if (!IsActive()) return;
			m_VertsDirty = true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetVerticesDirty();
		}

		// A quad over the rect in the graphic's colour: vertices bottom-left, top-left, top-right,
		// bottom-right, triangles (0,1,2) and (2,3,0).
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		// As Unity, every BaseMeshEffect on the object gets the mesh; each checks IsActive() itself.
		protected virtual void UpdateGeometry()
		{
			VertexHelper vh = new VertexHelper();
			RectTransform rt = rectTransform;
			if (rt != null && rt.rect.width >= 0 && rt.rect.height >= 0) OnPopulateMesh(vh);
			foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
			List<UIVertex> stream = new List<UIVertex>();
			vh.GetUIVertexStream(stream);
			lastVertices = stream;
		}

		internal void RebuildIfDirty()
		{
			if (!m_VertsDirty) return;
			m_VertsDirty = false;
			UpdateGeometry();
		}

		// Unity rebuilds dirty graphics when the canvases update, before rendering.
		void LateUpdate() { RebuildIfDirty(); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); }
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text)) return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
				}
			}
		}

		// No font here, so no glyph quads.
		protected override void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null) graphic.SetVerticesDirty();
		}
		protected override void OnDisable()
		{
			if (graphic != null) graphic.SetVerticesDirty();
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// Stand-in only: the click Unity's event system delivers (Unity's private Button.Press).
		public void Press()
		{
			if (!IsActive() || !interactable) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }

		// 0 shows the content's bottom edge, 1 its top edge.
		public float verticalNormalizedPosition { set { SetNormalizedPosition(value, 1); } }

		RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

		// Along one axis, in the view's local space: the view's rect and the content's extent (content
		// smaller than the view counts as the view's size, placed by the content's pivot).
		void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			RectTransform view = viewRect;
			Rect r = view.rect;
			viewMin = axis == 0 ? r.xMin : r.yMin;
			viewSize = axis == 0 ? r.width : r.height;
			Vector3[] corners = new Vector3[4];
			content.GetWorldCorners(corners);
			float min = float.MaxValue, max = float.MinValue;
			foreach (Vector3 c in corners)
			{
				float v = view.InverseTransformPoint(c)[axis];
				min = Mathf.Min(min, v);
				max = Mathf.Max(max, v);
			}
			contentMin = min;
			contentSize = max - min;
			float excess = viewSize - contentSize;
			if (excess > 0)
			{
				contentMin -= excess * (axis == 0 ? content.pivot.x : content.pivot.y);
				contentSize = viewSize;
			}
		}

		void SetNormalizedPosition(float value, int axis)
		{
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float contentBoundsMinPosition = viewMin - value * (contentSize - viewSize);
			Vector3 localPosition = content.localPosition;
			float newLocalPosition = localPosition[axis] + contentBoundsMinPosition - contentMin;
			if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
			{
				localPosition[axis] = newLocalPosition;
				content.localPosition = localPosition;
			}
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		// Hits the active, enabled raycast-target graphics drawn by this canvas (not those under a nested
		// canvas) whose rectangle contains the pointer; topmost (drawn last, later in the hierarchy) first.
		// Every canvas here is Screen Space Overlay: no camera.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = GetComponent<Canvas>();
			if (c == null) return;
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			for (int depth = graphics.Length - 1; depth >= 0; depth--)
			{
				Graphic g = graphics[depth];
				if (!g.IsActive() || !g.raycastTarget || g.rectTransform == null || g.canvas != c) continue;
				if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, null)) resultAppendList.Add(new RaycastResult());
			}
		}
	}
}
