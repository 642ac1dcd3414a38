/*
 * Base script whose State enum names the four enemy weapon kinds; Enemy_Behaviour inherits it.
 */
using UnityEngine;

public class EnemyCommonBehaviour : MonoBehaviour
{
    public enum State
    {
        Unarmed,
        Knife_Or_Rod,
        Pistol,
        Rifle,
    }
}
