/*
 * Starts the CinemaController cinematic numbered TriggerNumber once, when the player enters this
 * trigger, and then destroys itself. A boss trigger fires immediately in Start if the intro was
 * already seen.
 */
using UnityEngine;

public class CinemaTrigger : MonoBehaviour {
    public int TriggerNumber;
    CinemaController cinemaController;
    /// <summary>
    /// Blocks a second call in the same frame, since Destroy only removes the object at the end of
    /// the frame.
    /// </summary>
    bool triggered;

    void Start()
    {
        cinemaController = gameObject.GetComponentInParent<CinemaController>();
        if (gameObject.name.Contains("bossTrigger") && !GameManager.Instance.PlayHandIntro)
        {
            triggered = true;
            cinemaController.startCinematic(TriggerNumber);
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.name.Contains("player") && !triggered)
        {

            // A player who enters a boss trigger from its right side is made to dash and is
            // stopped.
            if (obj.gameObject.transform.position.x > transform.position.x && gameObject.name.Contains("bossTrigger"))
            {
                obj.GetComponent<PlayerController>().StartCinematicDash(false, 2);
                obj.GetComponent<PlayerController>().ToggleStop();
            }
            triggered = true;
            cinemaController.startCinematic(TriggerNumber);
            Destroy(gameObject);
        }
    }
}
