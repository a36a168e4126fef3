/*
 * Drives a hand-shaped boss fight in phases, each phase picking its attack list, arena point,
 * spike group, rock sectors and red wall from arrays indexed by the phase number. Update only
 * advances a shared timer and watches the fist's ground contact, while each attack runs as a
 * coroutine that ends by starting the next one, so attacks follow each other in a chain. A player
 * bullet costs health only once the shield is gone; at zero health the attacks stop and a death
 * sequence moves the cameras, reveals the book and destroys the boss. Entering the next phase
 * hides the boss object until it is restarted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HandBoss2 : Enemy
{
    public LayerMask whatIsGround;

    public GameObject IceBullet;
    public float ShakeTimer;
    public float GrabSpeed;
    public float MoveTimer;
    public float FistSpeed;
    public float FistTheWallTimer;
    public float UltimateRotationSpeed;
    public int UltimateRotationCount;
    public Vector2[] UltimatePosition;

    public GameObject[] Sectors;
    public Transform groundCheck;
    public GameObject laser;
    public GameObject impact;
    public Text lifeText;
    public GameObject BossHUD;
    public Image BossHealthBar;
    public GameObject[] WallSpikes;
    public GameObject[] RedWall;
    public GameObject Shield;
    public Vector2 fistWallHitPosition;
    public List<Color> colors;
    public bool AttackMode;

    public ParticleSystem BossDieExplosion;
    public Transform EndPosition;
    public GameObject Book;
    public CameraController Bc;
    public Image LockImg;

    public AudioClip crowlSound, crowlSound2, shootSound, thumpSound, armBreakSound, explosionSound, dieSound, iceBreakSound;
    public AudioSource laserAudio;

    /// <summary>
    /// One attack list per phase, indexed by Phase and walked in a loop by UseNextAbility.
    /// </summary>
    private List<int[]> AbilityOrder = new List<int[]>();
    private Vector2 grabStartPosition, startPosition, moveDestination, grabDestination, fistReversePosition;
    private GameObject player;
    private PlayerController pc;
    private Animator anim;
    /// <summary>
    /// Advanced only by Update while attacking; Move, Grab and Fist zero it and compare it with
    /// their own durations.
    /// </summary>
    private float timer;
    /// <summary>
    /// firstTime lets Update start the first attack only once.
    /// </summary>
    private bool fistOnWall, reverse, dropRocks, firstTime = true;
    private float currentRotation, lastRotation;
    private int rotationCounter, abilityCounter;
    private bool flipped;
    private RaycastHit2D hit;
    private bool onMove, wait;
    private float startRotation;
    private bool dropRocksMove;
    private float maxHealth;
    private CameraController gameCameraController;
    private int phase;
    private bool redWallInCd;
    /// <summary>
    /// Counts red wall hits; it picks the tint from colors, and the wall breaks when it reaches
    /// colors.Count.
    /// </summary>
    private int redHitCounter;
    public bool cinematic;
    private bool useFistBlood;
    private ParticleSystem fistBlood, handBlood;
    private bool bossDied, CollisionWithWall, removeLock;
    public AudioSource audio;
    private bool playingBossMusic;

    //ABILITIES
    //MOVE = 0;
    //GRAB = 1;
    //FIST = 2;
    //ULTIMATE = 3;

    #region properties
    public int Phase
    {
        get { return phase; }
        set
        {
            // Trigger raises this with Phase++, so each entry adds one; the new value must stay
            // below the lengths of AbilityOrder, UltimatePosition, Sectors, WallSpikes and
            // RedWall, which are all indexed by it.
            phase = value;
            MusicController.instance.FadeMusic(1.5f);
            Invoke("PlayLevelMusic", 1.5f);

            // Each phase change costs the shield one point; once it reaches zero the shield is
            // hidden and OnTriggerEnter2D lets bullets hurt the boss.
            Shield.GetComponent<BossShield>().Health -= 1;
            if (Shield.GetComponent<BossShield>().Health <= 0)
                Shield.SetActive(false);

            transform.eulerAngles = new Vector3(0f, 0f, startRotation);
            // Deactivating the object also halts Update and any running attack coroutine.
            gameObject.SetActive(false);
        }
    }

    public bool Wait
    {
        get { return wait; }
        set { wait = value; }
    }

    public float StartRotation
    {
        get { return startRotation; }
        set { startRotation = value; }
    }
    #endregion properties

    #region preparation
    void Start()
    {
        redWallInCd = false;
        // Health at start is the full-bar reference used by getHealth.
        maxHealth = Health;
        player = GameObject.Find("player");
        pc = player.GetComponent<PlayerController>();
        fistBlood = GameObject.Find("fistBlood").GetComponent<ParticleSystem>();
        handBlood = GameObject.Find("handBlood").GetComponent<ParticleSystem>();
        gameCameraController = GameObject.Find("MainCamera").GetComponent<CameraController>();
        anim = GetComponent<Animator>();

        // The resting angle is saved before the hand is turned to 90 degrees; attacks, phase
        // changes and Reset return to it.
        startRotation = transform.eulerAngles.z;
        anim.SetBool("Fisting", true);

        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 90);

        // Update does nothing while cinematic is set; WaitForNextAbility clears it.
        cinematic = true;

        audio = gameObject.GetComponent<AudioSource>();
        SetAbilities();
    }

    private void SetAbilities()
    {
        // Phase 0 repeats only the ultimate; phase 1 grabs fourteen times then fires the ultimate;
        // phase 2 punches the wall once then grabs eight times.
        int[] firstPhaseOrder = new int[1] { 3 };
        AbilityOrder.Add(firstPhaseOrder);

        int[] secondPhaseOrder = new int[15];
        for (int i = 0; i <= 14; i++)
        {
            if (i == 14)
                secondPhaseOrder[i] = 3;
            else
                secondPhaseOrder[i] = 1;
        }
        AbilityOrder.Add(secondPhaseOrder);
        int[] thirdPhaseOrder = new int[9];
        for(int i=0;i<=8;i++)
        {
            if (i == 0)
                thirdPhaseOrder[i] = 2;
            else
                thirdPhaseOrder[i] = 1;
        }
        AbilityOrder.Add(thirdPhaseOrder);
    }

    #endregion preparation

    private double getHealth()
    {
        // Example: Health 100 of a 300 maximum gives 0.333..., rounded to 0.33.
        return System.Math.Round(Health / maxHealth, 2);
    }

    public void SetBossHealthToUI()
    {
        BossHealthBar.fillAmount = (float)getHealth();
    }

    #region update
    // Update is called once per frame
    void Update()
    {
        if (!cinematic)
        {
            // Unlocks once when health falls to 100 or less; removeLock keeps the fade from being
            // started again.
            if (!removeLock && Health <= 100)
            {
                removeLock = true;
                StartCoroutine("RemoveLock");
            }

            // The fight begins the first time the player comes within 6 units, and AttackMode then
            // stays on.
            if (!AttackMode && Vector3.Distance(transform.position, player.transform.position) < 6f)
                AttackMode = true;

            if (AttackMode)
            {
                if (!playingBossMusic)
                {
                    MusicController.instance.PlayBossMusic();
                    playingBossMusic = true;
                }
                if (firstTime)
                {
                    UseNextAbility();
                    firstTime = false;
                }

                // This shared clock is what the timed loops in Move, Grab and Fist wait on, so
                // those attacks stall while cinematic is set.
                timer += Time.deltaTime;

                #region DropRocks
                // dropRocksMove is set only during Fist; touching ground flags the hit and sets a
                // rebound point 1.5 units below, and the thump plays only on the first frame of
                // each contact because reverse is already true afterwards.
                if (dropRocksMove)
                {
                    //Checking was fist already on wall or not
                    fistOnWall = Physics2D.OverlapCircle(groundCheck.position, 0.2f, whatIsGround);
                    if (fistOnWall)
                    {
                        if (!reverse)
                            audio.PlayOneShot(thumpSound);
                        gameCameraController.shakeMagnitude = 1f;
                        reverse = true;
                        fistWallHitPosition = transform.position;
                        fistReversePosition = new Vector3(transform.position.x, transform.position.y - 1.5f, 0f);
                    }
                }
                #endregion DropRocks
            }
        }
    }
    #endregion update
    
    IEnumerator RemoveLock()
    {
        // Alpha drops by 3 per second, so a fully opaque lock is gone in about a third of a
        // second.
        while (LockImg.color.a > 0f)
        {
            LockImg.color = new Color(255, 255, 255, LockImg.color.a - Time.deltaTime * 3);
            yield return null;
        }
        yield return null;
    }

    #region helperFunctionsAboutPhysics

    /// <summary>
    /// Exactly one of the two blood effects plays; useFistBlood records which, so Move and Fist
    /// switch back to hand blood only when fist blood is on.
    /// </summary>
    void PlayBloodParticles(bool fistB)
    {
        if (fistB)
        {
            fistBlood.Play();
            handBlood.Stop();
            useFistBlood = true;
        }
        else
        {
            handBlood.Play();
            fistBlood.Stop();
            useFistBlood = false;
        }
    }

    void NeedToFlip()
    {
        if (player.transform.position.x < transform.position.x && !flipped)
            Flip();
        else if (player.transform.position.x > transform.position.x && flipped)
            Flip();
    }

    /// <summary>
    /// Reads the current code from the phase's list, prepares the start or target position that
    /// attack needs, starts it, then moves the index on, wrapping to zero. Example: in phase 2 the
    /// index runs 0 to 8, giving the fist then eight grabs, and wraps back to the fist.
    /// </summary>
    void UseNextAbility()
    {
        if (firstTime)
        {
            firstTime = false;
        }

        int ability = AbilityOrder[Phase][abilityCounter];

        switch (ability)
        {
            case (0): StartCoroutine("Move"); break;
            case (1):
                // The grab aims at where the player stands now, not where the player moves later.
                grabDestination = player.transform.position;
                grabStartPosition = transform.position;
                StartCoroutine("Grab");
                break;
            case (2):
                startPosition = transform.position;
                StartCoroutine("Fist");
                break;
            case (3): StartCoroutine("Ultimate"); break;
        }
        abilityCounter++;
        if (abilityCounter >= AbilityOrder[Phase].Length)
            abilityCounter = 0;
    }

    /// <summary>
    /// Starts one attack like UseNextAbility but leaves the position in the phase list untouched;
    /// Ultimate uses it to move afterwards.
    /// </summary>
    void useSpecificAbility(int ability)
    {
        switch (ability)
        {
            case (0): StartCoroutine("Move"); break;
            case (1):
                grabDestination = player.transform.position;
                grabStartPosition = transform.position;
                StartCoroutine("Grab");
                break;
            case (2):
                startPosition = transform.position;
                StartCoroutine("Fist");
                break;
            case (3):
                StartCoroutine("Ultimate");
                break;
        }
    }

    void ChangeDirection() //MOVE
    {
        // Picks a point within one unit on each axis of the phase's ultimate position.
        moveDestination = new Vector2(Random.Range(UltimatePosition[Phase].x - 1f, UltimatePosition[Phase].x + 1f), Random.Range(UltimatePosition[Phase].y - 1f, UltimatePosition[Phase].y + 1f));
    }

    void Flip()
    {
        flipped = !flipped;
        Vector3 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }

    /// <summary>
    /// Wanders for MoveTimer seconds of the Update clock, choosing a fresh random point each time
    /// the previous one is reached, then hands over to the next attack.
    /// </summary>
    IEnumerator Move()
    {

        ChangeDirection();
        if (useFistBlood)
        {
            PlayBloodParticles(false);
        }

        onMove = true;
        timer = 0;

        while (timer < MoveTimer)
        {
            transform.position = Vector3.MoveTowards(transform.position, moveDestination, Movespeed * Time.deltaTime * Time.timeScale);
            if (transform.position == (Vector3)moveDestination)
                ChangeDirection();
            yield return null;
        }
        onMove = false;
        UseNextAbility();
    }

    void RotateFist()
    {
        Vector3 direction = (Vector3)grabDestination - transform.position;
        // Atan2 gives the angle from the x axis, and subtracting 90 points the hand's up axis at
        // the target; Slerp turns part of the way each frame rather than snapping.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
        transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * 5f * Time.timeScale);
    }

    IEnumerator Grab()
    {
        timer = 0;

        anim.SetBool("Fisting", true);
        PlayBloodParticles(true);
        // Shakes within 0.1 units of the start while turning toward the target, for ShakeTimer
        // seconds of the Update clock.
        while (timer < ShakeTimer)
        {
            transform.position = (Vector3)grabStartPosition + Random.insideUnitSphere * 0.1f * Time.timeScale;
            RotateFist();
            yield return null;
        }

        while (transform.position != (Vector3)grabDestination && !CollisionWithWall)
        {
            // The target is pushed away from the hand by the same distance the hand moves toward
            // it, so at a time scale of 1 the gap does not close and the lunge lasts until
            // OnCollisionEnter2D sets CollisionWithWall.
            grabDestination = Vector3.MoveTowards(grabDestination, transform.position, -(GrabSpeed * Time.deltaTime ));
            transform.position = Vector3.MoveTowards(transform.position, grabDestination, GrabSpeed * Time.deltaTime * Time.timeScale);
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);

        while (transform.position != (Vector3)grabStartPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, grabStartPosition, GrabSpeed * Time.deltaTime * Time.timeScale);
            yield return null;
        }

        // Cleared here so the next grab can lunge again.
        CollisionWithWall = false;
        transform.eulerAngles = new Vector3(0, 0, startRotation);
        anim.SetBool("Fisting", false);
        UseNextAbility();
    }

    /// <summary>
    /// Slides the first three children of the phase's spike group one unit per scaled second for
    /// two units: child 2 along negative x, child 1 along positive x and child 0 along positive y
    /// when status is true, the opposite way when false, after which the group is hidden. The group
    /// needs at least three children in that order.
    /// </summary>
    IEnumerator Spikes(bool status)
    {
        float moveLength = 2f;
        float currentMove = 0f;

        GameObject instance = WallSpikes[Phase];
        List<Transform> currentSpikes = new List<Transform>();
        foreach (Transform child in instance.transform)
            currentSpikes.Add(child);

        instance.SetActive(true);

        if (status)
        {
            while (currentMove < moveLength)
            {
                currentSpikes[2].transform.Translate(-1 * Time.deltaTime * Time.timeScale, 0f, 0f);
                currentSpikes[1].transform.Translate(1 * Time.deltaTime * Time.timeScale, 0f, 0f);
                currentSpikes[0].transform.Translate(0f, 1f * Time.deltaTime * Time.timeScale, 0f);
                currentMove += 1 * Time.deltaTime * Time.timeScale;
                yield return null;
            }
        }
        else
        {
            currentMove = 0;
            while (currentMove <= moveLength)
            {
                currentSpikes[2].transform.Translate(1 * Time.deltaTime * Time.timeScale, 0f, 0f);
                currentSpikes[1].transform.Translate(-1 * Time.deltaTime * Time.timeScale, 0f, 0f);
                currentSpikes[0].transform.Translate(0f, -1f * Time.deltaTime * Time.timeScale, 0f);
                currentMove += 1 * Time.deltaTime * Time.timeScale;
                yield return null;
            }
            instance.SetActive(false);
        }
    }

    /// <summary>
    /// Climbs until the fist touches ground, extends the spikes, then for FistTheWallTimer seconds
    /// bounces against the surface while DropRocks spawns ice, then retracts the spikes, returns to
    /// where it started and clears the flags Update uses.
    /// </summary>
    IEnumerator Fist()
    {
        dropRocksMove = true;
        fistOnWall = false;
        anim.SetBool("Fisting", true);
        PlayBloodParticles(true);
        // fistOnWall is written by Update while dropRocksMove is set, so the fist climbs until
        // groundCheck touches whatIsGround.
        while (!fistOnWall)
        {
            transform.Translate(0f, FistSpeed * Time.deltaTime * Time.timeScale, 0f);
            yield return null;
        }
        StartCoroutine("Spikes", true);
        yield return new WaitForSeconds(1f);
        timer = 0;
        // dropRocks is the loop condition of DropRocks, so clearing it below ends the spawning
        // after its current wait.
        dropRocks = true;

        StartCoroutine("DropRocks");
        while (timer < FistTheWallTimer)
        {
            // Update keeps reverse set while touching; the fist drops at half speed until it is
            // below the rebound point, then climbs back into the wall, giving repeated hits.
            if (reverse)
            {
                if (fistReversePosition.y > transform.position.y)
                    reverse = false;
            }

            if (reverse)
                transform.Translate(0f, -FistSpeed * Time.deltaTime / 2 * Time.timeScale, 0f);
            else
                transform.Translate(0f, FistSpeed * Time.deltaTime * Time.timeScale, 0f);
            
            yield return null;
        }
        StartCoroutine("Spikes", false);
        dropRocks = false;

        yield return new WaitForSeconds(1f);
        anim.SetBool("Fisting", false);
        if (useFistBlood)
        {
            PlayBloodParticles(false);
        }
        while (transform.position != (Vector3)startPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, startPosition, FistSpeed * Time.deltaTime * Time.timeScale);
            yield return null;
        }
        // Shake was turned on by the wall contact in Update and is turned off here.
        gameCameraController.shakeMagnitude = 0f;
        fistOnWall = false; reverse = false; dropRocksMove = false;
        UseNextAbility();
    }

    /// <summary>
    /// Every 3 seconds spawns four ice bullets at random children of the phase's sector group; a
    /// pick only has to differ from the one just before it, so 3, 5, 3, 1 is possible. The group
    /// needs at least eight children, as indexes run from 0 to 7.
    /// </summary>
    IEnumerator DropRocks()
    {
        GameObject instance = Sectors[Phase];
        List<Transform> currentSectors = new List<Transform>();
        foreach (Transform child in instance.transform)
            currentSectors.Add(child);

        while (dropRocks)
        {
            int previousSector = -1;
            for (int i = 0; i < 4; i++)
            {
                int currentSector;
                do
                {
                    currentSector = Random.Range(0, 8);
                }
                while (currentSector == previousSector);

                Instantiate(IceBullet, currentSectors[currentSector].transform.position, Quaternion.identity);
                previousSector = currentSector;
            }
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// Jitters the position by up to 0.02 units a frame for the given scaled time; unlike Grab it
    /// adds to the current position.
    /// </summary>
    IEnumerator ShakeFist(float time)
    {
        float elapsed = 0;
        while (elapsed < time)
        {
            transform.position = transform.position + Random.insideUnitSphere * 0.02f * Time.timeScale;
            elapsed += Time.deltaTime * Time.timeScale;
            yield return null;
        }
    }

    /// <summary>
    /// Flies to the phase's point, charges the laser and impact effects, then spins clockwise while
    /// a ray along the hand's down axis places the impact effect, pushes the player and hits the
    /// red wall. After enough turns the beam shrinks away, its settings are restored and the boss
    /// moves.
    /// </summary>
    IEnumerator Ultimate()
    {
        // Start size and speed are saved because the fade-out below changes them on the laser's
        // particle system.
        float size = laser.GetComponent<ParticleSystem>().startSize;
        float speed = laser.GetComponent<ParticleSystem>().startSpeed;

        Collider2D collider = GetComponent<Collider2D>();
        Collider2D shieldCollider = Shield.GetComponent<Collider2D>();
        ParticleSystem laserParticles = laser.GetComponent<ParticleSystem>();

        laserAudio.clip = shootSound;
        // The approach moves FistSpeed units per second of scaled time.
        while (transform.position != (Vector3)UltimatePosition[phase])
        {
            transform.position = Vector3.MoveTowards(transform.position, UltimatePosition[phase], FistSpeed * Time.deltaTime * Time.timeScale);
            yield return null;
        }

        anim.SetBool("Fisting", true);
        PlayBloodParticles(true);
        laserParticles.Play();
        laserAudio.Play();

        yield return new WaitForSeconds(1.5f);
        StartCoroutine("ShakeFist", 4f);
        yield return new WaitForSeconds(1.7f);

        impact.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(2f);

        while (rotationCounter != UltimateRotationCount + 1)
        {
            if (!Wait)
            {
                currentRotation = transform.rotation.eulerAngles.z;

                // Both colliders are off during the cast so the ray does not stop on the hand or
                // its shield.
                collider.enabled = false;
                shieldCollider.enabled = false;
                hit = Physics2D.Raycast(transform.position, -transform.up, 1000f);
                shieldCollider.enabled = true;
                collider.enabled = true;

                impact.transform.position = new Vector3(hit.point.x, hit.point.y, impact.transform.position.z);
                Debug.DrawLine(transform.position, hit.point, Color.cyan);

                // A ray that hits nothing (an open side) has no collider to test.
                if (hit && hit.collider.name == "player")
                {
                    Vector2 xDir;

                    if (hit.transform.position.x < player.transform.position.x)
                        xDir = -Vector2.right;
                    else
                        xDir = Vector2.right;

                    // The player is knocked upward with its own jump force and to one side chosen
                    // by the x comparison above.
                    player.GetComponent<PlayerController>().PushBack(xDir, Vector2.up, player.GetComponent<PlayerController>().jumpForce, "");
                }
                // redWallInCd limits wall hits to one per 3 seconds while the beam sweeps over it.
                if (hit && hit.collider.name.Contains("Red_Ground_Broken") && !redWallInCd)
                {
                    redWallInCd = true;
                    StartCoroutine("RedWallHit");
                    StartCoroutine("RedWallHitCd");
                }

                // Rotating clockwise makes the z angle fall, so a full turn shows as a jump on
                // wrap-around, e.g. from 2 to 358, a rise of 356.
                if (currentRotation - lastRotation > 270)
                {
                    rotationCounter += 1;
                    // In phase 0 the counter returns to zero on every turn, so it cannot climb
                    // past zero there.
                    if (Phase == 0)
                        rotationCounter = 0;
                }

                transform.Rotate(-Vector3.forward * UltimateRotationSpeed * Time.deltaTime * Time.timeScale);

                lastRotation = currentRotation;
            }
            yield return null;
        }

        // The beam first slows until its start speed is 0.5 or less, then shrinks until its start
        // size reaches zero.
        do
        {
            if (laserParticles.startSpeed > 0.5)
            {
                laserParticles.startSpeed -= Time.deltaTime * Time.timeScale;
            }
            else
            {
                laserParticles.startSize -= Time.deltaTime * Time.timeScale;
            }
            yield return null;
        }
        while (laserParticles.startSize > 0);

        laserParticles.Stop();
        impact.GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(5f);
        laser.GetComponent<ParticleSystem>().startSize = size;
        laser.GetComponent<ParticleSystem>().startSpeed = speed;
        rotationCounter = 0;
        // This ends the other coroutines, such as ShakeFist, before Move is started, so the new
        // Move is not stopped with them.
        StopAllCoroutines();
        transform.eulerAngles = new Vector3(0, 0, startRotation);
        anim.SetBool("Fisting", false);
        laserAudio.Stop();
        useSpecificAbility(0);
    }

    /// <summary>
    /// Tints the phase's wall tiles one per frame with the colour for this hit, then counts the
    /// hit; when the count reaches colors.Count, e.g. the third hit with three colours, the camera
    /// is sent to look at the wall and every tile breaks.
    /// </summary>
    IEnumerator RedWallHit()
    {
        GameObject currentWall = RedWall[Phase];

        foreach (Transform tileChild in currentWall.transform)
        {
            tileChild.GetComponent<SpriteRenderer>().color = colors[redHitCounter];
            yield return null;
        }

        redHitCounter++;
        if (redHitCounter == colors.Count)
        {
            GameObject.Find("CinemaController").GetComponent<CinemaController>().StartCoroutine("LookAtDoor",currentWall.transform);
            audio.PlayOneShot(iceBreakSound);

            foreach (Transform tileChild in currentWall.transform)
            {
                tileChild.GetComponent<RedWallTiles>().BreakTile();
            }
        }

        yield return null;
    }

    IEnumerator RedWallHitCd()
    {
        yield return new WaitForSeconds(3f);
        redWallInCd = false;
    }

    /// <summary>
    /// Ground contact counts as a grab wall hit only outside Fist and Move, and it shakes the
    /// camera for a second.
    /// </summary>
    void OnCollisionEnter2D(Collision2D obj)
    {
        if (obj.gameObject.name.Contains("Ground"))
        {
            if (!dropRocksMove && !onMove)
            {
                StartCoroutine("ShakeCamera", 1f);
                audio.PlayOneShot(thumpSound);
                CollisionWithWall = true;
            }
        }
    }


    void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.name.Contains("PlayerBullet"))
        {
            // The bar is always refreshed, but a bullet costs 2.5 health only once the shield is
            // down.
            if (Shield.GetComponent<BossShield>().Health <= 0)
                Health -= 2.5f;

            SetBossHealthToUI();
            if (Health <= 0)
            {
                StopAllCoroutines();
                // StopAllCoroutines has already stopped the Fist that would retract the spikes, so
                // they are pulled back here if rocks were dropping.
                if (dropRocks)
                    StartCoroutine("Spikes", false);

                StartCoroutine("BossDiedAnim");
            }
        }
    }

    void BossDie()
    {
        Destroy(gameObject);
    }

    IEnumerator FadeSound()
    {
        while(audio.volume > 0f)
        {
            // Volume falls by 1 per second, so full volume takes about a second before BossDie
            // destroys the object.
            audio.volume -= Time.deltaTime;
            yield return null;
        }

        BossDie();
    }

    void PlayAmbientMusic()
    {
        MusicController.instance.PlayAmbientChant();
        MusicController.instance.SetVolume(1f);
    }

    /// <summary>
    /// Points both cameras at the boss, hides the HUD and holds the player, sinks the boss at 2
    /// units per second until y reaches -2, shows the end point's effect and places the book there,
    /// then gives the cameras and control back and fades the sound before destroying the boss.
    /// </summary>
    IEnumerator BossDiedAnim()
    {
        BossDieExplosion.Play();
        MusicController.instance.FadeMusic(1.5f);
        Invoke("PlayAmbientMusic", 1.5f);
        PlayBloodParticles(false);
        audio.PlayOneShot(dieSound);

        gameCameraController.SetTarget(gameObject.transform);
        gameCameraController.offsetX = 0;
        Bc.SetTarget(gameObject.transform);
        BossHUD.SetActive(false);
        // ToggleStop is called again near the end, which hands control back to the player.
        pc.ToggleStop();

        float dist = Vector3.Distance(player.transform.position, gameObject.transform.position);

        if (dist < 5f)
            pc.StartCinematicDash(false, 5);

        gameCameraController.shakeMagnitude = 0;
        gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, StartRotation);

        GetComponent<Collider2D>().enabled = false;
        anim.SetBool("Fisting", false);
        anim.StopPlayback();

        // Keeps Update's attack logic off for the rest of the sequence.
        cinematic = true;
        while (!bossDied)
        {
            gameObject.transform.Translate(0f, -2f * Time.deltaTime * Time.timeScale, 0f);

            if (transform.position.y <= -2f)
                bossDied = true;

            yield return null;
        }

        BossDieExplosion.Stop();

        gameCameraController.offsetX = 0f;
        gameCameraController.SetTarget(EndPosition);
        Bc.SetTarget(EndPosition);

        yield return new WaitForSeconds(1f);
        EndPosition.GetChild(0).GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.5f);

        Book.transform.position = EndPosition.position;

        yield return new WaitForSeconds(2f);

        gameCameraController.offsetX = 2f;
        gameCameraController.SetTarget(player.transform);
        Bc.SetTarget(player.transform);
        pc.ToggleStop();
        StartCoroutine("FadeSound");

        yield return null;
    }

    #endregion helperFunctionsAboutPhysics

    /// <summary>
    /// Marks each phase's ultimate position in the editor.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        foreach (Vector2 position in UltimatePosition)
        {
            Gizmos.DrawSphere(position, 0.5f);
        }
    }

    IEnumerator ShakeCamera(float time)
    {
        gameCameraController.shakeMagnitude = 1f;
        yield return new WaitForSeconds(time);
        gameCameraController.shakeMagnitude = 0f;
    }

    /// <summary>
    /// Restarts attacks after a pause: counters are cleared, cinematic holds Update, running
    /// coroutines stop, and after one second WaitForNextAbility resumes the list from its first
    /// entry. AttackMode and playingBossMusic are set so Update neither waits for the player nor
    /// starts the boss music again.
    /// </summary>
    public void Reset()
    {
        abilityCounter = 0;
        redHitCounter = 0;
        audio.loop = false;
        rotationCounter = 0;
        dropRocksMove = false;
        AttackMode = true;
        playingBossMusic = true;
        dropRocks = false;
        transform.eulerAngles = new Vector3(0, 0f, startRotation);
        cinematic = true;
        StopAllCoroutines();
        ChangeDirection();
        StartCoroutine("WaitForNextAbility", 1f);
    }

    IEnumerator WaitForNextAbility(float sec)
    {
        yield return new WaitForSeconds(sec);
        cinematic = false;
        UseNextAbility();
        yield return null;
    }

    private void PlayBossMusic()
    {
        MusicController.instance.PlayBossMusic();
        MusicController.instance.SetVolume(1f);
    }

    private void PlayLevelMusic()
    {
        MusicController.instance.PlayLevelMusic();
        MusicController.instance.SetVolume(1f);
    }
}
