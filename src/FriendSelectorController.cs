/*
 * Shows incoming help requests (those marked isAsk) as rows in a scroll view and sends help to the
 * ones the player ticks. Init must run first: it subscribes to the menu becoming visible and
 * builds a fixed pool of 100 hidden rows. Each time the menu opens, the requests are fetched and
 * rows are filled from the pool. SendHelp removes the ticked requests, saves, and rebuilds the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class FriendSelectorController : MonoBehaviour {
    public GameObject friendPrefab;
    GameObject content;

    public GameObject noRequestsText;

    const int maxElements = 100;
    List<GameObject> elements;

    List<Request> friendsList;
    public FacebookClient facebookClient;
    public GlobalManager globalManager;

    static System.Action<GameObject> fn;

    void Start () {
       
    }

    void Update () {
    }


    public void Init()
    {
        GetComponent<Menu>().OnVisibleHandler += OnVisible;

        //Get the content and setup the elements
        content = this.transform.Find("pop_up/pop_up/base_3/Scroll View/Viewport/Content").gameObject;

        elements = new List<GameObject>();

        // The loop positions the current row and creates the next one only while more are needed,
        // so exactly maxElements rows exist. Row i sits i scaled heights below the prefab's own
        // position; with a height of 80 and scale 1, row 3 is 240 lower.
        GameObject element = Instantiate(friendPrefab, content.transform);
        Vector3 pos = element.transform.GetComponent<RectTransform>().localPosition;


        for (int i = 0; i < maxElements; ++i)
        {
            pos = element.transform.GetComponent<RectTransform>().localPosition;
            pos.y -= i * element.GetComponent<RectTransform>().rect.height * element.transform.localScale.y;
            element.transform.GetComponent<RectTransform>().localPosition = pos;

            elements.Add(element);
            element.SetActive(false);

            if (i < maxElements - 1)
                element = Instantiate(friendPrefab, content.transform);
        }
        // Content starts sized for all 100 rows; PopulateList shrinks it to the rows actually
        // shown.
        content.GetComponent<RectTransform>().sizeDelta = new Vector3(content.GetComponent<RectTransform>().sizeDelta.x, maxElements * element.GetComponent<RectTransform>().rect.height * element.transform.localScale.y);
    }

    public void OnVisible()
    {
        friendsList = globalManager.requestManager.getRequests();
        PopulateList();
    }

    public void PopulateList()
    {
        elements.ForEach(e =>
        {
            e.SetActive(false);
        });

        if (friendsList == null || friendsList.Count == 0)
        {
            noRequestsText.SetActive(true);
            return;
        }
        var onlyGifts = true;
        // Requests that are not asks (gifts) are never shown, so a list holding only gifts counts
        // as empty.
        friendsList.ForEach(f => 
        {
            if (f.isAsk)
                onlyGifts = false;
        });
        if (onlyGifts)
        {
            noRequestsText.SetActive(true);
            return;
        }

        noRequestsText.SetActive(false);


        var y = 0;

        if(friendsList.Count > 0)
        {
            // i runs over requests and y over filled rows. Only the first 100 requests are looked
            // at, and gifts among them are skipped without using a row.
            for (int i = 0; i < friendsList.Count && i < maxElements; ++i)
            {
                if (!friendsList[i].isAsk)
                    continue;
                elements[y].GetComponentInChildren<FacebookImage>(true).userId = friendsList[i].userId;
                elements[y].SetActive(true);
                elements[y].transform.Find("name").GetComponent<Text>().text = friendsList[i].userName;
                ++y;
            }
            content.GetComponent<RectTransform>().sizeDelta = new Vector3(content.GetComponent<RectTransform>().sizeDelta.x, (y) * elements[0].GetComponent<RectTransform>().rect.height * elements[0].transform.localScale.y);
        }
    }

    public void SendHelp()
    {
        var helpList = new List<string>();
        elements.ForEach(e => 
        {
            // Hidden pool rows keep whatever toggle state they had, so activeSelf keeps them out.
            if(e.gameObject.activeSelf && e.gameObject.GetComponentInChildren<Toggle>().isOn)
            {
                helpList.Add(e.GetComponentInChildren<FacebookImage>().userId);
                globalManager.requestManager.RemoveHelpRequest(e.GetComponentInChildren<FacebookImage>().userId, true);
            }
        });
        if(helpList.Count > 0)
        {
            // All ticked users go in one call, after their requests have been removed locally.
            facebookClient.SendHelp(helpList);
            globalManager.requestManager.SaveToDisk();
            friendsList = globalManager.requestManager.getRequests();
            PopulateList();
        }
    }
}
