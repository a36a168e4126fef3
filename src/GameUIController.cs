using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary> Singleton manager for the in-game UI. </summary>
public class GameUIController : MonoBehaviour {
  public static GameUIController instance;                       // Singleton instance of the UI controller.

  public RectTransform fade;                                     // Rect transform of the fade to black UI.

  public ParticleSystem[] shields;                               // Shield system GFX objects.
  public RectTransform[] healthBars;                             // Health bar UI.
  public Image dashGauge;                                        // Image of dash gauge UI to be filled with sprites.
  public ParticleSystem dashParticles;                           // Particles that play when the dash gauge is full.
  public bool shieldsOn = false;

  public Sprite[] soulSprites;                                   // Public accessors to the sprites of the soul counter.
  public Image soulCounterImage;                                 // Actual soul counter image.
  public ParticleSystem soulCounterParticles;                    // Particles that play when the soul counter is full.
  public Text soulCounterText;                                   // Number text below the soul counter.
  public Text maxSoulsText;                                      // Max number of soul below the soul counter.
  private float collectedSoulsPercent;                           // How much each tick of the soul counter is worth based on how many souls there are.

  public RectTransform pauseMenu;                                // Rect transform of the pause menu UI.
  public RectTransform victoryScreen;                            // Rect transform of the victory screen UI.
  public LevelEnd levelEnd;                                      // LevelEnd object passed in since it holds the values UI items.
  public RectTransform deathScreen;                              // Rect transform of the player death screen UI.

  public RectTransform bgOverlay;                                // Rect transform of the background dim effect for stopping gameplay.

  public RectTransform gameOverPanel;                            // Rect transform of the game over panel UI.
  public GameObject lifeTimer, Preview, HUD, FrameHUD,
                     getMoreLivesText,getMoreLivesEffect;
  private AudioSource audio;

  public bool paused = false;                                    // Whether the game is paused. Used by the player to stop updating.
  private bool doneOrDead = false;                               // Whether the game is finished or the player has died. Used to allow for restart in the pause menu.

  #region Run-Time Methods

