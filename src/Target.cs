using UnityEngine;

/// <summary>
/// Landing marker: turns about z by rotationSpeed degrees each frame, slowed and stopped with the
/// game's time scale when affectedByTimescale.
/// </summary>
public class Target : MonoBehaviour {

	public bool affectedByTimescale;
	public float rotationSpeed;

	void Update () {
		transform.Rotate (Vector3.forward * (affectedByTimescale ? rotationSpeed * Time.timeScale : rotationSpeed));
	}
}
