/*
 * A level pin that shows its locked or unlocked state and up to friendImages.Count friend avatars.
 * Each public method first runs the same lazy setup: it creates friendIds, takes the image store
 * from GlobalManager and subscribes ImagesUpdated to it, and OnDestroy undoes the subscription.
 * AddFriend and HideImages keep friendIds[j] as the id shown in friendImages[j]. Because of this,
 * when the store later reports a loaded image, ImagesUpdated can find the matching slot by
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPin : MonoBehaviour {

    public List<GameObject> friendImages;
    List<string> friendIds;
    public int levelNum;
    int currentVisible;
    private FacebookImageDataStore imageStore;
    public GameObject locked;
    public GameObject unlocked;
    public GameObject selectedGlow;

    public GameObject markerPosition;

    // Use this for initialization
    void Start () {
	
	}

    public void ImagesUpdated(string id)
    {
        if(friendIds == null)
        {
            friendIds = new List<string>();
            imageStore = GlobalManager.Instance.facebookClient.imageDataStore;
            imageStore.UpdateHandler += ImagesUpdated;
        }

        //Check for our empty slots
        for (int j=0;j<friendIds.Count;j++)
        {
            // A matching id gets the store's sprite. Ids that are not on this pin are ignored, and
            // a null sprite leaves the slot unchanged.
            if(id == friendIds[j])
            {
                //Get the image we just got
                Sprite s = imageStore.GetImage(id);

                if (s != null)
                {
                    friendImages[j].GetComponentInChildren<UnityEngine.UI.Image>().sprite = s;
                }
            }
        }
    }

    public void HideImages()
    {
        if (friendIds == null)
        {
            friendIds = new List<string>();
            imageStore = GlobalManager.Instance.facebookClient.imageDataStore;
            imageStore.UpdateHandler += ImagesUpdated;
        }

        if(friendImages != null)
        {
            friendImages.ForEach(i => i.gameObject.SetActive(false));
            if (friendIds != null)
            {
                friendIds.Clear();
            }
        }

        currentVisible = 0;
        
    }

    public void AddFriend(FriendData f)
    {
        if (friendIds == null)
        {
            friendIds = new List<string>();
            imageStore = GlobalManager.Instance.facebookClient.imageDataStore;
            imageStore.UpdateHandler += ImagesUpdated;
        }

        // Friends beyond the number of slots are dropped without being recorded.
        if (currentVisible < friendImages.Count)
        {
            friendImages[currentVisible].gameObject.SetActive(true);

            //See if we already have it
            Sprite s = imageStore.GetImage(f.id);
            if (s != null)
            {
                friendImages[currentVisible].GetComponentInChildren<UnityEngine.UI.Image>().sprite = s;
            }

            // The id is recorded even when there is no sprite yet, so ImagesUpdated can fill the
            // slot when the image arrives.
            friendIds.Add(f.id);

            currentVisible++;
        }
    }

    void OnDestroy()
    {
        if (imageStore != null)
            imageStore.UpdateHandler -= ImagesUpdated;
    }

    public void ShowLocked(bool val)
    {
        if (friendIds == null)
        {
            friendIds = new List<string>();
            imageStore = GlobalManager.Instance.facebookClient.imageDataStore;
            imageStore.UpdateHandler += ImagesUpdated;
        }

        // true shows the unlocked object and hides the locked one.
        locked.SetActive(!val);
        unlocked.SetActive(val);
    }


}
