/*
 * Reads the music and sound settings from PlayerPrefs; each counts as on when unsaved, and off for
 * any saved value other than 1.
 */
using UnityEngine;

public class Constants
{
    public static bool isMusicOn()
    {
        return PlayerPrefs.GetInt("Music", 1) == 1;
    }

    public static bool isSoundOn()
    {
        return PlayerPrefs.GetInt("Sound", 1) == 1;
    }
}
