/*
 * Moves an enemy along a chain of flight points, starting a new coroutine for each leg, and flips
 * its sprite to match the sign of move each physics step. A player bullet first drops the child
 * icicle if there is one. The enemy then either turns angry for five seconds, with faster speed
 * and higher pitch and the timer restarted on every hit, or dies: it throws two wing objects and
 * is destroyed once its death clip ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlyingEnemy : MonoBehaviour
{
    public bool hasAngerIssues;
    public bool stopAtEnd;
    public float maxSpeed;
    public ParticleSystem dust;
    public GameObject wing;
    public AudioClip deathClip;
    
    private CircleCollider2D collider;
	private SpriteRenderer renderer;
	private Transform transform;
	private AudioSource audio;
	private FlyingEnemy_Icicle icicle;
	private List<Vector3> flightPoints;
    private Animator anim;
	private bool facingRight;
	private bool isAngryNow;
	private bool reverse;
    private float defaultSpeed;
    private float defaultPitch;
    private float move;
    
    private void Awake()
    {
        collider = GetComponent<CircleCollider2D>();
		renderer = GetComponent<SpriteRenderer>();
		transform = GetComponent<Transform>();
		audio = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();
    }
	
	private void Start ()
	{
        if (transform.FindChild("FlyingEnemy_Icicle"))
            icicle = transform.FindChild("FlyingEnemy_Icicle").GetComponent<FlyingEnemy_Icicle>();
		
		flightPoints = new List<Vector3> ();
        defaultPitch = audio.pitch;
        defaultSpeed = maxSpeed;
        facingRight = true;
        reverse = false;
        move = 1;
        // Point 0 is the start position, so the first leg targets where the enemy already stands
        // and ends at once; the positions of children named FlightPoint follow in hierarchy order,
        // copied once as world positions.
        flightPoints.Add (transform.position);
		
		foreach (Transform child in transform)
		{
			if (child.gameObject.name.Contains ("FlightPoint"))
			{
				flightPoints.Add (child.transform.position);
			}
		}
		
		StartCoroutine ("MoveTowardsFlightPoint", 0);
	}

	private void FixedUpdate ()
	{
		if (move > 0 && !facingRight)
            Flip();
		else if (move < 0 && facingRight)
            Flip();
    }

    private IEnumerator MoveTowardsFlightPoint (int i)
	{
		if (transform.position.x < flightPoints[i].x)
            move = -1;
        else if (transform.position.x > flightPoints[i].x)
            move = 1;
        
        // Each frame moves maxSpeed units, scaled by timeScale rather than frame time, and the
        // loop stops within one step of the target: with maxSpeed 0.5 and the target 2 units away
        // it moves three times and stops 0.5 short.
        while (Vector2.Distance (transform.position, flightPoints[i]) > maxSpeed)
		{
            transform.position = Vector2.MoveTowards (transform.position, flightPoints [i], maxSpeed * Time.timeScale);
			yield return null;
		}
        
        // The index walk ping-pongs: with points 0, 1, 2 the order is 0, 1, 2, 1, 0, 1, 2. If the
        // last point equals the first, it wraps to 0 instead, and stopAtEnd ends the route at the
        // last point.
        if (i == flightPoints.Count - 1 && !reverse)
        {
            if (stopAtEnd) yield break;
            else if (flightPoints [i] == flightPoints [0]) i = 0;
            else { reverse = !reverse; i--; }
        }
        else if (i == 0 && reverse) { reverse = !reverse; i++; }
        else if (!reverse) i++;
        else i--;
		
		// Each leg starts a fresh coroutine rather than looping inside this one.
		// A frame passes first, so legs with nothing to move (a single point) cannot restart it endlessly.
		yield return null;
		StartCoroutine ("MoveTowardsFlightPoint", i);
	}
    
    private void Flip ()
	{
	    facingRight = !facingRight;
        Vector3 LocalScale = transform.localScale;
        LocalScale.x *= -1;
        transform.localScale = LocalScale;
	}
    
    private void CalmDown ()
    {
		anim.SetBool ("Angry", false);
        audio.pitch = defaultPitch;
        maxSpeed = defaultSpeed;
        isAngryNow = false;
    }
    
    private void OnTriggerEnter2D (Collider2D obj)
	{
		if (obj.gameObject.name.Contains ("PlayerBullet"))
		{
            if (icicle) icicle.Drop();

			if (hasAngerIssues)
			{
				// The guard stops the pitch tripling again on repeat hits while angry; CalmDown
				// restores the defaults stored in Start.
				if (!isAngryNow)
				{
					anim.SetBool ("Angry", true);
					isAngryNow = true;
                    audio.pitch *= 3;
					maxSpeed = 0.1f;
				}
                
                // Each hit restarts the five-second countdown, so the enemy calms five seconds
                // after the last hit.
                if (IsInvoking ("CalmDown"))
                    CancelInvoke ("CalmDown");
                
                Invoke ("CalmDown", 5);
			}
			else
			{
                GameObject newWing = Instantiate (wing, transform.position, Quaternion.identity) as GameObject;
                Rigidbody2D newRB = newWing.GetComponent <Rigidbody2D> ();
                newRB.AddForce (Vector2.right * 100);
                newRB.AddForce (Vector2.up * 250);
                newRB.AddTorque (-100);
                
                newWing = Instantiate (wing, transform.position, Quaternion.identity) as GameObject;
                newRB = newWing.GetComponent <Rigidbody2D> ();
                newRB.AddForce (-Vector2.right * 100);
                newRB.AddForce (Vector2.up * 250);
                newRB.AddTorque (100);
                
                // Only the second wing is mirrored, to match its opposite force and torque.
                Vector3 LocalScale = newWing.transform.localScale;
        		LocalScale.x *= -1;
        		newWing.transform.localScale = LocalScale;
                
                audio.PlayOneShot (deathClip);
                // Collider and renderer go off at once, but the object lives for the clip length
                // so PlayOneShot on its own AudioSource can finish.
                collider.enabled = false;
                renderer.enabled = false;
				Destroy (gameObject, deathClip.length);
			}
		}
	}
}
