/*
 * Bootstraps the game and routes its UI. Awake applies frame-rate settings, loads the player
 * profile, builds a state machine with init, main-menu and game states, and subscribes to Facebook
 * login and logout. It also starts coroutines that initialize ads and lower the resolution on
 * large screens. A level loads as two additive scenes: LoadLevel starts "GameScene" through
 * StartGame and then adds the level scene. Update waits until both are loaded, swaps the loading
 * screen for the HUD and starts the level; WaitForUnload reverses this. Most other public methods
 * are button handlers that push menus onto the MenuManager stack or pop them, or handle ads,
 * purchases, lives and audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using UnityEngine.Rendering;
using UnityEngine.Advertisements;
using SYDEVEX.FiniteStateMachine;

public class GlobalManager : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to run Awake is assigned here; later instances do not overwrite it.
	/// </summary>
	public static GlobalManager Instance = null;

	public GameObject logo;

	private bool unityAdsInitialized;
	/// <summary>
	/// Set by LoadLevel and cleared in Update once the level scene reports loaded.
	/// </summary>
	private bool loadingScene;

	[Header("Managers")]
	//Meintanence Managers
	public GolfyGameManager gameManager;
	public HeroicBackend backend;
	public FacebookClient facebookClient;
	public ProfileManager profileManager;
	public RequestManager requestManager;
	public DataStore dataStore;
	public TrackingManager trackingManager;
	public SoundManager soundManager;
	public MusicManager musicManager;

	//states
	private FSM _gameFSM;
	public MenuManager _menuManager;

	//UI Cameras
	public Camera UICamera;

	//Collection
	public GameCollection collection;

	//Economy
	public Economy economy;

	//Show friends passed level
	public bool showFriendsPassed;
	public List<FriendData> friendsPassedList;

	//Show lives on map select
	private bool showLives;

	private string androidGameID = "1309221";
	private string iosGameID = "1309222";

	/// <summary>
	/// True while "GameScene" itself is loading; Update checks the level scene only after this
	/// clears.
	/// </summary>
	private bool loadingMain;

	/// <summary>
	/// Holds the last applied gem panel visibility, so SetActive runs only when it changes.
	/// </summary>
	private bool showGemsPanel;

	[Header("Gameflow")]
	public Flow gameFlow;
	[HideInInspector]
	public string levelName;
	[HideInInspector]
	public int levelNum;

	public void Sync()
	{
	}

	void Awake()
	{
		// Logging is enabled only in debug builds.
		Debug.logger.logEnabled = Debug.isDebugBuild;

		if (Application.isEditor)
		{
			// The editor runs uncapped, while devices use vsync with a 60 fps target.
			Application.targetFrameRate = -1;
			QualitySettings.vSyncCount = 0;
		}
		else
		{
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;

		}

		// Caps the time a single frame can advance at 1/30 s, so a stall does not produce one huge
		// step.
		Time.maximumDeltaTime = (1.0f / 30.0f);

		Input.multiTouchEnabled = true;

		if (Instance == null)
		{
			Instance = this;
		}

		PlayerProfile.Load();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Logout and invite stay hidden until LoginSuccesfull shows them.
		gameFlow.settingsMenu.transform.Find("btn_logout").gameObject.SetActive(false);
		gameFlow.settingsMenu.transform.Find("btn_invite").gameObject.SetActive(false);

		// All three states are registered before SetState selects InitState as the entry state.
		_gameFSM = new FSM();
		DefaultStates.InitState initState = new DefaultStates.InitState(_gameFSM);
		_gameFSM.AddState(initState);

		DefaultStates.MainMenuState mainMenuState = new DefaultStates.MainMenuState(_gameFSM, this._menuManager, gameFlow);
		_gameFSM.AddState(mainMenuState);

		DefaultStates.GameState gameState = new DefaultStates.GameState(_gameFSM, this._menuManager);
		_gameFSM.AddState(gameState);

		// Subscribing after the FSM and menus exist matters because these handlers push menus.
		facebookClient.LoginHandler += LoginSuccesfull;
		facebookClient.LoggedOutHandler += LoggedOut;
		gameFlow.leaderBoardPopup.GetComponent<LeaderboardController>().Init();
		gameFlow.inboxMenu.GetComponent<FriendSelectorController>().Init();

		profileManager.CheckForDailyReset();

		StartCoroutine(checkInternetConnection());

		StartCoroutine(SetProperResolution());

		gameFlow.gameObject.SetActive(true);
		_gameFSM.SetState(typeof(DefaultStates.InitState));

		UpdateSoundButtons();

		// LoginSuccesfull uses this counter to decide which popup a returning player sees.
		PlayerProfile.NumLaunches++;

		loadingScene = false;
	}

	IEnumerator SetProperResolution()
	{
		// The size is read before the two frame waits; only screens whose longer side exceeds 1920
		// are scaled.
		int max = Mathf.Max(Screen.width, Screen.height);
		yield return null;
		yield return null;

		if(max > 1920)
		{
			// Scales each side to 75% and rounds down to a multiple of 4. For example, 2560x1440
			// becomes 1920x1080, and 2048x1536 becomes 1536x1152.
			int finalW = (int)(Screen.width * 0.75f)/4 * 4;
			int finalH = (int)(Screen.height * 0.75f)/4 * 4;

			Screen.SetResolution(finalW, finalH, true);
		}

		yield return null;
	} 

	public void LoadLevel(string name, int num)
	{
		logo.SetActive(false);

		// With no lives left, only the out-of-lives popup is shown and nothing loads.
		if (profileManager.GetComponent<Regeneration>().LifeAmount == 0)
		{
			//Send to lives popup
			_menuManager.Push(gameFlow.outOfLivesMenu, false);
			return;
		}

		levelName = name;
		levelNum = num;
		loadingScene = true;

		// StartGame loads "GameScene" if needed and requests GameState; the level scene is added
		// after it, and Update finishes the start once both are loaded.
		StartGame("GameScene");
		_menuManager.Push(gameFlow.loadingScreen, false);

		SceneManager.LoadScene(name, LoadSceneMode.Additive);
	}

	public void UpdateSoundButtons()
	{
		gameFlow.pauseMenu.transform.Find("btn_sound").gameObject.GetComponentInChildren<CustomToggleController>(true).ToggleOn(PlayerProfile.data.sound);
		gameFlow.pauseMenu.transform.Find("btn_music").gameObject.GetComponentInChildren<CustomToggleController>(true).ToggleOn(PlayerProfile.data.music);

		gameFlow.settingsMenu.transform.Find("btn_sound").gameObject.GetComponentInChildren<CustomToggleController>(true).ToggleOn(PlayerProfile.data.sound);
		gameFlow.settingsMenu.transform.Find("btn_music").gameObject.GetComponentInChildren<CustomToggleController>(true).ToggleOn(PlayerProfile.data.music);
	}

	public void LoggedOut()
	{
		Reset();

		gameFlow.mainMenu.transform.Find ("HudBottom/btn_facebook").gameObject.SetActive (true);

		gameFlow.settingsMenu.transform.Find("btn_logout").gameObject.SetActive(false);
		gameFlow.settingsMenu.transform.Find("btn_invite").gameObject.SetActive(false);

		gameFlow.mainMenu.transform.Find("HudBottom/btn_inbox").gameObject.SetActive(false);

		gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>().ClearFriends();
	} 

	public void LoginSuccesfull(string token, string userId)
    {
		// Returning players see invite on every 7th launch, otherwise send-lives on every 3rd. For
		// example, launch 21 shows invite because the check for 7 comes first, launch 9 shows
		// send-lives, and launch 10 shows nothing. A first login always shows invite.
		if(PlayerProfile.HasLoggedIn)
		{
			if(PlayerProfile.NumLaunches % 7 == 0)
			{
				_menuManager.Push(gameFlow.inviteFriends, false);
			}
			else if (PlayerProfile.NumLaunches % 3 == 0)
			{
				_menuManager.Push(gameFlow.sendLivesToMany, false);
			}
		}
		else
		{
			PlayerProfile.HasLoggedIn = true;

			_menuManager.Push(gameFlow.inviteFriends, false);
		}

        this.backend.FBLoginSuccesfull(token, userId);
		gameManager.FBLoginSuccesfull(token, userId);

		gameFlow.settingsMenu.transform.Find("btn_logout").gameObject.SetActive(true);
		gameFlow.settingsMenu.transform.Find("btn_invite").gameObject.SetActive(true);

		gameFlow.mainMenu.transform.Find("HudBottom/btn_facebook").gameObject.SetActive(false);

		gameFlow.mainMenu.transform.Find("HudBottom/btn_inbox").gameObject.SetActive(true);
	}

	void Update()
	{
		if (loadingMain)
		{
			if (SceneManager.GetSceneByName("GameScene").isLoaded)
			{
				loadingMain = false;
			}
		}

		// The HUD push and GolfyGameManager.StartGame run only after both scenes are in, and only
		// once, because loadingScene is cleared.
		if (loadingScene && !loadingMain)
		{
			if (SceneManager.GetSceneByName(levelName).isLoaded)
			{
				loadingScene = false;

				//Force main menu pop so we can push the hud
				_menuManager.Pop(false);
				_menuManager.Push(gameFlow.ingameHUD, false);

				FindObjectOfType<GolfyGameManager>().StartGame(levelNum);
			}
		}


		_gameFSM.Update();

		// The friends-passed popup queued by QueuePassedFriend is held back until the main menu
		// state is active.
		if (showFriendsPassed && _gameFSM.CurrentState is DefaultStates.MainMenuState)
		{
			showFriendsPassed = false;
			_menuManager.Push(gameFlow.passedFriendPopup);
			gameFlow.passedFriendPopup.GetComponent<FriendsPassedController>().Init(friendsPassedList);
		}

		//Back button control
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// In the main menu, back steps through the menu stack and quits the app at the root;
			// in game, it toggles pause.
			if (_gameFSM.CurrentState is DefaultStates.MainMenuState)
			{
				if (_menuManager.StackSize() > 1)
				{
					_menuManager.GoBack();
				}
				else
				{
					Application.Quit();
				}
			}
			else if (_gameFSM.CurrentState is DefaultStates.GameState)
			{
				//If we are playing, we pause, if we are paused, we resume
				if (gameManager.currentStatus == GolfyGameManager.Status.PAUSE)
				{
					GoToResumeGame();
				}
				else
				{
					GoToPauseGame();
				}
			}
		}

		if (Application.isEditor)
		{
			// In the editor only, a LevelTester in the scene skips straight into GameState with 50
			// moves.
			if (_gameFSM.CurrentState is DefaultStates.MainMenuState)
			{
				LevelTester tester = FindObjectOfType<LevelTester>();
				if (tester != null)
				{
					_menuManager.Pop(true);
					_menuManager.Push(gameFlow.ingameHUD, false);

					gameManager.hud.topPart.SetActive(true);

					_gameFSM.RequestTransition(typeof(DefaultStates.GameState));

					dataStore.Moves = 50;
				}
			}
		}

		if (showGemsPanel != _menuManager.IsCurrencyVisible())
		{
			showGemsPanel = _menuManager.IsCurrencyVisible();

			gameFlow.gemsPanel.SetActive(showGemsPanel);
		}
    }

	public IEnumerator WaitForUnload(string sceneName)
	{
		// Both scenes unload in parallel, and the loop waits for both operations to finish.
		AsyncOperation async1 = SceneManager.UnloadSceneAsync("GameScene");
		AsyncOperation async2 = SceneManager.UnloadSceneAsync(levelName);

		while (!async1.isDone || !async2.isDone)
		{
			yield return null;
		}

		// Restores the solid-colour clear that StartGame switched to depth-only.
		UICamera.clearFlags = CameraClearFlags.SolidColor;

		// The daily reset and Facebook requests are refreshed before the menu state is requested.
		profileManager.CheckForDailyReset();
		facebookClient.ReadRequests();

		_gameFSM.RequestTransition(typeof(DefaultStates.MainMenuState));
	}

	//InGame GUI functions
	public void GoToBoosterMenu()
	{
		// The booster menu opens only while playing with moves left.
		if(gameManager.IsPlaying() && dataStore.Moves > 0)
			_menuManager.Push(gameFlow.boosterMenu, true);
	}

	public void GoToLivesMenu(bool check = false)
	{
		if (check)
		{
			// With check set, the call is one-shot: it consumes the showLives flag that BuyLives
			// sets when it redirects to the shop.
			if (!showLives)
				return;

			showLives = false;
		}

		// Nothing opens at full lives; otherwise received gifts open the lives menu, and with no
		// gifts the out-of-lives popup opens.
		if (Instance.profileManager.GetComponent<Regeneration>().LifeAmount < Instance.profileManager.GetComponent<Regeneration>().maxLifeAmount)
		{
			if (facebookClient.lifeGifts != null && facebookClient.lifeGifts.Count > 0)
			{
				_menuManager.Push(gameFlow.livesMenu, false);
				this.gameFlow.livesMenu.GetComponent<LivesMenuController>().Populate();
			}
			else
			{
				_menuManager.Push(gameFlow.outOfLivesMenu, false);
			}
		}
	}

	public void GoToMainMenu()
	{
		StartCoroutine(WaitForUnload(levelName));
	}

	public void GoToSendLivesToMany()
	{
		logo.SetActive(false);
		_menuManager.Push(gameFlow.sendLivesToMany);
	}

	public void GoToFacebookConnect()
	{
		logo.SetActive(false);
		_menuManager.Push(gameFlow.facebookPopup);
	}

	public void GoToCollection()
	{
		this._menuManager.Push(gameFlow.collectionMenu);
	}

	public void GoToShop()
	{
		logo.SetActive(false);

		//Careful with pushing the shop from both ui and game, as each one has their own hud. 
		if (_gameFSM.CurrentState is DefaultStates.MainMenuState)
		{
			this._menuManager.Push(gameFlow.shopMenu);
		}
		else
		{
			this._menuManager.Push(gameFlow.shopMenu, true);
		}
	}

	public void GoToSettings()
	{
		logo.SetActive(false);
		this._menuManager.Push(gameFlow.settingsMenu);
	}

	public void GoToDailyReward()
	{
		this._menuManager.Push(gameFlow.dailyRewardMenu);
	}

	public void GoToLeaderBoard()
	{
		this._menuManager.Push(gameFlow.leaderBoardPopup);
	}

	public void GoToNotEnoughGems()
	{
		this._menuManager.Push(gameFlow.notEnoughGemsPopup);
	}

	public void GoToInbox()
	{
		this._menuManager.Push(gameFlow.inboxMenu);
	}

	public void GoToEgpPopup()
    {
		if(gameManager != null) {
			gameManager.Pause ();
		}

        this._menuManager.Push(gameFlow.egpPopup);
    }

	public void GoToContinueGame(bool free = false)
	{
		_menuManager.Pop(true);
		_menuManager.Push(gameFlow.ingameHUD, false);

		gameManager.hud.topPart.SetActive(true);
		gameManager.PlayOn();
	}
		
	public void GoToResumeGame()
	{
		if (gameManager != null)
		{
			gameManager.Resume();
		}

		_menuManager.Pop(true);
		_menuManager.Push(gameFlow.ingameHUD, false);

		gameManager.hud.topPart.SetActive(true);
	}

	public void GoToPauseGame()
	{
		if (gameManager != null)
		{
			gameManager.Pause();
		}

		_menuManager.Pop(true);
		_menuManager.Push(gameFlow.pauseMenu, false);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (Application.isEditor) return;
	}       

	public void GoToTutorial()
	{
		this._menuManager.Push(gameFlow.tutorialMenu, false);
	}

	public void GoToRewardPopup(RewardData rewardData, BonusData bonusData)
	{
		this._menuManager.Push(gameFlow.rewardPopup, false);
		gameFlow.rewardPopup.GetComponent<RewardPopup>().Setup(rewardData, bonusData);
	}

	public void QueuePassedFriend(List<FriendData> friends)
	{
		// The popup itself is shown from Update once the main menu state is active.
		this.friendsPassedList = friends;
		this.showFriendsPassed = true;
	}

	//In game Buttons functions
	public void RestartGame()
	{
		FindObjectOfType<Player>().Restart();
	}

	public void RedoLast()
	{
		FindObjectOfType<Player>().RedoLast();
		if (FindObjectOfType<GolfyGameManager>().onUndoState != null)
		{
			FindObjectOfType<GolfyGameManager>().onUndoState.Invoke();
		}
	}
	//Others public functions
	public void StartGame(string mainSceneName)
	{
		//Get scene
		UICamera.clearFlags = CameraClearFlags.Depth;

		Scene gameScene = SceneManager.GetSceneByName(mainSceneName);

		Debug.Log("Starting game");
		// If "GameScene" is already loaded, the level is restarted instead of loading the scene
		// again.
		if (!gameScene.isLoaded)
		{
			SceneManager.LoadScene(mainSceneName, LoadSceneMode.Additive);
			loadingMain = true;
		}
		else
		{
			if (gameManager != null)
			{
				gameManager.RestartLevel();

			}
			loadingMain = false;
		}

		//Force main menu pop so we can push the hud
		_menuManager.Pop(true);
		gameManager.hud.topPart.SetActive(true);

		_gameFSM.RequestTransition(typeof(DefaultStates.GameState));

		//Clear the Flow
		gameFlow.gameObject.SetActive(true);
	}

	public void EndGame()
	{

	}

	public IEnumerator checkInternetConnection()
	{
		// Attempts are at least 2 seconds apart. For example, a request that fails after 0.5 s
		// waits 1.5 s more before retrying.
		float timeCheck = 2;

		while (!unityAdsInitialized)
		{
			// A successful fetch of this page counts as being online and ends the loop.
			WWW www = new WWW("http://google.com");

			float t1 = Time.fixedTime;

			yield return www;
			if (www.error == null)
			{
				//Internet present
				Advertisement.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? iosGameID : androidGameID);
				unityAdsInitialized = true;
				break;
			}
			// The failed request is disposed before the next attempt.
			www.Dispose();

			float t2 = Time.fixedTime - t1;

			if (t2 < timeCheck)
			{
				yield return new WaitForSeconds(timeCheck - t2);
			}
		}
	}

	public void WatchAd()
	{
		Debug.Log("Ads are enabled!");
		if (Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions options = new ShowOptions
			{
				resultCallback = HandleShowResult
			};

			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			Debug.Log("Advertisment is not ready!");
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			// A finished video grants 3 moves, closes the ad menu and resumes play; a skipped
			// video reopens the EGP popup; a failed one does nothing.
			case ShowResult.Finished:
				Instance.dataStore.Moves += 3;
				Instance._menuManager.GoBack();

				gameManager.hud.topPart.SetActive(true);

				gameManager.currentStatus = GolfyGameManager.Status.PLAYING;

				break;
			case ShowResult.Skipped:
				GoToEgpPopup();
				break;
			case ShowResult.Failed:
				break;
		}
	}

	public void PurchaseComplete(Product product)
	{
		// Each store product id maps to one economy pack size; an unmatched id adds no gems, but
		// the HUD is still refreshed.
		if (product.definition.id == "com.garralin.templeroll.gems200")
		{
			PlayerProfile.AddGems(economy.pack1);
		}

		if (product.definition.id == "com.garralin.templeroll.gems600")
		{
			PlayerProfile.AddGems(economy.pack2);
		}

		if (product.definition.id == "com.garralin.templeroll.gems1000")
		{
			PlayerProfile.AddGems(economy.pack3);
		}

		gameManager.UpdateMainMenuHud();
	}

	public void PurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log(reason.ToString());
	}

	public void BuyLives()
	{
		// Costs 200 gems for 5 lives, and logs the level number to Analytics.
		if (PlayerProfile.GetGems() >= 200)
		{
			for (int i = 0; i < 5; i++)
			{
				profileManager.GetComponent<Regeneration>().AddLife();
			}

			PlayerProfile.UseGems(200);

			Analytics.CustomEvent("buyLives", new Dictionary<string, object> {

				{"levelNum", this.levelNum}
			});

			gameManager.UpdateMainMenuHud();

			_menuManager.GoBack();
		}
		else
		{
			//Check if we are on main menu or not
			if (_gameFSM.CurrentState is DefaultStates.MainMenuState)
			{
				// On the main menu, showLives is set so a later GoToLivesMenu(true) can reopen the
				// lives menu after the shop.
				showLives = true;
				this._menuManager.Pop(false);
				this._menuManager.Push(gameFlow.shopMenu, false);
			}
			else
			{
				this._menuManager.Push(gameFlow.shopMenu, true);
			}
		}
	}

	public void SwitchSound()
	{
		// The toggle is saved right away; turning sound off also stops sounds that are already
		// playing.
		PlayerProfile.data.sound = !PlayerProfile.data.sound;

		if (!PlayerProfile.data.sound)
		{
			soundManager.Stop();
		}

		PlayerProfile.Save();

		UpdateSoundButtons();
	}

	public void SwitchMusic()
	{
		PlayerProfile.data.music = !PlayerProfile.data.music;

		if (!PlayerProfile.data.music)
		{
			musicManager.Stop();
		}
		else
		{
			musicManager.Play();
		}

		PlayerProfile.Save();

		UpdateSoundButtons();
	}

	public void BiggerHole(float size)
	{
		// Scales every MeshModifier on x and z by size and keeps y at 1.
		MeshModifier[] meshesModified = FindObjectsOfType<MeshModifier>();
		for (int i = 0; i < meshesModified.Length; i++)
		{
			meshesModified[i].scale = new Vector3(size, 1.0f, size);
			meshesModified[i].ApplyChanges();
		}
	}

	public void Add5Lives()
	{
		// This only refreshes both HUDs.
		gameManager.UpdateHud();

		gameManager.UpdateMainMenuHud();
	}

	//Cheats
	public void Reset()
	{
		// LoggedOut also calls this; it wipes the profile and moves the map back to level 0.
		PlayerProfile.ResetProfile();

		gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>().currentMaxLevel = 0;
		gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>().LevelChanged();
		UpdateSoundButtons();
		gameManager.UpdateMainMenuHud();
	}

	public void CheatWin()
	{
		PlayerProfile.CurrentLevel++;
		gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>().LevelChanged();
	}

	public void CloseEgp()
    {
		this._menuManager.Push(gameFlow.endMenu, false);
    }

	public void Retry()
	{
		// Retrying needs at least one life, and each retry logs a levelFail event with the level
		// and the moves used.
		if (profileManager.GetComponent<Regeneration>().LifeAmount > 0)
		{
			Analytics.CustomEvent("levelFail", new Dictionary<string, object> {

				{"levelNum", this.levelNum}, 
				{"moves", this.gameManager.sessionData.movesUsed}
			});

			//Restart Level and we should be good to play
			gameManager.RestartLevel();

			//Clear popup's up
			_menuManager.Pop(true);
			_menuManager.Push(gameFlow.ingameHUD);

			gameManager.hud.topPart.SetActive(true);
		}
		else
		{
			//Send to out of lives popup
			_menuManager.Push(gameFlow.outOfLivesMenu, true);
		}
	}

	public void Add200gems()
	{
		PlayerProfile.AddGems(200);
		gameManager.UpdateMainMenuHud();
	}
}
