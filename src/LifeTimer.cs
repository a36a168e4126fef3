/*
 * Counts down in unscaled time toward the next free life and persists across scenes as a single
 * instance. Each time the countdown runs out, GameManager gains one life. Time spent away from the
 * app is folded back in when focus returns, and the elapsed count is saved on quit.
 */
using UnityEngine;
using System;

public class LifeTimer : MonoBehaviour {
    private int timeLimit;
	private float timeCount;

	private float minutes;
	private float seconds;

    private System.DateTime beginTime;

	private static LifeTimer _instance;
	
    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

		if(!GameManager.Instance.GameDate.Equals("null")){
			beginTime = DateTime.Parse(GameManager.Instance.GameDate);
		} else {
			beginTime = DateTime.UtcNow;
        }

        if (PlayerPrefs.HasKey("gameTimer")){
            timeCount = PlayerPrefs.GetFloat("gameTimer");
        } 
        // GetTimeLimit is multiplied by 60, so it is taken as minutes and timeLimit holds seconds.
        timeLimit = 60 * GameManager.Instance.GetTimeLimit();
    }
	
	// Update is called once per frame
	void Update () {
		timeCount += Time.unscaledDeltaTime;

		float countdown = timeLimit - timeCount;

		minutes = Mathf.Floor(countdown / 60);
		seconds = Mathf.Floor(countdown % 60);

		// Fires once the countdown is under one second: 0.5, for example, floors to 0 minutes and
		// 0 seconds.
		if(minutes <= 0 && seconds <= 0) {
			GameManager.Instance.AddLives(1);
            timeCount = 0;
        }
	}
    
    void OnApplicationQuit()
    {
        PlayerPrefs.SetFloat("gameTimer", timeCount);
        PlayerPrefs.Save();
    }

    void OnApplicationFocus(bool pauseStatus) {
		ApplicationPaused(pauseStatus);
    }

	void ApplicationPaused(bool status){
		if(!status){
			beginTime = System.DateTime.UtcNow;
		} else {
			GameManager.Instance.CheckTimeToAddLives();
			bool overLimit = true;
			System.DateTime afterTime = System.DateTime.UtcNow;
			float limitTime = timeLimit;
			long elapsedTicks = afterTime.Ticks - beginTime.Ticks;
			TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);
			double totalElapsed = elapsedSpan.TotalSeconds;
			// This is the time away plus the count from before leaving; whole limits are then
			// removed. With a limit of 600, a count of 100 and 1250 s away, the total goes 1350,
			// 750, 150, so timeCount becomes 150.
			totalElapsed = totalElapsed + timeCount;

			do{
				if(totalElapsed < limitTime){
					timeCount = Mathf.Abs((float) totalElapsed);
					overLimit = false;
				} else {
					totalElapsed = totalElapsed - limitTime;
				}
			}
			while (overLimit);
		}
	}
	
	public float Minutes {
		get { return this.minutes; }
	}
		
	public float Seconds {
		get { return this.seconds; }
	}
}
