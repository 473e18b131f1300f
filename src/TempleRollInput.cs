/*
 * Turns mouse or touch drags into golf-ball shots, and two-finger pinches into camera zoom. Each
 * frame Update finds the manager, camera and player, then runs ProcessInput only while the manager
 * reports play. Pressing starts a drag. While dragging, ShootForce maps the pull-back into a
 * horizontal force quantized to arrowCount steps, UpdateArrow shows that many arrow pieces, and
 * the follow camera zooms out with strength. Releasing past the dead zone applies the force as an
 * impulse, spends a move and raises the manager's save event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TempleRollInput: MonoBehaviour
{
    /// <summary>
    /// Force limits before forceMultiplier is applied; ShootForce clamps the dragged world length
    /// into this range.
    /// </summary>
    public float maxForce = 2f;
    public float minForce;
    public float forceMultiplier = 3f;
    /// <summary>
    /// The distance that touch can register, no force unless it passs this distance. This unit is in inches, INCH = DPI
    /// </summary>
    public float cancelThreshold = 1f;
    public AnimationCurve zoomCurve;

    public Image touchImage;
    public float defaultSpeed;

    public float pinchSpeed;
    public AnimationCurve pinchCurve;
    public float maxPinchZoom;

    Player p;

    GraphicRaycaster gr;
    PointerEventData ped;
    List<RaycastResult> raycast_results;

    Follow cameraFollow;
    bool dragging, zooming;
    float startDist;
    Vector3 touchStartPos, touchShootPos, worldShootPos;

    Camera gameCamera;

    public GameObject arrowPrefab;
    /// <summary>
    /// Number of arrow pieces, and also the number of steps the shot strength is rounded down to.
    /// </summary>
    const int arrowCount = 8;
    List<ArrowElement> arrows = new List<ArrowElement>();
    public AnimationCurve arrowScaleCurve;

    GolfyGameManager gameManager;

    void Start()
    {
        gr = FindObjectOfType<GraphicRaycaster>();
        ped = new PointerEventData(null);
        raycast_results = new List<RaycastResult>();

        InitArrow();
    }

    void Update()
    {
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GolfyGameManager>();
        }

        if (gameCamera == null)
        {
            GameObject obj = GameObject.Find("GameCamera");
            if (obj != null)
            {
                gameCamera = obj.GetComponent<Camera>();
            }
        }

        if (p == null)
        {
            p = FindObjectOfType<Player>();
        }

        if (p == null)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            GlobalManager.Instance.RedoLast();
        }

        if (gameManager.IsPlaying())
        {
            ProcessInput();
        }
        else
        {
            CancelInput();
        }
    }

    /// <summary>
    /// Determine whether to cancel a shot based on the dragged screenspace vector passed in
    /// </summary>
    bool IsBelowCancelThreshold(Vector3 screenSpaceVector)
    {
        // At 300 dpi, a cancelThreshold of 1 gives a 300-pixel dead zone.
        return screenSpaceVector.magnitude < cancelThreshold * Screen.dpi;
    }

    /// <summary>
    /// This method will return the force that should be applied to the golf ball
    /// <para></para>
    /// screenPos: the cursor mouse or touch position from the game camera that will be used to determine the shoot direction
    /// magScale: the magnitude such that minForce &lt; magScale &lt; maxForce
    /// </summary>
    Vector3 ShootForce(Vector3 screenPos, out float magScale)
    {
        Vector3 worldForce = Vector3.zero;
        Vector3 d = screenPos - touchStartPos;
        float threshold = cancelThreshold * Screen.dpi;

        // Reduce the force by the threshold vector
        d = d.normalized * Mathf.Max(0, d.magnitude - threshold);

        Vector3 playerScreenPos = gameCamera.WorldToScreenPoint(p.rb.position);
        // The reduced drag is placed at the ball's screen position and projected onto the
        // horizontal plane through the ball (normal up, distance -y), giving a world point at the
        // ball's height.
        Vector3 hitPos = playerScreenPos + d;
        Ray r = gameCamera.ScreenPointToRay(hitPos);
        float dist = 0;
        Plane plane = new Plane(Vector3.up, -p.rb.transform.position.y);
        plane.Raycast(r, out dist);
        worldShootPos = r.GetPoint(dist);

        // The force points from that point back to the ball, so dragging one way shoots the other
        // way, and its vertical part is removed.
        worldForce = -(worldShootPos - p.rb.position);
        worldForce.y = 0;

        // Worked example with minForce 0.5, maxForce 2, arrowCount 8 and length 1.3: percent is
        // 0.8/1.5 ≈ 0.53, rounds down to 4/8 = 0.5, and lerps back to 1.25. The force then has
        // magnitude 1.25 × 3 = 3.75, while magScale keeps the unrounded 1.3.
        magScale = Mathf.Clamp(worldForce.magnitude, minForce, maxForce);
        float percent = (magScale - minForce) / (maxForce - minForce);
        percent = (int)(percent * arrowCount) / (float)arrowCount;
        percent = Mathf.Lerp(minForce, maxForce, percent);
        worldForce = percent * worldForce.normalized * forceMultiplier;

        return worldForce;
    }

    /// <summary>
    /// Disables the touch GUI (the small pointer circle moving with the cursor) and hides the arrow
    /// </summary>
    void CancelInput()
    {
        touchImage.gameObject.SetActive(false);
        HideArrow();
        dragging = false;
    }

    void ProcessInput()
    {
        // If the pointer is over any UI element found by the graphic raycaster, all shot and zoom
        // handling is skipped for this frame.
        if (gr)
        {
            raycast_results.Clear();
            ped.position = Input.mousePosition;
            gr.Raycast(ped, raycast_results);
            if (raycast_results.Count > 0)
            {
                return;
            }
        }

        // Two or more touches switch to pinch zoom and cancel any drag.
        if (Input.touchCount >= 2)
        {
            touchImage.gameObject.SetActive(false);

            if (cameraFollow == null)
            {
                cameraFollow = FindObjectOfType<Follow>();
            }

            if (!zooming)
            {
                zooming = true;
                // The finger distance when the pinch starts is the reference for the whole pinch.
                startDist = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }

            float dist = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            // Pinch runs from 0 at the starting distance to 1 at half of it, and spreading wider
            // stays at 0. Example: a start of 400 and a current 300 gives 1 - (300 - 200)/200 =
            // 0.5, which is then fed through pinchCurve.
            float pinch = 1 - (Mathf.Clamp(dist, startDist / 2, startDist) - startDist / 2) / (startDist / 2);
            pinch = pinchCurve.Evaluate(pinch);
            cameraFollow.followDistance = cameraFollow.defaultZoom + pinch * (maxPinchZoom - cameraFollow.defaultZoom);
            cameraFollow.followSpeed = pinchSpeed;
            dragging = false;

            p.arrow.SetActive(false);
        }
        else
        {
            zooming = false;
            if (Input.GetMouseButtonDown(0))
            {
                touchStartPos = Input.mousePosition;
                dragging = true;
                touchImage.gameObject.SetActive(true);
                float threshold = cancelThreshold * Screen.dpi;

                Canvas canvas = GetComponentInParent<Canvas>();
                Vector3 pos;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, GlobalManager.Instance.UICamera, out pos);
                Vector2 localPos, localThresholdPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, GlobalManager.Instance.UICamera, out localPos);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition + new Vector3(threshold, 0), GlobalManager.Instance.UICamera, out localThresholdPos);
                // Converting the dead-zone width into canvas units and dividing by 50 makes the
                // touch circle's scale follow the dead zone at any resolution.
                float scale = Mathf.Abs(localThresholdPos.x - localPos.x) / 50.0f;
                touchImage.transform.localScale = new Vector3(scale, scale, scale);
                touchImage.transform.position = pos;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release with no matching press, such as after a pinch or a press over UI, does
                // nothing.
                if (!dragging)
                {
                    return;
                }

                dragging = false;
                touchImage.gameObject.SetActive(false);
                HideArrow();

                // A release inside the dead zone cancels the shot.
                if (IsBelowCancelThreshold(Input.mousePosition - touchStartPos))
                {
                    return;
                }
                
                if (p.currentState != Player.State.MOVING)
                {
                    float magScale;
                    Vector3 force = ShootForce(Input.mousePosition, out magScale);
                    float f = (magScale - minForce) / (maxForce - minForce);

                    // 0.125 is one arrow step (1/8): a pull too weak to show any arrow piece fires
                    // nothing.
                    if (f < 0.125f)
                    {
                        return;
                    }

                    // Spin is cleared before the impulse is applied, and previousPos stores the
                    // launch point.
                    p.rb.angularVelocity = Vector3.zero;
                    p.rb.AddForce(force, ForceMode.Impulse);
                    p.currentState = Player.State.MOVING;
                    p.previousPos = p.rb.transform.position;
                    GlobalManager.Instance.dataStore.Moves--;

                    FindObjectOfType<GolfyGameManager>().sessionData.movesUsed++;

                    // Save-state subscribers such as Seesaw record their state right after the
                    // shot is taken.
                    if (FindObjectOfType<GolfyGameManager>().onSaveState != null)
                    {
                        FindObjectOfType<GolfyGameManager>().onSaveState();
                    }
                }
            }
        }

        // This also runs on the press frame, so the arrow and zoom update from the first frame of
        // a drag.
        if (dragging)
        {
            if (IsBelowCancelThreshold(Input.mousePosition - touchStartPos))
            {
                HideArrow();
                return;
            }

            float mag;
            Vector3 force = ShootForce(Input.mousePosition, out mag);
            float percent = (mag - minForce) / (maxForce - minForce);

            UpdateArrow(force, percent);
            percent = zoomCurve.Evaluate(percent);

            if (cameraFollow == null)
            {
                cameraFollow = FindObjectOfType<Follow>();
            }

            // Drag zoom is skipped while the camera's start timer is running.
            if (!cameraFollow.startTimer.running)
            {
                cameraFollow.followSpeed = defaultSpeed;
                cameraFollow.followDistance = cameraFollow.defaultZoom + percent * (cameraFollow.maxZoom - cameraFollow.defaultZoom);
            }
        }
    }

    void InitArrow()
    {
        for (int i = 0; i < arrowCount; i++)
        {
            GameObject obj = Instantiate(arrowPrefab);
            ArrowElement e = obj.GetComponentInChildren<ArrowElement>();
            obj.SetActive(false);
            arrows.Add(e);
        }
    }

    void UpdateArrow(Vector3 force, float percent)
    {
        // Strength is rounded down to eighths, and piece i shows when i/8 is below it, so 0.5
        // shows pieces 0 to 3.
        percent = (int)(percent * arrowCount) / (float)arrowCount;

        float padding = 0.1f;
        Vector3 forceD = force.normalized;
        float step = (1f / arrowCount);
        for (int i = 0; i < arrowCount; i++)
        {
            GameObject arrow = arrows[i].gameObject;

            if (i * step < percent)
            {
                arrow.SetActive(true);
            }
            else
            {
                arrow.SetActive(false);
            }

            float angle = Mathf.Atan2(force.x, force.z);
            // Yaw is the force direction from atan2(x, z), with 180 degrees added.
            arrow.transform.rotation = Quaternion.Euler(0, 180 + angle * Mathf.Rad2Deg, 0);
            arrow.transform.position = p.rb.position + (forceD * (padding + 0.12f * i)); 

            const float minScale = 0.125f;
            const float maxScale = 0.16f;

            // With t fixed at 1, every piece uses maxScale.
            float t = 1f;

            float scale = Mathf.Lerp(minScale, maxScale, t);
            arrow.transform.localScale = new Vector3(scale, scale, scale * 1f);

            // Colour runs from green to red with strength, blended in Lab space.
            Color clr = AdvancedColor.LerpLab(Color.green, Color.red, percent);

            if (p.currentState == Player.State.MOVING)
            {
                arrows[i].renderer.material.SetColor(ShaderUniforms.colorProperty, Color.white);
                arrows[i].outlineRenderer.material.SetColor(ShaderUniforms.colorProperty, Color.gray);
            }
            else
            {
                arrows[i].renderer.material.SetColor(ShaderUniforms.colorProperty, clr);
                // Multiplying a Color scales all four channels, so the outline is darker and also
                // has a quarter of the alpha.
                clr *= 0.25f; 
                arrows[i].outlineRenderer.material.SetColor(ShaderUniforms.colorProperty, clr);

            }  
        }
    }

    void HideArrow()
    {
        for (int i =0; i < arrowCount; i++)
        {
            GameObject obj = arrows[i].gameObject;
            obj.SetActive(false);
        }
    }
}
