/*
 * Flies a ghost head along a path and reacts to what it hits. Start records its own position and
 * each child's world position as flight points, copies its material colour, hides the FrogBossPole
 * objects at zero alpha and turns its collider off. GetGoing moves it from point to point, waiting
 * each time until the player is near and fading the poles in along the way; Appear fades the head
 * in. Hitting the player knocks it away and fades the poles out, while landing on Ground starts
 * the frog boss's charge and fades the head back to its start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GhostKnightHead : MonoBehaviour {
  /// <summary>
  /// Distance moved per frame, scaled by timeScale: 0.1 units each frame at timeScale 1.
  /// </summary>
  public float maxSpeed = 0.1f;
  /// <summary>
  /// When true, the head halts at the last flight point and enables its collider instead of turning
  /// back.
  /// </summary>
  public bool stopAtEnd = true;

  private FrogBossController fbc;

  /// <summary>
  /// Positions are copied in Start, so the children moving with the head later don't shift the
  /// path.
  /// </summary>
  private List<Vector3> flightPoints = new List<Vector3>();
  private GameObject[] poles;
  private GameObject player;

  private Vector2 startPosition;
  private Color poleColor;
  private Color selfColor;
  private bool polesActive = false;
  private bool facingRight = false;
  private bool reverse = false;

	// Use this for initialization
	void Start () {
    startPosition = transform.position;
    poles = GameObject.FindGameObjectsWithTag("FrogBossPole");
    player = GameObject.Find("player");
    fbc = GameObject.Find("FrogBoss").GetComponent<FrogBossController>();
    // Both colours start as the material's colour; the poles' copy is then made fully transparent.
    selfColor = poleColor = GetComponent<Renderer>().material.color;
    poleColor.a = 0;
    // Collider stays off until stopAtEnd halts the head at the last point, so no collisions happen
    // before that.
    GetComponent<Collider2D>().enabled = false;

    // Save flight points
    flightPoints.Add(transform.position);
    foreach (Transform t in transform) {
      flightPoints.Add(t.transform.position);
    }

    // Hide the poles until they fade in
    foreach (GameObject pole in poles){
      pole.GetComponent<Renderer>().material.color = poleColor;
      pole.SetActive(false);
    }
  }

    void FixedUpdate() {
    }

    void Update() {
    }

    private IEnumerator MoveTowardsFlightPoint(int i) {
        // MoveTowards lands exactly on the target once within one step, so this loop ends.
        while (transform.position != flightPoints[i]) {
            transform.position = Vector3.MoveTowards(transform.position, flightPoints[i], maxSpeed * Time.timeScale);
            yield return null;
        }

        //Toggle reverse if reaching to end point
        if (i == flightPoints.Count - 1 && !reverse) {
            if (stopAtEnd) {
                GetComponent<Collider2D>().enabled = true;
                yield break;
            }
            reverse = !reverse;
            i--;
        } else if (i == 0 && reverse) { //if reached to initial point
            reverse = !reverse;
            i++;
        } else if (!reverse) {
            i++;
        } else {
            i--;
        }

        // Between legs, waits until the player is within 5 units, measured in 2D.
        while (Vector2.Distance(transform.position, player.transform.position) > 5)
            yield return null;
        // PoleFadeIn sets polesActive at once, so only the first leg starts a fade.
        if (!polesActive) StartCoroutine("PoleFadeIn");
        // Each leg runs as a fresh coroutine carrying the next index.
        StartCoroutine("MoveTowardsFlightPoint", i);
    }

    private IEnumerator PoleFadeIn() {
        //fade the dragon poles in
        if (!polesActive) {
            foreach (GameObject pole in poles) {
                pole.SetActive(true);
            }
            polesActive = true;
        }

        // Alpha rises 0.1 every 0.1 s, so a fade from 0 takes about a second.
        while (poleColor.a < 1) {
            poleColor.a += 0.1f; //speed fading in
            foreach (GameObject pole in poles) {
                pole.GetComponent<Renderer>().material.color = poleColor;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator PoleFadeOut() {
        // Drops 0.1 alpha every 0.1 s, then deactivates the poles once they are invisible.
        while (poleColor.a > 0) {
            poleColor.a -= 0.1f;
            foreach (GameObject pole in poles) {
                pole.GetComponent<Renderer>().material.color = poleColor;
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (polesActive) {
            foreach (GameObject pole in poles) {
                pole.SetActive(false);
            }
            polesActive = false;
        }
    }

    private IEnumerator SelfFadeIn() {
        // Does nothing if the material already has full alpha.
        while (selfColor.a < 1) {
            selfColor.a += 0.1f; //speed fading-in
            GetComponent<Renderer>().material.color = selfColor;
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator SelfFadeOut() {
        // Fades at half the fade-in rate, 0.1 every 0.2 s, then puts the head back where Start
        // found it.
        while (selfColor.a > 0) {
            selfColor.a -= 0.1f;
            GetComponent<Renderer>().material.color = selfColor;
            yield return new WaitForSeconds(0.2f);
        }
        transform.position = startPosition;
    }

    // Flip element 180 degrees
    private void Flip() {
        facingRight = !facingRight;
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }

    void OnCollisionEnter2D(Collision2D obj) {
    // Ghost hits player
    if (obj.gameObject.name.Contains("player")) {
      // Turning physics on lets the leftward and upward forces and the spin throw the head off the
      // player.
      GetComponent<Rigidbody2D>().isKinematic = false;
      GetComponent<Rigidbody2D>().AddForce(-Vector2.right * 1000);
      GetComponent<Rigidbody2D>().AddForce(Vector2.up * 2500);
      GetComponent<Rigidbody2D>().AddTorque(1000f);
      fbc.DissipateFireballs();
      StartCoroutine("PoleFadeOut");
    } else if (LayerMask.LayerToName(obj.gameObject.layer) == "Ground") {
      // Landing hands over to the boss's charge and takes the head out of physics before it fades.
      fbc.StartCharge ();
      GetComponent<Rigidbody2D>().isKinematic = true;
      GetComponent<Collider2D>().enabled = false;
      StartCoroutine("SelfFadeOut");
    }
  }
  void OnTriggerEnter2D(Collider2D obj) {
  }

  /// <summary>
  /// Starts the flight at the first recorded point, the head's own start position.
  /// </summary>
  public void GetGoing() {
      StartCoroutine("MoveTowardsFlightPoint", 0);
  }
  
  public void Appear() {
    StartCoroutine("SelfFadeIn");
  }
}
