// Plays the engine's part for the game: builds the level's scene in code, runs its frames and takes
// commands from standard input, one a line. Its arguments are the saved game (PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Lock = Game_Controller.Level_Design.Lock_Term;

/// <summary>
/// All game state lives in the stub engine's scene and statics; the only state kept here is
/// Mission, which survives a reload.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each name must be a public field of Game_Controller, or GetField returns null and Load
    /// throws. Names in Shown start active and those in Hidden start inactive.
    /// </summary>
    const string Shown = "Gameplay_Panel Cam indicat Tutorial_Panel JoyPad Stealth_Btn F_Lock";
    const string Hidden = "Lvl_Completed Lvl_Failed Lvl_Paused WC_Btn Cash_Msg Lock_Scene_Changer TipText GC_Anim Mission_Des PC_Msg Fader Continue_Panel Locator";
    /// <summary>
    /// Level picks from this with (i + j) % 4, so the enemies of a level rotate through the four
    /// attacks.
    /// </summary>
    static readonly string[] Attacks = { "Unarmed", "Knife", "Pistol", "Rifle" };
    /// <summary>
    /// Set by Start (1 unless given) and copied into MissionSelectionUI on every Load, so a restart
    /// keeps the mission.
    /// </summary>
    static int Mission;

    public static void Main(string[] args)
    {
        // Start runs outside the try, so a bad argument ends the program with its exception.
        Start(args);
        Show();
        for (string line; (line = Console.ReadLine()) != null; )
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // Reflection wraps the game's own exceptions in TargetInvocationException, so the
                // inner message is printed. Parse or lookup errors have no inner exception and
                // print their own message.
                Console.WriteLine("cannot run '" + line + "': " + (e.InnerException ?? e).Message);
            }
            Show();
            // Checked after every command, waits included, since a scheduled call may also ask for
            // the menu.
            if (Application.LevelToLoad == "MainMenu")
            {
                Console.WriteLine("MainMenu was asked for: it is not in this project.");
                return;
            }
        }
    }

    // A new run: the saved game from key=value arguments, and Mission=2 for the second mission.
    public static void Start(params string[] args)
    {
        // Clearing first keeps an earlier run's saved values and time scale out of this one.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Mission = 1;
        // "Level=3" is saved as int 3 and "Xp=2.5" as float 2.5. An argument with no '=' has no
        // kv[1] and throws IndexOutOfRangeException.
        foreach (string[] kv in args.Select(a => a.Split('=')))
        {
            if (kv[0] == "remove_ads")
            {
                Console.WriteLine("remove_ads is a purchase: it stays unpaid.");
            }
            else if (kv[0] == "Mission")
            {
                Mission = int.Parse(kv[1]);
            }
            else if (int.TryParse(kv[1], out int i))
            {
                PlayerPrefs.SetInt(kv[0], i);
            }
            else
            {
                // Parsed with the invariant culture so "2.5" means the same on any machine; a
                // value that is no number throws FormatException.
                PlayerPrefs.SetFloat(kv[0], float.Parse(kv[1], CultureInfo.InvariantCulture));
            }
        }
        Load();
    }

    // The game's scene, built anew, and its first frame.
    public static void Load()
    {
        // Destroys every object and pending routine of the previous scene. LevelToLoad is cleared
        // so the request that caused this reload is not acted on again.
        Engine.Clear();
        Application.LevelToLoad = null;
        // Reset to a known value on each load, so Show reveals any change the game makes to it.
        RenderSettings.fogDensity = 0.01f;
        // These objects are added before Game_Controller, and the stub's AddComponent runs Awake
        // at once, so their static instances are set before Game_Controller's Awake runs.
        new GameObject("MissionSelectionUI").AddComponent<MissionSelectionUI>().Mission_No = Mission;
        new GameObject("IntegrationManager").AddComponent<IntegrationManager>();
        new GameObject("SoundController").AddComponent<AudioSource>().gameObject.AddComponent<SoundController>();
        new GameObject("Player").AddComponent<Player_BehaviourController>();
        GameObject o = new GameObject("Game_Controller");
        // Show reports "alarm sounding" only once something enables this source.
        o.AddComponent<AudioSource>().enabled = false;
        Game_Controller gc = o.AddComponent<Game_Controller>();
        // A name starts active only if it is a whole word of Shown.
        foreach (string n in (Shown + " " + Hidden).Split(' '))
        {
            typeof(Game_Controller).GetField(n).SetValue(gc, Make(n, Shown.Split(' ').Contains(n)));
        }
        // Every public Text field gets its own active object named after the field, so a new Text
        // field needs no change here.
        foreach (FieldInfo f in typeof(Game_Controller).GetFields().Where(f => f.FieldType == typeof(Text)))
        {
            f.SetValue(gc, Make(f.Name, true).AddComponent<Text>());
        }
        gc.GameUI_Texts = Many("GameUI_Texts", 4, true).Select(g => g.AddComponent<Text>()).ToArray();
        gc.GameUI_Texts[3].gameObject.AddComponent<Animator>().enabled = false;
        gc.Passcode_Texts = Many("Passcode_Texts", 6, true).Select(g => g.AddComponent<Text>()).ToArray();
        gc.Xp_Img = Make("Xp_Img", true).AddComponent<Image>();
        gc.Passcode_imgs = Many("Passcode_imgs", 3, false);
        gc.Stealth_TImages = Many("Stealth_TImages", 2, false);
        gc.GCA_Part = Many("GCA_Part", 3, false);
        gc.GO_Img = Many("GO_Img", 2, false);
        // They sit under Lvl_Failed, which starts hidden, so none counts as active in the
        // hierarchy until Lvl_Failed is shown; the third stays off even then.
        gc.ContinueBtns = Many("ContinueBtns", 3, true);
        gc.ContinueBtns[2].SetActive(false);
        foreach (GameObject b in gc.ContinueBtns)
        {
            b.transform.SetParent(gc.Lvl_Failed.transform);
        }
        // Describe shows "(view off)" on a cruiser once Kill_Colliders has disabled its collider.
        gc.P_Cruiser = Many("P_Cruiser", 2, true);
        foreach (GameObject c in gc.P_Cruiser)
        {
            c.AddComponent<Collider>();
            c.AddComponent<Enemy_FrontView>();
        }
        // These are taken out of the scene as prefabs; only their "(Clone)" copies appear in Show.
        gc.Drop_Objs = Many("Drop_Objs", 5, true).Select(Engine.ToAsset).ToArray();
        gc.EnemyFace = Enumerable.Range(0, 4).Select(i => new Texture { name = "EnemyFace" + i }).ToArray();
        gc.Cam.AddComponent<Camera>();
        gc.Cam.AddComponent<Camera_Controller>();
        gc.indicat.AddComponent<Indicator>();
        gc.F_Lock.AddComponent<Moving_Pin>();
        // F_Lock is in Shown but hangs under the inactive "Lock" object, so it is not shown until
        // Lock is.
        gc.F_Lock.transform.SetParent(Make("Lock", false).transform);
        gc.Tutorial_Panel.AddComponent<MainTutorial>().Panels = Many("Tutorial_Panels", 3, false);
        gc.Enemy = Enemy();
        gc.Levels = Enumerable.Range(0, 40).Select(Level).ToArray();
        // One frame runs every active script's Start before the first Show; among them, Indicator
        // fills its Enemies list.
        Engine.Step();
    }

    // The Enemy prefab, out of the scene: nine parts, of which 0, 7 and 8 are skinned, and Enemy_E.
    static GameObject Enemy()
    {
        GameObject e = Make("Enemy", true);
        e.tag = "Enemy";
        e.AddComponent<Animator>();
        for (int i = 0; i < 10; i++)
        {
            // Parts 0 to 8 start active and child 9, Enemy_E, starts inactive. Children keep the
            // order in which they were added, so GetChild(9) below is Enemy_E.
            GameObject p = Make(i < 9 ? "Part" + i : "Enemy_E", i < 9);
            p.transform.SetParent(e.transform);
            if (i == 0 || i == 7 || i == 8)
            {
                p.AddComponent<SkinnedMeshRenderer>();
            }
        }
        e.AddComponent<Enemy_Behaviour>().Enemy_E = e.transform.GetChild(9).gameObject;
        // Out of the scene, the prefab's tag and scripts stay unseen: FindGameObjectsWithTag and
        // Step see only its clones.
        return Engine.ToAsset(e);
    }

    // Level i (20 a mission), varied so that the forty reach every branch of the level's start.
    static Game_Controller.Level_Design Level(int i)
    {
        // Worked example for i=5: locks 2, 1, 1; Prisoners present; one ExtraObj and one button;
        // no doors to open; no pickup or pass doors; Timer 75; lock-pick time 40; E_NotAlert 1. It
        // has three enemies with Knife, Pistol and Rifle, and only the second walks.
        Game_Controller.Level_Design l = new Game_Controller.Level_Design();
        // Names repeat after twenty, so indexes 0 and 20 are both "Level 1".
        l.Level_name = "Level " + (i % 20 + 1);
        l.First_Lock = (Lock)((i + 1) % 4);
        l.Sec_Lock = (Lock)(i / 4 % 4);
        l.Third_Lock = (Lock)(i / 3 % 4);
        l.PlayerStartPosition = Point("PlayerStartPosition" + i);
        l.Laptop_Access = Point("Laptop_Access" + i);
        l.Passcode_Door = Point("Passcode_Door" + i);
        l.LockPickUp_Door = Point("LockPickUp_Door" + i);
        l.Tip = Make("Tip" + i, false);
        l.Prisoners = i % 2 == 1 ? Make("Prisoners" + i, false) : null;
        // A count of 0 gives an empty array, not null.
        l.ExtraObjs = Many("ExtraObjs" + i + "_", i % 5 == 0 ? 1 : 0, false);
        l.Btns_ToTurnOff = Many("Btns_ToTurnOff" + i + "_", i % 4 == 1 ? 1 : 0, true);
        l.DoorstoBeOpened = Many("DoorstoBeOpened" + i + "_", i % 3 == 0 ? 1 : 0, true).Select(Door).ToArray();
        l.Door_forPickuP = i % 2 == 0 ? Door(Make("Door_forPickuP" + i, true)) : null;
        l.Doorfor_Pass = i % 2 == 0 ? Door(Make("Doorfor_Pass" + i, true)) : null;
        l.Timer = 60 + i * 3;
        l.Door_LockPick_Time = 30 + i % 4 * 10;
        l.E_NotAlert = i % 2;
        int n = 1 + i % 3;
        l.EnemyPostions = Enumerable.Range(0, n).Select(j => Point("EnemyPostions" + i + "_" + j)).ToArray();
        l.E_Pos = Enumerable.Range(0, n).Select(j => new Game_Controller.Enemy_Move_Points
        {
            AttackType = Attacks[(i + j) % 4],
            Walk = (i + j) % 2 == 0,
            Move_Pos = new[] { Point("Move_Pos" + i + "_" + j + "a"), Point("Move_Pos" + i + "_" + j + "b") },
        }).ToArray();
        return l;
    }

    static GameObject Make(string name, bool active)
    {
        GameObject g = new GameObject(name);
        g.SetActive(active);
        return g;
    }

    static GameObject[] Many(string name, int n, bool active)
    {
        return Enumerable.Range(0, n).Select(i => Make(name + i, active)).ToArray();
    }

    // A place in the level, hidden, each with a position and a rotation of its own.
    static GameObject Point(string name)
    {
        GameObject p = Make(name, false);
        // The scene count is read after Make has added p, so each point gets its own values. The
        // 100th object gets position (100, 2, -100) and yaw 100; the yaw wraps at 360.
        p.transform.position = new Vector3(Engine.Scene.Count, 2, -Engine.Scene.Count);
        p.transform.rotation = Quaternion.Euler(0, Engine.Scene.Count % 360, 0);
        return p;
    }

    static GameObject Door(GameObject d)
    {
        // Describe marks a door "(animator off)" and, once carving is turned on, "(carving)".
        d.AddComponent<Animator>().enabled = false;
        d.AddComponent<NavMeshObstacle>();
        return d;
    }

    // One command: wait S, show NAME, hide NAME, or a public method of Game_Controller and its argument.
    public static void Run(string line)
    {
        // Splits into the command and the rest of the line, which may contain spaces; a blank line
        // gives no words and does nothing.
        string[] w = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        Game_Controller gc = Game_Controller.Instance;
        if (w.Length == 0)
        {
            return;
        }
        if (w[0] == "wait")
        {
            // Runs Math.Round(S / 0.02) frames, so "wait 1" runs 50 frames.
            Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
        }
        else if (w[0] == "show" || w[0] == "hide")
        {
            // Finds inactive objects too; an unknown name throws NullReferenceException, which
            // Main reports.
            Engine.Scene.Find(g => g.name == w[1]).SetActive(w[0] == "show");
        }
        else
        {
            // DeclaredOnly leaves out inherited members such as Singleton's. An overloaded name
            // makes GetMethod throw AmbiguousMatchException.
            MethodInfo m = typeof(Game_Controller).GetMethod(w[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m == null)
            {
                throw new ArgumentException("Game_Controller has no public method " + w[0]);
            }
            Type p = m.GetParameters().FirstOrDefault()?.ParameterType;
            // A GameObject parameter takes an index into the indicator's enemy list; other types
            // are converted from the text. A method that takes a parameter, run with no argument,
            // throws on w[1].
            object a = p == typeof(GameObject) ? gc.indicat.GetComponent<Indicator>().Enemies[int.Parse(w[1])]
                : p == null ? null : Convert.ChangeType(w[1], p, CultureInfo.InvariantCulture);
            // Only the first parameter is filled, so a method with more parameters throws
            // TargetParameterCountException.
            m.Invoke(gc, p == null ? null : new[] { a });
            // A request for the current level's index counts as a restart: the scene is rebuilt,
            // while PlayerPrefs and Mission are kept.
            if (Application.LevelToLoad == Application.loadedLevel.ToString())
            {
                Load();
            }
        }
    }

    // What a player would see: the texts, what shows of the controller's and the level's objects,
    // the live enemies and drops, the time scale, and the saved game.
    static void Show()
    {
        Game_Controller gc = Game_Controller.Instance;
        List<string> texts = new List<string>();
        List<GameObject> shown = new List<GameObject>();
        // Reads every public field of the controller and of the current level; it throws if
        // LevelNo is outside Levels.
        foreach (object v in new object[] { gc, gc.Levels[gc.LevelNo] }.SelectMany(x => x.GetType().GetFields().Select(f => f.GetValue(x))))
        {
            // Arrays of objects are flattened by array covariance; a null field matches neither
            // test below.
            foreach (object x in v as object[] ?? new[] { v })
            {
                if (x is Text t && !string.IsNullOrEmpty(t.text))
                {
                    texts.Add(t.gameObject.name + ": " + t.text);
                }
                // The Scene check leaves out prefabs, which ToAsset took out of the scene.
                if (x is GameObject g && g.activeInHierarchy && Engine.Scene.Contains(g))
                {
                    shown.Add(g);
                }
            }
        }
        shown.AddRange(Engine.Scene.Where(g => g.activeInHierarchy && g.name.EndsWith("(Clone)")));
        Console.WriteLine(string.Join(" | ", texts));
        // Distinct drops an object reached through two fields.
        Console.WriteLine("showing: " + string.Join(", ", shown.Distinct().Select(Describe)));
        Console.WriteLine("timeScale " + Time.timeScale + ", fog " + RenderSettings.fogDensity + ", " + gc.Cam.GetComponent<Camera>().clearFlags
            + (gc.GetComponent<AudioSource>().enabled ? ", alarm sounding" : ""));
        Console.WriteLine("saved: " + string.Join(" ", PlayerPrefs.Saved.Select(p => p.Key + "=" + p.Value)));
    }

    static string Describe(GameObject g)
    {
        Animator a = g.GetComponent<Animator>();
        NavMeshObstacle n = g.GetComponent<NavMeshObstacle>();
        Collider c = g.GetComponent<Collider>();
        Enemy_Behaviour e = g.GetComponent<Enemy_Behaviour>();
        // These tests use the stub's bool conversion, so a missing or destroyed component adds no
        // tag.
        return g.name + (a && !a.enabled ? " (animator off)" : "") + (n && n.carving ? " (carving)" : "")
            + (c && !c.enabled ? " (view off)" : "") + (e && e.Alert_Chk ? " (alert)" : "");
    }
}
