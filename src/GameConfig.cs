/*
 * Holds the tuning values for control, ball, platform, score and sequence, kept in an asset made
 * from the editor. Init copies its settings into a new runtime instance held in the static
 * Instance, so code that reads Instance works on a copy and not the asset. GetPrefab picks a
 * platform prefab by weight, and GetPlatformSize picks a random size in the configured range.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "GameConfig", menuName = "HoloHop/GameConfig", order = 1)]
public class GameConfig : ScriptableObject {
    /// <summary>
    /// One candidate platform prefab, whose weight is its relative chance in GetPrefab.
    /// </summary>
    [System.Serializable] public struct WeightedPrefab {
        public GameObject prefab;
        public float weight;
    }
    
    [Header("Control")]
	[Tooltip("How much to scale the swipe")]
	public float swipeScale = 4f;

    [Header("Player")]
	[Tooltip("How fast the ball jumps and falls down")]
	public float ballTimeScale = 2f;
    [Tooltip("Whaddya think it does?")]
    public float ballGravity = 5f;
    [Tooltip("Radius of the ball")]
    public float ballSize = 1f;
    [Tooltip("How far the ball jumps off normal platforms")]
    public float ballJumpNormal = 5f;
    [Tooltip("How far the ball jumps off bouncy platforms")]
    public float ballJumpBouncy = 6.5f;

	[Header("Platform")]
	[Tooltip("Platform size min/max")]
	public Vector2 platformSizeMinMax;
	[Tooltip("Distance between platforms")]
	public float platformSpacing = 1.5f;
	[Tooltip("Platform types and distribution")]
	public List<WeightedPrefab> prefabs;

	[Header("Score")]
	[Tooltip("Normal platform score")]
	public int scorePlatform = 10;
	[Tooltip("Spiked platform score")]
	public int scoreSpiked = 20;

	[Header("Sequence")]
	public int sequenceCounterMin = 3;
	public int sequenceCounterMax = 6;

    public bool GodMode;

	/// <summary>
	/// Stays null until Init runs, and each later Init call replaces it.
	/// </summary>
	public static GameConfig Instance = null;

    public void Init() {
		Instance = ScriptableObject.CreateInstance<GameConfig>();
        Instance.swipeScale = swipeScale;

        Instance.ballTimeScale = ballTimeScale;
        Instance.ballGravity = ballGravity;
        Instance.ballSize = ballSize;
        Instance.ballJumpNormal = ballJumpNormal;
        Instance.ballJumpBouncy = ballJumpBouncy;
        
        Instance.platformSpacing = platformSpacing;
        Instance.platformSizeMinMax = platformSizeMinMax;
        
        Instance.scorePlatform = scorePlatform;
        Instance.scoreSpiked = scoreSpiked;
        
        Instance.sequenceCounterMin = sequenceCounterMin;
        Instance.sequenceCounterMax = sequenceCounterMax;

        Instance.GodMode = GodMode;
    }

    public GameObject GetPrefab() {
        // A single entry skips the weighted draw.
        if(prefabs.Count == 1)  {
			return prefabs[0].prefab;
		}
		WeightedRandom wr = new WeightedRandom();

		for(int i = 0; i < prefabs.Count; i++) {
			// Each list index is added as the value with its weight, so the drawn value maps
			// straight back to an entry in prefabs.
			wr.AddValue(i, prefabs[i].weight);
		}
		return prefabs[wr.GetValue()].prefab;
    }

    public float GetPlatformSize() {
		// The float overload of Random.Range includes both ends, with x as the minimum and y as
		// the maximum.
		return Random.Range(platformSizeMinMax.x, platformSizeMinMax.y);
	}
}
