using UnityEngine;

// One row of the leaderboard: a player, its picture once loaded, and the row that shows it.
public class PlayerData
{
    public string id;
    public string username;
    public long score;

    public Texture2D tex;
    public bool isPicAvailable;

    public GameObject element;
}
