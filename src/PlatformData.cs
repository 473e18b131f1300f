/*
 * Holds one platform's object, gem, obstacle config, color and its start, end, center and size.
 */
using UnityEngine;

[System.Serializable]
public class PlatformData
{
    public GameObject gameObject;
    public GameObject gem;
    public ObstacleConfig config;
    public float start;

    public float end;
    public float center;
    public float size;
    public Color color;
}
