using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a camera fly-through before a level. Both cameras follow this object as it moves from the
/// player's position through each child named FlightPoint. At the end, the cameras return to the
/// player and zoom back in, and then the player spawns. The first touch end or Space press cuts the
/// route short the same way. Once readySet is true, a further press starts play if the player
/// controller reports readyToGo.
/// </summary>
public class ZonePreview : MonoBehaviour {

	public float zoomFOVIncreaseBG;
	public float zoomDistanceMain;
	public float zoomOffsetBG;
	public float maxSpeed;

	private CameraController camConMain, camConBG;
	private PlayerController pc;
	private List<Vector3> flightPoints;
	private GameObject player;
	private Camera backgroundCamera, mainCamera;
	/// <summary>
	/// The offsets, size and field of view saved here are what CancelPreview and ZoomIn restore
	/// later.
	/// </summary>
	private float defaultOffsetX, defaultOffsetY, defaultCamSize, defaultFOV;
	private bool zoomOutAtEnd;
	private bool readySet;


	void Start () {

		GameObject cam = GameObject.Find ("MainCamera");

		if (cam) {
			mainCamera = cam.GetComponent<Camera> ();
			defaultCamSize = mainCamera.orthographicSize;
			camConMain = cam.GetComponent<CameraController> ();
			camConMain.SetTarget (transform);
			defaultOffsetX = camConMain.offsetX;
			// The main camera's offsets are zeroed so that it centres exactly on this object
			// during the flight.
			camConMain.offsetX = 0.0f;
			defaultOffsetY = camConMain.offsetY;
			camConMain.offsetY = 0.0f;
		}

		cam = GameObject.Find ("BackgroundCamera");

		if (cam) {
			backgroundCamera = cam.GetComponent<Camera> ();
			defaultFOV = backgroundCamera.fieldOfView;
			camConBG = GameObject.Find ("BackgroundCamera").GetComponent<CameraController> ();
			camConBG.SetTarget (transform);
		}

		GameObject playerObj = GameObject.Find ("player");

		if (playerObj) {
			player = playerObj;
			pc = player.GetComponent<PlayerController> ();
			transform.position = player.transform.position;
			// Deactivate calls ToggleStop again once the player is ready, so the two calls come as
			// a pair.
			pc.ToggleStop ();
		}

		flightPoints = new List<Vector3> ();
		// Index 0 is the starting spot, so the first MoveTowardsFlightPoint loop ends at once and
		// the flight begins with the first FlightPoint.
		flightPoints.Add (transform.position);

		// Iterating a Transform visits only its direct children, in hierarchy order, and that
		// order sets the route.
		foreach (Transform t in transform) {
			if (t.transform.name.Contains ("FlightPoint"))
				flightPoints.Add (t.transform.position);
		}

		readySet = false;
		zoomOutAtEnd = false;
		GameUIController.instance.Preview.SetActive(true);

		StartCoroutine ("MoveTowardsFlightPoint", 0);
	}

	void LateUpdate () {
		//Skip the preview, or start the level once the player is ready
		if (((Input.touchCount > 0 && !GameManager.Instance.ShowAds && Input.GetTouch (0).phase == TouchPhase.Ended) || Input.GetKeyUp (KeyCode.Space))) {
			// Before ZoomIn finishes, a press skips to the player; after it finishes, a press
			// tries to start the level.
			if(!readySet) {
				CancelPreview();
			} else {
				Deactivate ();
			}
		}
	}

	void CancelPreview()
	{
		// The cameras are retargeted and the offsets restored before ZoomIn shrinks the camera, so
		// the zoom happens around the player.
		camConBG.SetTarget (player.transform);
		camConMain.SetTarget (player.transform);
		camConMain.offsetX = defaultOffsetX;
		camConMain.offsetY = defaultOffsetY;
		StartCoroutine ("ZoomIn");
	}

	void Deactivate()
	{
		//If sequence is complete, drop screen, set player to ready. Now we can start!
		if(pc.readyToGo) {
			pc.ToggleStop ();
			// Deactivating this object also stops its running coroutines and its LateUpdate
			// checks.
			this.gameObject.SetActive(false);
			GameUIController.instance.Preview.SetActive(false);
			GameUIController.instance.HUD.SetActive(true);
			GameUIController.instance.FrameHUD.SetActive(true);
		}
	}

	IEnumerator MoveTowardsFlightPoint(int i)
	{
		// Each frame the object moves maxSpeed times timeScale toward the point and stops once it
		// is within maxSpeed of it. For example, with maxSpeed 0.5 and a distance of 2, it stops
		// 0.5 short after 3 frames.
		while(Vector2.Distance(transform.position, flightPoints[i]) > maxSpeed) {
			transform.position = Vector3.MoveTowards (transform.position, flightPoints [i], maxSpeed * Time.timeScale);
			yield return null;
		}

		// With no FlightPoint children the list holds one point, so this branch runs at once,
		// waits 1 second and then cancels.
		if (i == flightPoints.Count - 1) {
			yield return new WaitForSeconds(1.0f);
			if(zoomOutAtEnd && !readySet) {
				StartCoroutine("ZoomOut");
			} else if (!readySet) {
				CancelPreview();
			}
		} else {
			i++;
			// Each leg starts a new coroutine for the next index instead of looping in place.
			StartCoroutine ("MoveTowardsFlightPoint", i);
		}
	}

	IEnumerator ZoomOut()
	{
		// The size grows by 0.5 per frame, e.g. from 5 to 10 in 10 frames, and the background
		// field of view widens by zoomFOVIncreaseBG on each of those frames.
		while (mainCamera.orthographicSize < zoomDistanceMain) {
			mainCamera.orthographicSize+=0.5f;
			backgroundCamera.fieldOfView+=zoomFOVIncreaseBG;
			camConBG.offsetY = zoomOffsetBG;
			yield return null;
		}

		// The zoomed-out view holds for 5 seconds unless input has already skipped it.
		yield return new WaitForSeconds (5.0f);

		if (!readySet) {
			CancelPreview ();
		}
	}

	IEnumerator ZoomIn()
	{
		// If no zoom-out happened, the size already equals the default, so the loop is skipped and
		// the player spawns at once.
		while (mainCamera.orthographicSize > defaultCamSize) {
			mainCamera.orthographicSize-=0.5f;
			backgroundCamera.fieldOfView = defaultFOV;
			camConBG.offsetY = 0.0f;
			yield return null;
		}

		pc.Spawn ();
		// readySet becomes true only after the spawn, which sends the next press to Deactivate.
		readySet = true;
	}
}
