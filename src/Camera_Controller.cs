/*
 * Holds the camera's gameplay-mode flag, which starts true and which ReturnMode sets back to true.
 */
using UnityEngine;

public class Camera_Controller : MonoBehaviour
{
    public bool Gameplay_Mode = true;

    public void ReturnMode()
    {
        Gameplay_Mode = true;
    }
}
