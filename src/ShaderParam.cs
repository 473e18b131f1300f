/*
 * Describes one serializable shader property by name and type, and writes its value into a
 * MaterialPropertyBlock. ShaderParams applies a list of these to a renderer.
 */
using UnityEngine;
using System;

[Serializable]
public class ShaderParam
{
    public enum ParamType { Color, Vector, Float, Range, Texture };

    public float floatVal = 0;
    public Vector4 vectorVal = new Vector4();
    public Texture textureVal;
    public float minVal;
    public float maxVal;
    public string name;
    public string displayName;
    public ParamType type = ParamType.Color;

    public ShaderParam()
    {
    }

    public void Apply(MaterialPropertyBlock mpb)
    {
        switch (type)
        {
            // The Color case converts vectorVal's x, y, z, w to r, g, b, a. Range writes floatVal
            // just like Float does.
            case ParamType.Color: mpb.SetColor(name, vectorVal); break;
            case ParamType.Vector: mpb.SetVector(name, vectorVal); break;
            case ParamType.Float: mpb.SetFloat(name, floatVal); break;
            case ParamType.Range: mpb.SetFloat(name, floatVal); break;
            case ParamType.Texture: mpb.SetTexture(name, textureVal); break;
        }
    }
}
