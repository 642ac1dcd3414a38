/*
 * Awake keeps the latest instance in a static field; PlayInGameMusic plays the AudioSource on the
 * same object, which must have one.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController instance;

    void Awake()
    {
        instance = this;
    }

    public void PlayInGameMusic()
    {
        GetComponent<AudioSource>().Play();
    }
}
