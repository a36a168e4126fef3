/*
 * When a collider whose name contains "BossRock" enters the trigger, this silences its own audio,
 * plays each child's particles and sets BreakArm on the parent CinemaController.
 */
using UnityEngine;

public class ArmBreak : MonoBehaviour {
    public AudioSource audio;
    void Awake()
    {
        audio = GetComponent<AudioSource>();
    }
    void OnTriggerEnter2D(Collider2D obj) {
        
        if (obj.gameObject.name.Contains("BossRock")) {
            audio.Stop();
            foreach (Transform child in gameObject.transform) {
                child.GetComponent<ParticleSystem>().Play();
            }
            gameObject.GetComponentInParent<CinemaController>().BreakArm = true;
        }
      }
}