  /// <summary> Assign the singleton value. </summary>
  void Awake() {
    // The audio source is fetched before the duplicate check, so Start and Resume on a surviving
    // instance always have it.
    audio = GetComponent<AudioSource>();
    // A second controller destroys itself and keeps the first as the singleton.
    if (instance != null) Destroy(gameObject);
    else instance = this;
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

  /// <summary> Set the pause menu to hidden on level start. </summary>
  void Start() {
    Resume();
    if (GameManager.Instance.CheckAdsCounter()) {
      GameManager.Instance.ShowAds = true;
      GameManager.Instance.ShowInterstitial();
    }
  }

  void OnApplicationPause(bool pauseStatus)
  {
    // Any application pause, including returning to the foreground, shows the pause menu and stops
    // time.
    Pause ();
  }

  /// <summary> Listen for and respond to pause button input. </summary>
  void Update() {
    // Escape does nothing while ads or the shop are showing; after victory or death it leaves for
    // the map instead of toggling pause.
    if (!GameManager.Instance.ShowAds && Input.GetKeyDown(KeyCode.Escape) && !GameManager.Instance.Shop) {
      if (doneOrDead)
        LoadMapScreen ();
      else if (paused)
        Resume();
      else if (!paused)
        Pause();
    }
  }
    public void LoadMapScreen(){
      GotoMenu();
    }
  #endregion

  #region HUD Control

  /// <summary> Set the number of health bars displayed. Shows less when lower. </summary>
  public void SetHP(int hp) {
    // Three or more hp puts all health bars in place; anything above three is shown as
    // shields, so 5 hp lights the first two shields.
    if (hp >= 3) {
      foreach(ParticleSystem shield in shields) {
       shield.gameObject.SetActive(false);
      }
      foreach(RectTransform bar in healthBars) {
        bar.gameObject.SetActive(true);
      }
    }
    if (hp > 3) {
      foreach(ParticleSystem shield in shields) {
        shield.gameObject.SetActive(false);
      }
      hp = hp - 3;
      for(int i = 0; i < hp; i++) {
        shields[i].gameObject.SetActive(true);
      }
    }else if (hp < healthBars.Length) {
      foreach(RectTransform bar in healthBars) {
        bar.gameObject.SetActive(false);
      }

      for (int i = 0; i < hp; i++) {
        healthBars[i].gameObject.SetActive(true);
      }
    }
  }

  /// <summary> Set the soul fill based on what % the souls are of the needed amount. </summary>
  public void SetSouls(int souls) {
    soulCounterText.text = souls.ToString();
    // Each soul is worth 1/max, so with 9 souls 3 collected gives 0.33 and shows the second
    // sprite.
    float percent = souls * collectedSoulsPercent;
    // Below a third the sprite set by SetMaxSouls stays; at full only the particles play and the
    // sprite is left as it was.
    if (percent >= .33f && percent < .66f) soulCounterImage.sprite = soulSprites[1];
    else if (percent >= .66f && percent < 1f) soulCounterImage.sprite = soulSprites[2];
    else if (percent >= 1f) soulCounterParticles.Play();
  }

  /// <summary> Set the visual score measurements based on how many souls there are in the level. </summary>
  public void SetMaxSouls(int souls) {
    // Must run before SetSouls, or every percent is zero; a max of zero makes this infinity, so
    // one soul reads as full.
    collectedSoulsPercent = 1f/souls;
    soulCounterImage.sprite = soulSprites[0];
    maxSoulsText.text = "/" + souls.ToString();
  }

  /// <summary>
  /// Percent is used directly as the fill, from 0 to 1; the particles play on every call made at or
  /// above full.
  /// </summary>
  public void UpdateDashGauge(float percent) {
    dashGauge.fillAmount = percent;
    if (percent >= 1f) dashParticles.Play();
  }

  #endregion

  #region Menu Control

  /// <summary> Activate the victory screen and set positions of elements in the UI. </summary>
  public void ShowVictoryScreen(int souls, int currency) {
    // Marks the level as finished so Escape and the pause menu act as end-of-level.
    doneOrDead = true;
    bgOverlay.gameObject.SetActive(true);
    victoryScreen.gameObject.SetActive(true);
    levelEnd.setLevelStats(souls, currency);

    int worldValue = GameManager.Instance.CurrentLevel.World;
    int levelValue = GameManager.Instance.CurrentLevel.Level;
    GameManager.Instance.LevelCleared(worldValue, levelValue,  souls, 0, 0);

    // The last level has no next level, so nothing is unlocked and no interstitial is cached.
    if (GameManager.Instance.NextLevel != null) {
      GameManager.Instance.UnlockLevel(GameManager.Instance.NextLevel.World, GameManager.Instance.NextLevel.Level);
      if(!GameManager.Instance.AdsRemoved)
      GameManager.Instance.CacheInterstitial();
    }
  }
  public void showAndHideDeathScreenObj(){
    if (GameManager.Instance.GetLives () <= 0) {
      getMoreLivesEffect.SetActive (true);
      getMoreLivesText.SetActive (true);
    }else {
      getMoreLivesEffect.SetActive (false);
      getMoreLivesText.SetActive (false);
    }
    // The timer is only hidden here, never shown again by this method.
    if (GameManager.Instance.GetLives () >= GameManager.Instance.MaxLivesWithTime || GameManager.Instance.UnlimitedLives) {
      lifeTimer.SetActive (false);
    }
    // Re-checks the lives every second while the end screen is up, so the prompts follow lives
    // restored over time.
    if (doneOrDead) {
      Invoke ("showAndHideDeathScreenObj", 1);
    }
  }

  /// <summary> Activate the death screen and set needed elements in the UI. </summary>
  public void ShowDeathScreen() {
    doneOrDead = true;
    bgOverlay.gameObject.SetActive(true);
    deathScreen.gameObject.SetActive(true);
    gameOverPanel.gameObject.SetActive(true);
    showAndHideDeathScreenObj ();
    if(!GameManager.Instance.AdsRemoved)
    GameManager.Instance.CacheInterstitial();
  }

  public void Retry() {
    audio.PlayOneShot (audio.clip);
    // With no lives left Retry only plays the click sound.
    if (GameManager.Instance.GetLives() > 0) {
      StartCoroutine("RetrySeq");
    }
  }

  public void GotoMenu() {
    audio.PlayOneShot (audio.clip);
    StartCoroutine("LoadMapSeq");
  }

  /// <summary> Pause the game. </summary>
  public void Pause() {
    // A timeout of ten seconds lets the screen sleep while paused.
    Screen.sleepTimeout = 10;
    ShowPauseMenu();
    paused = true;
    // A time scale of zero stops gameplay, so fades and waits here must use real time.
    Time.timeScale = 0;
  }

  /// <summary> Resume the game. </summary>
  public void Resume() {
    // Also runs from Start, so the click sound plays on level load.
    audio.PlayOneShot (audio.clip);
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    HidePauseMenu();
    paused = false;
    Time.timeScale = 1;
  }

  /// <summary> Sets the pause menu to active. </summary>
  void ShowPauseMenu() {
    // The pause overlay is kept off once the end or death screen is up.
    if (!doneOrDead) {
      bgOverlay.gameObject.SetActive(true);
      pauseMenu.gameObject.SetActive(true);
    }
  }

  /// <summary> Sets the pause menu to hidden. </summary>
  void HidePauseMenu() {
    bgOverlay.gameObject.SetActive(false);
    pauseMenu.gameObject.SetActive(false);
  }
  #endregion

  #region Animations

  /// <summary> Fade the screen to black and end the level. </summary>
  public void FadeOut() {
    StartCoroutine(AnimationUtils.FadeToBlack(.5f, fade, this));
  }

  /// <summary> Fade the screen out then back in for cinematics. </summary> 
  public void FadeOutIn() {
    StartCoroutine(AnimationUtils.FadeOutIn(1f, fade, this));
  }

  private IEnumerator RetrySeq() {
    GameManager.Instance.CacheInterstitial();
    StartCoroutine(AnimationUtils.FadeToBlack(.5f, fade, this));
    // Waits in real time so the load still happens while time scale is zero.
    yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(.5f));
    Application.LoadLevel ("LoadingScreen");
  }

  /// <summary> Wait for the fade to black, then load the map screen. </summary>
  private IEnumerator LoadMapSeq() {
    StartCoroutine(AnimationUtils.FadeToBlack(.5f, fade, this));
    yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(.5f));
    Application.LoadLevel("MainMenu");
  }

  public void BuyAndUseShield(GameObject obj){
    if (GameManager.Instance.GetCurrency() >= 10000) {
      GameManager.Instance.BuyItem (GameManager.Instance.GetGameItems (2));
      GameManager.Instance.ReduceShieldCount ();
      GameManager.Instance.ShieldOn = true;
      // The button object is hidden only after a purchase.
      obj.SetActive (false);
    }
  }
  #endregion
}
