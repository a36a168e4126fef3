/*
 * Plays the clip of the AudioSource on this object or a parent, once.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    private AudioSource audio;

    void Awake()
    {
        audio = GetComponentInParent<AudioSource>();
    }

    public void PlaySound()
    {
        audio.PlayOneShot(audio.clip);
    }
}
