/*
 * Runs a golf-style level session and the level map. StartGame resets the session data,
 * reactivates the scene's gems and sums their value, loads the move count, spends a life and sets
 * PLAYING. Shots and pickups report back through OnBallStopped and GemPickup. A win, or running
 * out of moves, reaches OnLevelFinish, which shows the win or fail slider, and OnWin or OnFail
 * then settles rewards and leaves. Start builds the map model from level names gathered in
 * OnValidate, and Facebook friends' leaderboard scores place them on the map.
 */
using UnityEngine;

using UnityEngine.UI;
using System;
using System.Collections.Generic;

using UnityEngine.Analytics;
using TMPro;

public class GolfyGameManager : MonoBehaviour, IGameManager {
	
	public enum Status {
		PLAYING,
		PAUSE,
		WON,
		LOST
	}

	public GolfySessionData sessionData;

	public string backendApiKey;
	public string leaderboardId;
	
	public InGameHUD hud; 
	public TextMeshProUGUI gemsText;
	public TextMeshProUGUI gemsWinSlider;

	private List<FriendData> friends;

	public delegate void OnSaveState();
	public OnSaveState onSaveState;

	public delegate void OnUndoState();
	public OnUndoState onUndoState;

	public delegate void OnReset();
	public OnReset onReset;

	/// <summary>
	/// A serialized copy of the level names, filled by OnValidate. BuildMapLevel reads this list
	/// and not levels.
	/// </summary>
	[HideInInspector] [SerializeField]
	private List<string> names;

	public List<UnityEngine.Object> levels;
	private GolfyMapData mapModel;

	public InboxController inboxController;
	public GameObject gemPrefab;
	public Status currentStatus;
	/// <summary>
	/// Holds the status from before Pause, which Resume restores.
	/// </summary>
	private Status oldStatus;

	public bool IsPlaying(){
		return currentStatus == Status.PLAYING;
	}

	public bool IsPaused(){
		return false;
	}

	public void KeepPlayerSafe(){
	}

	public void Pause(){
		oldStatus = currentStatus;
		currentStatus = Status.PAUSE;
	}

	public void RestartLevel(){
		// The reset delegate of the manager found in the scene fires before StartGame, so its
		// subscribers run before the new session begins.
		if(FindObjectOfType<GolfyGameManager>().onReset != null){
			FindObjectOfType<GolfyGameManager>().onReset();
		}
		
		// Replays the same level number, and StartGame spends another life.
		StartGame(sessionData.levelNum);
		FindObjectOfType<Player>().Restart();
	}

	public void OnValidate(){
		if(levels != null){
			names = new List<string>();
			levels.ForEach(l => names.Add(l.name));
		}
	}

	public void Resume(){
		currentStatus = oldStatus;
	}

	public void StartGame(int levelNum = -1){
		sessionData = new GolfySessionData();	
		sessionData.levelNum = levelNum;
		sessionData.gemsPickedUp = 0;
		sessionData.totalGems = 0;
		// FindObjectsOfTypeAll also returns inactive objects and assets. Assets belong to no
		// loaded scene and have a rootCount of zero, so only scene gems, including inactive ones,
		// are reactivated and counted.
		Pickup[] gems = Resources.FindObjectsOfTypeAll<Pickup>();
        if (gems != null) {
        	foreach (Pickup gem in gems) {
		        if (gem.gameObject.scene.rootCount != 0)
		        {
		        	gem.gameObject.SetActive(true);
		        	sessionData.totalGems += gem.value;
		        }
		    }
        }
		LevelDetails level = FindObjectOfType<LevelDetails>();
		if(level != null){
			// Without a LevelDetails, the move count left from the previous session is kept.
			GlobalManager.Instance.dataStore.Moves = level.numMoves;
		}
		// This is kept so OnBallStopped can decide when to show the moves warning.
		sessionData.startMoves = GlobalManager.Instance.dataStore.Moves;
		GlobalManager.Instance.profileManager.GetComponent<Regeneration>().UseLife();
		currentStatus = Status.PLAYING;
		UpdateHud();
	}	

	public void CheatWin(){
		OnLevelFinish(LevelFinish.WIN);
	}

	public void Add5Moves(){
		GlobalManager.Instance.dataStore.Moves += 5;
	}

	// GAME EVENTS

	public void OnFail(){
		hud.failSlider.SetActive(false);
		GlobalManager.Instance.GoToEgpPopup();
	}


