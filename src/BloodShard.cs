/*
 * Runs the boss intro around a breakable shard. Start caches the cameras, player and boss, and
 * collects the Animators of children named BloodShard. A player bullet hitting while
 * CanBeDestroyed costs the boss 100 health, points both cameras at the shard, freezes the player
 * and starts BossToBloodShard, which grows the boss out of the explosion. DestroyShard arms a
 * skip: two Fire1 releases then run StopCinema, which halts that coroutine and places the boss at
 * once. Both paths end by starting StopCinemaAndWait, and they share destroyCinema and
 * bossMusicPlaying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodShard : MonoBehaviour {
  
    private CameraController camConMain; 
    public GameObject EndParticles;
    public GameObject Explosion;
    public GameObject HandBoss;
    public GameObject Glow;
    private CameraController camConBG;
    private PlayerController playerController;
    private HandBoss2 bossController;
  
    /// <summary>
    /// Filled once in Start; StartDestroy sets Break on every entry.
    /// </summary>
    private List<Animator> shards = new List<Animator>();
    /// <summary>
    /// True from DestroyShard until the skip runs or the intro disarms it; Update counts presses
    /// only while it is set.
    /// </summary>
    private bool destroyCinema = false;
    private int touchCount = 0;
    public GameObject skipText;
    private AudioSource audio;
    public AudioClip explosion1;
    public AudioClip explosion2;
    /// <summary>
    /// Bullets break the shard only while this is true.
    /// </summary>
    public bool CanBeDestroyed = false;
    /// <summary>
    /// Set once BossToBloodShard has queued the boss music, so StopCinema doesn't fade and queue it
    /// a second time.
    /// </summary>
    private bool bossMusicPlaying = false;
  // Update is called once per frame
  void Update() {
        // With touchCount at 0, the first release makes it 1 and the second makes it 2, which
        // calls StopCinema.
        if (destroyCinema && Input.GetButtonUp("Fire1")) {
          touchCount++;
          if (touchCount >= 2){
            StopCinema ();
            destroyCinema = false;
          }
        }
    }

    void Start() {
        camConBG = GameObject.Find("BackgroundCamera").GetComponent<CameraController>();
        camConMain = GameObject.Find("MainCamera").GetComponent<CameraController>();
        playerController = GameObject.Find("player").GetComponent<PlayerController>();
        bossController = GameObject.Find("HandBoss").GetComponent<HandBoss2>();
        audio = gameObject.GetComponent<AudioSource>();
        audio.Play();
        // Grab all the animators on the bloodshards that will break on intro to boss fight.
        foreach (Transform t in transform) {
            if(t.transform.name.Contains("BloodShard")) shards.Add(t.GetComponent<Animator>());
        }
    }

    /// <summary>
    /// Shows the end particles, hides the given shard object, plays both effects and arms the skip
    /// with its prompt.
    /// </summary>
    public void DestroyShard(GameObject obj) {
        EndParticles.SetActive(true);
        obj.SetActive(false);
        Explosion.GetComponent<ParticleSystem>().Play();
        EndParticles.GetComponent<ParticleSystem>().Play();
        destroyCinema = true;
        skipText.SetActive(true);
    }

   private void StopCinema (){
       audio.Stop ();
       if (!bossMusicPlaying) {
           MusicController.instance.FadeMusic (1.5f);
           // The delay matches the value passed to FadeMusic, so the boss music starts once the
           // fade has run.
           Invoke ("PlayBossMusic", 1.5f);
       }
       destroyCinema = false;
        skipText.SetActive(false);
       // The intro was started by name, which lets it be stopped by name here, so it can no longer
       // grow, hide or place the boss after the skip.
       StopCoroutine("BossToBloodShard");
       GameUIController.instance.FadeOutIn();
       // The boss appears at the explosion, the same spot the full intro uses.
       HandBoss.transform.position = Explosion.transform.position;
       StartCoroutine("StopCinemaAndWait", 1f);
        camConMain.SetTarget(playerController.transform);
        camConBG.SetTarget(playerController.transform);
        camConMain.offsetX = 2;
       EndParticles.gameObject.SetActive (false);
       Glow.SetActive(false);
   }

   /// <summary>
   /// Used by both endings: after sec seconds the second ToggleStop undoes the one in
   /// OnTriggerEnter2D, and the boss is shown at full size, mirrored on x, with its controller
   /// reset.
   /// </summary>
   private IEnumerator StopCinemaAndWait(float sec) {
     yield return new WaitForSeconds(sec);
     playerController.ToggleStop();
     HandBoss.SetActive(true);
     HandBoss.transform.localScale = new Vector3(-1, 1, 1);
     bossController.Reset();
     yield return null;
  }

  private void StartDestroy() {
    foreach (Animator a in shards) {
      a.SetBool("Break", true);
    }
    StartCoroutine("BossToBloodShard");
  }

  private IEnumerator BossToBloodShard() {
     audio.PlayOneShot(explosion2);
      // Start speed drops by one unit per second of scaled time, so a start speed of 3 stops after
      // about three seconds at timeScale 1.
      do {
        EndParticles.GetComponent<ParticleSystem>().startSpeed -= Time.deltaTime*Time.timeScale;
        yield return null;
      } while (EndParticles.GetComponent<ParticleSystem>().startSpeed > 0);
      EndParticles.GetComponent<ParticleSystem>().startSize = 0.1f;
      yield return new WaitForSeconds(1);
     MusicController.instance.FadeMusic (1.5f);
     Invoke ("PlayBossMusic", 1.5f);
     bossMusicPlaying = true;
      HandBoss.transform.position = Explosion.transform.position;
      HandBoss.SetActive(true);
      // Starts at a tenth of full size, mirrored on x like the final pose.
      HandBoss.transform.localScale = new Vector3(-0.1f, 0.1f, 0.1f);
      float scale = 0;
      Explosion.GetComponent<ParticleSystem>().Play();
      EndParticles.GetComponentInChildren<ParticleSystem>().Stop();
      // Grows one unit per second of scaled time, so at timeScale 1 it reaches full size in about
      // a second.
      do {
        scale += Time.deltaTime*Time.timeScale;
        HandBoss.transform.localScale = new Vector3(-scale, scale, scale);
        yield return null;
      }while (scale < 1);
     skipText.SetActive(false);
     // Disarming the skip before StopCinemaAndWait starts stops Update from counting presses
     // toward StopCinema.
     destroyCinema = false;
     camConMain.SetTarget(playerController.transform);
     camConMain.offsetX = 2;
     camConBG.SetTarget(playerController.transform);
     // Hidden here; StopCinemaAndWait shows it again a second later at full size.
     HandBoss.SetActive(false);
     StartCoroutine("StopCinemaAndWait", 1f);
      yield return new WaitForSeconds (1);
      
      EndParticles.GetComponent<ParticleSystem>().Stop();
      Glow.SetActive(false);
      skipText.SetActive(false);
      destroyCinema = false;
      yield return new WaitForSeconds (1.5f);
      // The shard removes itself about two and a half seconds after the boss finishes growing.
      Object.Destroy(gameObject);
  }

  private void PlayBossMusic() {
    MusicController.instance.PlayBossMusic();
    MusicController.instance.SetVolume(1);
  }

  void OnTriggerEnter2D(Collider2D obj) {

        if (obj.gameObject.name.Contains("PlayerBullet")&& CanBeDestroyed) {
            audio.Stop();
            // With the collider off, further bullets can't repeat the damage or restart the intro.
            transform.GetComponent<Collider2D>().enabled = false;
            
            bossController.Health -= 100;
            bossController.SetBossHealthToUI();

            // Both cameras center on the shard with offsetX 0; both endings return them to the
            // player with offsetX 2.
            camConMain.SetTarget(transform);
            camConMain.offsetX = 0;
            camConBG.SetTarget(transform);
            playerController.ToggleStop();
            StartDestroy();
            audio.PlayOneShot(explosion1);
    }
  }
}
