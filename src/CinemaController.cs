/*
 * Runs the hand-boss intro cutscene and the smaller door and shard cutscenes, and lets the player
 * skip the intro. firstCinema drives the intro as a chain of coroutines. It shares counter, wait
 * and roofDrop with ShakeCamera and Collapse, and it waits for BreakArm to be set from outside
 * before the arm falls. A second Fire1 release while cinemaPlaying is set calls CancelCinema,
 * which stops every coroutine on this component and puts the boss, camera and HUD into much of the
 * state the intro ends in. startCinematic is the entry point, keyed by trigger number, and Awake
 * must already have found the scene objects by name.
 */
using UnityEngine;
using System.Collections;

public class CinemaController : MonoBehaviour
{
    public Transform ArmBreakerPosition;
    public GameObject Arm, CollapsingRoof, Intro;
    public ArmBreak armBreak;
    #region Cache Variables
    /// <summary>
    /// Looked up by scene object name in Awake; if a named object is missing, the GetComponent
    /// calls on the null result make Awake throw.
    /// </summary>
    GameObject handBoss, player, camera;
    HandBoss2 bossController;
    PlayerController playerController;
    CameraController camConMain, camConBG;
    #endregion

    /// <summary>
    /// Number of opening thumps in firstCinema. The thump loop ends when counter equals it, and the
    /// zoom-out starts on the thump before the last (counter 4).
    /// </summary>
    int shakeCamera = 5;
    public Transform BossChargePosition;
    public int CounterWhenCaveScatterBossArm;
    /// <summary>
    /// Reused: it first counts thumps, is reset to 0, then counts boss charges against
    /// CounterWhenCaveScatterBossArm.
    /// </summary>
    int counter;
    /// <summary>
    /// Set by firstCinema when a thump starts and cleared by ShakeCamera(true) about two seconds
    /// later, which spaces the thumps out.
    /// </summary>
    bool wait;

    #region Easy Access Variables
    GameObject ArmBreaker;
    bool breakArm;
    /// <summary>
    /// Nothing in this class sets it to true; firstCinema polls it every frame before letting the
    /// arm fall.
    /// </summary>
    public bool BreakArm
    {
        get { return breakArm; }
        set { breakArm = value; }
    }
    ParticleSystem handBlood, fistBlood;
    /// <summary>
    /// Counts Fire1 releases during the intro; it is only reset after a skip.
    /// </summary>
    int touchCount;
    bool cinemaPlaying, roofCollapsed; //Check if any cinematic is playing
    #endregion

    AudioSource collapseAudio;
    float roofDrop; // how far Collapse has brought the roof down so far
    /// <summary>
    /// Keeps the boss music from being started twice when the intro is skipped after firstCinema
    /// already started it.
    /// </summary>
    bool bossMusicOn;
    public GameObject skipText;

    void Awake()
    {
        camConBG = GameObject.Find("BackgroundCamera").GetComponent<CameraController>();
        player = GameObject.Find("player");
        handBoss = GameObject.Find("HandBoss");
        camera = GameObject.Find("MainCamera");
        handBlood = GameObject.Find("handBlood").GetComponent<ParticleSystem>();
        fistBlood = GameObject.Find("fistBlood").GetComponent<ParticleSystem>();

        camConMain = camera.GetComponent<CameraController>();
        playerController = player.GetComponent<PlayerController>();
        bossController = handBoss.GetComponent<HandBoss2>();
        // The boss's IceBullet is reused as the falling rock that breaks the arm in firstCinema.
        ArmBreaker = bossController.IceBullet;
        collapseAudio = CollapsingRoof.GetComponent<AudioSource>();
    }


    void Update()
    {
        // cinemaPlaying is only set while firstCinema runs, so only the intro can be skipped, and
        // it takes two releases.
        if (Input.GetButtonUp("Fire1") && cinemaPlaying)
        {
            touchCount++;
            if (touchCount >= 2)
            {

                CancelCinema();
                touchCount = 0;
                cinemaPlaying = false;
            }
        }
    }
    
