/*
 * Sets up each level. Awake adds a GemManager and seeds the data store's move count with numMoves.
 * Start frames the follow camera on the level's BoxCollider, initializes gems once a
 * GolfyGameManager exists, and renders a cloud map. A temporary orthographic camera draws the
 * PillarSprites layer from above into a 512x512 render texture. That texture and the world
 * rectangle it covers are published as global shader values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelDetails : MonoBehaviour
{
	public int numMoves;
	public string levelName;
	public int oneStar;
	public int twoStars;
	public int threeStars;

	private GemManager gemMan;

	public RenderTexture cloudsMap;
	private Vector4 cloudTexCoords;

	// Use this for initialization
	void Start() {
		BoxCollider boxColl = GetComponent<BoxCollider>();
		// A unit box at the origin is used when there is no BoxCollider.
		Bounds levelBounds = new Bounds(Vector3.zero, Vector3.one);

		if (boxColl != null)
			levelBounds = new Bounds(boxColl.center, boxColl.size);

		FindObjectOfType<Follow>().GameStart(levelBounds);

		StartCoroutine(InitGemManager());
		StartCoroutine(GenerateCloudsTexture());
	}

	IEnumerator InitGemManager()
	{
		// Polls once per frame until a GolfyGameManager exists in any loaded scene.
		while (true)
		{
			if (FindObjectOfType<GolfyGameManager>() != null)
				break;

			yield return null;
		}

		gemMan.Init();
	}

	// Update is called once per frame
	void Update() {
		// Pressing Z re-runs the camera framing from Start.
		if (Input.GetKeyDown(KeyCode.Z))
		{
			BoxCollider boxColl = GetComponent<BoxCollider>();
			Bounds levelBounds = new Bounds(Vector3.zero, Vector3.one);

			if (boxColl != null)
				levelBounds = new Bounds(boxColl.center, boxColl.size);

			FindObjectOfType<Follow>().GameStart(levelBounds);
		}
	}

	void Awake()
	{
		gemMan = gameObject.AddComponent<GemManager>();

		if (GlobalManager.Instance != null)
		{
			GlobalManager.Instance.dataStore.Moves = numMoves;
		}
	}

	IEnumerator GenerateCloudsTexture()
	{
		GameObject[] sprites = GameObject.FindGameObjectsWithTag("PillarSprite");


		// Without tagged sprites, no cloud map is made.
		if (sprites.Length == 0) yield break;

		Bounds levelBounds = sprites[0].GetComponent<MeshRenderer>().bounds;

		for (int i = 0; i < sprites.Length; ++i)
		{
			levelBounds.Encapsulate(sprites[i].GetComponent<MeshRenderer>().bounds);
		}

		Vector3 ext = levelBounds.extents;
		// Makes the XZ footprint square to match the camera's aspect of 1. For example, extents
		// x=10 and z=6 both become 10.
		ext.x = Mathf.Max(ext.x, ext.z);
		ext.z = Mathf.Max(ext.x, ext.z);
		levelBounds.extents = ext;

		//Get clouds position from map
		cloudsMap = new RenderTexture(512, 512, 0);

		GameObject cameraObj = new GameObject("TEMP_OBJ");
		Camera cloudsCam = cameraObj.AddComponent<Camera>();

		// The camera sits one unit above the top of the bounds and looks straight down.
		cloudsCam.transform.position = levelBounds.center + Vector3.up * (ext.y + 1);
		cloudsCam.transform.rotation = Quaternion.Euler(90, 0, 0);
		cloudsCam.cullingMask = LayerMask.GetMask("PillarSprites");
		cloudsCam.orthographic = true;
		cloudsCam.orthographicSize = ext.x;
		cloudsCam.aspect = 1.0f;
		cloudsCam.clearFlags = CameraClearFlags.Color;
		cloudsCam.backgroundColor = Color.black;
		cloudsCam.targetTexture = cloudsMap;

		yield return new WaitForEndOfFrame();

		cloudsCam.Render();
		cloudsCam.targetTexture = null;
		cloudsCam.enabled = false;
		Destroy(cameraObj);

		// Packs (minX, minZ, width, depth); bounds centred at the origin with extent 10 give (-10,
		// -10, 20, 20).
		cloudTexCoords = new Vector4(levelBounds.center.x - ext.x, levelBounds.center.z - ext.z, 2 * ext.x, 2 * ext.z);

		Shader.SetGlobalVector("_CloudCoords", cloudTexCoords);
		Shader.SetGlobalTexture("_CloudMap", cloudsMap);
	}
}
