using UnityEngine;
using UnityEngine.UI;

public class Gameplay_EndOfLivesPanel_Timer : MonoBehaviour
{
    private LifeTimer obj;
    private Text text;
    
    void OnEnable()
    {        
        obj = GameObject.Find("LifeTimer").GetComponent<LifeTimer>();
        text = GetComponent<Text>();        
    }

    void Update()
    {
        string seconds;

        if (obj.Seconds < 10)
        {
            seconds = "0" + obj.Seconds;
        }
        else
        {
            seconds =  obj.Seconds.ToString();
        }

        text.text = ": " + obj.Minutes + ":" + seconds;
  
    }
}