    void CancelCinema()
    {
        // Halts every coroutine started on this component, including firstCinema, Collapse and
        // ShakeCamera, so the settings they would have made later are applied by hand below.
        StopAllCoroutines();
        skipText.SetActive(false);
        Intro.SetActive(false);
        // Music starts here only if the intro had not reached that point yet and the boss is
        // already in attack mode.
        if(!bossMusicOn && bossController.AttackMode)
        {
            MusicController.instance.PlayBossMusic();
            bossMusicOn = true;
        }
        GameUIController.instance.FadeOutIn();
        // The roof drops fast (speed 5) on skip, and only once: Collapse sets roofCollapsed
        // when the roof is down, and one cut short by the skip goes on from where it stopped.
        if (!roofCollapsed)
        {
            StartCoroutine("Collapse", 5.0f);
        }
        camConMain.shakeMagnitude = 0;
        Arm.SetActive(false);
        // The boss jumps straight to its resting pose instead of going through the rotation loop
        // at the end of firstCinema.
        handBoss.transform.position = new Vector3(48.1f, 10.1f, 0);
        fistBlood.Stop();
        handBlood.Play();
        bossController.GetComponent<Animator>().SetBool("Fisting", false);
        handBoss.transform.eulerAngles = new Vector3(handBoss.transform.eulerAngles.x, handBoss.transform.eulerAngles.y, bossController.StartRotation);
        handBoss.transform.localScale = new Vector3(-1, 1, 1);
        bossController.cinematic = false;
        handBoss.GetComponent<Collider2D>().enabled = true;
        // True only when the intro itself is being skipped. The flag is cleared, and the player
        // gets control back 1.5 s later through WaitForPlayerControls.
        if (GameManager.Instance.PlayHandIntro)
        {
            GameManager.Instance.PlayHandIntro = false;
            camConMain.SetTarget(player.transform);
            camConMain.offsetX = 2;
            camConBG.SetTarget(player.transform);
            bossController.Shield.SetActive(true);
            StartCoroutine("ZoomOutZoomIn", true);
            bossController.BossHUD.SetActive(true);
            StartCoroutine("WaitForPlayerControls", 1.5f);
        }
        // Runs on both paths, including the direct call from startCinematic when the intro was
        // already seen.
        bossController.Shield.SetActive(true);
        bossController.BossHUD.SetActive(true);
        bossController.SetBossHealthToUI();
    }

    IEnumerator WaitForPlayerControls(float sec)
    {
        yield return new WaitForSeconds(sec);
        playerController.ToggleStop();
        yield return null;

    }
    
    /// <summary>
    /// Moves the roof down at speed units per second, times Time.timeScale, until roofDrop reaches
    /// 2. roofDrop is a field, so a run stopped by StopAllCoroutines and started again carries on
    /// the same drop. At speed 1 a full drop takes about 2 s, and at the skip speed of 5 about 0.4
    /// s.
    /// </summary>
    IEnumerator Collapse(float speed)
    {
        collapseAudio.Play();
        while (roofDrop < 2)
        {
            CollapsingRoof.transform.Translate(0, -speed * Time.deltaTime * Time.timeScale, 0);
            roofDrop += speed * Time.deltaTime * Time.timeScale;
            yield return null;
        }
        roofCollapsed = true;
        collapseAudio.Stop();
        yield return null;
    }
    
