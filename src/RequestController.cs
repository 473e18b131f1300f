/*
 * Shows one incoming Facebook request as a row in a list and handles accepting it. SetRequestData
 * stores the request and fills the label. For a life request, Accept sends an extra life back to
 * the sender as an app request. For a received gift, Accept adds a life through Regeneration. In
 * both cases the row is destroyed and the request is deleted through a Graph API DELETE on its id.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RequestController : MonoBehaviour
{
    Request requestData;
    public Text infoText;
    FacebookClient fbClient;
    string friendId;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetRequestData(Request r)
    {
        requestData = r;
        infoText.text = r.id + " " + r.isAsk.ToString();

        if (fbClient == null)
        {
            fbClient = FindObjectOfType<FacebookClient>();
        }

        // Ask requests replace the generic id label with the sender's name.
        if (r.isAsk)
        {
            friendId = r.userId;
            infoText.text = "life request from " + r.userName;
        }
    }

    public void Accept()
    {
        if (requestData.isAsk)
        {
            // send gift here
            List<string> to = new List<string>();
            to.Add(requestData.userId);
            FB.AppRequest
            (
                message: "extra life", to: to, filters: null, excludeIds: null, maxRecipients: null,
                data: "life", title: "extra life", callback: (result) =>
                    {
                        Debug.Log(result.RawResult);
                    }
            );
            gameObject.SetActive(false);
            transform.parent = null;
            Destroy(gameObject);

            FB.API(requestData.id, HttpMethod.DELETE, null);
        }
        else
        {
            Regeneration r = FindObjectOfType<Regeneration>();
            // A gift is only accepted while lives are below the cap; otherwise nothing happens and
            // the row stays.
            if (r.LifeAmount < r.maxLifeAmount)
            {
                r.AddLife();
                fbClient.lifeGifts.Remove(requestData);
                gameObject.SetActive(false);
                transform.parent = null;
                Destroy(gameObject);

                FB.API(requestData.id, HttpMethod.DELETE, null);
            }
        }
    }
}
