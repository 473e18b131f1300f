/*
 * Extension helpers that walk a hierarchy: SetLayer recurses through every child, and FindObject
 * searches by exact name.
 */
using UnityEngine;

public static class TransformExtensions 
{
    // Recursively sets the layer of the given object and its children.
    public static void SetLayer(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;

        foreach (Transform child in trans)
        {
            child.SetLayer(layer);
        }
    }

    public static GameObject FindObject(this GameObject parent, string name) 
    {
        // Passing true includes inactive children. The parent itself comes first in the array, so
        // it is returned if its own name matches.
        Transform[] trs = parent.GetComponentsInChildren<Transform>(true);
        foreach(Transform t in trs) 
        {
            if(t.name.Equals(name))
            {
                return t.gameObject;
            }
        }
 
        return null;
    }
}
