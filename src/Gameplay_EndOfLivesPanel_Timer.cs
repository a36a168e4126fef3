/*
 * Shows the life timer's remaining time in this Text as ": M:SS", refreshed every frame. The timer
 * is found by object name each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gameplay_EndOfLivesPanel_Timer : MonoBehaviour
{
    private LifeTimer lifeTimer;
    private Text text;
    
    void OnEnable()
    {        
        lifeTimer = GameObject.Find("LifeTimer").GetComponent<LifeTimer>();
        text = GetComponent<Text>();        
    }

    void Update()
    {
        string seconds;

        // Single-digit seconds get a leading zero: 4 minutes 7 seconds shows ": 4:07". Minutes are
        // never padded.
        if (lifeTimer.Seconds < 10)
        {
            seconds = "0" + lifeTimer.Seconds;
        }
        else
        {
            seconds =  lifeTimer.Seconds.ToString();
        }

        text.text = ": " + lifeTimer.Minutes + ":" + seconds;
  
    }
}
