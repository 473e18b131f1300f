/*
 * Shows a Facebook user's profile picture on the attached Image, and shares downloaded textures
 * between all instances through static dictionaries keyed by user id. GetPicture, called from
 * OnEnable, marks a download as pending. The next Update asks the Graph API for the picture URL,
 * and a coroutine then downloads and caches the texture. Every instance showing that id builds its
 * sprite in Update once the download is marked finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

[RequireComponent(typeof(Image))]
public class FacebookImage : MonoBehaviour
{
	private Image image;

	public string userId;
	public string pictureLink;

	/// <summary>
	/// A key that is present with a null value means a download for that id is still in progress.
	/// </summary>
	static Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// A value of false means the cached texture is ready; Update waits for this before building a
	/// sprite.
	/// </summary>
	static Dictionary<string, bool> isDownloading = new Dictionary<string, bool>();

	private Texture2D tex;

	public static FacebookClient fbClient;

	private bool startDownload;

	private void Start ()
	{
	}

	public void LoginSuccesfull(string token, string id)
	{
		userId = id;

		if (gameObject.activeInHierarchy) {
		}
	}

	private void Update ()
	{
		if(startDownload)
		{
			// Capturing the id locally means the callback and coroutine store the texture under
			// the id that was requested, even if userId changes in the meantime.
			string id = userId;
			FB.API ( id + "?fields=picture", HttpMethod.GET, delegate (IGraphResult result)
				{
					if(result.Error == null)
					{
						pictureLink = ((((result.ResultDictionary["picture"]) as Dictionary<string, object>)["data"]) as Dictionary<string, object>)["url"] as string;

						StartCoroutine(GetPictureAsync(id));
					}
				});

			startDownload = false;
		}

		if (isDownloading.ContainsKey (userId) && !isDownloading [userId]) {
			// Rebuilding only when the texture differs avoids creating a new sprite every frame.
			if (image.sprite == null || image.sprite.texture != textureCache [userId]) {
				tex = textureCache [userId];

				image.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			}
		}
	}

	public void OnEnable()
	{
		if (fbClient == null) {
			fbClient = FindObjectOfType<FacebookClient> ();
		}

		fbClient.LoginHandler += LoginSuccesfull;

		image = GetComponent <Image> ();

		if(userId != string.Empty)
			GetPicture ();
	}

	void OnDisable()
	{
		fbClient.LoginHandler -= LoginSuccesfull;
	}

	public void GetPicture()
	{
		if (textureCache.ContainsKey (userId)) {
			tex = textureCache [userId];

			if(tex == null){
				isDownloading [userId] = true;
			}

		} else {
			if (userId == null || !FB.IsLoggedIn) {
				return;
			}

			// Reserving the key with null makes other instances with the same id wait for this
			// download instead of starting their own.
			textureCache [userId] = null;

			isDownloading [userId] = true;

			startDownload = true;
		}
	}

	IEnumerator GetPictureAsync(string id)
	{
		WWW www = new WWW(pictureLink);
		yield return www;

		// LoadImageIntoTexture resizes the texture to the downloaded image, so the 50x50 size is
		// only a starting value.
		tex = new Texture2D(50, 50);
		www.LoadImageIntoTexture(tex);

		textureCache[id] = tex;
		isDownloading[id] = false;
	}
}
