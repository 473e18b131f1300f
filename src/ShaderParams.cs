/*
 * Pushes every listed ShaderParam onto this object's Renderer through a property block, both on
 * Start and each time the object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShaderParams : MonoBehaviour
{
    public List<ShaderParam> values = new List<ShaderParam>();

    public void Apply()
    {
        Renderer r = GetComponent<Renderer>();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        // Reading the current block first keeps properties that were set elsewhere and that no
        // entry overrides.
        r.GetPropertyBlock(mpb);

        foreach (ShaderParam p in values)
        {
            p.Apply(mpb);
        }

        r.SetPropertyBlock(mpb);
    }

    void Start()
    {
        Apply();
    }

    void OnEnable()
    {
        Apply();
    }

}
