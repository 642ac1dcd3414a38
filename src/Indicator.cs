/*
 * On Start, lists the active objects tagged Enemy at that moment; enemies spawned later are not
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

public class Indicator : MonoBehaviour
{
    public List<GameObject> Enemies;

    void Start()
    {
        Enemies = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
    }
}
