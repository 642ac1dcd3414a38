/*
 * Starts a fresh game from saved preferences, advances simulated time and checks Game_Controller's
 * level setup, UI texts, timers, panels and saved preferences. Each test calls Play, which starts
 * the game and then runs 0.1 s so the spawned enemies can start. The helpers read the current
 * Level_Design and the enemy list, or check that an object turns over at a deadline. Timed checks
 * bracket a deadline by running just short of it, asserting, then running just past it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// The tests share the stand-in's one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Parallel to Attacks: an index here is both an EnemyCommonBehaviour.State value and the index
    /// of its attack name, so "Unarmed" maps to State 0 and "Punch".
    /// </summary>
    static readonly string[] AttackTypes = { "Unarmed", "Knife", "Pistol", "Rifle" };
    static readonly string[] Attacks = { "Punch", "BatAttack", "PistolFire", "RifleFire" };

    // Starts the game as the example does, from the saved game given, and lets the spawned enemies start.
    static Game_Controller Play(params string[] prefs)
    {
        // Each argument is a Key=Value preference such as "Level=6", and later tests read values
        // like "UnlockedLevel" back through PlayerPrefs.
        Program.Start(prefs);
        // Every timed check counts from this 0.1 s. For example, the level 3 clock shows "20 Secs"
        // only after 45.5 s more.
        Engine.Run(0.1f);
        return Game_Controller.Instance;
    }

    static Game_Controller.Level_Design Level(Game_Controller gc)
    {
        // LevelNo indexes Levels directly, so the preference "Level=6" selects index 5, as the
        // first test asserts.
        return gc.Levels[gc.LevelNo];
    }

    // The object keeps its state until the time has passed, then turns over.
    static void Turns_after(float seconds, GameObject g)
    {
        // Assumes the object's timer started just before the call. For seconds = 3 the state must
        // hold at 2.9 s and must have flipped by 3.1 s. Several calls in a row therefore add up
        // their run times.
        bool before = g.activeSelf;
        Engine.Run(seconds - 0.1f);
        Assert.Equal(before, g.activeSelf);
        Engine.Run(0.2f);
        Assert.NotEqual(before, g.activeSelf);
    }

    static List<GameObject> Enemies(Game_Controller gc)
    {
        // The list lives on the Indicator component of gc.indicat, and Enemy_Count removes a
        // killed enemy from it.
        return gc.indicat.GetComponent<Indicator>().Enemies;
    }

    [Fact]
    public void A_level_starts_from_the_saved_level()
    {
        Game_Controller gc = Play("Level=6");
        Game_Controller.Level_Design l = Level(gc);
        // Level 6 is index 5, while the UI shows the one-based number "6", the enemy count "3" and
        // a 74 second clock.
        Assert.Equal(5, gc.LevelNo);
        Assert.Equal("6", gc.GameUI_Texts[1].text);
        Assert.Equal("3", gc.T_E.text);
        Assert.Equal("74 Secs", gc.GameUI_Texts[3].text);
        Assert.Equal(l.PlayerStartPosition.transform.position, gc.Player.transform.position);
        Assert.Equal(l.PlayerStartPosition.transform.rotation, gc.Player.transform.rotation);
        Assert.Equal(3, Enemies(gc).Count);
        for (int i = 0; i < 3; i++)
        {
            Enemy_Behaviour e = Enemies(gc)[i].GetComponent<Enemy_Behaviour>();
            // Maps the enemy's AttackType string to an index, so one value checks both its State
            // and its attack name.
            int type = Array.IndexOf(AttackTypes, l.E_Pos[i].AttackType);
            Assert.Equal(l.EnemyPostions[i].transform.position, e.gameObject.transform.position);
            Assert.Equal((EnemyCommonBehaviour.State)type, e.EnemyType);
            Assert.Equal(Attacks[type], e.Enemy_Attack);
            // Only walking enemies receive Move_Pos as destinations. The rest get null and a
            // non-Walk2D start state.
            Assert.Equal(l.E_Pos[i].Walk ? l.E_Pos[i].Move_Pos : null, e.Enemy_Destinations);
            Assert.Equal(l.E_Pos[i].Walk, e.StartState == Enemy_Behaviour.Enemy_StartState.Walk2D);
            // The first E_NotAlert enemies in spawn order are First_Enemy, and the rest are not.
            Assert.Equal(i < l.E_NotAlert, e.First_Enemy);
            Assert.True(e.Enemy_E.activeSelf);
        }
        Assert.Equal("Passcode", gc.Lock_Scene_Changer.name);
        Assert.Equal(l.Passcode_Door.transform.position, gc.Lock_Scene_Changer.transform.position);
        Assert.True(l.ExtraObjs[0].activeSelf && l.Prisoners.activeSelf && l.Tip.activeSelf);
        Assert.False(l.Btns_ToTurnOff[0].activeSelf || gc.Stealth_Btn.activeSelf || gc.JoyPad.activeSelf);
        Assert.Equal(0.01f, RenderSettings.fogDensity);
        Assert.True(SoundController.instance.GetComponent<AudioSource>().isPlaying);
        Assert.False(gc.Mission_Des.activeSelf);
        // The mission description appears somewhere between 0.1 s and 0.6 s of play.
        Engine.Run(0.5f);
        Assert.True(gc.Mission_Des.activeSelf);
    }

    [Fact]
    public void The_level_start_follows_mission_level_and_settings()
    {
        // Mission 2 moves level 2 to index 21.
        Assert.Equal(21, Play("Level=2", "Mission=2").LevelNo);

        // Level 17 uses 0.02 fog and a skybox. WeaponPicked=1 shows the weapon change button, and
        // Music=0 leaves the SoundController source stopped.
        Game_Controller gc = Play("Level=17", "Music=0", "WeaponPicked=1");
        Assert.Equal(0.02f, RenderSettings.fogDensity);
        Assert.Equal(CameraClearFlags.Skybox, gc.Cam.GetComponent<Camera>().clearFlags);
        Assert.True(gc.Stealth_Btn.activeSelf && gc.WC_Btn.activeSelf);
        Assert.False(SoundController.instance.GetComponent<AudioSource>().isPlaying);

        gc = Play("Level=2");
        // On level 2 the passcode changer sits lowered at y = -3.5.
        Assert.Equal(-3.5f, gc.Lock_Scene_Changer.transform.position.y);

        gc = Play("Level=1");
        // Level 1 starts with its enemies marked killed and the first enemy's Enemy_E hidden.
        Assert.True(gc.Enemies_Killed);
        Assert.False(Enemies(gc)[0].GetComponent<Enemy_Behaviour>().Enemy_E.activeSelf);
    }

    [Fact]
    public void The_mission_clock_alerts_the_enemies_then_ends_the_game()
    {
        Game_Controller gc = Play("Level=3");
        // At 45.6 s the clock reads 20 and no enemy is alert. One more second takes it to 19,
        // alerts every enemy and enables the clock animator and the controller's audio.
        Engine.Run(45.5f);
        Assert.Equal("20 Secs", gc.GameUI_Texts[3].text);
        Assert.DoesNotContain(Enemies(gc), e => e.GetComponent<Enemy_Behaviour>().Alert_Chk);
        Assert.False(gc.GetComponent<AudioSource>().enabled);
        Engine.Run(1);
        Assert.Equal("19 Secs", gc.GameUI_Texts[3].text);
        Assert.All(Enemies(gc), e => Assert.True(e.GetComponent<Enemy_Behaviour>().Alert_Chk));
        Assert.True(gc.GameUI_Texts[3].GetComponent<Animator>().enabled && gc.GetComponent<AudioSource>().enabled);
        Assert.False(gc.GO_Chk);
        // The 21 s run outlasts the remaining clock, so the game ends with the backup message.
        Engine.Run(21);
        Assert.True(gc.GO_Chk);
        Assert.Equal("YOU CAN'T ESCAPE NOW,THEIR BACKUP IS HERE.", gc.GO_Msg.text);

        // With Sound=0 the alarm flag is still set by 41 s, but the controller's audio stays
        // disabled.
        gc = Play("Level=1", "Sound=0");
        Engine.Run(41);
        Assert.True(gc.Alarm_Chk);
        Assert.False(gc.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void The_lock_pick_clock_counts_while_the_lock_shows_and_fails_the_pin()
    {
        Game_Controller gc = Play("Level=1");
        Engine.Run(2);
        // The lock text stays null until the command shows the lock. Then it counts down from 30,
        // reading 28 at 1.5 s.
        Assert.Null(gc.Lock_Txt.text);
        Program.Run("show Lock");
        Engine.Run(1.5f);
        Assert.Equal("Remaining Time : 28", gc.Lock_Txt.text);
        Engine.Run(30);
        // After 31.5 s the pin fails, and the game-over message is the backup one.
        Assert.True(gc.F_Lock.GetComponent<Moving_Pin>().False_Lock);
        Assert.Equal("YOU CAN'T ESCAPE NOW,THEIR BACKUP IS HERE.", gc.GO_Msg.text);
        Engine.Run(2.1f);
        Assert.True(gc.Lvl_Failed.activeSelf);
        Assert.Null(GameObject.Find("Lock"));
        // Reviving restarts the clock at about 100 s (see the continue test), so a 103.5 s run
        // fails the level again.
        gc.Vid_Continue_Btn();
        gc.Continue();
        Engine.Run(103.5f);
        Assert.True(gc.Lvl_Failed.activeSelf);
    }

    [Fact]
    public void The_locks_follow_one_another_then_the_level_completes()
    {
        Game_Controller gc = Play("Level=7");
        Game_Controller.Level_Design l = Level(gc);
        GameObject enemy = Enemies(gc)[0];
        Assert.Equal("LockPickUp", gc.Lock_Scene_Changer.name);
        // Facing the pick-up door also stops the enemy animators.
        gc.Player_Lock_Rot("LP");
        Assert.Equal(l.LockPickUp_Door.transform.rotation, gc.Player.transform.rotation);
        Assert.False(enemy.GetComponent<Animator>().enabled);
        gc.Walk_Chk = true;
        // Each call advances the lock chain LockPickUp → Laptop → Passcode. Reaching Laptop clears
        // Walk_Chk, hides the joypad and shows the locator and continue panel.
        gc.Call_LockAgain();
        Assert.Equal("Laptop", gc.Lock_Scene_Changer.name);
        Assert.Equal(l.Laptop_Access.transform.position, gc.Lock_Scene_Changer.transform.position);
        Assert.True(gc.Locator.activeSelf && gc.Continue_Panel.activeSelf);
        Assert.False(gc.Walk_Chk || gc.JoyPad.activeSelf);
        // Closing the panel restores the enemy animators, joypad and gameplay panel.
        gc.Close_ContinuePanel();
        Assert.True(enemy.GetComponent<Animator>().enabled && gc.JoyPad.activeSelf && gc.Gameplay_Panel.activeSelf);
        Assert.False(gc.Continue_Panel.activeSelf);
        gc.Call_LockAgain();
        Assert.Equal("Passcode", gc.Lock_Scene_Changer.name);
        gc.Call_LockAgain();
        // On level 7 the passcode step does not show the completed panel within 6 s.
        Engine.Run(6);
        Assert.False(gc.Lvl_Completed.activeSelf);

        gc = Play("Level=1");
        gc.Call_LockAgain();
        // On level 1 a single call instead turns GC_Anim over 4.5 s later.
        Turns_after(4.5f, gc.GC_Anim);
    }

    [Fact]
    public void A_killed_enemy_drops_its_weapon_and_the_last_kill_completes_the_level()
    {
        Game_Controller gc = Play("Level=3", "Weapon=2");
        GameObject pistol = Enemies(gc)[0], rifle = Enemies(gc)[1];
        // A kill updates the count text and removes the enemy from the list. It also drops an
        // object 1 unit above the enemy: Drop_Objs4 for the pistol enemy and Drop_Objs2 for the
        // rifle enemy.
        gc.Enemy_Count(pistol);
        Assert.Equal("2", gc.GameUI_Texts[0].text);
        Assert.DoesNotContain(pistol, Enemies(gc));
        Assert.Equal(pistol.transform.position + new Vector3(0, 1, 0), GameObject.Find("Drop_Objs4(Clone)").transform.position);
        gc.Enemy_Count(rifle);
        Assert.NotNull(GameObject.Find("Drop_Objs2(Clone)"));
        Engine.Run(1.4f);
        // Unity's bool conversion is false once the object is destroyed, which here happens
        // between 1.4 s and 1.6 s after the kill.
        Assert.True(pistol);
        Engine.Run(0.2f);
        Assert.False(pistol);
        // The last kill brings the count to "0", and the gameplay panel turns 3 s later.
        gc.Enemy_Count(Enemies(gc)[0]);
        Assert.Equal("0", gc.GameUI_Texts[0].text);
        Turns_after(3, gc.Gameplay_Panel);
    }

    [Fact]
    public void Hacking_the_laptop_shows_three_codes_one_of_them_the_passcode()
    {
        Game_Controller gc = Play("Level=1");
        gc.Get_Codes();
        Assert.True(gc.PC_Msg.activeSelf && gc.FoundCode_Chk);
        Assert.All(gc.Passcode_imgs, i => Assert.True(i.activeSelf));
        // The first three passcode texts repeat in the last three, and one of them is PassCode.
        string[] codes = gc.Passcode_Texts.Take(3).Select(t => t.text).ToArray();
        Assert.Equal(codes, gc.Passcode_Texts.Skip(3).Select(t => t.text));
        Assert.Contains(gc.PassCode.ToString(), codes);
        Turns_after(3, gc.PC_Msg);
    }

    [Fact]
    public void A_completed_level_shows_its_panel_unlocks_the_next_and_pauses()
    {
        Game_Controller gc = Play("Level=4");
        // A GameController placed in the scene must be the one that Singleton returns after
        // completion.
        GameController placed = new GameObject("GameController").AddComponent<GameController>();
        Engine.Run(9.9f);
        gc.Level_Complete();
        Assert.True(gc.GC_Anim.activeSelf);
        Engine.Run(1.1f);
        Assert.True(gc.Lvl_Completed.activeSelf);
        Assert.False(gc.GC_Anim.activeSelf || gc.Gameplay_Panel.activeSelf);
        // The time taken is 0.1 + 9.9 + 1.1 = 11.1 s, shown as "11 Secs".
        Assert.Equal("11 Secs", gc.T.text);
        Assert.InRange(int.Parse(gc.Acc.text.TrimEnd('%')), 70, 89);
        // Completing level 4 unlocks 5, and timeScale 0 pauses the game.
        Assert.Equal(5, PlayerPrefs.GetInt("UnlockedLevel"));
        Assert.Same(placed, Singleton<GameController>.Instance);
        Assert.Equal(0, Time.timeScale);

        // An UnlockedLevel already above the completed level is kept at 9, not lowered.
        Play("Level=2", "UnlockedLevel=9").Level_Complete();
        Engine.Run(1.1f);
        Assert.Equal(9, PlayerPrefs.GetInt("UnlockedLevel"));
    }

    [Fact]
    public void Pause_halts_the_clock_and_resume_restarts_it()
    {
        Game_Controller gc = Play("Level=1");
        // While paused, the level 1 clock holds at 59 for 5 s, then drops to 54 after 5 s of
        // resumed play.
        gc.Level_Paused();
        Assert.True(gc.Lvl_Paused.activeSelf);
        Assert.False(gc.Gameplay_Panel.activeSelf);
        Engine.Run(5);
        Assert.Equal("59 Secs", gc.GameUI_Texts[3].text);
        gc.ResumeBtn();
        Assert.True(gc.Gameplay_Panel.activeSelf);
        Assert.False(gc.Lvl_Paused.activeSelf);
        Engine.Run(5);
        Assert.Equal("54 Secs", gc.GameUI_Texts[3].text);
    }

    [Fact]
    public void Game_over_tells_why_then_shows_the_fail_panel_with_cash_and_xp()
    {
        Game_Controller gc = Play("Level=3", "Cash=250", "Xp=0.4");
        gc.Level_GameOver("ENEMY");
        // A second game over does not replace the first reason's message.
        gc.Level_GameOver("CAM");
        Assert.Equal("BRUTAL GUARDS ATTACKS MADE YOU PASS OUT.", gc.GO_Msg.text);
        Assert.Equal("250", gc.Cash_Txt.text);
        Assert.Equal(0.4f, gc.Xp_Img.fillAmount);
        // The game over stores 2 under "Lvl3" and shows the saved cash and Xp fill.
        Assert.Equal(2, PlayerPrefs.GetInt("Lvl3"));
        Turns_after(2, gc.Lvl_Failed);
        string[] reasons = { "CAM", "WINDOW", "LASER", "FAILEDTOHACK" };
        string[] messages = { "CAMERAS", "CALLED FOR BACKUP", "TOUCHED LASERS", "FAILED TO HACK" };
        for (int i = 0; i < reasons.Length; i++)
        {
            // Each reason string selects a message that contains the matching phrase.
            gc.Level_GameOver_Text(reasons[i]);
            Assert.Contains(messages[i], gc.GO_Msg.text);
        }
    }

    [Fact]
    public void Continue_takes_a_video_or_500_cash_and_revives_the_player()
    {
        Game_Controller gc = Play("Level=1", "Cash=400");
        gc.Level_GameOver("TIME");
        Engine.Run(2.1f);
        // Cash 400 is below the 500 cost, so the cash continue only shows a message.
        gc.Cash_Continue_Btn();
        Assert.Equal("SORRY,NOT ENOUGH CASH!", gc.Msg_Txt.text);
        Assert.False(gc.ContinueBtns[2].activeSelf);
        gc.Vid_Continue_Btn();
        Assert.True(gc.ContinueBtns[2].activeSelf);
        gc.Cam.GetComponent<Camera_Controller>().Gameplay_Mode = false;
        gc.Player.GetComponent<Player_BehaviourController>().Health = 20;
        // Continue restores health to 100%, gameplay mode and the panel, and restarts the clock at
        // 99 after 0.1 s.
        gc.Continue();
        Assert.Equal("100%", gc.GameUI_Texts[2].text);
        Assert.True(gc.Cam.GetComponent<Camera_Controller>().Gameplay_Mode && gc.Gameplay_Panel.activeSelf);
        Assert.False(gc.Lvl_Failed.activeSelf || gc.ContinueBtns[2].activeSelf);
        Engine.Run(0.1f);
        Assert.Equal("99 Secs", gc.GameUI_Texts[3].text);

        gc = Play("Level=1", "Cash=800");
        gc.Cash_Continue_Btn();
        // 800 − 500 leaves "300".
        Assert.Equal("300", gc.Cash_Txt.text);
        Assert.True(gc.ContinueBtns[2].activeSelf);
    }

    [Fact]
    public void Restart_loads_the_level_again_and_the_menu_saves_the_check()
    {
        Game_Controller gc = Play("Level=2");
        gc.Level_Paused();
        // Restart destroys the old controller, so Unity's bool is false. The new instance is on
        // index 1, with timeScale back to 1 after the pause.
        Program.Run("RestartBtn");
        Assert.False(gc);
        Assert.Equal(1, Game_Controller.Instance.LevelNo);
        Assert.Equal(1, Time.timeScale);

        Game_Controller.Instance.MenuBtn();
        Assert.Equal("MainMenu", Application.LevelToLoad);
        // Gameplay_Check is saved as 1 only when the menu is left after a completed level, which
        // also restores timeScale from 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Gameplay_Check"));
        gc = Play("Level=2");
        gc.Level_Complete();
        Engine.Run(1.1f);
        gc.MenuBtn();
        Assert.Equal(1, PlayerPrefs.GetInt("Gameplay_Check"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Doors_open_and_carve_the_nav_mesh_after_1_5_s()
    {
        Game_Controller gc = Play("Level=1");
        Game_Controller.Level_Design l = Level(gc);
        GameObject[] doors = { l.DoorstoBeOpened[0], l.Door_forPickuP, l.Doorfor_Pass };
        Assert.False(doors[0].GetComponent<Animator>().enabled);
        Engine.Run(0.5f);
        // Both calls enable the animators of all three doors checked.
        gc.Open_PickUPDoor();
        gc.Open_PassDoor();
        Assert.All(doors, d => Assert.True(d.GetComponent<Animator>().enabled));
        Engine.Run(1.3f);
        // Carving is still off 1.3 s after the calls and on, stationary only, by 1.6 s.
        Assert.All(doors, d => Assert.False(d.GetComponent<NavMeshObstacle>().carving));
        Engine.Run(0.3f);
        Assert.All(doors, d => Assert.True(d.GetComponent<NavMeshObstacle>().carving && d.GetComponent<NavMeshObstacle>().carveOnlyStationary));

        // This passes as long as the call on level 2 throws nothing.
        Play("Level=2").Open_PickUPDoor();
    }

    [Fact]
    public void Tips_and_messages_show_for_their_time()
    {
        Game_Controller gc = Play("Level=1");
        gc.Show_Tip();
        gc.StealthTip();
        gc.Cash_Picked();
        Assert.True(gc.TipText.activeSelf && gc.Cash_Msg.activeSelf && gc.Stealth_TImages.All(i => i.activeSelf));
        // Deadlines add up across calls: Cash_Msg turns near 1.5 s, the stealth images near 6 s
        // and TipText near 7.5 s after the calls.
        Turns_after(1.5f, gc.Cash_Msg);
        Turns_after(4.4f, gc.Stealth_TImages[1]);
        Turns_after(1.4f, gc.TipText);
        // Calling Show_Tip after the tip has timed out leaves it hidden.
        gc.Show_Tip();
        Assert.False(gc.TipText.activeSelf);
    }

    [Fact]
    public void Health_shows_and_the_police_cruisers_stop_seeing()
    {
        Game_Controller gc = Play("Level=1");
        gc.Count_Health(35);
        // Count_Health shows the value as a percentage.
        Assert.Equal("35%", gc.GameUI_Texts[2].text);
        gc.Alert_AllCrusiers();
        // Every police cruiser collider is disabled.
        Assert.All(gc.P_Cruiser, c => Assert.False(c.GetComponent<Collider>().enabled));
    }
}
