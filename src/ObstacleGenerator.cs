/*
 * Builds a chain of pooled platforms along a spline and scrolls it as the player holds the mouse.
 * Each PlatformData keeps start, end and center as distances relative to pathOffset, so its
 * distance along the path is pathOffset plus that value. Every frame Update scrolls pathOffset and
 * calls PositionObstacles, which tops the buffer up through FillPlatforms and GetNewPlatform,
 * recolors, collects jumped-over platforms, drops those behind the path start and places the rest
 * on the path points. OnTick turns the collected platforms into bonus score and records the bounce
 * point, and Restart clears everything and puts a safe platform under the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SYDEVEX;
using SYDEVEX.FiniteStateMachine;
using UnityEngine.EventSystems;

public class ObstacleGenerator : MonoBehaviour {

    #region ClassAndStruct
    #endregion // ClassAndStruct

    #region Fields
    public Spline path;
    /// <summary>
    /// Scroll amount added to each platform's relative distances to get its distance along the
    /// path; Update lowers it while the mouse is held, moving platforms toward the path start.
    /// </summary>
    public float pathOffset;
    public GameObject gemPrefab;
    /// <summary>
    /// Kept ordered by start, ascending, so the last entry is the furthest platform; FillPlatforms
    /// appends after it and SpawnSafePlatform inserts by position.
    /// </summary>
    private List<PlatformData> obstacleBuffer = new List<PlatformData>();
    /// <summary>
    /// Platforms lying wholly between the last bounce and the player, gathered by PositionObstacles
    /// and consumed and cleared by OnTick.
    /// </summary>
    private List<PlatformData> bonusPlatforms = new List<PlatformData>();
    /// <summary>
    /// Player distance, relative to pathOffset, recorded at the last OnTick.
    /// </summary>
    private float lastPlayerBounce = 0f;
    private ObjectPool gemPool;
    private MaterialPropertyBlock mpb;
    public bool bonusMode;
    /// <summary>
    /// Bonus mode length; Update polls its percentage and leaves bonus mode near completion.
    /// </summary>
    private Timer bonusTimer = new Timer(7f, true, Timer.WrapMode.STOP);
    
    /// <summary>
    /// Raycaster, pointer data and result list are kept and reused so the per-frame UI hit test in
    /// Update does not allocate new ones.
    /// </summary>
    private GraphicRaycaster gr;
    private PointerEventData ped;
    private List<RaycastResult> raycast_results;    
    #endregion // Fields

    #region UnityFunctions

    private void Awake() {
        gr = FindObjectOfType<GraphicRaycaster>();
        ped = new PointerEventData(null);
        raycast_results = new List<RaycastResult>();
        // Gems are taken from this pool, parented under this object, and are deactivated rather
        // than destroyed when released.
        gemPool = new ObjectPool(gemPrefab, 15, true, transform);
    }
    #endregion //  UnityFunctions

    #region Functions
    /// <summary>
    /// The first loop replays the existing buffer to recover how many platforms in a row were on
    /// the same side, where a side counts as "right" only when the platform is solid and not
    /// spiked, so new platforms continue the run count.
    /// </summary>
    private void FillPlatforms(bool safe = false) {
        int repeatCount = 0;
        bool lastRight = false;
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            bool isRight = obstacleBuffer[i].config.fsm.CurrentState is PSSolid;
            isRight = isRight && obstacleBuffer[i].config.obstacleType != ObstacleType.Spiked;
            if (isRight == lastRight)
                repeatCount++;
            else
                repeatCount = 0;
            lastRight = isRight;
        }

        // Safe mode (tutorial intro) packs platforms closer with a fixed 0.9 gap.
        float spacing = safe ? 0.9f : GameConfig.Instance.platformSpacing;
        // Appends until the furthest platform reaches the spline's total length; an empty buffer
        // always gets at least one platform.
        while (
            obstacleBuffer.Count == 0 ||
            pathOffset + obstacleBuffer[(obstacleBuffer.Count - 1)].end < path.totalLength) {
            PlatformData last = obstacleBuffer.Count > 0 ? obstacleBuffer[(obstacleBuffer.Count - 1)] : null;
            PlatformData p = GetNewPlatform(last, safe);
            // The first platform starts at -pathOffset, which is distance 0 along the path.
            p.start = obstacleBuffer.Count == 0 ? -pathOffset : last.end + spacing;
            p.end = p.start + p.size;
            p.center = p.start + (p.end - p.start) / 2f;
            // Integer Range excludes 100, so values 51..99 give a 49 in 100 chance of a solid
            // platform.
            bool right = UnityEngine.Random.Range(0, 100) > 50;
            if (right == lastRight) {
                repeatCount++;
                // Caps runs: with a right platform already followed by a second right, a third
                // right draw reaches a count of 2 and is flipped, so at most two in a row share a
                // side before the tutorial override.
                if (repeatCount >= 2) {
                    right = !right;
                    repeatCount = 0;
                }
            } else
                repeatCount = 0;

            lastRight = right;

            // Before tutorial step 3 every platform is made solid; this runs after lastRight is
            // stored, so it does not affect the run count.
            if (GameManager.Instance.tutorialMode) right = right || GameManager.Instance.tutorialProgress < GameManager.TutorialStep3Start;

            if (right || p.config.obstacleType == ObstacleType.Safe)
                p.config.SetState(typeof(PSSolid));
            else
                p.config.SetState(typeof(PSTransparent));

            p.gameObject.SetActive(true);
            // Platforms come from pools and may be reused, so the collider is re-enabled on each
            // spawn.
            p.gameObject.GetComponentInChildren<BoxCollider>().enabled = true;
            
            obstacleBuffer.Add(p);
        }
    }

    public void EnterBonusMode() {
        // Update advances this timer only while bonusMode is set and calls ExitBonusMode when it
        // completes.
        bonusTimer.Start();
        bonusMode = true;
        GameManager.Instance.onEnterBonusMode.Invoke();
        GameManager.Instance.bonusMode = true;
        GlobalManager.Instance.soundManager.PlaySound(GlobalManager.Instance.soundManager.highscore, 1f);
    }

    public void ExitBonusMode(bool instant = false) {
        bonusMode = false;
        GameManager.Instance.bonusMode = false;
        // An instant exit raises a separate event; both paths reset the score multiplier.
        if (instant)
            GameManager.Instance.onExitBonusInstant.Invoke();
        else
            GameManager.Instance.onExitBonusMode.Invoke();

        GameManager.Instance.ResetMultiplier();
    }
    #region PublicFunctions

    public void Switch() {
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            obstacleBuffer[i].config.Switch();
        }
    }

    /// <summary>
    /// In tutorial mode platform configs are not ticked, so they keep their state.
    /// </summary>
    public void OnTick() {
        if (!GameManager.Instance.tutorialMode)
            for (int i = 0; i < obstacleBuffer.Count; i++) {
                obstacleBuffer[i].config.OnTick();
            }

        // A bonus is scored only when more than one platform was passed between two bounces; the
        // list is cleared every tick either way.
        if (bonusPlatforms.Count > 1)
            GameManager.Instance.BonusScore(bonusPlatforms);
        bonusPlatforms.Clear();

        lastPlayerBounce = path.GetDistanceAtX(GameManager.Instance.player.transform.position.x) - pathOffset;
    }

    public void Restart() {
        // mpb is created only here and PositionObstacles uses it every frame, so Restart has to
        // run before the first Update that colors platforms.
        mpb = new MaterialPropertyBlock();
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            obstacleBuffer[i].gameObject.SetActive(false);
            if (obstacleBuffer[i].gem)
                obstacleBuffer[i].gem.SetActive(false);
        }
        obstacleBuffer.Clear();
        pathOffset = 0f;
        lastPlayerBounce = 0f;
        // The path is regenerated before SpawnSafePlatform because that method measures the
        // player's distance on it.
        path.Generate();
        SpawnSafePlatform();
    }
    #endregion // PublicFunctions

    #region PrivateFunctions
    private void Update() {
        if (Input.GetKeyDown(KeyCode.B))
            EnterBonusMode();

        if (!GameManager.Instance.IsPaused()) {
            if (bonusMode) {
                bonusTimer.Update();
                if (bonusTimer.percentage >= 0.999f) {
                    bonusTimer.Stop();
                    ExitBonusMode();
                }
            }

            ped.position = Input.mousePosition;

            // The pointer only scrolls the platforms when it is not over any UI graphic and the
            // player is alive.
            if (gr && GameManager.Instance.player.IsAlive()) {
                raycast_results.Clear();
                gr.Raycast(ped, raycast_results);
                if (raycast_results.Count == 0)
                    pathOffset -= Input.GetMouseButton(0) ? 20f * Time.deltaTime : 0f;
            }
        }

        // Runs even while paused, so the buffer stays filled and positioned.
        PositionObstacles();
    }

    private PlatformData GetNewPlatform(PlatformData lastPlatform, bool safe = false) {
        PlatformData p = new PlatformData();
        // Gem chance in percent; in tutorial mode -1 can never exceed a Range(0, 100) value, so no
        // gems spawn.
        float gemChance = GameManager.Instance.bonusMode ? 30f : 10f;
        if (GameManager.Instance.tutorialMode) gemChance = -1f; // No gems during tutorial
        if (UnityEngine.Random.Range(0f, 100f) < gemChance && !safe) {
            p.gem = gemPool.GetObject();
            p.gem.GetComponentInChildren<Pickup>().onPickedUp = OnPickedUp;
        }

        if (safe) {
            // Takes the first pool whose prefab has an ObstacleConfig of type Safe.
            foreach (GameObject go in GameManager.Instance.poolManager.pools.Keys) {
                if (go.GetComponentInChildren<ObstacleConfig>() != null) {
                    if (go.GetComponentInChildren<ObstacleConfig>().obstacleType == ObstacleType.Safe) {
                        p.gameObject = GameManager.Instance.poolManager.pools[go].GetObject();
                        p.config = p.gameObject.GetComponentInChildren<ObstacleConfig>();
                        break;
                    }
                }
            }
            p.color = GameManager.Instance.SafePlatformColor;
            p.size = GameManager.Instance.config.GetPlatformSize();
            if (p.gameObject) {
                p.gameObject.transform.localScale = new Vector3(p.size, 1, 1);
            }
            return p;
        }

        int difficultyIndex = -1;

        // Picks the first difficulty level whose jumpsNeeded is still above the current
        // difficulty; -1 means the difficulty is past every level.
        for (int i = 0; i < GameManager.Instance.difficultyLevels.Count; i++) {
            if (GameManager.Instance.currentDifficulty < GameManager.Instance.difficultyLevels[i].jumpsNeeded) {
                difficultyIndex = i;
                break;
            }
        }

        GameObject ob = null;

        if (difficultyIndex == -1) {
            difficultyIndex = GameManager.Instance.difficultyLevels.Count - 1;
            ob = GameManager.Instance.difficultyLevels[difficultyIndex].config.GetPrefab();
        } else {
            // fac is how far the difficulty has moved from the previous level's threshold to this
            // one's, e.g. thresholds 10 and 20 with difficulty 15 give 0.5.
            var fac = Mathf.InverseLerp(
                GameManager.Instance.difficultyLevels[difficultyIndex - 1].jumpsNeeded,
                GameManager.Instance.difficultyLevels[difficultyIndex].jumpsNeeded,
                GameManager.Instance.currentDifficulty);
            bool onlyOnePrefab = GameManager.Instance.difficultyLevels[difficultyIndex].config.prefabs.Count < 2;
            bool done = false;
            while (!done) {
                done = true;
                var first = GameManager.Instance.difficultyLevels[difficultyIndex].config.GetPrefab();
                var second = GameManager.Instance.difficultyLevels[difficultyIndex].config.GetPrefab();
                // Picks the second draw with a chance of about 1 - fac, so the choice shifts
                // toward first as the next threshold nears.
                if (UnityEngine.Random.Range(0f, 1f) > fac) {
                    ob = second;
                } else {
                    ob = first;
                }

                var config = ob.GetComponentInChildren<ObstacleConfig>();
                if (lastPlatform != null) {
                    // Redraws when a spiked or safe platform would follow one of the same type, so
                    // those types do not repeat back to back unless the level has just one prefab.
                    if (config.obstacleType == ObstacleType.Spiked || config.obstacleType == ObstacleType.Safe) {
                        if (lastPlatform.config.obstacleType == config.obstacleType)
                            done = false;
                    }
                }
                if (onlyOnePrefab) {
                    done = true; // if we only have one option pick it
                }
            }
        }

        p.gameObject = GameManager.Instance.poolManager.pools[ob].GetObject();
        p.config = p.gameObject.GetComponentInChildren<ObstacleConfig>();

        p.size = GameManager.Instance.config.GetPlatformSize();
        // The platform's length comes from scaling the prefab along local x to the drawn size.
        p.gameObject.transform.localScale = new Vector3(p.size, 1, 1);

        return p;
    }

    /// <summary>
    /// Puts a solid safe platform centered on the player and fits it into the buffer; pending bonus
    /// platforms are discarded.
    /// </summary>
    public void SpawnSafePlatform() {
        bonusPlatforms.Clear();
        float playerDistance = path.GetDistanceAtX(GameManager.Instance.player.transform.position.x);
        PlatformData p = GetNewPlatform(null, true);
        playerDistance -= pathOffset;
        // Example: player at relative distance 60 and size 4 give start 58 and end 62.
        p.start = playerDistance - p.size / 2;
        p.end = p.start + p.size;
        p.center = p.start + (p.end - p.start) / 2f;
        p.config.SetState(typeof(PSSolid));
        p.gameObject.SetActive(true);
        p.gameObject.GetComponentInChildren<BoxCollider>().enabled = true;
        var pm = p.gameObject.GetComponentInChildren<PathMesh>();
        if (pm != null) {
            pm.path = path;
            // PathMesh bounds are fractions of the spline's total length.
            pm.start = (pathOffset + p.start) / path.totalLength;
            pm.end = (pathOffset + p.end) / path.totalLength;
        }

        // Delete platforms overlapping the safe platform
        int index = -1;
        // Any platform overlapping [p.start, p.end] is deactivated and removed, and i is stepped
        // back so the next entry is not skipped; its gem is released too.
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            if (
                obstacleBuffer[i].end > p.start &&
                obstacleBuffer[i].start < p.end) {

                if (index == -1)
                    index = i;
                PlatformData temp = obstacleBuffer[i];
                obstacleBuffer[i].gameObject.SetActive(false);
                obstacleBuffer.RemoveAt(i);
                i--;
                if (temp.gem != null) {
                    temp.gem.transform.position = Vector3.zero;
                    temp.gem.SetActive(false);
                    temp.gem = null;
                }
            }
        }

        // After removal the first platform ending past p.start lies wholly after p, so p is
        // inserted before it and every later platform is pushed to start one spacing after its
        // predecessor.
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            if (obstacleBuffer[i].end > p.start) {
                obstacleBuffer.Insert(i, p);
                for (int j = i + 1; j < obstacleBuffer.Count; j++) {
                    PlatformData afterP = obstacleBuffer[j];
                    afterP.start = obstacleBuffer[j - 1].end + GameConfig.Instance.platformSpacing;
                    afterP.end = afterP.start + afterP.size;
                    afterP.center = afterP.start + (afterP.end - afterP.start) / 2f;
                    obstacleBuffer[j] = afterP;
                }
                break;
            }
        }

        // With an empty buffer the safe platform becomes the only entry.
        if (obstacleBuffer.Count == 0)
            obstacleBuffer.Add(p);
    }

    private Color GetInterpolatedColor() {
        int colorCount = GameManager.Instance.PlatformColors.Count;
        // Magenta when no colors are configured.
        if (colorCount == 0) return new Color(1, 0, 1);
        if (colorCount == 1) return GameManager.Instance.PlatformColors[0];

        // Difficulty cycles every 200 across all colors, e.g. 4 colors and difficulty 275 give 4 *
        // 75 / 200 = 1.5, halfway from color 1 to color 2; the last color blends back to color 0.
        float index = (colorCount) * Mathf.Repeat(GameManager.Instance.currentDifficulty, 200) / 200f;
        int start = Mathf.FloorToInt(index);
        int end = (start + 1) % colorCount;

        Color from = GameManager.Instance.PlatformColors[start];
        Color to = GameManager.Instance.PlatformColors[end];

        // Blended in Lab space through AdvancedColor.
        return AdvancedColor.LerpLab(from, to, Mathf.Repeat(index, 1f));
    }

    private void PositionObstacles() {
        bool difficultyIntro = false;
        // During the tutorial intro platforms are generated in safe mode with tight spacing.
        if (GameManager.Instance.tutorialMode)
            difficultyIntro = GameManager.Instance.tutorialProgress < GameManager.TutorialStep1End;
        FillPlatforms(difficultyIntro);

        Color bufferColor = GetInterpolatedColor();

        float playerDistance = path.GetDistanceAtX(GameManager.Instance.player.transform.position.x) - pathOffset;

        for (int i = 0; i < obstacleBuffer.Count; i++) {
            PlatformData p = obstacleBuffer[i];

            // A platform lying wholly between the last bounce and the player's current position
            // has been jumped over.
            if (p.start > lastPlayerBounce && p.end < playerDistance && !bonusPlatforms.Contains(p)) {
                bonusPlatforms.Add(p);
            }

            if (p.config.obstacleType != ObstacleType.Safe) {
                Renderer rend = p.gameObject.GetComponentInChildren<Renderer>();
                rend.GetPropertyBlock(mpb);
                mpb.SetColor(ShaderUniforms.colorProperty, bufferColor);
                rend.SetPropertyBlock(mpb);
            } else {
                Renderer rend = p.gameObject.GetComponentInChildren<Renderer>();
                rend.GetPropertyBlock(mpb);
                mpb.SetColor(ShaderUniforms.colorProperty, GameManager.Instance.SafePlatformColor);
                rend.SetPropertyBlock(mpb);
            }

            // Platforms whose end is behind the path start are dropped, and i is stepped back to
            // stay on the next entry.
            if (pathOffset + p.end < 0) {
                obstacleBuffer[i].gameObject.SetActive(false);
                obstacleBuffer.RemoveAt(i);
                i--;
                if (p.gem != null) {
                    p.gem.SetActive(false);
                    p.gem = null;
                }
            } else {
                if (p.gem != null) {
                    Vector3 p1, n;
                    path.GetPositionNormal((pathOffset + p.center) / path.totalLength, out p1, out n, 1);
                    float angle = Mathf.Atan2(n.y, n.x) * Mathf.Rad2Deg;
                    Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);
                    p.gem.transform.rotation = rot;
                    // The gem sits 3.5 units out along the normal turned 90 degrees, rotated to
                    // match the path at the platform center.
                    p.gem.transform.position = p1 + new Vector3(-n.y, n.x, 0f) * 3.5f;
                }
                float distAtCenter = p.center + pathOffset;

                p.gameObject.transform.position = Vector3.zero;

                PathMesh pm = p.gameObject.GetComponentInChildren<PathMesh>();
                // Past the last path point the platform is parked at the end with a thin PathMesh
                // span.
                if (path.path[path.path.Count - 1].distance < distAtCenter) {
                    p.gameObject.transform.position = path.path[path.path.Count - 1].position;
                    if (pm != null) {
                        pm.start = 0.99f;
                        pm.end = 1f;
                    }
                } else {
                    // Finds the first path point beyond the platform center and lerps from the
                    // point before it, using the distance past that point divided by the point's
                    // distanceRel.
                    for (int j = 0; j < path.path.Count; j++) {
                        if (path.path[j].distance > distAtCenter) {
                            if (j == 0)
                                p.gameObject.transform.position = path.path[j].position;
                            else {
                                if (pm != null) {
                                    pm.path = path;
                                    pm.start = (pathOffset + p.start) / path.totalLength;
                                    pm.end = (pathOffset + p.end) / path.totalLength;
                                }
                                Vector3 p1 = path.path[j - 1].position;
                                Vector3 p2 = path.path[j].position;
                                float fac = (distAtCenter - path.path[(j - 1)].distance) / path.path[j].distanceRel;

                                p.gameObject.transform.position = Vector3.Lerp(p1, p2, fac);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    private void OnPickedUp(GameObject g) {
        g.transform.position = Vector3.zero;
        // Only an active gem awards gems; the GemBooster doubles the pickup value.
        if (g.activeSelf) {
            int pow = GameManager.Instance.activeBoosters.Contains((int)Booster.BoosterType.GemBooster) ? 2 : 1;
            PlayerProfile.AddGems(g.GetComponentInChildren<Pickup>().value * pow);
            GlobalManager.Instance.gameManager.UpdateMainMenuHud();
            GlobalManager.Instance.soundManager.PlaySound(GlobalManager.Instance.soundManager.gem, 1f);
            GameManager.Instance.player.collectEffect.Play(true);
        }

        g.SetActive(false);
    }

    /// <summary>
    /// Walks from the furthest platform back and switches the first and third Normal platforms
    /// found, stopping after four Normal ones.
    /// </summary>
    public void TutorialSwitch() {
        int count = 0;
        for (int i = obstacleBuffer.Count - 1; i >= 0; i--) {
            var o = obstacleBuffer[i];
            if (o.config.obstacleType == ObstacleType.Normal) {
                if (count % 2 == 0)
                    o.config.Switch();
                count++;
            }
            if (count >= 4) break;
        }
    }

    public void DestroyPlatform(ObstacleConfig oc, bool playEffects = true) {
        for (int i = 0; i < obstacleBuffer.Count; i++) {
            if (oc == obstacleBuffer[i].config) {
                // Safe platforms stay active and in the buffer; any gem is collected through
                // OnPickedUp, and only the first matching entry is handled.
                if (oc.obstacleType != ObstacleType.Safe)
                    obstacleBuffer[i].gameObject.SetActive(false);
                if (obstacleBuffer[i].gem != null) {
                    OnPickedUp(obstacleBuffer[i].gem);
                    obstacleBuffer[i].gem = null;
                }
                if (oc.obstacleType != ObstacleType.Safe)
                    obstacleBuffer.RemoveAt(i);
                return;
            }
        }
    }

    #endregion // PrivateFunctions
    #endregion // Functions
}
