using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

// Profile pictures by user id: the picture's link from the graph, then downloaded on the FacebookClient.
public class FacebookImageDataStore
{
	public delegate void ImageUpdated(string id);
	public ImageUpdated UpdateHandler;

	private MonoBehaviour host;
	private Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();

	public FacebookImageDataStore(MonoBehaviour host)
	{
		this.host = host;
	}

	// The picture, or null while it loads (UpdateHandler is raised when it arrives).
	public Sprite GetImage(string id)
	{
		if (images.ContainsKey(id))
		{
			return images[id];
		}

		images[id] = null;

		FB.API(id + "?fields=picture", HttpMethod.GET, delegate (IGraphResult result)
		{
			if (result.Error == null)
			{
				string url = (((result.ResultDictionary["picture"] as Dictionary<string, object>)["data"]) as Dictionary<string, object>)["url"] as string;
				host.StartCoroutine(Download(id, url));
			}
			else
			{
				// Asked again later, e.g. once logged in.
				images.Remove(id);
			}
		});

		return null;
	}

	IEnumerator Download(string id, string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (www.error != null)
		{
			images.Remove(id);
			yield break;
		}

		Texture2D tex = new Texture2D(50, 50);
		www.LoadImageIntoTexture(tex);
		images[id] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

		if (UpdateHandler != null)
		{
			UpdateHandler(id);
		}
	}
}
