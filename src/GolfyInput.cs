/*
 * Turns screen drags into shots for the player's ball and pinches into camera zoom. A press that
 * is not on UI starts a drag when the ball is not moving. While dragging, the offset beyond a
 * dpi-based dead zone is projected onto the ball's ground plane, which aims the arrow opposite the
 * drag and pulls the camera back with the strength. A release beyond the dead zone applies the
 * force as an impulse, marks the player MOVING and spends a move. Two touches cancel any drag and
 * map the pinch distance to the follow distance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class GolfyInput : MonoBehaviour {
	public float minForce;
	public float maxForce = 2f;
	public float forceMultiplier = 3f;
	/// <summary>
	/// Given in inches; multiplying by Screen.dpi gives the dead-zone radius in pixels.
	/// </summary>
	public float cancelThreshold = 1f;
	public AnimationCurve zoomCurve;

	private Player p;
	private GraphicRaycaster gr;
	private PointerEventData ped;
	private List<RaycastResult> raycast_results;
	private Follow cameraFollow;
	private bool dragging;
	
	// Zoom
	private bool zooming;
	private float startDist;
	
	private Vector3 touchStartPos;
	private Vector3 touchShootPos;

	private Vector3 worldShootPos;
	public Image touchImage;
	private Camera gameCamera;
	private Text forceText;

	// Use this for initialization
	void Start () {
		gr = FindObjectOfType<GraphicRaycaster>();
		ped = new PointerEventData(null);
		raycast_results = new List<RaycastResult>();
		forceText = GlobalManager.Instance.gameFlow.ingameHUD.transform.Find("force").gameObject.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		// The camera and player are looked up lazily, so input does nothing until a level's
		// objects exist.
		if(gameCamera == null){
			gameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
		}
		if(p == null){
			p = FindObjectOfType<Player>();
		}
		if(p == null) return;
		
		ProcessInput();
	}
	
	bool IsBelowCancelThreshold(Vector3 screenSpaceVector) {
		// With a threshold of 1 at 326 dpi, drags shorter than 326 pixels cancel.
		return screenSpaceVector.magnitude < cancelThreshold * Screen.dpi;
	}
	
	Vector3 ShootForce(Vector3 screenPos, out float magScale) {
		Vector3 force = Vector3.zero;
		Vector3 touchShootPos = screenPos - touchStartPos;
		float cancelThresholdPixels = cancelThreshold * Screen.dpi;
		// The drag length is reduced by the dead zone, so the force starts at zero at its edge. A
		// 400 px drag with a 326 px threshold counts as 74 px.
		touchShootPos = touchShootPos.normalized * Mathf.Max(0f, touchShootPos.magnitude - cancelThresholdPixels); 
		Vector3 playerScreenPos = gameCamera.WorldToScreenPoint(p.rb.position);
		// The shortened offset is placed at the ball's screen position and cast onto a horizontal
		// plane at the ball's height to get a world point.
		Vector3 screenShootPos = playerScreenPos + touchShootPos;
		
		Ray cameraRay = gameCamera.ScreenPointToRay(screenShootPos);
		Plane groundPlane = new Plane(Vector3.up, -p.rb.transform.position.y);
		float rayDist;
		groundPlane.Raycast(cameraRay, out rayDist);
		worldShootPos = cameraRay.GetPoint(rayDist);
		
		// The force points from that point back to the ball, like a slingshot, flattened to the
		// horizontal.
		force = -(worldShootPos - p.rb.position);
		force.y = 0;
		
		// magScale is the clamped length before forceMultiplier. A length of 5 with a max of 2
		// gives a magScale of 2 and a force length of 6 at multiplier 3.
		magScale = Mathf.Clamp(force.magnitude, minForce, maxForce);
		force = (Mathf.Clamp(force.magnitude, minForce, maxForce) * force.normalized) * forceMultiplier;
		forceText.text = "force:" + force.ToString();
		return force;
	}
	
	void ProcessInput() {
		if(gr){
			raycast_results.Clear();
			ped.position = Input.mousePosition;
			gr.Raycast(ped, raycast_results);
			// Touches over UI elements are left to the UI.
			if(raycast_results.Count != 0){
				return;
			}
		}
		
		if (Input.touchCount >= 2) {
			if(cameraFollow == null) {
				cameraFollow = FindObjectOfType<Follow>();
			}
			
			if(!zooming) {
				zooming = true;
				startDist = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			}
			
			float curDist =  Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			// Maps the pinch from startDist, giving 0, to half of it, giving 1. With startDist 400
			// and a current distance of 300, the result is 1-(300-200)/200 = 0.5. Spreading wider
			// than startDist stays at 0.
			float distance = 1 - ((Mathf.Clamp(curDist, (startDist / 2), startDist) - (startDist / 2))/ (startDist / 2));
			distance = zoomCurve.Evaluate(distance);
			cameraFollow.followDistance = cameraFollow.defaultZoom + distance * (cameraFollow.maxZoom - cameraFollow.defaultZoom);
			// Pinching clears dragging, so lifting a finger afterwards does not fire a shot.
			dragging = false;
			p.arrow.SetActive(false);
			return;
		} else {
			zooming = false;
		}
		
		if(Input.GetMouseButtonDown(0)) {
			// No new aim is allowed while the ball is moving.
			if(p.currentState == Player.State.MOVING) {
				return;
			}
			touchStartPos = Input.mousePosition;
			dragging = true;
			p.arrow.SetActive(true);
			touchImage.gameObject.SetActive(true);
			float d = cancelThreshold * Screen.dpi;
			Canvas cvs = GetComponentInParent<Canvas>();
			
			// Convert to UI world pos
			Vector3 uiWorldPos;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(cvs.transform as RectTransform, Input.mousePosition, GlobalManager.Instance.UICamera, out uiWorldPos);
			// convert to UI canvas local
			Vector2 p1, p2;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(cvs.transform as RectTransform, Input.mousePosition, GlobalManager.Instance.UICamera, out p1);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(cvs.transform as RectTransform, Input.mousePosition + new Vector3(d, 0f), GlobalManager.Instance.UICamera, out p2);
			
			// Measures the dead zone in canvas units and scales the marker by it over 50, so a
			// span of 100 units gives a scale of 2.
			float c = Mathf.Abs(p2.x - p1.x) / 50f;
			touchImage.transform.localScale = new Vector3(c, c, c);
			touchImage.transform.position = uiWorldPos;
		}
		else if(Input.GetMouseButtonUp(0)) {
			
			
			if(!dragging) {
				return;
			}
			
			dragging = false;
			p.arrow.SetActive(false);
			touchImage.gameObject.SetActive(false);
			
			// A release inside the dead zone cancels the shot without spending a move.
			if(IsBelowCancelThreshold(Input.mousePosition - touchStartPos)) {
				return;
			}
			
			float magScale;
			Vector3 force = ShootForce(Input.mousePosition, out magScale);
			// Leftover spin is cleared before the impulse is applied.
			p.rb.angularVelocity = Vector3.zero;
			
			p.rb.AddForce(force, ForceMode.Impulse);
			p.currentState = Player.State.MOVING;
			p.previousPos = p.rb.transform.position;
			
			GlobalManager.Instance.dataStore.Moves -= 1;
		}
		
		// This also runs in the frame of the press, so the arrow updates at once.
		if(dragging) {
			if(IsBelowCancelThreshold(Input.mousePosition - touchStartPos)) {
				p.arrow.SetActive(false);
				return;
			}
			p.arrow.SetActive(true);
			float magScale;
			Vector3 force = ShootForce(Input.mousePosition, out magScale);
			// Atan2(x, z) gives the heading measured from +Z in radians, and the arrow's yaw is
			// that heading in degrees plus 270.
			float angle = Mathf.Atan2(force.x, force.z);
			Quaternion rot = Quaternion.Euler(0, 270 + (angle * Mathf.Rad2Deg), 0);
			p.arrow.transform.rotation = rot;
			// With minForce 0, maxForce 2 and a magScale of 1, the shader's _Factor is 0.5.
			p.arrowRenderer.material.SetFloat("_Factor",(magScale / (maxForce - minForce)));
			
			if(cameraFollow == null) {
				cameraFollow = FindObjectOfType<Follow>();
			}
			
			// Gives 0 at minForce and 1 at maxForce, moving the follow distance from defaultZoom
			// toward maxZoom.
			float distanceOffset = (magScale - minForce) / (maxForce - minForce);
			cameraFollow.followDistance = cameraFollow.defaultZoom + distanceOffset * (cameraFollow.maxZoom - cameraFollow.defaultZoom);
		}
	}

}
