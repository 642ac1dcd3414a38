/*
 * Awake stores the latest instance in a static field, next to the chosen mission number.
 */
using UnityEngine;

public class MissionSelectionUI : MonoBehaviour
{
    public static MissionSelectionUI instance;
    public int Mission_No;

    void Awake()
    {
        instance = this;
    }
}
