/*
 * Shows which friends have asked the player for lives and sends lives back to all of them. Init
 * subscribes RequestsReady to the client's OnRequestsReady event. RequestsReady ignores its
 * argument and reads fbClient.lifeRequests, which SendHelp then answers and empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class InboxController : MonoBehaviour {

    public FacebookClient fbClient;
    public List<Image> friendImages;

    public TextMeshProUGUI infoText;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}



    public void Init()
    {
        fbClient.OnRequestsReady += RequestsReady;
    }

    public void RequestsReady(List<Request> lr)
    {
        //Get rid of old icons so if there's less we don't show the old ones
        friendImages.ForEach(i=>i.gameObject.SetActive(false));

        if(fbClient.lifeRequests != null) {
            if(fbClient.lifeRequests.Count <= 3) {
                infoText.text = "Have asked you for lives";
            } else {
                // Only the first three requesters get an avatar, so the text counts the rest: five
                // requests give "And 2 others have asked you for lives".
                infoText.text = "And "+(fbClient.lifeRequests.Count-3)+" others have asked you for lives";
            }

            int counter = 0;
            fbClient.lifeRequests.ForEach(r=> {
                // counter rises only when a slot is filled, so friendImages needs at least three
                // entries once there are three or more requests.
                if(counter < 3) {
                    friendImages[counter].gameObject.SetActive(true);
                    FriendData fd = new FriendData();
                    fd.id = r.userId;
                    friendImages[counter++].GetComponent<FriendPanelController>().SetFriendData(fd);
                }
            });
        }
    }

    public void SendHelp()
    {
        List<string> ids = new List<string>();

        fbClient.lifeRequests.ForEach(lr=> {
            ids.Add(lr.userId);
            // Each request is deleted through the Graph API by its own id, while its userId is
            // kept so the lives go to the requester.
            FB.API(lr.id, HttpMethod.DELETE, null, (IDictionary<string, string>)null);
        });

        fbClient.SendLivesToMany(ids);

        fbClient.lifeRequests.Clear();
    }

}
