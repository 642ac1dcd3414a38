/*
 * Runs one level from its start to its win or fail screen. Start turns the saved level number into
 * an index into Levels, places the player, spawns and sets up one enemy per spawn point, and opens
 * the first lock. Update counts down the level timer and, while a "Lock" object is active, the
 * lock timer; below 20 seconds it raises the alarm, and at zero it calls Level_GameOver.
 * Call_LockPoint and Call_LockAgain share LockCount to step through up to three locks.
 * Level_Complete needs GameComplete_Chk; it is reached after the last lock or the last kill. End
 * screens set Time.timeScale to 0, and the menu buttons set it back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Game_Controller : MonoBehaviour
{
    /// <summary>
    /// Start assigns this only while it is still null, so the first controller to start keeps it.
    /// </summary>
    public static Game_Controller Instance;
    /// <summary>
    /// Zero-based index into Levels, worked out in Start from the saved "Level" value.
    /// </summary>
    public int LevelNo;
    [HideInInspector]
    public GameObject Player;
    /// <summary>
    /// Per-level setup; Start reads only the entry at LevelNo, so the array must reach the highest
    /// index a saved level can give.
    /// </summary>
    public Level_Design[] Levels;
    public GameObject[] Drop_Objs;
    public GameObject[] P_Cruiser;

    public GameObject[] ContinueBtns;
    public GameObject[] Passcode_imgs;

    public GameObject[] Stealth_TImages;
    public Text[] GameUI_Texts;
    public Text[] Passcode_Texts;
    public Text Acc, T, GO_Msg, T_E, Cash_Txt, Msg_Txt, Lock_Txt;
    /// <summary>
    /// TotalTime counts the level down from Level_Design.Timer, and LockTime counts the lock down
    /// from Door_LockPick_Time; both are in seconds and fall by Time.deltaTime each frame.
    /// </summary>
    private float TotalTime, LockTime;
    /// <summary>
    /// Makes the time-out game over fire once; Continue clears it.
    /// </summary>
    private bool Time_Chk;
    public bool Alarm_Chk, Lock_Chk, GO_Chk, FoundCode_Chk, Enemies_Killed, Walk_Chk;
    public GameObject Enemy, Lvl_Completed, Lvl_Failed, Lvl_Paused, Gameplay_Panel, Cam, Pk_Msg, Medkit, indicat, WC_Btn, Cash_Msg, Lock_Scene_Changer, Tutorial_Panel, TipText;
    public GameObject Fade_C, GC_Anim, Mission_Des, Cam_HackMsg, PC_Msg;
    /// <summary>
    /// EnemyKilled is compared against the spawn count in Enemy_Count to spot the final kill.
    /// </summary>
    private int EnemyKilled, Code;
    public GameObject[] All_Enemies, GCA_Part, GO_Img;
    public Image Xp_Img;
    /// <summary>
    /// LockCount rises by one on every Call_LockPoint, and Call_LockAgain reads it to pick the next
    /// lock.
    /// </summary>
    public int PassCode, LockCount;
    public GameObject Gameplay, Animations, F_Lock, C_Lock, Fader;
    public GameObject Continue_Panel, JoyPad, Locator, Stealth_Btn, Gadget, glasses;
    public AudioClip GamePlayMusic, Alarm;
    public Texture[] EnemyFace;
    private int Face_No;
    public int Menu_Num;
    private bool Level_completeCheck;
    /// <summary>
    /// Counts closes of the continue panel so Close_ContinuePanel can choose which ad call to make.
    /// </summary>
    private int ContinuePanel_CloseCount;
    /// <summary>
    /// One level's layout and rules, filled in the Inspector because the class is serializable.
    /// </summary>
    [System.Serializable]
    public class Level_Design
    {
        /// <summary>
        /// Puzzle kinds a lock slot can hold; None in Sec_Lock or Third_Lock ends the chain at that
        /// step.
        /// </summary>
        public enum Lock_Term
        {
            None,
            Laptop,
            Passcode,
            LockPickUp,
        }
        public string Level_name;
        /// <summary>
        /// The first E_NotAlert spawned enemies get First_Enemy set in Start.
        /// </summary>
        public int E_NotAlert;
        public GameObject Tip, Prisoners;
        public GameObject[] PlayerInJail_Pos, DoorstoBeOpened;
        public GameObject PlayerStartPosition, LockPickUp_Door, Passcode_Door, Laptop_Access, Door_forPickuP, Doorfor_Pass;
        public Lock_Term First_Lock, Sec_Lock, Third_Lock;
        public GameObject[] EnemyPostions, ExtraObjs, Btns_ToTurnOff;
        /// <summary>
        /// Matched to EnemyPostions by index, so it needs at least as many entries.
        /// </summary>
        public Enemy_Move_Points[] E_Pos;
        public int  Passcode_Provider;
        /// <summary>
        /// Timer is the level's countdown in seconds, and Door_LockPick_Time is the lock's
        /// countdown.
        /// </summary>
        public float Timer, Door_LockPick_Time;
        /// <summary>
        /// Level_Complete does nothing while this is false; Call_LockAgain sets it once no lock is
        /// left.
        /// </summary>
        public bool GameComplete_Chk = true;
    }

    /// <summary>
    /// Patrol and weapon setup for the enemy at the same index in EnemyPostions.
    /// </summary>
    [System.Serializable]
    public class Enemy_Move_Points
    {
        public GameObject[] Move_Pos;
        public bool Walk;
        /// <summary>
        /// Start compares this as text with "Unarmed", "Knife", "Pistol" and "Rifle"; any other
        /// value leaves the prefab's EnemyType unchanged.
        /// </summary>
        public string AttackType;
        public enum AT
        {
            Unarmed,
            Knife,
            Pistol,
            Rifle,
        }
    }

    /// <summary>
    /// Builds the level from Levels[LevelNo]. It runs in Unity's Start, so other objects' Awake
    /// setup has already run.
    /// </summary>
    void Start()
    {
        if (Instance == null)
            Instance = this;

        Player = GameObject.Find("Player");

        // Mission 2 shifts the index by 20. For example, a saved Level of 3 gives LevelNo 22 in
        // mission 2 and 2 otherwise.
        if (MissionSelectionUI.instance && MissionSelectionUI.instance.Mission_No == 2)
        {
            LevelNo = PlayerPrefs.GetInt("Level") - 1 + 20;
        }
        else
        {
            LevelNo = PlayerPrefs.GetInt("Level") - 1;
        }
        // Indexes from 16 upward get denser fog and a skybox camera background.
        if (LevelNo > 15)
        {
            RenderSettings.fogDensity = 0.02f;
            Cam.GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;
        }

        // The HUD shows the level one-based, so LevelNo 0 is shown as "1".
        GameUI_Texts[1].text = (LevelNo + 1).ToString();
        if (Levels[LevelNo].ExtraObjs.Length != 0)
        {
            for (int i = 0; i <= Levels[LevelNo].ExtraObjs.Length - 1; i++)
            {
                Levels[LevelNo].ExtraObjs[i].SetActive(true);
            }
        }
        if (Levels[LevelNo].Btns_ToTurnOff.Length != 0)
        {
            for (int i = 0; i <= Levels[LevelNo].Btns_ToTurnOff.Length - 1; i++)
            {
                Levels[LevelNo].Btns_ToTurnOff[i].SetActive(false);
            }
        }
        Player.transform.position = Levels[LevelNo].PlayerStartPosition.transform.position;
        Player.transform.rotation = Levels[LevelNo].PlayerStartPosition.transform.rotation;
        // Placing the first lock also sets LockCount to 1. If Lock_Scene_Changer is unset,
        // LockCount stays 0, and Call_LockAgain then matches none of its cases.
        if (Lock_Scene_Changer != null)
        {
            Call_LockPoint(Levels[LevelNo].First_Lock);
        }

        TotalTime = Levels[LevelNo].Timer;
        LockTime = Levels[LevelNo].Door_LockPick_Time;
        T_E.text = Levels[LevelNo].EnemyPostions.Length.ToString();

        // Spawns one enemy per spawn point and copies that point's position and rotation.
        for (int i = 0; i <= Levels[LevelNo].EnemyPostions.Length - 1; i++)
        {
            GameObject e;
            e = Instantiate(Enemy, Levels[LevelNo].EnemyPostions[i].transform.position, Quaternion.identity);
            e.transform.rotation = Levels[LevelNo].EnemyPostions[i].transform.rotation;
            e.GetComponent<Enemy_Behaviour>().Enemy_E.SetActive(true);
            // The integer Random.Range excludes its upper bound, so Face_No is 0 to 3 and
            // EnemyFace needs four textures.
            Face_No = Random.Range(0, 4);

            // Child indices 0, 7, 8 and 5 must exist on the Enemy prefab, and children 0, 7 and 8
            // need a SkinnedMeshRenderer.
            e.transform.GetChild(0).gameObject.GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = EnemyFace[Face_No];
            e.transform.GetChild(7).gameObject.GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = EnemyFace[Face_No];
            e.transform.GetChild(8).gameObject.GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = EnemyFace[Face_No];

            // Each enemy has a one in two chance to get child 5 active.
            if (Random.Range(0, 2) == 0)
            {
                e.transform.GetChild(5).gameObject.SetActive(true);
            }
            else
            {
                e.transform.GetChild(5).gameObject.SetActive(false);
            }

            // On indexes 0 and 2 the first spawned enemy has Enemy_E off. Index 0 also sets
            // Enemies_Killed at the start, so finishing its locks is enough to complete the level.
            if (LevelNo == 0 || LevelNo == 2)
            {
                if (LevelNo == 0)
                {
                    Enemies_Killed = true;
                }
                if (i == 0)
                {
                    e.GetComponent<Enemy_Behaviour>().Enemy_E.SetActive(false);
                }
            }

            switch (Levels[LevelNo].E_Pos[i].AttackType)
            {
                case "Unarmed":
                    e.GetComponent<Enemy_Behaviour>().EnemyType = EnemyCommonBehaviour.State.Unarmed;
                    break;
                case "Knife":
                    e.GetComponent<Enemy_Behaviour>().EnemyType = EnemyCommonBehaviour.State.Knife_Or_Rod;
                    break;
                case "Pistol":
                    e.GetComponent<Enemy_Behaviour>().EnemyType = EnemyCommonBehaviour.State.Pistol;
                    break;
                case "Rifle":
                    e.GetComponent<Enemy_Behaviour>().EnemyType = EnemyCommonBehaviour.State.Rifle;
                    break;
            }

            bool Enemy_Walk = Levels[LevelNo].E_Pos[i].Walk;
            // A standing enemy starts Idle. A walking one starts in Walk2D and gets its own copy
            // of the Move_Pos list, in the same order.
            if (!Enemy_Walk)
            {
                e.GetComponent<Enemy_Behaviour>().StartState = Enemy_Behaviour.Enemy_StartState.Idle;
            }
            else if (Enemy_Walk == true)
            {
                e.GetComponent<Enemy_Behaviour>().StartState = Enemy_Behaviour.Enemy_StartState.Walk2D;
                e.GetComponent<Enemy_Behaviour>().Enemy_Destinations = new GameObject[Levels[LevelNo].E_Pos[i].Move_Pos.Length];

                for (int j = 0; j <= Levels[LevelNo].E_Pos[i].Move_Pos.Length - 1; j++)
                {
                    e.GetComponent<Enemy_Behaviour>().Enemy_Destinations[j] = Levels[LevelNo].E_Pos[i].Move_Pos[j];
                }
            }

            // For example, with E_NotAlert 2 the enemies at indices 0 and 1 are flagged.
            if (i < Levels[LevelNo].E_NotAlert)
            {
                e.GetComponent<Enemy_Behaviour>().First_Enemy = true;
            }
        }

        if (Levels[LevelNo].Prisoners != null)
        {
            Levels[LevelNo].Prisoners.SetActive(true);
        }

        if (Constants.isMusicOn() && SoundController.instance)
        {
            SoundController.instance.PlayInGameMusic();
        }
        if (PlayerPrefs.GetInt("WeaponPicked", 0) >= 1)
        {
            WC_Btn.SetActive(true);
        }

        // Tip must be set for every level, because it is used here without a null check.
        Levels[LevelNo].Tip.SetActive(true);

        // The stealth button is hidden for the first eleven indexes (0 to 10).
        if (LevelNo < 11)
        {
            Stealth_Btn.SetActive(false);
        }
        // Both calls run half a second after Start, once the scene is in place.
        Invoke("Mission_Description", 0.5f);
        Invoke("OpenDoortobeOpened", 0.5f);
        // The joypad starts hidden; Close_ContinuePanel shows it again.
        JoyPad.SetActive(false);
    }

    public void Mission_Description()
    {
        Mission_Des.SetActive(true);
    }

    /// <summary>
    /// Called after a lock is solved. For example, with LockCount 1 and a Sec_Lock set, the second
    /// lock opens and LockCount becomes 2. With Sec_Lock None, the level is marked complete at once
    /// and LockCount stays 1. Completion waits 4.5 seconds and needs Enemies_Killed; otherwise
    /// Enemy_Count's last kill finishes the level later.
    /// </summary>
    public void Call_LockAgain()
    {
        switch (LockCount)
        {
            case 1:
                if (Levels[LevelNo].Sec_Lock != Level_Design.Lock_Term.None)
                {
                    Call_LockPoint(Levels[LevelNo].Sec_Lock);
                    Locator.SetActive(true);
                }
                else
                {
                    Levels[LevelNo].GameComplete_Chk = true;
                    if (Enemies_Killed)
                    {
                        Invoke("Level_Complete", 4.5f);
                    }
                }
                break;
            case 2:
                if (Levels[LevelNo].Third_Lock != Level_Design.Lock_Term.None)
                {
                    Call_LockPoint(Levels[LevelNo].Third_Lock);
                    Locator.SetActive(true);
                }
                else
                {
                    Levels[LevelNo].GameComplete_Chk = true;
                    if (Enemies_Killed)
                    {
                        Invoke("Level_Complete", 4.5f);
                    }
                }
                break;
            case 3:
                Levels[LevelNo].GameComplete_Chk = true;
                if (Enemies_Killed)
                {
                    Invoke("Level_Complete", 4.5f);
                }
                break;
        }
        // Every case ends with the player idle and the continue panel open. Close_ContinuePanel
        // then turns the frozen enemy animators back on.
        Player.GetComponent<Player_BehaviourController>().Player_Idle();
        Open_ContinuePanel();
    }

    /// <summary>
    /// Moves the one shared marker to the lock's target, renames it to the lock kind and shows it.
    /// For None no case matches, but LockCount still goes up.
    /// </summary>
    private void Call_LockPoint(Level_Design.Lock_Term LOCK)
    {
        switch (LOCK)
        {
            case Level_Design.Lock_Term.Laptop:
                Lock_Scene_Changer.transform.position = Levels[LevelNo].Laptop_Access.transform.position;
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].Laptop_Access.transform.position.x, -3.5f, Levels[LevelNo].Laptop_Access.transform.position.z);
                Lock_Scene_Changer.name = "Laptop";
                Lock_Scene_Changer.SetActive(true);
                break;
            case Level_Design.Lock_Term.Passcode:
                Lock_Scene_Changer.transform.position = Levels[LevelNo].Passcode_Door.transform.position;
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].Passcode_Door.transform.position.x, -3.5f, Levels[LevelNo].Passcode_Door.transform.position.z);
                Lock_Scene_Changer.name = "Passcode";
                Lock_Scene_Changer.SetActive(true);
                break;
            case Level_Design.Lock_Term.LockPickUp:
                Lock_Scene_Changer.transform.position = Levels[LevelNo].LockPickUp_Door.transform.position;
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].LockPickUp_Door.transform.position.x, -3.5f, Levels[LevelNo].LockPickUp_Door.transform.position.z);
                Lock_Scene_Changer.name = "LockPickUp";
                Lock_Scene_Changer.SetActive(true);
                break;
        }
        // On index 1 the marker keeps the fixed -3.5 height set above. On every other level
        // Upper_Level lifts it to the target's own height.
        if (LevelNo != 1)
        {
            Upper_Level(LOCK);
        }
        LockCount++;
    }

    /// <summary>
    /// Puts the marker at the full position of the lock target, so its height is no longer fixed.
    /// </summary>
    private void Upper_Level(Level_Design.Lock_Term L)
    {
        switch (L)
        {
            case Level_Design.Lock_Term.Laptop:
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].Laptop_Access.transform.position.x, Levels[LevelNo].Laptop_Access.transform.position.y, Levels[LevelNo].Laptop_Access.transform.position.z);
                break;
            case Level_Design.Lock_Term.Passcode:
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].Passcode_Door.transform.position.x, Levels[LevelNo].Passcode_Door.transform.position.y, Levels[LevelNo].Passcode_Door.transform.position.z);
                break;
            case Level_Design.Lock_Term.LockPickUp:
                Lock_Scene_Changer.transform.position = new Vector3(Levels[LevelNo].LockPickUp_Door.transform.position.x, Levels[LevelNo].LockPickUp_Door.transform.position.y, Levels[LevelNo].LockPickUp_Door.transform.position.z);
                break;
        }
    }

    /// <summary>
    /// "L", "P" and "LP" turn the player to face the laptop, passcode door or lock-pick door. Any
    /// other code only freezes the enemies.
    /// </summary>
    public void Player_Lock_Rot(string S)
    {
        switch (S)
        {
            case "L":
                Player.transform.rotation = Levels[LevelNo].Laptop_Access.transform.rotation;
                break;
            case "P":
                Player.transform.rotation = Levels[LevelNo].Passcode_Door.transform.rotation;
                break;
            case "LP":
                Player.transform.rotation = Levels[LevelNo].LockPickUp_Door.transform.rotation;
                break;
        }
        Stop_EnemiesOnLock();
    }

    /// <summary>
    /// Freezes each object tagged "Enemy" by turning off its Animator, so every such object needs
    /// one. Active_EnemiesOnLock undoes this.
    /// </summary>
    public void Stop_EnemiesOnLock()
    {
        GameObject[] E = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject i in E)
        {
            i.GetComponent<Animator>().enabled = false;
        }
    }

    public void Active_EnemiesOnLock()
    {
        GameObject[] E = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject i in E)
        {
            i.GetComponent<Animator>().enabled = true;
        }
    }

    public void StealthTip()
    {
        foreach (GameObject i in Stealth_TImages)
        {
            i.SetActive(true);
        }
        // The images hide six seconds after each call. A second call starts another timer, so the
        // first timer can hide them early.
        StartCoroutine(Stop_StealthTips());
    }

    private IEnumerator Stop_StealthTips()
    {
        yield return new WaitForSeconds(6.0f);
        foreach (GameObject i in Stealth_TImages)
        {
            i.SetActive(false);
        }
    }

    public void Show_Tip()
    {
        print("I am GOGO");
        // The "Tip" pref makes the tip show only once per install.
        if (PlayerPrefs.GetInt("Tip", 0) == 0)
        {
            TipText.SetActive(true);
            PlayerPrefs.SetInt("Tip", 1);
            StartCoroutine(Stop_Tip());
        }
    }

    private IEnumerator Stop_Tip()
    {
        yield return new WaitForSeconds(7.5f);
        TipText.SetActive(false);
    }

    public void Alert_AllCrusiers()
    {
        // Every P_Cruiser entry needs an Enemy_FrontView component.
        for (int i = 0; i <= P_Cruiser.Length - 1; i++)
        {
            P_Cruiser[i].GetComponent<Enemy_FrontView>().Kill_Colliders();
        }
    }

    /// <summary>
    /// Handles one enemy's death: it updates the counters, drops an item and removes the body 1.5
    /// seconds later. For example, with 5 spawns, kills one to four see EnemyKilled 0 to 3, below
    /// 4, and drop loot. The fifth sees 4, drops nothing and completes the level after 3 seconds.
    /// </summary>
    public void Enemy_Count(GameObject E)
    {
        Enemy_Behaviour e = E.GetComponent<Enemy_Behaviour>();
        if (Levels[LevelNo].EnemyPostions.Length - 1 > EnemyKilled)
        {
            EnemyKilled++;
            indicat.GetComponent<Indicator>().Enemies.Remove(E);
            StartCoroutine(Destroy_E(E));
            GameObject g;
            // Drop_Objs[4] replaces the weapon drop once the saved "Weapon" level reaches 1 for a
            // bat, 2 for a pistol or 3 for a rifle. A punch always drops index 4. An attack name
            // not listed here drops nothing.
            switch (e.Enemy_Attack)
            {
                case "Punch":
                    g = Instantiate(Drop_Objs[4], E.transform.position, Quaternion.identity);
                    g.transform.position += new Vector3(0, +1, 0);
                    break;
                case "BatAttack":
                    if (PlayerPrefs.GetInt("Weapon") >= 1)
                    {
                        g = Instantiate(Drop_Objs[4], E.transform.position, Quaternion.identity);
                    }
                    else
                    {
                        g = Instantiate(Drop_Objs[0], E.transform.position, Quaternion.identity);
                    }
                    g.transform.position += new Vector3(0, +1, 0);
                    break;
                case "PistolFire":
                    if (PlayerPrefs.GetInt("Weapon") >= 2)
                    {
                        g = Instantiate(Drop_Objs[4], E.transform.position, Quaternion.identity);
                    }
                    else
                    {
                        g = Instantiate(Drop_Objs[1], E.transform.position, Quaternion.Euler(0, 0, 90));
                    }
                    g.transform.position += new Vector3(0, +1, 0);
                    break;
                case "RifleFire":
                    if (PlayerPrefs.GetInt("Weapon") >= 3)
                    {
                        g = Instantiate(Drop_Objs[4], E.transform.position, Quaternion.identity);
                    }
                    else
                    {
                        g = Instantiate(Drop_Objs[2], E.transform.position, Quaternion.identity);
                    }
                    g.transform.position += new Vector3(0, +1, 0);
                    break;
            }
        }
        else
        {
            EnemyKilled++;
            StartCoroutine(Destroy_E(E));
            indicat.GetComponent<Indicator>().Enemies.Remove(E);
            Enemies_Killed = true;
            Invoke("Level_Complete", 3.0f);
        }
        Count_EnemyKilled();
    }

    /// <summary>
    /// Shows a set of random codes and picks one of them as the answer. Num is 0, 1 or 2, and the
    /// code at that index becomes PassCode. Each code is written to slot i and to slot i + 3, so
    /// Passcode_Texts needs at least three more entries than Passcode_imgs.
    /// </summary>
    public void Get_Codes()
    {
        PC_Msg.SetActive(true);
        int Num = Random.Range(0, 3);
        for (int i = 0; i <= Passcode_imgs.Length - 1; i++)
        {
            Passcode_imgs[i].SetActive(true);
            // The integer range gives 1111 to 9998.
            Code = Random.Range(1111, 9999);
            Passcode_Texts[i].text = Code.ToString();
            Passcode_Texts[i + 3].text = Code.ToString();
            if (Num == i)
            {
                PassCode = Code;
            }
        }
        FoundCode_Chk = true;
        StartCoroutine(Close_PCMsg());
    }

    private IEnumerator Close_PCMsg()
    {
        yield return new WaitForSeconds(3.0f);
        PC_Msg.SetActive(false);
        StopCoroutine(Close_PCMsg());
    }

    private IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(3f);
        Tutorial_Panel.GetComponent<MainTutorial>().Active_Panel3();
    }

    /// <summary>
    /// The delay lets the enemy's death play out before the object is destroyed.
    /// </summary>
    private IEnumerator Destroy_E(GameObject En)
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(En);
    }

    /// <summary>
    /// Each frame counts down the level timer, moves the player forward while Walk_Chk is set, and
    /// runs the lock timer while a "Lock" object is active.
    /// </summary>
    void Update()
    {
        TotalTime -= Time.deltaTime;
        if (Walk_Chk)
        {
            Player.transform.Translate(Vector3.forward * 1 * Time.deltaTime);
        }
        // The cast truncates toward zero, so TotalTime -0.5 still reads 0. Game over starts only
        // once the value reaches -1 or lower, which is about one second after zero.
        if ((int)TotalTime >= 0)
        {
            GameUI_Texts[3].text = ((int)TotalTime).ToString() + " Secs";
            // For example, TotalTime 19.9 reads 19. This sends "Alert" to every enemy, starts the
            // timer animation and turns on the alarm audio. Alarm_Chk limits this to once.
            if ((int)TotalTime < 20 && (Alarm_Chk == false))
            {
                {
                    if (GameObject.FindGameObjectWithTag("Enemy") != null)
                    {
                        All_Enemies = GameObject.FindGameObjectsWithTag("Enemy");
                        for (int i = 0; i <= All_Enemies.Length - 1; i++)
                        {
                            All_Enemies[i].SendMessage("Alert");
                        }
                    }
                }
                GameUI_Texts[3].GetComponent<Animator>().enabled = true;
                if (Constants.isSoundOn())
                {
                    GetComponent<AudioSource>().enabled = true;
                }
                Alarm_Chk = true;
            }
        }
        else
        {
            if (!Time_Chk)
            {
                Level_GameOver("TIME");
                Time_Chk = true;
            }
        }
        // GameObject.Find sees only active objects, so LockTime runs down only while the lock is
        // shown. The lock timer shares Alarm_Chk and Time_Chk with the level timer, so between
        // them only one alarm and one time-out game over fire.
        if (GameObject.Find("Lock"))
        {
            GameObject L = GameObject.Find("Lock");
            if (L)
            {
                LockTime -= Time.deltaTime;
                if ((int)LockTime >= 0)
                {
                    Lock_Txt.text = "Remaining Time : " + ((int)LockTime).ToString();
                    if ((int)LockTime < 20 && (Alarm_Chk == false))
                    {
                        if (Constants.isSoundOn())
                        {
                            GetComponent<AudioSource>().enabled = true;
                        }
                        Alarm_Chk = true;
                    }
                }
                else
                {
                    if (!Time_Chk)
                    {
                        // Lock_Chk tells Call_Lvl_Gpanel to hide the lock, and False_Lock is set
                        // on F_Lock's pin.
                        Lock_Chk = true;
                        F_Lock.GetComponent<Moving_Pin>().False_Lock = true;
                        Level_GameOver("TIME");
                        Time_Chk = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a cause key to the failure message; an unknown key keeps the previous text.
    /// </summary>
    public void Level_GameOver_Text(string Msg)
    {
        switch (Msg)
        {
            case "CAM":
                GO_Msg.text = "THEIR SECURITY CAMERAS DETECTED YOU!,YOU CAN'T HIDE NOW.";
                break;
            case "ENEMY":
                GO_Msg.text = "BRUTAL GUARDS ATTACKS MADE YOU PASS OUT.";
                break;
            case "WINDOW":
                GO_Msg.text = "A GUARD SAW YOU AND CALLED FOR BACKUP.";
                break;
            case "TIME":
                GO_Msg.text = "YOU CAN'T ESCAPE NOW,THEIR BACKUP IS HERE.";
                break;
            case "LASER":
                GO_Msg.text = "YOU TOUCHED LASERS,USE LASER DETECTION GADGET TO FIND THEM.";
                break;
            case "FAILEDTOHACK":
                GO_Msg.text = "YOU FAILED TO HACK LASERS AND INSTEAD TRIGGERED AN ALARM.";
                break;
        }
    }

    public void Count_EnemyKilled()
    {
        // Shows enemies still alive, for example 5 spawns minus 3 kills gives "2".
        GameUI_Texts[0].text = (Levels[LevelNo].EnemyPostions.Length - EnemyKilled).ToString();
    }

    public void Count_Health(float Life)
    {
        GameUI_Texts[2].text = Life.ToString() + "%";
    }
    /// <summary>
    /// May be reached by more than one Invoke, from Enemy_Count and from Call_LockAgain. The
    /// GameComplete_Chk flag is its only gate.
    /// </summary>
    public void Level_Complete()
    {
        if (Levels[LevelNo].GameComplete_Chk)
        {
            Gameplay_Panel.SetActive(false);
            StartCoroutine(Call_Lvl_Cpanel());
            GC_Anim.SetActive(true);
            Player.GetComponent<Player_BehaviourController>().PlayerBehaviour_OnBtnReleased();
            GetComponent<AudioSource>().enabled = false;
            if (IntegrationManager.Instance)
            {
                IntegrationManager.Instance.GameCompletePanel();
                string levelKey = "Level_" + (LevelNo + 1).ToString() + "_Completed_";
                IntegrationManager.Instance.UpdateAnalytics(levelKey);
            }

            if (LevelNo == 19 && PlayerPrefs.GetInt("Once", 0) == 0)
            {
                PlayerPrefs.SetInt("Once", 1);
            }

            if (Constants.isSoundOn())
            {
                GetComponent<AudioSource>().enabled = false;
            }
        }
    }

    private IEnumerator Game_Complete_Anim()
    {
        yield return new WaitForSeconds(2f);
        Player.SetActive(false);
        int N = Random.Range(0, 3);
        GCA_Part[N].SetActive(true);
        yield return new WaitForSeconds(5f);
        StartCoroutine(Call_Lvl_Cpanel());
    }

    /// <summary>
    /// Runs one second after Level_Complete and fills the results panel. Time is Timer minus what
    /// is left, for example 300 - 212.4 gives "87". Accuracy is a random 70 to 89.
    /// </summary>
    private IEnumerator Call_Lvl_Cpanel()
    {
        yield return new WaitForSeconds(1f);
        GC_Anim.SetActive(false);
        T.text = ((int)(Levels[LevelNo].Timer - TotalTime)).ToString() + " Secs";
        Acc.text = Random.Range(70, 90).ToString() + "%";
        Lvl_Completed.SetActive(true);

        Singleton<GameController>.Instance.UnlockNextStage();
        Level_completeCheck = true;
        // Pauses the game behind the results panel; MenuBtn and RestartBtn set it back to 1.
        Time.timeScale = 0;
        Menu_Num++;
    }

    public void Level_Paused()
    {
        Gameplay_Panel.SetActive(false);
        Lvl_Paused.SetActive(true);
        if (PlayerPrefs.GetString("remove_ads", "0") == "0" && IntegrationManager.Instance)
        {
            IntegrationManager.Instance.GamePausePanel();
        }
        Time.timeScale = 0;
        if (IntegrationManager.Instance)
        {
            string levelKey = "Level_" + (LevelNo + 1).ToString() + "_Paused_";
            IntegrationManager.Instance.UpdateAnalytics(levelKey);
        }
    }

    /// <summary>
    /// Shows the fail sequence. The GO_Chk guard lets it run only once until Continue clears the
    /// flag, while GO_Img and the audio lines below run on every call.
    /// </summary>
    public void Level_GameOver(string GO_MSGT)
    {
        // Counts failures on index 2 in the "Lvl3" pref, up to 5.
        if (PlayerPrefs.GetInt("Lvl3") < 5 && LevelNo == 2)
        {
            PlayerPrefs.SetInt("Lvl3", PlayerPrefs.GetInt("Lvl3") + 1);
        }
        if (!GO_Chk)
        {
            GO_Chk = true;
            Gameplay_Panel.SetActive(false);
            Player.GetComponent<Player_BehaviourController>().PlayerBehaviour_OnBtnReleased();
            StartCoroutine(Call_Lvl_Gpanel());
            StartCoroutine(GO_Fader());
            Level_GameOver_Text(GO_MSGT);
            if (IntegrationManager.Instance)
            {
                IntegrationManager.Instance.GameFailPanel();
                string levelKey = "Level_" + (LevelNo + 1).ToString() + "_Fail_" + GO_MSGT;
                IntegrationManager.Instance.UpdateAnalytics(levelKey);
            }
            Msg_Txt.text = string.Empty;
            Cash_Txt.text = PlayerPrefs.GetInt("Cash").ToString();
            Xp_Img.fillAmount = PlayerPrefs.GetFloat("Xp");
            if (Constants.isSoundOn())
            {
                GetComponent<AudioSource>().enabled = false;
            }
        }
        foreach (GameObject i in GO_Img)
        {
            i.SetActive(true);
        }
        // The alarm audio is left on after this call, and Call_Lvl_Gpanel turns it off two seconds
        // later.
        if (Constants.isSoundOn())
        {
            GetComponent<AudioSource>().enabled = true;
        }
    }

    private IEnumerator GO_Fader()
    {
        yield return new WaitForSeconds(0.75f);
        GC_Anim.SetActive(true);
    }

    /// <summary>
    /// Opens the failed panel two seconds after the fail, once GO_Fader has shown its overlay.
    /// </summary>
    private IEnumerator Call_Lvl_Gpanel()
    {
        yield return new WaitForSeconds(2);
        foreach (GameObject i in GO_Img)
        {
            i.SetActive(true);
        }
        if (Constants.isSoundOn())
        {
            GetComponent<AudioSource>().enabled = false;
        }
        Gameplay_Panel.SetActive(false);
        Lvl_Failed.SetActive(true);
        if (Lock_Chk)
        {
            // A lock time-out ends with the lock still open; Find works here because the object is
            // active.
            GameObject.Find("Lock").SetActive(false);
        }
    }

    public void ResumeBtn()
    {
        Gameplay_Panel.SetActive(true);
        Lvl_Paused.SetActive(false);
        Time.timeScale = 1;
    }

    public void RestartBtn()
    {
        Time.timeScale = 1;
        if (PlayerPrefs.GetString("remove_ads", "0") == "0" && IntegrationManager.Instance)
        {
            IntegrationManager.Instance.ReplayButton();
        }
        Application.LoadLevel(Application.loadedLevel);
        if (IntegrationManager.Instance)
        {
            string levelKey = "Level_" + (LevelNo + 1).ToString() + "_Restarted_";
            IntegrationManager.Instance.UpdateAnalytics(levelKey);
        }
    }

    public void MenuBtn()
    {
        Time.timeScale = 1;
        if (PlayerPrefs.GetString("remove_ads", "0") == "0" && IntegrationManager.Instance)
        {
            IntegrationManager.Instance.ShowAdmobInterstetials();
        }
        Application.LoadLevel("MainMenu");
        if (Level_completeCheck)
        {
            PlayerPrefs.SetInt("Gameplay_Check", 1);
        }
        else
        {
            PlayerPrefs.SetInt("Gameplay_Check", 0);
        }
    }

    public void Vid_Continue_Btn()
    {
        ContinueBtns[0].SetActive(false);
        if (PlayerPrefs.GetString("remove_ads", "0") == "0" && IntegrationManager.Instance)
        {
            IntegrationManager.Instance.ShowChartBoost_RewardedVideo();
        }
        Active_Continue_btn();
    }

    public void Cash_Continue_Btn()
    {
        ContinueBtns[1].SetActive(false);
        // Continuing costs 500 saved cash. If the balance is short, only the message changes and
        // the continue button stays hidden.
        if (PlayerPrefs.GetInt("Cash") >= 500)
        {
            PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - 500);
            Cash_Txt.text = PlayerPrefs.GetInt("Cash").ToString();
            Active_Continue_btn();
        }
        else
        {
            Msg_Txt.text = "SORRY,NOT ENOUGH CASH!";
        }
    }

    public void Active_Continue_btn()
    {
        ContinueBtns[2].SetActive(true);
        Msg_Txt.text = "PRESS CONTINUE BUTTON TO RETURN TO GAME";
    }

    /// <summary>
    /// Revives the player and clears GO_Chk, Time_Chk and Lock_Chk so the timers can end the level
    /// again.
    /// </summary>
    public void Continue()
    {
        ContinueBtns[2].SetActive(false);
        Player.GetComponent<Player_BehaviourController>().Return_Back_toLife();
        Cam.SendMessage("ReturnMode");
        Gameplay_Panel.SetActive(true);
        Lvl_Failed.SetActive(false);
        GameUI_Texts[3].GetComponent<Animator>().enabled = false;
        GC_Anim.SetActive(false);
        Time.timeScale = 1;
        GO_Chk = false;
        Time_Chk = false;
        Lock_Chk = false;
        // The level timer is raised to at least 100 seconds, for example 0 becomes 100, while 150
        // stays 150.
        if (TotalTime <= 100)
        {
            TotalTime = 100;
        }
        if (Constants.isSoundOn())
        {
            GetComponent<AudioSource>().enabled = false;
        }
        Fader.SetActive(false);
    }

    public void Cash_Picked()
    {
        Cash_Msg.SetActive(true);
        StartCoroutine(Stop_CashMsg());
    }

    private IEnumerator Stop_CashMsg()
    {
        yield return new WaitForSeconds(1.5f);
        Cash_Msg.SetActive(false);
    }

    private void OpenDoortobeOpened()
    {
        if (Levels[LevelNo].DoorstoBeOpened.Length > 0)
        {
            foreach (GameObject i in Levels[LevelNo].DoorstoBeOpened)
            {
                i.GetComponent<Animator>().enabled = true;
                StartCoroutine(Make_Carve(i));
            }
        }
    }

    public void Open_PickUPDoor()
    {
        if (Levels[LevelNo].Door_forPickuP != null)
        {
            Levels[LevelNo].Door_forPickuP.GetComponent<Animator>().enabled = true;
            GameObject Door = Levels[LevelNo].Door_forPickuP;
            StartCoroutine(Make_Carve(Door));
        }
    }

    /// <summary>
    /// Waits 1.5 seconds while the opening animation plays, then turns on NavMesh carving with
    /// carveOnlyStationary. The obstacle then cuts the navmesh only while it stands still, so enemy
    /// paths follow the open door.
    /// </summary>
    private IEnumerator Make_Carve(GameObject Door)
    {
        yield return new WaitForSeconds(1.5f);
        Door.GetComponent<UnityEngine.AI.NavMeshObstacle>().carving = true;
        Door.GetComponent<UnityEngine.AI.NavMeshObstacle>().carveOnlyStationary = true;
    }

    public void Open_PassDoor()
    {
        if (Levels[LevelNo].Doorfor_Pass != null)
        {
            Levels[LevelNo].Doorfor_Pass.GetComponent<Animator>().enabled = true;
            GameObject Door = Levels[LevelNo].Doorfor_Pass;
            StartCoroutine(Make_Carve(Door));
        }
    }

    public void Open_ContinuePanel()
    {
        JoyPad.SetActive(false);
        Continue_Panel.SetActive(true);
    }

    /// <summary>
    /// Picks an ad by how many times the panel has been closed before. The first close shows
    /// nothing, the second an interstitial, and the third and fourth the pause panel; later closes
    /// show nothing. Ads are skipped when "remove_ads" is not "0".
    /// </summary>
    public void Close_ContinuePanel()
    {
        JoyPad.SetActive(true);
        if (PlayerPrefs.GetString("remove_ads", "0") == "0")
        {
            switch (ContinuePanel_CloseCount)
            {
                case 0:
                    break;
                case 1:
                    if (IntegrationManager.Instance)
                    {
                        IntegrationManager.Instance.ShowAdmobInterstetials();
                    }
                    break;
                case 2:
                    if (IntegrationManager.Instance)
                    {
                        IntegrationManager.Instance.GamePausePanel();
                    }
                    break;
                case 3:
                    if (IntegrationManager.Instance)
                    {
                        IntegrationManager.Instance.GamePausePanel();
                    }
                    break;
            }

        }
        ContinuePanel_CloseCount++;
        // Turns enemy animators frozen by Player_Lock_Rot back on.
        Active_EnemiesOnLock();
        Gameplay_Panel.SetActive(true);
        Continue_Panel.SetActive(false);
    }
}
