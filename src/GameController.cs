/*
 * UnlockNextStage raises the saved UnlockedLevel to Level + 1 only when that is higher, so it
 * never goes down. For example, Level=3 with UnlockedLevel=2 saves 4. A missing Level reads as 0,
 * and a missing UnlockedLevel as 1.
 */
using UnityEngine;

public class GameController : Singleton<GameController>
{
    public void UnlockNextStage()
    {
        int Next = PlayerPrefs.GetInt("Level") + 1;
        if (Next > PlayerPrefs.GetInt("UnlockedLevel", 1))
        {
            PlayerPrefs.SetInt("UnlockedLevel", Next);
        }
    }
}