	public void OnWin(){
		hud.winSlider.SetActive(false);
		// AddLife here pairs with the UseLife call in StartGame.
		GlobalManager.Instance.profileManager.GetComponent<Regeneration>().AddLife();
		PlayerProfile.AddGems(sessionData.gemsPickedUp);
		GlobalManager.Instance.EndGame();
		Analytics.CustomEvent("movesPerLevel", new Dictionary<string,object>{
			{"levelNum", GlobalManager.Instance.levelNum},
			{"moves", sessionData.movesUsed}
		});
		UpdateMainMenuHud();
		PlayerProfile.Save();

		// Only winning the furthest unlocked level advances progress and saves again. Replaying an
		// earlier level just awards its gems.
		if(sessionData.levelNum == PlayerProfile.CurrentLevel){
			PlayerProfile.CurrentLevel ++;
			GlobalManager.Instance.gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>(true).LevelChanged();
			GlobalManager.Instance.backend.UpdateProgress();
			PlayerProfile.Save();
		}
		
		GlobalManager.Instance.GoToMainMenu();
	}

	public void OnLevelFinish(LevelFinish status){
		if(status == LevelFinish.WIN){
			// WON and LOST end IsPlaying and the fail check in OnBallStopped. OnWin and OnFail
			// each hide their slider again.
			currentStatus = Status.WON;
			hud.topPart.SetActive(false);
			hud.winSlider.SetActive(true);
			gemsWinSlider.text = sessionData.gemsPickedUp + "/" + sessionData.totalGems;
			GlobalManager.Instance.soundManager.PlaySound(GlobalManager.Instance.soundManager.winPopup);
		}
		else{
			currentStatus = Status.LOST;
			hud.topPart.SetActive(false);
			hud.failSlider.SetActive(true);
			GlobalManager.Instance.soundManager.PlaySound(GlobalManager.Instance.soundManager.losePopup);
		}
	}

	

	public void OnBallStopped(){ 
		// display booster if needed
		if(sessionData.startMoves > 3){
			if(GlobalManager.Instance.dataStore.Moves == 3){
				hud.movesLeft.enabled = true;
				hud.movesLeft.Play("booster", -1, 0);
			}
		}
		else if(sessionData.startMoves > 1){
			if(GlobalManager.Instance.dataStore.Moves == 1){
				hud.movesLeft.enabled = true;
				hud.movesLeft.Play("booster", -1, 0);
			}
		} 

		// Only a session that is still PLAYING can fail here, so a finished one is not reported
		// twice.
		if(GlobalManager.Instance.dataStore.Moves <= 0 && currentStatus == Status.PLAYING){
			OnLevelFinish(LevelFinish.FAIL);
		}
	}
		
	void Start(){		
		GlobalManager.Instance.backend.ApiKey = backendApiKey;

		inboxController.Init();
		// The map model must exist before it is handed to the level select below.
		BuildMapLevel();
		GlobalManager.Instance.gameFlow.mainMenu.GetComponentInChildren<LevelSelectMap>().SetMapData(mapModel);
		UpdateMainMenuHud();
	}
	
	public void BuildMapLevel(){
		List<GolfyLevelData> levels = new List<GolfyLevelData>();
		for(int i = 0; i < names.Count; i++){
			GolfyLevelData lvl = new GolfyLevelData();
			lvl.levelName = names[i];
			lvl.friendsOnLevel = new List<FriendData>();
			// Levels up to and including CurrentLevel are open, so CurrentLevel 2 unlocks indices
			// 0 to 2.
			lvl.locked = i > PlayerProfile.CurrentLevel;
			lvl.levelNum = i;
			levels.Add(lvl);
		}

		mapModel = new GolfyMapData();
		mapModel.numLevels = levels.Count;
		mapModel.levelList = levels;
		// Starts with no friend data; friend positions arrive later from LeaderboardAvailable or
		// the X key.
		mapModel.Update(null);
	}

	void Update(){
		// Debug key that places four made-up friends on random levels.
		if(Input.GetKeyDown(KeyCode.X)){
			List<FriendData> fd = new List<FriendData>();
			for(int i = 0; i < 4; i ++){
				FriendData f = new FriendData();
				f.id = i.ToString();
				f.level = UnityEngine.Random.Range(0, mapModel.levelList.Count);
				fd.Add(f);
			}
			mapModel.Update(fd);
		}
	}

	// Facebook

