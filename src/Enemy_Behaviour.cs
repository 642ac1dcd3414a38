/*
 * On Start, an enemy turns its EnemyType into the name of its attack in Enemy_Attack. Alert sets
 * Alert_Chk for good, since nothing here clears it, and Program's Describe reports that as
 * "(alert)".
 */
using UnityEngine;

public class Enemy_Behaviour : EnemyCommonBehaviour
{
    public enum Enemy_StartState
    {
        Idle,
        Walk2D,
    }
    public State EnemyType;
    public Enemy_StartState StartState;
    public GameObject[] Enemy_Destinations;
    public GameObject Enemy_E;
    public bool First_Enemy, Alert_Chk;
    public string Enemy_Attack;

    void Start()
    {
        // A value outside the four cases leaves Enemy_Attack unchanged, which is null unless it
        // was set beforehand.
        switch (EnemyType)
        {
            case State.Unarmed:
                Enemy_Attack = "Punch";
                break;
            case State.Knife_Or_Rod:
                Enemy_Attack = "BatAttack";
                break;
            case State.Pistol:
                Enemy_Attack = "PistolFire";
                break;
            case State.Rifle:
                Enemy_Attack = "RifleFire";
                break;
        }
    }

    public void Alert()
    {
        Alert_Chk = true;
    }
}
