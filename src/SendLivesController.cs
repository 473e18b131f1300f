/*
 * Fills a fixed set of friend panels for sending lives, then sends lives to the friends picked.
 * Populate asks the friend store for friends, passing the panel count. It shows one panel per
 * friend, hides the rest, and sets isReady once at least one friend is shown. SendLives then sends
 * to every shown panel whose toggle is on.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SendLivesController : MonoBehaviour
{
    public List<FriendPanelController> friends;
    FacebookClient fbClient;

    [HideInInspector]
    public bool isReady;

    void Start()
    {
        isReady = false;
    }

    void Update()
    {

    }

    public void Populate()
    {
        if (fbClient == null)
        {
            fbClient = FindObjectOfType<FacebookClient>();
        }

        if (fbClient == null || !FB.IsLoggedIn)
        {
            return;
        }

        List<FriendData> friendList = fbClient.friendDataStore.GetFriends(friends.Count);
        int count = 0;

        friendList.ForEach((f) =>
            {
                friends[count].gameObject.SetActive(true);
                friends[count].SetFriendData(f);
                count++;
            }
       );

        for (int i = count; i < friends.Count; i++)
        {
            friends[i].gameObject.SetActive(false);
        }

        if (count > 0)
        {
            isReady = true;
        }
    }

    public void SendLives()
    {
        List<string> toIds = new List<string>();
        for (int i = 0; i < friends.Count; i++)
        {
            if (friends[i].gameObject.activeSelf && friends[i].toggle.isOn)
            {
                toIds.Add(friends[i].friendData.id);
            }
        }
        // Uses the client found by an earlier Populate call.
        fbClient.SendLivesToMany(toIds);
    }
}
