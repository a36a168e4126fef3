/*
 * Once the player comes within 15 units, the boss grows a LineRenderer ring and spits pooled
 * fireballs every 1.5 seconds. StartCharge sends it rolling left. A FragileWall reverses it, and
 * after three such hits the next one destroys the boss and its head. A BackWall resets it to its
 * start pose to wait again. Coroutines are started and stopped by name, so the strings must match
 * the method names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrogBossController : MonoBehaviour
{
    public FrogBossBullet bullet;
    public GameObject gameCamera;
	public LayerMask whatIsPlayer;
    public AudioClip[] shootClips;
    public float chargeSpeed;
    
    private Transform transform;
    private AudioSource audio;
    private PlayerController pc;
    private GhostKnightHead gkh;
    private LineRenderer line;
    private GameObject player;
    private Quaternion startRotation;
    private GameObject head;
    private Vector2 startPosition;
    private bool playerCollisionOff = false;
    private bool facingRight = false;
    private bool charging = false;
    private int chargesPerformed = 0;
	/// <summary>
	/// Start sets the vertex count to segments + 1 to match the loop in CreatePoints, so changing
	/// segments after Start puts the two out of step.
	/// </summary>
	public int segments = 100;
	private List<FrogBossBullet> fireballList = new List <FrogBossBullet> ();
	private Vector2 xDir = -Vector2.right;
   
    private void Awake()
    {
        transform = GetComponent<Transform>();
        audio = GetComponent<AudioSource>();
    }

    private void Start()
    {
        ObjectPool<Transform>.instance.Allocate (bullet.transform, 20);
		startPosition = transform.position;
		startRotation = transform.rotation;
        head = GameObject.Find ("GhostKnightHead");
        player = GameObject.Find ("player");
        line = gameObject.GetComponent<LineRenderer>();
        pc = player.GetComponent <PlayerController> ();
        gkh = head.GetComponent <GhostKnightHead> ();
        line.SetVertexCount(segments + 1);
        line.useWorldSpace = false;
	}
	
	private void FixedUpdate ()
	{
		
	}
	
	void Update ()
	{

	}

    void CreatePoints(float xradius, float yradius)
    {
        Vector3 pos;
        float x = 0f;
        float y = 0f;
        float z = 0f;
        float angle = 20f;

        for (int i = 0; i < (segments + 1); i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;
            pos = new Vector3 (x, y, z);
            line.SetPosition(i, pos);
            // Each step is 360/segments degrees, so the last point lands back on the 20-degree
            // start and closes the ellipse; with 100 segments each step is 3.6 degrees.
            angle += (360f / segments);
        }
    }
	
	private void Shoot ()
	{
		GameObject newObject;
        // The int overload returns 0 or 1, which picks which of the two slots gets a bullet.
        float killIndex = Random.Range (0, 2);
        float rotation = 180;
		Vector2 offset = transform.position;
		
		// The slots sit 2 and -1 units above the boss, because offset drops 3 on each pass, and
		// only the chosen slot spawns a bullet.
		offset.y += 2;
        
        for (int i = 0; i < 2; i++)
        {
            if (i == killIndex)
            {
                newObject = ObjectPool<Transform>.instance.Get(bullet.transform).gameObject;
                newObject.transform.position = offset;
                // A 180-degree rotation turns the bullet's local-right travel to the left in world
                // space.
                newObject.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);
				fireballList.Add (newObject.GetComponent <FrogBossBullet> ());
            }
            
            offset.y -= 3;
        }
    }
	
	private void Flip ()
	{
	    facingRight = !facingRight;
        Vector3 LocalScale = transform.localScale;
        LocalScale.x *= -1;
        transform.localScale = LocalScale;
	}
	
	// Corountine - Spits fireballs
	
	private IEnumerator SpitFireballs ()
	{
		while (true)
		{
			audio.PlayOneShot (shootClips [Random.Range (0, shootClips.Length)]);
			Shoot();
			yield return new WaitForSeconds (1.5f);
		}
	}
    
    // Coroutine - Wave annimation
    
    private IEnumerator CreateRing()
    {
        float xradius = 1f;
        float yradius = 1f;
        
        line.enabled = true;
        
        // The radius grows 0.25 per frame at timeScale 1, so going from 1 to 100 takes 396 frames;
        // in each of them, any whatIsPlayer overlap with the circle triggers a PushBack call on
        // pc.
        while (xradius < 100)
        {
            if (Physics2D.OverlapCircle (transform.position, xradius, whatIsPlayer))
            {
                pc.PushBack (-Vector2.right, Vector2.up, 10000, string.Empty);
            }
            
            CreatePoints(xradius, yradius);
            xradius += 0.25f * Time.timeScale;
            yradius += 0.25f * Time.timeScale;
            yield return null;
        }
        
        line.enabled = false;
        gkh.GetGoing();
    }
    
    private IEnumerator WaitForPlayer()
    {
        while (Vector2.Distance (transform.position, player.transform.position) > 15)
        {
            yield return null;
        }
        
        // Started by name so DissipateFireballs can stop SpitFireballs with the same string.
        StartCoroutine("CreateRing");
		StartCoroutine ("SpitFireballs");
    }
	
	// Coroutine - Charge
	
	private IEnumerator Charge()
	{
		charging = true;
        while (true)
		{
            GetComponent<Rigidbody2D>().velocity = xDir * chargeSpeed;
            // Spins at 300 degrees per second opposite to the sign of xDir.x: moving left (xDir.x
            // = -1) rotates by +300.
            transform.Rotate(new Vector3(0, 0, 1), -xDir.x * 300f * Time.deltaTime);
            yield return null;
        }
	}
	
	private void OnCollisionEnter2D (Collision2D obj) 
	{
		if (obj.gameObject.name.Contains ("FragileWall"))
		{
            // chargesPerformed is only ever incremented, so the first three hits turn xDir to the
            // right and the fourth destroys the boss.
            if (chargesPerformed < 3)
            {
                chargesPerformed++;
                xDir = Vector2.right;
            }
            else
            {
                Destroy (head);
                Destroy (gameObject);
            }
		}
        else if (obj.gameObject.name.Contains ("BackWall"))
		{
			// Restoring the pose and stopping Charge before WaitForPlayer lets the ring and
			// fireball cycle run again.
			transform.position = startPosition;
			transform.rotation = startRotation;
			charging = false;
			StopCoroutine ("Charge");
            StartCoroutine ("WaitForPlayer");
            gkh.Appear();
		}
        else if (obj.gameObject.name.Contains ("player"))
        {
            if (charging)
            {
                // Collision with the player is switched off, and the second toggle 0.5 seconds
                // later flips the flag back and restores it.
                TogglePlayerCollission();
                pc.PushBack (Vector2.zero, Vector2.up, 10000, string.Empty);
                Invoke ("TogglePlayerCollission", 0.5f);
            }
            else
            {
                pc.PushBack (-Vector2.right, Vector2.up, 10000, string.Empty);
            }
        }
    }
    
    private void TogglePlayerCollission ()
    {
        playerCollisionOff = !playerCollisionOff;
        Physics2D.IgnoreCollision (player.transform.GetComponent <Collider2D> (), transform.GetComponent <Collider2D> (), playerCollisionOff);
    }

	public void DissipateFireballs ()
	{
		StopCoroutine ("SpitFireballs");
		for (int i = 0; i < fireballList.Count; i++)
		{
			// Unity's overloaded bool check skips bullets whose objects were destroyed.
			if (fireballList [i])
				fireballList [i].Dissipate ();
		}
	}
	
	public void StartCharge ()
	{
		// xDir is reset to left because a FragileWall hit may have left it pointing right.
		xDir = -Vector2.right;
		StartCoroutine ("Charge");
	}
}
