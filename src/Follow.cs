/*
 * Moves the camera so it sits followDistance behind a target along its own forward axis. GameStart
 * finds the player and the hole, then builds a three-point path: hole, a point backed off from the
 * level bounds, and player. During the prewarm timer the camera stays at the hole. Then the start
 * timer sweeps it along a quadratic curve to the player. After that it tracks the player directly.
 */
using UnityEngine;
using SYDEVEX;

public class Follow : MonoBehaviour
{
	public float followDistance = 7;
    public float followSpeed = 0.3f;
    public float maxZoom = 12;
    public float defaultZoom = 7;
	public Transform objectToFollow;

    public Timer startTimer = new Timer(3, false, Timer.WrapMode.STOP);
    public Timer prewarmTimer = new Timer(1, false, Timer.WrapMode.STOP);
    Vector3[] path = new Vector3[3];

    public void GameStart(Bounds b) {
        if(objectToFollow == null) {
            Player p = FindObjectOfType<Player>();
            if(p != null) {
                Rigidbody rb = p.GetComponentInChildren<Rigidbody>();
                objectToFollow = rb.transform;
                path[2] = rb.position;
            }
            else {
                Debug.LogError("Player not found in scene!");
                this.enabled = false;
            }
        }
        HoleTrigger t = FindObjectOfType<HoleTrigger>();
        if(t != null) {
            float dist = Mathf.Max(defaultZoom, followDistance - 0.1f);
            transform.position = t.transform.position - transform.forward * dist;
            path[0] = t.transform.position;
        }
        
        Vector3 mid = (path[0] + path[2]) / 2;
        mid.y = (path[0] + path[2]).magnitude;
        // The middle point is the bounds centre moved back along -forward by ten times the
        // extents' length, which lifts the sweep away from the level.
        mid = b.center;
        mid -= transform.forward * b.extents.magnitude * 10;
        path[1] = mid;

        prewarmTimer.Start();
        startTimer.Start();

        // With the default maxZoom of 12, the shadow distance becomes 30.
        QualitySettings.shadowDistance = 2.5f * maxZoom;
    }

	void Update () {
        prewarmTimer.Update();

        if(prewarmTimer.running) {
            Vector3 pos = path[0] - transform.forward * followDistance;
            transform.position = pos;
        }
        else {
            // The start timer only advances once the prewarm has ended, so the sweep begins after
            // the camera has held on the hole.
            startTimer.Update();
        }

        // This step is per frame, not per second: a distance of 10 drops by 0.3 each frame until
        // it is clamped at defaultZoom.
        followDistance = Mathf.Max(defaultZoom, followDistance - followSpeed);

        if(startTimer.running) {
            float percent = startTimer.percentage;

            path[2] = objectToFollow.position;

            // The nested lerps form a quadratic Bezier. At percent 0.5 the point is a quarter
            // hole, half middle point and a quarter player.
            Vector3 P0_1 = Vector3.Lerp(path[0], path[1], percent);
            Vector3 P1_2 = Vector3.Lerp(path[1], path[2], percent);

            Vector3 pos = Vector3.Lerp(P0_1, P1_2, percent);
            pos = pos - transform.forward * followDistance;

            transform.position = pos;
        }
        else {
            if(objectToFollow == null)
                return;

            
            Vector3 pos = objectToFollow.position - transform.forward * followDistance;
            transform.position = pos;
        }		
	}
}
