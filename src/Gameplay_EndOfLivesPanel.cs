using UnityEngine;

public class Gameplay_EndOfLivesPanel : MonoBehaviour
{
    /// <summary>
    /// The reward video is cached when the panel starts, before the player can ask for it.
    /// </summary>
    void Start()
    {
        // cache video
        GameManager.Instance.CacheRewardVideo();
    }

    // show the reward video
    public void ShowRewardVideo()
    {
        // Item is set before the video is shown, so the reward is already in place when the video
        // runs.
        GameManager.Instance.Item = GameManager.Instance.GetCurrencyRewards(0);
        GameManager.Instance.ShowRewardVideo();
    }

    // treats be level select screen and 0 lives like going to main menu
    public void GoToBegin()
    {
        // With lives left the current scene reloads; with none, scene index 0 loads.
        if(GameManager.Instance.GetLives() > 0)
        {
            Application.LoadLevel(Application.loadedLevel);            
        }
        else
        {
            Application.LoadLevel(0);
        }
    }
}
