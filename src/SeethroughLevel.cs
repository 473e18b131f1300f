/*
 * Fades a level piece out while it blocks the camera's view of the player, and fades it back when
 * the view clears. Each Update casts a ray from the camera toward the player against this object's
 * own trigger collider. On a hit it starts the fade timer and gathers every mesh renderer under
 * parentObj, or under itself when that is unset. It then sets their opacity between
 * minTransparency and full from the timer. When the fade back finishes, the timer's finish
 * callback, ResetRenderers, restores the original shared materials.
 */
using System.Collections.Generic;
using SYDEVEX;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SeethroughLevel: MonoBehaviour
{
    [Range(0f, 1f)]
    public float minTransparency = 0.2f;
    public GameObject parentObj;

    Player p;
    Camera cam;
    private class PrevState
    {
        public int oldQueue;
        public Renderer rnd;
        public Material oldMaterial;
    }

    LayerMask seethroughMask;
    Collider col;

    bool hidden = false;
    List<PrevState> seethroughList = new List<PrevState>(16);
    RaycastHit[] hits = new RaycastHit[10];
    Timer fadeTimer = new Timer(0.5f, false, Timer.WrapMode.STOP);

    void Start()
    {
        // The collider becomes a trigger on a dedicated layer; the raycast below asks to collide
        // with triggers so that it still finds it.
        gameObject.layer = LayerMask.NameToLayer("SeeThroughLevel");
        seethroughMask = LayerMask.GetMask("SeeThroughLevel");
        col = GetComponent<Collider>();
        col.isTrigger = true;
        fadeTimer.onFinish = ResetRenderers;
    }

    void Update()
    {
        if (p == null)
        {
            p = FindObjectOfType<Player>();
            if (p == null)
            {
                return;
            }
        }

        if (cam == null)
        {
            cam = FindObjectOfType<GameCamera>().GetComponent<Camera>();
        }

        GameObject obj = parentObj == null ? gameObject : parentObj;

        Vector3 dir = p.rb.position - cam.transform.position;
        float length = dir.magnitude - 0.2f;
        Ray ray = new Ray(cam.transform.position, dir);
        int hitCount = Physics.RaycastNonAlloc(ray, hits, length, seethroughMask, QueryTriggerInteraction.Collide);

        bool hit = false;
        for (int i = 0; i < hitCount; i++)
        {
            if (hits[i].collider == col)
            {
                hit = true;
                if (!hidden)
                {
                    fadeTimer.Start();
                    hidden = true;
                }

                MeshRenderer[] rnds = obj.GetComponentsInChildren<MeshRenderer>();
                for (int j = 0; j < rnds.Length; j++)
                {
                    // Renderers already recorded are skipped, so each original material is stored
                    // once even though this runs on every frame of the hit.
                    bool found = false;
                    for (int k = 0; k < seethroughList.Count; k++)
                    {
                        if (seethroughList[k].rnd == rnds[j])
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        continue;
                    }

                    PrevState state = new PrevState();
                    // The shared material is read before .material is touched, because that access
                    // gives the renderer its own material copy, and the copy would otherwise be
                    // what gets saved.
                    state.oldMaterial = rnds[j].sharedMaterial;
                    state.rnd = rnds[j];
                    state.oldQueue = rnds[j].material.renderQueue;
                    seethroughList.Add(state);
                }
            }
        }
        
        if (!hit && hidden)
        {
            // Mirroring the elapsed time, e.g. 0.2 of 0.5 becoming 0.3, pairs with the switch from
            // 1 - percentage to percentage below, so the fade back continues from near the current
            // opacity.
            fadeTimer.elapsed = fadeTimer.length - fadeTimer.elapsed;
            fadeTimer.running = true;
            hidden = false;
        }

        fadeTimer.Update();

        for (int i = 0; i < seethroughList.Count; i++)
        {
            Renderer rnd = seethroughList[i].rnd;
            rnd.material.SetInt(ShaderUniforms.srcBlendProperty, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            rnd.material.SetInt(ShaderUniforms.dstBlendProperty, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            float percent = hidden ? 1f - fadeTimer.percentage : fadeTimer.percentage;
            rnd.material.SetFloat(ShaderUniforms.opacityProperty, Mathf.Lerp(minTransparency, 1f, percent));
            rnd.material.renderQueue = (int)RenderQueueHelper.Transparent;
        }
    }

    void ResetRenderers()
    {
        if (hidden)
        {
            return;
        }
        for (int i = 0; i < seethroughList.Count; i++)
        {
            Renderer rnd = seethroughList[i].rnd;
            Destroy(rnd.material);
            rnd.material = null;
            rnd.sharedMaterial = seethroughList[i].oldMaterial;
        }
        seethroughList.Clear();
    }
}
