/*
 * Holds a single flag for the lock pin, False_Lock, which is false until it is set.
 */
using UnityEngine;

public class Moving_Pin : MonoBehaviour
{
    public bool False_Lock;
}
