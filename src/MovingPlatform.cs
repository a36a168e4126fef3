/*
 * Moves the platform back and forth along a path made of its own start position and the positions
 * of child objects whose names contain "FlightPoint", and optionally spins it every frame. Start
 * gathers the points once and starts the first leg. Each leg is a coroutine that starts the next
 * one when it arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MovingPlatform : MonoBehaviour {
	public float rotationSpeed;
	public float movementSpeed = .1f;
	bool reverse;
	private List<Vector3> flightPoints = new List<Vector3>();
	void Start () {
		// The platform's own position is always index 0. Child positions are copied in world space
		// here, before anything moves, so they stay fixed even though the children travel with the
		// platform.
		flightPoints.Add(transform.position);
		foreach (Transform t in transform) {
			if(t.transform.name.Contains("FlightPoint")) {
				flightPoints.Add(t.transform.position);
			}
		}
		if(flightPoints.Count > 1) {
			StartCoroutine("MoveTowardsFlightPoint", 0);
		}
	}
	void Update() {
		if(rotationSpeed != 0) {
			transform.Rotate(Vector3.forward * rotationSpeed * Time.timeScale);
		}
	}
	IEnumerator MoveTowardsFlightPoint(int i) {
		// The loop stops once the platform is within one step of the point, so it may end slightly
		// short of the point rather than exactly on it.
		while (Vector2.Distance(transform.position, flightPoints[i]) > movementSpeed) {
			transform.position = Vector2.MoveTowards(transform.position, flightPoints[i], movementSpeed * Time.timeScale);
			yield return null;
		}
		// The index goes up to the last point and then back down again. With three points the
		// order is 0, 1, 2, 1, 0, 1 and so on.
		if(i == flightPoints.Count - 1 && !reverse) {
			reverse = !reverse;
			i--;
		}
		else if(i == 0 && reverse) {
			reverse = !reverse;
			i++;
		}
		else if(!reverse) {
			i++;
		}
		else {
			i--;
		}
		StartCoroutine("MoveTowardsFlightPoint", i);
	
	}
}
