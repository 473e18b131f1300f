/*
 * Recolours a UI graphic's mesh with a vertical gradient, running from bottomColor at the lowest
 * vertex to topColor at the highest. The disabled pair is used instead when a
 * CustomToggleController on the same object reports that it is not enabled.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[AddComponentMenu("UI/Effects/UIGradient")]
public class UIGradient : BaseMeshEffect 
{
    public Color32 topColor 		= Color.white;
    public Color32 bottomColor 		= Color.black;

	[Header("Disabled")]
	public Color32 topColorDisabled 	= Color.white;
	public Color32 bottomColorDisabled 	= Color.black;

	CustomToggleController ctc;

	protected override void Start()
	{
		ctc = GetComponent<CustomToggleController>();
	}

    public override void ModifyMesh(VertexHelper vHelper)
    {
		if (!IsActive())
			return;

		Color topColorToUse		= topColor;
		Color bottomColorToUse 	= bottomColor;
		if (ctc != null &&
			!ctc.isEnabled)
		{
			topColorToUse 		= topColorDisabled;
			bottomColorToUse 	= bottomColorDisabled;
		}

		List<UIVertex> vertices = new List<UIVertex>();
        vHelper.GetUIVertexStream( vertices );

        int count 		= vertices.Count;
		if (count == 0)
			return;

		float bottomY 	= vertices[0].position.y;
		float topY 		= vertices[0].position.y;

        for( int i = 1; i < count; i++ )
        {
			float y 		= vertices[i].position.y;
			// An else if is enough here: the first vertex seeds both bounds, so a single vertex
			// can raise only one of them.
			if (y > topY) {
				topY = y;
			} else if (y < bottomY) {
				bottomY = y;
			}
        }

		float uiElementHeight = topY - bottomY;

        for( int i = 0; i < count; i++ )
        {
            UIVertex uiVertex 	= vertices[i];
			// With bottomY 0 and topY 40, a vertex at y 10 gets t = 0.25, a quarter of the way
			// toward the top color.
			uiVertex.color 		= Color32.Lerp(
				bottomColorToUse, 
				topColorToUse, 
				(uiVertex.position.y - bottomY) / uiElementHeight);
            vertices[i] 		= uiVertex;
        }

        // The helper is cleared and refilled from the expanded vertex stream, which is already
        // laid out as a triangle list.
        vHelper.Clear();
		vHelper.AddUIVertexTriangleStream( vertices );
    }
}
