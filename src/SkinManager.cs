/*
 * Holds the skin prefabs; Player.CreateSkin always spawns entry 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinManager : MonoBehaviour {

    public List<PlayerSkin> availableSkins;
	
}