	public void FBLoginSuccesfull(string token,string userId){
		// A login only starts the friends request, and the token and user id are not used here.
		GlobalManager.Instance.facebookClient.GetFriends(new FacebookClient.FriendsListReceived(FriendsListReceived));
	}

	public void FriendsListReceived(List<FriendData> friendsList){
		friends = friendsList;

		// Prepare friends to get scores and levels
		string[] fbIds = null;
		// With no friends the leaderboard request is skipped, but the send-lives list is still
		// filled.
		if(friends.Count > 0){
			fbIds = new string[friends.Count];
			for(int i = 0; i < friends.Count; i ++){
				fbIds[i] = friends[i].id;
			}
		}
		if(fbIds != null){
			GlobalManager.Instance.backend.GetLeaderboard(leaderboardId, new HeroicBackend.LeaderboardAvailable(LeaderboardAvailable), fbIds);
		}

		GlobalManager.Instance.gameFlow.sendLivesToMany.GetComponent<SendLivesController>().Populate();
	}

	// Leaderboard
	public void LeaderboardAvailable(List<GameUp.Leaderboard.Entry> entries, GameUp.Rank userRank, string leaderboardId){
		List<FriendData> friendsScores = new List<FriendData>();
		entries.ForEach((GameUp.Leaderboard.Entry entry) => {
			FriendData fd = new FriendData();
			// The leaderboard score is read as the friend's level number.
			fd.level = Convert.ToInt32(entry.Score);
			fd.id = entry.socialId;
			friendsScores.Add(fd);
		});
		
		mapModel.Update(friendsScores);
	}

	// Economy
	
	public void UpdateHud(){
		// sessionData is null until the first StartGame.
		if(sessionData != null){
			hud.gems.text = sessionData.gemsPickedUp + "/" + sessionData.totalGems;
		}
	}

	public void UpdateMainMenuHud(){
		if(gemsText != null){
			gemsText.text = PlayerProfile.GetGems().ToString();
		}
		GlobalManager.Instance.gameFlow.gemsPanel.GetComponent<GemsPanel>().UpdateGemsDisplay();
	}

	public void GemPickup(int val){
		if(sessionData != null){
			sessionData.gemsPickedUp += val;
		}
		UpdateHud();
	}

	public void Buy3Moves(){
		// Levels below freeUpTo add three moves for free. Otherwise gems pay boosterPrice, and
		// without enough gems the shop opens.
		if(GlobalManager.Instance.levelNum < GlobalManager.Instance.economy.freeUpTo){
			GlobalManager.Instance.dataStore.Moves += 3;
			GlobalManager.Instance._menuManager.GoBack();
			UpdateMainMenuHud();
		} else if(PlayerProfile.GetGems() >= GlobalManager.Instance.economy.boosterPrice){
			PlayerProfile.UseGems(GlobalManager.Instance.economy.boosterPrice);
			GlobalManager.Instance.dataStore.Moves += 3;
			GlobalManager.Instance._menuManager.GoBack();

			Analytics.CustomEvent("buyBooster", new Dictionary<string,object>{
				{"level", GlobalManager.Instance.levelNum}
			});
			UpdateMainMenuHud();
		} else {
			GlobalManager.Instance._menuManager.Push(GlobalManager.Instance.gameFlow.shopMenu, true);
		}
	}

	public void PlayOn(){
		// Uses the same pricing as Buy3Moves but with egpPrice. It also shows the HUD and sets
		// PLAYING again, undoing the LOST state set by OnLevelFinish.
		if(GlobalManager.Instance.levelNum < GlobalManager.Instance.economy.freeUpTo){
			GlobalManager.Instance.dataStore.Moves += 3;
			GlobalManager.Instance._menuManager.GoBack();
			hud.topPart.SetActive(true);
			currentStatus = Status.PLAYING;
			UpdateMainMenuHud();
		} else if(PlayerProfile.GetGems() >= GlobalManager.Instance.economy.egpPrice){
			PlayerProfile.UseGems(GlobalManager.Instance.economy.egpPrice);
			GlobalManager.Instance.dataStore.Moves += 3;
			GlobalManager.Instance._menuManager.GoBack();
			hud.topPart.SetActive(true);
			currentStatus = Status.PLAYING;

			Analytics.CustomEvent("buyEgp", new Dictionary<string,object>{
				{"level", GlobalManager.Instance.levelNum}
			});
			UpdateMainMenuHud();
		} else {
			GlobalManager.Instance._menuManager.Push(GlobalManager.Instance.gameFlow.shopMenu, true);
		}
	}
}
