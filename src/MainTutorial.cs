/*
 * Active_Panel3 shows the third of Panels, so Panels must hold at least three entries.
 */
using UnityEngine;

public class MainTutorial : MonoBehaviour
{
    public GameObject[] Panels;

    public void Active_Panel3()
    {
        Panels[2].SetActive(true);
    }
}
