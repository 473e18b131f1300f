/*
 * A serializable pairing of a GameConfig with a jumpsNeeded count.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyLevel {
    public GameConfig config;
    public int jumpsNeeded;
}
