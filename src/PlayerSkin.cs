/*
 * Prepares a skin mesh for an explode effect and drives it. PrepareMesh splits the shared mesh so
 * each triangle owns its own vertices, and stores each triangle's centre in UV channel 3. Every
 * frame, the _Explode shader value, taken from explodeCurve at explodeFactor, is written to the
 * renderer. OnEnable starts the skin fully exploded unless SetExplodeFactor was called first,
 * while Player and RewardPopup set explodeFactor from outside.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkin : MonoBehaviour {

    public int skinID;

    [Range(0.0f, 1.0f)]
    public float explodeFactor;

    public AnimationCurve explodeCurve;

    public Transform particlesPivot;
    
    private MaterialPropertyBlock mpb;

    private Renderer r;

    public int skinTier = 1;

    public Sprite icon;

    /// <summary>
    /// Set by SetExplodeFactor so that a later OnEnable keeps the chosen value instead of resetting
    /// it to 1.
    /// </summary>
    private bool overwriteOnEnable;

    void OnEnable()
    {
        r = GetComponentInChildren<Renderer>();
        mpb = new MaterialPropertyBlock();

        PrepareMesh();

        if(!overwriteOnEnable)
        {
            explodeFactor = 1.0f;
            r.GetPropertyBlock(mpb);
            mpb.SetFloat("_Explode", explodeCurve.Evaluate(explodeFactor));
            r.SetPropertyBlock(mpb);
        }

        // In builds the renderer stays hidden until the first Update has written _Explode and
        // enabled it.
        if (!Application.isEditor)
        {
            r.enabled = false;
        }
    }

    public void SetExplodeFactor(float val)
    {
        // Repeats OnEnable's setup so it works whether or not OnEnable has run yet.
        r = GetComponentInChildren<Renderer>();
        mpb = new MaterialPropertyBlock();

        PrepareMesh();

        explodeFactor = val;
        r.GetPropertyBlock(mpb);
        mpb.SetFloat("_Explode", explodeCurve.Evaluate(explodeFactor));
        r.SetPropertyBlock(mpb);

        overwriteOnEnable = true;
    }

    void PrepareMesh()
    {
        MeshFilter mf = GetComponentInChildren<MeshFilter>();
        // sharedMesh is edited in place, so every object using this mesh sees the change.
        // Rerunning is harmless, because an already split mesh has sequential indices and copies
        // over unchanged.
        Mesh mesh = mf.sharedMesh;

        int[] triIndexes = mesh.triangles;
        Vector3[] origVertices = mesh.vertices;

        Vector3[] adjusted = new Vector3[triIndexes.Length];
        Vector2[] origUVs = mesh.uv;
        Vector3[] origNormals = mesh.normals;

        List<int> indexSet = new List<int>(triIndexes.Length);
        List<Vector3> vertSet = new List<Vector3>(triIndexes.Length);

        List<Vector2> uvSet = new List<Vector2>(triIndexes.Length);
        List<Vector3> normalSet = new List<Vector3>(triIndexes.Length);

        // Triangle i becomes vertices 3i, 3i+1 and 3i+2. Example: corners (0,0,0), (3,0,0) and
        // (0,3,0) all get the centre (1,1,0).
        for (int i = 0; i < triIndexes.Length / 3; i++)
        {
            Vector3 center = new Vector3();

            indexSet.Add(i * 3);
            indexSet.Add(i * 3 + 1);
            indexSet.Add(i * 3 + 2);

            vertSet.Add(origVertices[triIndexes[i * 3]]);
            vertSet.Add(origVertices[triIndexes[i * 3 + 1]]);
            vertSet.Add(origVertices[triIndexes[i * 3 + 2]]);

            normalSet.Add(origNormals[triIndexes[i * 3]]);
            normalSet.Add(origNormals[triIndexes[i * 3 + 1]]);
            normalSet.Add(origNormals[triIndexes[i * 3 + 2]]);


            // UV channel 0 is rebuilt only when the source mesh has UVs.
            if (origUVs.Length > 0)
            {
                uvSet.Add(origUVs[triIndexes[i * 3]]);
                uvSet.Add(origUVs[triIndexes[i * 3 + 1]]);
                uvSet.Add(origUVs[triIndexes[i * 3 + 2]]);
            }

            center += origVertices[triIndexes[i * 3]];
            center += origVertices[triIndexes[i * 3 + 1]];
            center += origVertices[triIndexes[i * 3 + 2]];
            center /= 3.0f;

            adjusted[i * 3] = center;
            adjusted[i * 3 + 1] = center;
            adjusted[i * 3 + 2] = center;
        }

        List<Vector3> centers = new List<Vector3>(adjusted);

        mesh.SetVertices(new List<Vector3>(vertSet));
        mesh.SetIndices(indexSet.ToArray(), MeshTopology.Triangles, 0);
        mesh.SetNormals(normalSet);

        if (origUVs.Length > 0)
        {
            mesh.SetUVs(0, new List<Vector2>(uvSet));
        }

        mesh.SetUVs(3, centers);

        mf.sharedMesh = mesh;
    }

    void OnValidate()
    {
        PrepareMesh();
    }

    void Update()
    {
        r.GetPropertyBlock(mpb);

        mpb.SetFloat("_Explode", explodeCurve.Evaluate(explodeFactor));
        r.SetPropertyBlock(mpb);

        // Enabling here undoes OnEnable's hiding once _Explode is current.
        r.enabled = true;
    }

    public void SetParticlesVisible(bool vis)
    {
        if (particlesPivot != null)
        {
            particlesPivot.gameObject.SetActive(vis);
        }
    }

    public void SetParticlesRunning(bool running)
    {
        if(particlesPivot == null)
        {
            return;
        }

        for (int i = 0; i < particlesPivot.childCount; i++)
        {
            ParticleSystem ps = particlesPivot.GetChild(i).GetComponent<ParticleSystem>();
            if (ps != null)
            {
                if (running)
                {
                    ps.Play(true);
                }
                else
                {
                    // StopEmitting lets particles that are already alive finish instead of
                    // clearing them.
                    ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }
    }
}