    /// <summary>
    /// Pans both cameras to a shard and freezes the player for 2.5 s. The shard can only be
    /// destroyed once the pan is over, and the second ToggleStop follows the return pan.
    /// </summary>
    IEnumerator LookAtCrystal(GameObject obj)
    {
        camConMain.SetTarget(obj.transform);
        camConMain.offsetX = 0;
        camConBG.SetTarget(obj.transform);
        playerController.ToggleStop();
        yield return new WaitForSeconds(2.5f);
        obj.GetComponent<BloodShard>().CanBeDestroyed = true;

        camConMain.SetTarget(player.transform);
        camConMain.offsetX = 2;
        camConBG.SetTarget(player.transform);
        playerController.ToggleStop();
        yield return null;
    }
    
    /// <summary>
    /// Same kind of pan for a door, with gravity off so the stopped player does not fall and the
    /// boss held in Wait for the 1.5 s.
    /// </summary>
    IEnumerator LookAtDoor(Transform obj)
    {
        camConMain.SetTarget(obj);
        camConBG.SetTarget(obj);
        playerController.ToggleStop();
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        bossController.Wait = true;
        yield return new WaitForSeconds(1.5f);
        camConMain.SetTarget(player.transform);
        camConBG.SetTarget(player.transform);
        playerController.ToggleStop();
        player.GetComponent<Rigidbody2D>().gravityScale = 1;
        bossController.Wait = false;
    }
    
    /// <summary>
    /// Case 1 plays the intro only on the first visit; otherwise CancelCinema jumps straight to the
    /// fight setup. Cases 2 to 4 lower the matching door, with 3 and 4 also showing a shard found
    /// by name. Any other number does nothing.
    /// </summary>
    public void startCinematic(int i)
    {
        switch (i)
        {
            case 1:
                if (GameManager.Instance.PlayHandIntro)
                {
                    StartCoroutine("firstCinema");
                }
                else
                    CancelCinema();
                break;
            case 2:
                if (GameManager.Instance.PlayHandIntro)
                {
                    bossController.audio.PlayOneShot(bossController.crowlSound);
                }
                StartCoroutine("CloseDoor", i);

                
                break;
            case 3:
                
                StartCoroutine("CloseDoor", i);
                StartCoroutine("LookAtCrystal", GameObject.Find("BloodShard"));
                break;
            case 4:
                
                StartCoroutine("CloseDoor", i);
                StartCoroutine("LookAtCrystal", GameObject.Find("BloodShard 1"));
                break;
            default:
                break;
        }
    }
    
    IEnumerator CloseDoor(int door)
    {
        string doorName = string.Empty;

        switch (door)
        {
            case 2:
                doorName = "firstDoor";
                break;
            case 3:
                doorName = "secondDoor";
                break;
            case 4:
                doorName = "thirdDoor";
                break;
            default:
                break;
        }

        float moveLength = 3;
        float currentMove = 0;
        // step comes from one frame's deltaTime and is kept, so the door moves a fixed amount per
        // frame. At 60 fps that is about 0.0167, so the 3-unit drop takes about 180 frames
        // whatever the later frame rate.
        float step = 1.0f * Time.deltaTime;
        GameObject currentDoor = GameObject.Find(doorName);


        while (currentMove < moveLength)
        {
            currentDoor.transform.Translate(0, -step * Time.timeScale, 0);

            currentMove += step * Time.timeScale;
            yield return null;
        }
        yield return null;
    }
    
    /// <summary>
    /// Shakes for 1 s. With useWait it keeps wait set for one more second, so firstCinema starts a
    /// new thump about every 2 s.
    /// </summary>
    IEnumerator ShakeCamera(bool useWait)
    {
        camConMain.shakeMagnitude = 1;
        yield return new WaitForSeconds(1);
        camConMain.shakeMagnitude = 0;
        if (useWait)
        {
            yield return new WaitForSeconds(1);

            wait = false;
        }
    }
    
