using UnityEngine;

/// <summary>
/// One piece of the aiming arrow.
/// </summary>
public class ArrowElement : MonoBehaviour {

	public new Renderer renderer;
	public Renderer outlineRenderer;
}
