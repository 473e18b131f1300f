/*
 * Drives the bouncing ball. Each frame it applies gravity to a vertical speed, moves the object,
 * and calls Failed once the ball drops below the camera view. Obstacle triggers set the speed to a
 * jump value, award score, play a rotating hit sound, destroy the platform and report a tick. Two
 * timers gate all of this: while spawnTimer runs the skin reassembles, and while deathTimer runs
 * it explodes, with physics skipped in both cases. Respawn must run before Failed or either timer
 * callback, since only Respawn creates the skin they use.
 */
using UnityEngine;
using SYDEVEX;
using UnityEngine.UI;

namespace HoloHop
{
    public class Player : MonoBehaviour
    {
        public delegate void OnTickDelegate();

        public ParticleSystem hitEffect;
        public ParticleSystem collectEffect;

        public float gravity = 1.6f;

        private GameObject skinObject;

        [HideInInspector]
        public PlayerSkin skin;

        /// <summary>
        /// Upward speed in local units per scaled second. Respawn zeroes it, a bounce replaces it
        /// with the jump value, and Update subtracts gravity from it every frame.
        /// </summary>
        private float verticalSpeed;

        /// <summary>
        /// IsAlive is false while either timer runs, and each timer's onFinish is set in Start.
        /// </summary>
        private Timer spawnTimer = new Timer(1.0f, false, Timer.WrapMode.STOP);
        private Timer deathTimer = new Timer(1.0f, false, Timer.WrapMode.STOP);

        /// <summary>
        /// The obstacle hit last. A repeat hit on the same obstacle earns no Safe score and gives
        /// no tick pulse.
        /// </summary>
        private ObstacleConfig lastObstacle;

        public OnTickDelegate onTick;


        // Use this for initialization
        void Start()
        {
            // These are wired here rather than in the field initialisers because C# field
            // initialisers cannot reference instance methods.
            spawnTimer.onFinish = OnFinishedSpawn;
            deathTimer.onFinish = OnFinishedDeath;
        }

        void OnFinishedSpawn()
        {
            skin.SetParticlesRunning(true);
        }

        void OnFinishedDeath()
        {
            skin.GetComponentInChildren<Renderer>().enabled = false;

            // In the tutorial a death never ends the run: the player is kept safe and respawned at
            // once.
            if (GameManager.Instance.tutorialMode)
            {
                GameManager.Instance.KeepPlayerSafe();
                Respawn();
                return;
            }

            GameManager.Instance.Pause();

            GlobalManager manager = GlobalManager.Instance;

            // Without a GlobalManager the game stays paused and no end menu is filled.
            if (manager)
            {
                manager.GoToEgpPopup();

                int score = GameManager.Instance.Score;
                manager.gameFlow.endMenu.transform.Find("ScoreText").GetComponent<Text>().text = "Score: " + score.ToString();

                // Example: a timer of 125.7 seconds gives min 2 and sec 5.
                int min = Mathf.FloorToInt(GameManager.Instance.timer / 60.0f);
                int sec = Mathf.FloorToInt(GameManager.Instance.timer % 60.0f);
                manager.gameFlow.endMenu.transform.Find("TimerText").GetComponent<Text>().text = min + ":" + sec;
            }
        }

        void CreateSkin()
        {
            // The skin is kept across respawns: the spawn animation reassembles it from the death
            // explosion.
            if (skinObject == null)
            {
                // Always takes the first skin in the list, so availableSkins must not be empty.
                skinObject = Instantiate(GameManager.Instance.skinManager.availableSkins[0].gameObject, transform, false);
                skin = skinObject.GetComponent<PlayerSkin>();
            }
        }

        public void Respawn()
        {
            CreateSkin();

            // This puts Update into the reassembly branch even if the ball died partway through
            // the death animation.
            spawnTimer.Start();
            deathTimer.Stop();

            transform.localPosition = Vector3.zero;
            verticalSpeed = 0.0f;

            float size = GameConfig.Instance.ballSize;

            // apply size upgrade
            if (GameManager.Instance.activeBoosters.Contains((int)Booster.BoosterType.SHIELD))
            {
                // Example: a ballSize of 0.4 becomes 0.6 while the booster is active.
                size *= 1.5f;
            }

            transform.localScale = new Vector3(size, size, size);
        }

        void Failed()
        {
            // While deathTimer runs, Update skips the fall check, so Failed is not re-entered on
            // every frame the ball stays below the screen.
            deathTimer.Start();
            skin.SetParticlesRunning(false);

            SoundManager sounds = GlobalManager.Instance.soundManager;
            sounds.PlaySound(sounds.death, 1.0f);
        }

        public bool IsAlive()
        {
            return !deathTimer.running && !spawnTimer.running;
        }

