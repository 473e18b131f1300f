/*
 * Shader property IDs resolved once, when the class is first used, so callers such as
 * PSTransparent pass ints instead of looking names up every frame.
 */
using UnityEngine;

public class ShaderUniforms
{
    public static readonly int colorProperty = Shader.PropertyToID("_Color");
    public static readonly int fadeProperty = Shader.PropertyToID("_Fade");
    public static readonly int opacityProperty = Shader.PropertyToID("_Opacity");

    public static readonly int srcBlendProperty = Shader.PropertyToID("_SrcBlend");
    public static readonly int dstBlendProperty = Shader.PropertyToID("_DstBlend");
    public static readonly int zWriteProperty = Shader.PropertyToID("_ZWrite");
}
