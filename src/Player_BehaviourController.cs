/*
 * Going idle, or releasing the button, clears Walk_Chk on the Game_Controller. Return_Back_toLife
 * resets Health to 100 and passes that value to Count_Health.
 */
using UnityEngine;

public class Player_BehaviourController : MonoBehaviour
{
    public float Health = 100;

    public void Player_Idle()
    {
        Game_Controller.Instance.Walk_Chk = false;
    }

    public void PlayerBehaviour_OnBtnReleased()
    {
        Player_Idle();
    }

    public void Return_Back_toLife()
    {
        Health = 100;
        Game_Controller.Instance.Count_Health(Health);
    }
}
