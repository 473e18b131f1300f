// Plain stand-in for TextMesh Pro (TMPro): text components that keep their text and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text;

		public virtual string text
		{
			get { return m_text; }
			set { if (m_text == value) return; m_text = value; SetVerticesDirty(); }
		}

		// No font asset here, so no glyph quads.
		protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
