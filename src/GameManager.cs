/*
 * Runs one round of the hopping game: it resets the session, tracks the score, a run timer and a
 * score multiplier, and raises a difficulty value that blends the shared GameConfig between the
 * configured difficulty levels. Start calls RestartLevel, which uses up the profile's boosters,
 * zeroes the counters and respawns the player. After that, Update moves the timer forward and
 * recomputes difficulty each frame unless the game is paused. OnTick drives difficulty, the
 * platform-switch countdown and multiplier growth, and reaching multiplier 4 puts the platform
 * manager into bonus mode.
 */
using System.Collections.Generic;
using System.Text;
using GameUpCore;
using StringLeakTest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first GameManager to be enabled; a later one only logs an error and does not
	/// replace it.
	/// </summary>
	public static GameManager Instance;

	public SessionData sessionData;
	
	[System.Serializable]
	public class BonusEvent : UnityEvent { }

	[HideInInspector]
	public Text scoreText ;
    [HideInInspector]
    public Text timerText;

	[HideInInspector]
	public int Score;

    /// <summary>
    /// Read at index ScoreMultiplier - 1 in OnTick, so multipliers 1 to 4 use entries 0 to 3.
    /// </summary>
    public int[] multiplierThreshold = new int[4];

	[HideInInspector]
	public int lastScore = 0;
	public HoloHop.Player player ;

	public List<int> activeBoosters = new List<int>();

    public GameConfig config;

    [HideInInspector]
    public int ScoreMultiplier = 1;

	[HideInInspector]
	public int currentDifficulty;

	/// <summary>
	/// Counted non-safe ticks left before the next platform switch; multiplierCounter counts
	/// finished sequences toward the next multiplier threshold.
	/// </summary>
	[HideInInspector]
	int sequenceCounter;
    int multiplierCounter;

	/// <summary>
	/// Should be ordered by rising jumpsNeeded, because ComputeDifficulty stops at the first level
	/// whose jumpsNeeded exceeds currentDifficulty.
	/// </summary>
	public List<DifficultyLevel> difficultyLevels = new List<DifficultyLevel>();

    bool paused = false;

    public static readonly int TutorialStep1End = 5;
    public static readonly int TutorialStep2Start = 7;
    public static readonly int TutorialStep2End = 12;
    public static readonly int TutorialStep3Start = 14;
    public static readonly int TutorialStep3End = 19;

    [HideInInspector]
    public float  timer;
    [HideInInspector]
    public float timerLast;

    /// <summary>
    /// Capacity and maximum are both 32; the "mm:ss\nmm:ss" text built in UpdateTexts is 11
    /// characters.
    /// </summary>
    private StringBuilder sbTime = new StringBuilder(32, 32);
    public bool IsPaused() { return paused; }

    public Camera gameCamera;

    public bool tutorialMode = false;
    public int tutorialProgress = 0;

    public InGameHUD hud;

    public ScoreText platformScoreText ;
    public ScoreText platformScoreTextBonus;

    public Color SafePlatformColor;
    public List<Color> PlatformColors;

    [HideInInspector]
    public bool bonusMode = false ;

    public BonusEvent onEnterBonusMode;
    public BonusEvent onExitBonusMode;
    public BonusEvent onExitBonusInstant;

    public SkinManager skinManager;
    public PoolManager poolManager;
    public ObstacleGenerator platformManager;

    public int runCount = 0;

    public int reviveCount = 0;

    // Use this for initialization
    void Awake ()
	{
        // The HUD texts are found by child name; without a GlobalManager, scoreText stays null and
        // UpdateTexts does nothing.
        GlobalManager glmg = GlobalManager.Instance;
        if (glmg)
        {
            scoreText = glmg.gameFlow.ingameHUD.transform.Find("ScoreText").GetComponent<Text>();
            timerText = glmg.gameFlow.ingameHUD.transform.Find("TimerText").GetComponent<Text>();
            hud = GlobalManager.Instance.gameFlow.ingameHUD.GetComponent<InGameHUD>();
        }
	}
    private void OnEnable()
    {

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("More than one GameManager!!!");
        }
        // Runs on every enable, not only for the instance that becomes the singleton.
        config.Init();

    }

    public void RestartLevel()
    {
        // ResetScore runs before timer is zeroed, so it saves the previous run's Score and time
        // into lastScore and timerLast before it clears them.
        sessionData.duration = 0f;
        sessionData.numRevives = 0;
        sessionData.score = 0;

        // The integer Random.Range excludes its upper bound, so the first switch comes after 3, 4
        // or 5 counted ticks.
        sequenceCounter = Random.Range(3,6);
        timerLast = 0;

        UseBoosters();
        ResetMultiplier();
        ResetScore();
        timer = 0;
		// Cleared before ComputeDifficulty so the config returns to the easiest blend before the
		// platforms restart.
		currentDifficulty = 0;
        ComputeDifficulty();
        platformManager.Restart();
        player.Respawn();
        
        Resume();
        runCount++;
        reviveCount = 0;
        platformManager.ExitBonusMode(true);
        GlobalManager.Instance.UICamera.clearFlags = CameraClearFlags.Depth;
    }

    void UseBoosters()
    {
        // The run that starts uses up every booster the profile kept.
        activeBoosters = new List<int>(PlayerProfile.data.boosters);
        PlayerProfile.data.boosters.Clear();
        PlayerProfile.Save();
    }

    void Start () {
        RestartLevel();
	}
	/// <summary>
	/// Example: with jumpsNeeded 0, 20 and 50 and currentDifficulty 30, index 2 is found, the blend
	/// runs from level 1 to level 2, and lerpTime = (30-20)/(50-20) ≈ 0.33. At 50 or above no level
	/// is found, and the last level's config is used unchanged.
	/// </summary>
	void ComputeDifficulty()
	{

        int levelBeforeIndex = -1;

        for (int i = 0; i < difficultyLevels.Count; i++) {
			if (currentDifficulty < difficultyLevels[i].jumpsNeeded)
			{
				levelBeforeIndex = i;
				break;
			}
		}
			
		GameConfig configBefore,configAfter;
		float lerpTime = 0;
		if (levelBeforeIndex == -1)
		{
			configBefore = difficultyLevels [difficultyLevels.Count - 1].config;
			configAfter = configBefore;
		}
		else {
			configBefore = difficultyLevels [levelBeforeIndex-1].config;
			configAfter = difficultyLevels [levelBeforeIndex].config;

			lerpTime = Mathf.InverseLerp (difficultyLevels [levelBeforeIndex-1].jumpsNeeded,
				difficultyLevels [levelBeforeIndex].jumpsNeeded, currentDifficulty);

        }

		GameConfig.Instance.swipeScale = Mathf.Lerp(configBefore.swipeScale, configAfter.swipeScale, lerpTime);
        GameConfig.Instance.ballTimeScale = Mathf.Lerp(configBefore.ballTimeScale, configAfter.ballTimeScale, lerpTime);
        GameConfig.Instance.ballGravity = Mathf.Lerp(configBefore.ballGravity,configAfter.ballGravity, lerpTime);
        GameConfig.Instance.ballSize = Mathf.Lerp(configBefore.ballSize, configAfter.ballSize, lerpTime);
        GameConfig.Instance.ballJumpNormal = Mathf.Lerp(configBefore.ballJumpNormal, configAfter.ballJumpNormal, lerpTime);
        GameConfig.Instance.ballJumpBouncy = Mathf.Lerp(configBefore.ballJumpBouncy, configAfter.ballJumpBouncy, lerpTime);
        GameConfig.Instance.platformSpacing = Mathf.Lerp(configBefore.platformSpacing, configAfter.platformSpacing, lerpTime);
		GameConfig.Instance.platformSizeMinMax = Vector2.Lerp(configBefore.platformSizeMinMax,configAfter.platformSizeMinMax ,lerpTime );

        // The sequence bounds are not blended; they come from the lower level only.
        GameConfig.Instance.sequenceCounterMin = configBefore.sequenceCounterMin;
        GameConfig.Instance.sequenceCounterMax = configBefore.sequenceCounterMax;
    }


    // Timer increment and difficulty update
	void Update ()
	{
        // debug inputs
        if(Input.GetKeyDown(KeyCode.D))
        {
            // These keys are checked before the pause test, so they work while paused too.
            currentDifficulty += 10;
        }
        if(Input.GetKeyDown(KeyCode.S))
        {
            KeepPlayerSafe();
        }
        if(Input.GetKeyDown(KeyCode.T))
        {
            tutorialMode = !tutorialMode;
        }

        if (paused)
        {
            return;
        }

        // timer is cleared by ResetScore, while sessionData.duration is only cleared by
        // RestartLevel.
        timer += Time.deltaTime;
        sessionData.duration += Time.deltaTime;
        ComputeDifficulty();

        UpdateTexts();
	
	}

    /// <summary>
    /// Counted ticks raise difficulty. Non-safe counted ticks also count down the sequence.
    /// Example: with sequenceCounter at 1, the tick brings it to 0, a new length is drawn from min
    /// to max-1, a switch happens only if that length is above 0, and multiplierCounter goes up by
    /// one.
    /// </summary>
    public void OnTick(bool countsTowardSequence = false , bool isSafe = false )
    {
        platformManager.OnTick();

        if (countsTowardSequence)
        {
            currentDifficulty++;

            if (!isSafe)
            {
                sequenceCounter--;
                if (sequenceCounter <= 0)
                {
                    sequenceCounter = Random.Range(GameConfig.Instance.sequenceCounterMin, GameConfig.Instance.sequenceCounterMax);

                    if (sequenceCounter > 0)
                    {
                        platformManager.Switch();
                    }
                    multiplierCounter++;
                }
                if(multiplierCounter>=multiplierThreshold[(ScoreMultiplier - 1 )])
                {
                    IncreaseMultiplier();
                }
            }
        }

    }
    public void IncreaseMultiplier()
    {
        multiplierCounter = 0;
        // Capped at 4; each call at the cap enters bonus mode again, even if the multiplier was
        // already 4.
        ScoreMultiplier = Mathf.Min(ScoreMultiplier + 1 , 4);
        if (ScoreMultiplier == 4)
        {
            platformManager.EnterBonusMode();
        }
        UpdateTexts();
    }


    public void ResetMultiplier()
    {
        ScoreMultiplier = 1;   multiplierCounter = 0;
        UpdateTexts();
    }
    public void ResetScore()
    {
        if (Score != 0)
        {
            lastScore = Score;
            timerLast = timer;
        }
        Score = 0;
        timer = 0;
        ResetMultiplier();

        UpdateTexts();
    }
    public void IncreaseScore(ObstacleType type)
    {
        // Bonus mode multiplies the base points by 4, so a Normal platform gives 80 instead of 20.
        int mult = bonusMode ? 4 : 1;
        int scoreToAdd = 0;
        switch (type)
        {
            case ObstacleType.Normal:
                scoreToAdd = 20 * mult;
                break;
            case ObstacleType.Safe:
                scoreToAdd = 10 * mult;
                break;
            case ObstacleType.Spiked:
                scoreToAdd = 40 * mult;
                break;
            default:
                break;
        }
        if (bonusMode)
        {
            platformScoreTextBonus.SetScore(scoreToAdd);
        }
        else
        {
            platformScoreText.SetScore(scoreToAdd);
        }
        Score += scoreToAdd;
        UpdateTexts();

    }

    /// <summary>
    /// Starts from a flat 10 and adds points for each platform. Example outside bonus mode: two
    /// Normal platforms and one Spiked give 10+20+20+40 = 90.
    /// </summary>
    public void BonusScore(List<PlatformData> platforms)
    {
        int mult = bonusMode ? 4 : 1;
        int scoreToAdd = 10;
        for (int i = 0; i < platforms.Count;i++)
        {
            switch (platforms[i].config.obstacleType)
            {
                case ObstacleType.Normal:
                    scoreToAdd += 20 * mult;
                    break;
                case ObstacleType.Safe:
                    scoreToAdd += 10 * mult;
                    break;
                case ObstacleType.Spiked:
                    scoreToAdd += 40 * mult;
                    break;
                default:
                    break;
            }
        }
        Score += scoreToAdd;
        if(bonusMode)
        {
            platformScoreTextBonus.SetScore(scoreToAdd);
        }
        else
        {
            platformScoreText.SetScore(scoreToAdd);
        }
        UpdateTexts();
    }

    void UpdateTexts()
    {
        if (scoreText == null)
        {
            return;
        }
        // Example: timer 125.7 gives min 2 and sec 5, shown as "02:05".
        int min = Mathf.FloorToInt(timer / 60F);
        int sec = Mathf.FloorToInt(timer - min * 60);
        int minLast = Mathf.FloorToInt(timerLast / 60F);
        int secLast = Mathf.FloorToInt(timerLast - minLast * 60);

        scoreText.text = Score.ToString();
        if (timerText)
        {
            // The builder is cleared and reused each call; its first line is the current run's
            // time and its second line the previous run's time.
            sbTime.Length = 0;
            sbTime.ConcatFormat("{0:00}:{1:00}\n{2:00}:{3:00}", min, sec, minLast, secLast);

            timerText.text = sbTime.ToString();
        }


    }
    public void ReloadLevel()
    {
        SceneManager.LoadScene(0);
    }
    public void KeepPlayerSafe()
    {
        // A revive: a safe platform is spawned before the respawn, and both the run's revive count
        // and the session's revive count go up.
        platformManager.SpawnSafePlatform();
        player.Respawn();
        reviveCount++;
        sessionData.numRevives++;
    }

    public void Pause()
    {
        // The guard makes the fade run only when the pause state actually changes; while paused,
        // Update stops the timer and difficulty updates.
        if(!paused)
        {
            paused = true;
            gameCamera.GetComponent<BackgroundFader>().FadeIn();
        }
    }
    public void Resume()
    {
        if(paused)
        {
            paused = false;
            gameCamera.GetComponent<BackgroundFader>().FadeOut();
        }

    }
}