    /// <summary>
    /// true zooms in toward size 3 and false zooms out toward 3.5, changing the size by 1 per
    /// second. The loop stops on the frame that passes the limit, so the size can end slightly
    /// beyond it.
    /// </summary>
    IEnumerator ZoomOutZoomIn(bool zoomIn)
    {
        if (zoomIn)
        {
            while (camera.GetComponent<Camera>().orthographicSize > 3)
            {
                camera.GetComponent<Camera>().orthographicSize -= Time.deltaTime;
                yield return null;
            }

        }
        else
        {
            while (camera.GetComponent<Camera>().orthographicSize < 3.5f)
            {
                camera.GetComponent<Camera>().orthographicSize += Time.deltaTime;
                yield return null;
            }
        }
    }

    IEnumerator firstCinema()
    {
        cinemaPlaying = true;
        bool dashed = false;
        skipText.SetActive(true);
        playerController.ToggleStop();
        while (shakeCamera != counter)
        {
            if (!wait)
            {
                wait = true;
                counter++;
                StartCoroutine("ShakeCamera", true);
                bossController.audio.PlayOneShot(bossController.thumpSound);
            }

            // On the fourth thump the camera starts zooming out and the loop pauses 2 s, about the
            // time ShakeCamera needs to clear wait for the fifth thump.
            if (counter == shakeCamera - 1)
            {

                StartCoroutine("ZoomOutZoomIn", false);
                yield return new WaitForSeconds(2);
            }
            yield return null;

        }
        // Reset so the charge loop below can count from zero.
        counter = 0;

        // MoveTowards returns the target itself once it is within one step, so this exact
        // comparison does end. The boss charges at 20 units/s, and the player dashes once, guarded
        // by dashed, when the boss comes within 5 units.
        while (BossChargePosition.position != handBoss.transform.position)
        {


            handBoss.transform.position = Vector3.MoveTowards(handBoss.transform.position, BossChargePosition.position, 20 * Time.deltaTime * Time.timeScale);
            if(Vector3.Distance(handBoss.transform.position, player.transform.position) < 5 && !dashed)
            {
                dashed = true;
                playerController.ToggleStop();
                playerController.StartCinematicDash(false, 5);
            }
            yield return null;

        }

        yield return new WaitForSeconds(1);

        playerController.Turn();
        Intro.SetActive(true);
        MusicController.instance.PlayBossMusic();
        bossMusicOn = true;

        yield return new WaitForSeconds(5);

        // Each charge backs off to 2 units right of the charge point at 5 units/s, pauses 1 s,
        // then slams back at 20 units/s.
        Vector3 reversePosition = new Vector3(BossChargePosition.position.x + 2, BossChargePosition.position.y, 0);
        // Ends only when counter equals CounterWhenCaveScatterBossArm exactly. Each pass adds 1,
        // and a value of 0 skips the charges.
        while (CounterWhenCaveScatterBossArm != counter)
        {




            while (reversePosition != handBoss.transform.position)
            {
                handBoss.transform.position = Vector3.MoveTowards(handBoss.transform.position, reversePosition, 5 * Time.deltaTime * Time.timeScale);
                yield return null;
            }
            yield return new WaitForSeconds(1);


            while (BossChargePosition.position != handBoss.transform.position)
            {

                handBoss.transform.position = Vector3.MoveTowards(handBoss.transform.position, BossChargePosition.position, 20 * Time.deltaTime * Time.timeScale);

                // Within 0.5 units of the target, the shake and thump play on every remaining
                // frame of the approach, which at 20 units/s and 60 fps is usually one or two
                // frames.
                if (Vector3.Distance(handBoss.transform.position, BossChargePosition.position) < .5f)
                {
                    StartCoroutine("ShakeCamera", false);
                    bossController.audio.PlayOneShot(bossController.thumpSound);
                }
                yield return null;
            }

            counter++;

        }

        yield return new WaitForSeconds(1);
        camConMain.shakeMagnitude = 1;
        armBreak.audio.Play();
        yield return new WaitForSeconds(2);
        // The rock is spawned at double size and falls under reduced gravity while the camera
        // follows it.
        GameObject rock = (GameObject)Instantiate(ArmBreaker, ArmBreakerPosition.position, Quaternion.identity);
        rock.transform.localScale = new Vector3(2, 2, 1);
        rock.GetComponent<Rigidbody2D>().gravityScale = .8f;
        camConMain.offsetX = -3;
        camConMain.SetTarget(rock.transform);

        while (!breakArm)
        {


            yield return null;
        }

        bossController.audio.PlayOneShot(bossController.armBreakSound);
        bossController.audio.PlayOneShot(bossController.crowlSound2);

        camConMain.offsetX = 2;
        camConMain.SetTarget(player.transform);
        // Tilts the boss to 70 degrees; the rotation loop below brings it back down from this
        // value.
        handBoss.transform.eulerAngles = new Vector3(handBoss.transform.eulerAngles.x, handBoss.transform.eulerAngles.y, 70);
        Arm.transform.localPosition = new Vector3(0.9f, -3.69f, 0);
        Arm.transform.localEulerAngles = new Vector3(Arm.transform.eulerAngles.x, Arm.transform.eulerAngles.y, 24.79f);
        float elapsed = 0;
        // For 1 s the arm slides right at 5 units/s and down at 10 units/s, and then it is hidden.
        while (elapsed < 1)
        {
            Arm.transform.localPosition = new Vector3(Arm.transform.localPosition.x + 5 * Time.deltaTime * Time.timeScale, Arm.transform.localPosition.y - 10 * Time.deltaTime * Time.timeScale, Arm.transform.localPosition.z);
            elapsed += Time.deltaTime;
            yield return null;

        }

        Arm.SetActive(false);
        elapsed = 0;
        // Fixed from this frame's deltaTime, so the boss rises a set amount per frame in the loop
        // below.
        float step = 1.0f * Time.deltaTime;
        // Started at speed 1. If the intro is skipped before roofCollapsed is set, CancelCinema
        // restarts it at speed 5 from the current roofDrop.
        StartCoroutine("Collapse", 1.0f);
        camConMain.shakeMagnitude = 0;
        fistBlood.Play();
        yield return new WaitForSeconds(2);
        bossController.Shield.SetActive(true);
        bossController.BossHUD.SetActive(true);
        // Starting from 70 degrees and turning 12 degrees per second, the z angle reaches 10 after
        // about 5 s.
        while (handBoss.transform.eulerAngles.z > 10 || handBoss.transform.eulerAngles.z < 0)
        {


            handBoss.transform.eulerAngles = new Vector3(handBoss.transform.eulerAngles.x, handBoss.transform.eulerAngles.y, handBoss.transform.eulerAngles.z - 12 * Time.deltaTime);
            handBoss.transform.Translate(0, step * Time.timeScale, 0);
            yield return null;
        }

        fistBlood.Stop();

        yield return new WaitForSeconds(.5f);

        handBlood.Play();
        bossController.GetComponent<Animator>().SetBool("Fisting", false);
        handBoss.transform.eulerAngles = new Vector3(handBoss.transform.eulerAngles.x, handBoss.transform.eulerAngles.y, bossController.StartRotation);
        handBoss.transform.localScale = new Vector3(-1, 1, 1);
        // End state of the intro. CancelCinema sets most of the same values when the intro is
        // skipped, so a change here usually needs to be made there too.
        bossController.AttackMode = true;
        bossController.cinematic = false;
        handBoss.GetComponent<Collider2D>().enabled = true;
        // Cleared so that the boss trigger on a later load calls CancelCinema directly instead of
        // replaying the intro.
        GameManager.Instance.PlayHandIntro = false;
        cinemaPlaying = false;
        skipText.SetActive(false);
        camConMain.SetTarget(player.transform);
        camConMain.offsetX = 2;
        StartCoroutine("ZoomOutZoomIn", true);
        bossController.SetBossHealthToUI();
        playerController.ToggleStop();
        yield return null;


    }
}