        // Update is called once per frame
        void Update()
        {
            if (GameManager.Instance.IsPaused())
            {
                return;
            }

            // Timers only advance while the game is unpaused, so pausing also freezes the spawn
            // and death animations.
            spawnTimer.Update();
            deathTimer.Update();

            if (spawnTimer.running)
            {
                // explodeFactor goes from 1 toward 0 as spawnTimer fills; the death branch below
                // runs it from 0 toward 1.
                skin.explodeFactor = 1 - spawnTimer.percentage;
                return;
            }
            else if (deathTimer.running)
            {
                skin.explodeFactor = deathTimer.percentage;
                return;
            }

            // Speed is updated before position. Example: with ballGravity 10, ballTimeScale 1 and
            // a 0.02 s frame, the speed drops by 0.2, then the ball moves by the new speed times
            // 0.02.
            float deltaTime = Time.deltaTime * GameConfig.Instance.ballTimeScale;
            verticalSpeed -= GameConfig.Instance.ballGravity * deltaTime;

            Vector3 localPosition = transform.localPosition;
            localPosition.y += verticalSpeed * deltaTime;
            transform.localPosition = localPosition;

            // check if this pos is below the screen -> the player died
            Vector3 screenPos = Camera.main.WorldToScreenPoint(localPosition);
            // A screen y below 0 means the ball is under the bottom edge of the main camera's
            // view.
            if (screenPos.y < 0.0f)
            {
                Failed();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            SoundManager sounds = GlobalManager.Instance.soundManager;

            ObstacleConfig oc = other.GetComponent<ObstacleConfig>();
            if(oc == null)
            {
                return;
            }

            float jump = 0.0f;
            if (GameManager.Instance.activeBoosters.Contains((int)Booster.BoosterType.BOUNCY))
            {
                jump = GameConfig.Instance.ballJumpBouncy;
            }
            else
            {
                jump = GameConfig.Instance.ballJumpNormal;
            }

            switch (oc.obstacleType)
            {
                case ObstacleType.Normal:
                    verticalSpeed = jump;
                    GameManager.Instance.IncreaseScore(oc.obstacleType);

                    if (hitEffect)
                    {
                        hitEffect.Play();

                        // Post-increment and then wrap cycle through the sound set. With four
                        // sounds, index 3 plays and the index wraps to 0.
                        sounds.PlaySound(sounds.ballSoundSet[SoundManager.ballSoundIndex++], 1.0f);
                        SoundManager.ballSoundIndex %= sounds.ballSoundSet.Length;
                    }

                    break;

                case ObstacleType.Safe:
                    verticalSpeed = jump;

                    // grant a reward only once per collider
                    if (lastObstacle != oc)
                    {
                        GameManager.Instance.IncreaseScore(oc.obstacleType);
                    }

                    if (hitEffect)
                    {
                        hitEffect.Play();

                        sounds.PlaySound(sounds.ballSoundSet[SoundManager.ballSoundIndex++], 1.0f);
                        SoundManager.ballSoundIndex %= sounds.ballSoundSet.Length;
                    }

                    break;

                // A spiked platform still bounces and scores while isSafe is set; PSSpiked clears
                // isSafe when its fade ends. Otherwise the ball dies and its speed is left as it
                // was.
                case ObstacleType.Spiked:

                    if (oc.isSafe)
                    {
                        verticalSpeed = jump;

                        if (hitEffect)
                        {
                            hitEffect.Play();

                            sounds.PlaySound(sounds.ballSoundSet[SoundManager.ballSoundIndex++], 1.0f);
                            SoundManager.ballSoundIndex %= sounds.ballSoundSet.Length;
                        }

                        GameManager.Instance.IncreaseScore(oc.obstacleType);
                    }
                    else
                    {
                        if (!GameConfig.Instance.GodMode)
                        {
                            Failed();
                        }
                    }

                    break;
            }

            GameManager.Instance.platformManager.DestroyPlatform(oc, true);

            // From tutorial step TutorialStep2Start onward, only Normal obstacles may pulse.
            bool tickPulse = lastObstacle != oc;
            
            if(GameManager.Instance.tutorialMode)
            {
                int step = GameManager.Instance.tutorialProgress;
                if (step >= GameManager.TutorialStep2Start)
                {
                    tickPulse = tickPulse && oc.obstacleType == ObstacleType.Normal;
                }
            }

            // OnTick receives the pulse flag and whether the obstacle was Safe, whereas onTick
            // listeners fire on every hit, repeats included.
            GameManager.Instance.OnTick(tickPulse, oc.obstacleType == ObstacleType.Safe);

            if(onTick != null)
            {
                onTick();
            }
            
            // Stored last so that the comparisons above still see the previous obstacle.
            lastObstacle = oc;
        }
    }
}
