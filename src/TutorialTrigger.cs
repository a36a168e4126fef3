using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public TutorialType tutorial;

    /// <summary>
    /// Check for player interaction then tell Player to show current tutorial
    /// </summary>
    /// <param name="obj"></param>
    private void OnTriggerEnter2D(Collider2D obj)
    {
        // look for player & show tutorial
        if (obj.gameObject.name.Contains("player") && GameManager.Instance.ShouldShowTutorials(tutorial))
        {
            // Fires only for objects whose name contains "player", case-sensitive, and only while
            // the tutorial is not yet marked shown.
            PlayerController.instance.ShowTutorial(tutorial);
            GameManager.Instance.DidShowTutorial(tutorial);
            // Marking the tutorial shown and deactivating the trigger keeps it from firing again,
            // now and in later checks.
            this.gameObject.SetActive(false);
        }
    }
}
