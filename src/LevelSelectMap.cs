/*
 * Builds a scrolling level-select list from GolfyMapData and keeps it in step with
 * PlayerProfile.CurrentLevel. SetMapData must come first: it stores the map, subscribes MapUpdate
 * to its changes and calls BuildMap. BuildMap creates one LevelPin per level plus filler objects,
 * then runs LevelChanged. LevelChanged unlocks pins, may queue a passed friend, reparents the
 * marker and sets a flag that LateUpdate turns into a scroll position. Update then slides the
 * marker to the origin of its new parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectMap : MonoBehaviour {

    public float markerMoveSpeed;

    public GameObject mapMarker;
   public int currentMaxLevel;
    private bool updatePosition = false;

    public ScrollRect scrollRect;
	public RectTransform content;

    public GameObject itemPrefab;
    public bool bifa;

    private GolfyMapData mapData;

    private Dictionary<int, LevelPin> levelPins;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Assigning a new parent keeps the marker at its world position. This line then moves it
        // towards the new pin's marker point at markerMoveSpeed units per second.
        mapMarker.transform.localPosition = Vector3.MoveTowards(mapMarker.transform.localPosition, Vector3.zero, markerMoveSpeed*Time.deltaTime);
	}

    private void LateUpdate()
    {
        if(updatePosition)
        {
            //Calculate the position of the marker
            GetComponent<ScrollRect>().verticalNormalizedPosition = ((float)Mathf.Max(0, currentMaxLevel-1))/(levelPins.Count - 2);

            updatePosition = false;
        }
    }

    public void SetMapData(GolfyMapData map)
    {
        mapData = map;
        mapData.MapUpdateHandler += MapUpdate;
        BuildMap();
    }

    public void ClearFriends()
    {
        mapData.ClearFriends();

        mapData.levelList.ForEach(l => {
            l.friendsOnLevel.ForEach(f => {
                // HideImages runs once for each friend on a level. Levels with no friends are not
                // touched.
                levelPins[l.levelNum].HideImages();
            });
        });
    }

    public void LevelChanged()
    {
        Canvas.ForceUpdateCanvases();

        //friends that should have passed us can pass us now
        
        mapData.UnlockUpTo(PlayerProfile.CurrentLevel);

        //make all buttons not clickable, then make < CurrentMaxLevel interactable
        foreach(var pin in levelPins)
        {
            pin.Value.GetComponent<Button>().interactable = pin.Value.levelNum <= PlayerProfile.CurrentLevel;
            pin.Value.ShowLocked(pin.Value.levelNum <= PlayerProfile.CurrentLevel);
            pin.Value.selectedGlow.SetActive(false);
        }

        // The index currentMaxLevel is clamped to the last level. If the player has moved past
        // that level and it has friends, only friendsOnLevel[0] is queued: three friends on level
        // 4 and a move from 4 to 5 report one friend.
        if(mapData.levelList[Mathf.Min(currentMaxLevel, mapData.levelList.Count-1)].friendsOnLevel.Count > 0 && currentMaxLevel < PlayerProfile.CurrentLevel)
        {
            List<FriendData> passedFriends = new List<FriendData>();
            passedFriends.Add(mapData.levelList[Mathf.Min(currentMaxLevel, mapData.levelList.Count - 1)].friendsOnLevel[0]);
            FriendsPassed(passedFriends);
        }

        if(currentMaxLevel <= PlayerProfile.CurrentLevel) {
            //Make marker at the CurrentMaxLevel update his position to in front of the next
            foreach(var pin in levelPins)
            {
                // Levels past the end map to the last pin: with 10 levels and CurrentLevel 12, the
                // marker goes to pin 9.
                if(pin.Value.levelNum == Mathf.Min(PlayerProfile.CurrentLevel, mapData.levelList.Count-1)) {
                    mapMarker.transform.parent = pin.Value.markerPosition.transform;
                    mapMarker.transform.localScale = Vector3.one;
                    pin.Value.selectedGlow.SetActive(true);
                    break;
                }
            }

            
        }

        // This is stored only after the checks above, which compare against the previous value.
        currentMaxLevel = PlayerProfile.CurrentLevel;
        updatePosition = true;

    }

    /// <summary>
    /// Called when level received friends data
    /// </summary>
    public void MapUpdate()
    {
        //resetall levels, empty friends, deactivate them
        foreach(var pin in levelPins)
        {
            pin.Value.HideImages();
        }

        mapData.levelList.ForEach(l => {
            l.friendsOnLevel.ForEach(f => {
                // levelPins is keyed by list index, so each level's levelNum must equal its
                // position in levelList.
                levelPins[l.levelNum].AddFriend(f);
            });
        });
    }

    void FriendsPassed(List<FriendData> friends)
    {
        GlobalManager.Instance.QueuePassedFriend(friends);
    }

    void BuildMap()
    {
        levelPins = new Dictionary<int, LevelPin>();

        for (int i = 0; i < mapData.levelList.Count; i++) {
            GameObject newObject = Instantiate(itemPrefab);
            newObject.transform.SetParent(GetComponent<ScrollRect>().content.gameObject.transform, false);
            
            //Set the text object
            var texts = newObject.GetComponentsInChildren<TextMeshProUGUI>();

            if(texts != null){
                foreach(var t in texts){
                    // When bifa is set, pins show 1-based numbers instead of level names.
                    t.text = bifa ? (i+1).ToString() : mapData.levelList[i].levelName;
                }
            }

            //Make it not clickable if level is not avail
            newObject.GetComponentInChildren<Button>().interactable = i <= PlayerProfile.CurrentLevel;

            LevelPin p = newObject.GetComponentInChildren<LevelPin>();
            p.levelNum = i;
            p.HideImages();
            levelPins[i] = p;

            // The index is copied so each listener keeps its own value instead of sharing the loop
            // variable.
            int closureI = i;
            newObject.GetComponentInChildren<Button>().onClick.AddListener(()=>GlobalManager.Instance.LoadLevel(mapData.levelList[closureI].levelName, closureI));

            // Two fillers follow each even-indexed pin, and two more close the list: 5 levels give
            // 6 + 2 = 8 fillers.
            if(i % 2 == 0) {
                GameObject fillerA= Instantiate(fillerPrefab);
                fillerA.transform.SetParent(GetComponent<ScrollRect>().content.gameObject.transform, false);
                GameObject fillerB= Instantiate(fillerPrefab);
                fillerB.transform.SetParent(GetComponent<ScrollRect>().content.gameObject.transform, false);
            }
        }

        GameObject endFillerA= Instantiate(fillerPrefab);
        endFillerA.transform.SetParent(GetComponent<ScrollRect>().content.gameObject.transform, false);
        GameObject endFillerB= Instantiate(fillerPrefab);
        endFillerB.transform.SetParent(GetComponent<ScrollRect>().content.gameObject.transform, false);

        // This equals CurrentLevel, so the LevelChanged call below queues no passed friend.
        currentMaxLevel = PlayerProfile.CurrentLevel;

        //Update button not interactable
        LevelChanged();

        //Make marker at the CurrentMaxLevel first available lvl (defeated level)
        foreach(var pin in levelPins)
        {
            // Only an exact match is handled here, with local position zero so the marker appears
            // without sliding. Past the last level, LevelChanged has already parented the marker
            // to the last pin.
            if(pin.Value.levelNum == PlayerProfile.CurrentLevel) {
                mapMarker.transform.parent = pin.Value.markerPosition.transform;
                mapMarker.transform.localPosition = Vector3.zero;
                mapMarker.transform.localScale = Vector3.one;
                break;
            }
        }
    }

    public GameObject fillerPrefab;
}
