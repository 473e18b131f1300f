/*
 * Makes objects on the SeeThrough layer that sit between the camera and the player draw
 * see-through, one frame at a time. LateUpdate casts a ray toward the player, switches each hit's
 * mesh renderers to alpha blending in the transparent queue, and records their old queue. The next
 * Update puts opaque blending and the old queue back, then empties the list. So an object stays
 * faded only while the ray keeps hitting it.
 */
using System.Collections.Generic;
using SYDEVEX;
using UnityEngine;

[DisallowMultipleComponent]
public class Seethrough: MonoBehaviour
{
    Camera cam;
    Player p;
    LayerMask seethroughMask;

    private class PrevState
    {
        public int oldQueue;
        public Renderer rnd;
    }
    List<PrevState> seethroughList = new List<PrevState>(16);
    /// <summary>
    /// At most ten hits per frame are handled; any further occluders are not faded.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[10];

    void Start()
    {
        cam = GetComponent<Camera>();
        seethroughMask = LayerMask.GetMask("SeeThrough");
    }

    void Update()
    {
        if (p == null)
        {
            p = FindObjectOfType<Player>();
        }

        for (int i = 0; i < seethroughList.Count; i++)
        {
            // One/Zero blending is plain opaque output, undoing the alpha blending set in
            // LateUpdate.
            seethroughList[i].rnd.material.SetInt(ShaderUniforms.srcBlendProperty, (int)UnityEngine.Rendering.BlendMode.One);
            seethroughList[i].rnd.material.SetInt(ShaderUniforms.dstBlendProperty, (int)UnityEngine.Rendering.BlendMode.Zero);
            seethroughList[i].rnd.material.SetInt(ShaderUniforms.zWriteProperty, 1);
            seethroughList[i].rnd.material.renderQueue = seethroughList[i].oldQueue;
        }
        seethroughList.Clear();
    }

    void LateUpdate()
    {
        if (p == null)
        {
            return;
        }

        Vector3 dir = p.rb.position - transform.position;
        float length = dir.magnitude - 0.1f;
        Ray ray = new Ray(cam.transform.position, dir);
        int hitCount = Physics.RaycastNonAlloc(ray, hits, length, seethroughMask);
        for (int i = 0; i < hitCount; i++)
        {
            MeshRenderer[] rnds = hits[i].collider.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < rnds.Length; j++)
            {
                PrevState state = new PrevState();
                state.rnd = rnds[j];
                state.oldQueue = rnds[j].material.renderQueue;
                seethroughList.Add(state);
                rnds[j].material.SetInt(ShaderUniforms.srcBlendProperty, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                rnds[j].material.SetInt(ShaderUniforms.dstBlendProperty, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                rnds[j].material.SetInt(ShaderUniforms.zWriteProperty, 1);
                rnds[j].material.renderQueue = (int)RenderQueueHelper.Transparent;
            }
        }
    }
}
