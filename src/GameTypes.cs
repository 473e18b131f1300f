using SYDEVEX;
using UnityEngine;

/// <summary>
/// Struct defining a session score and revive data, for use with SessionLeaderboard
/// </summary>
[System.Serializable]
public struct SessionData
{
    public int score;
    public int numRevives;
    public float duration;
}

public struct SplineNode
{
    public Vector3 position;
    public float distance;
    public float distanceRel;
}

public enum LevelFinish
{
    WIN,
    FAIL
}
