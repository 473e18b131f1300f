/*
 * An asset listing the player skins on offer, which can be created from the editor's asset menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "GameCollection", menuName = "HoloHop/GameCollection", order = 1)]
public class GameCollection : ScriptableObject {
    public List<PlayerSkin> availableSkins;
}
