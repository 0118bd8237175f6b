// The engine's part of the game: builds the level scene in code, runs frames and passes
// typed commands to the level's scripts as the game's buttons, pickups and enemies would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the playable level as a tree of GameObjects and then acts as a console driver for it.
/// Open points Engine.sceneLoader at LoadScene and then loads the level. Unless sceneLoader is
/// replaced, every later scene load comes back through LoadScene, including loads that the level's
/// scripts start. The static fields hold the objects of the most recently built level and are read
/// by Run, PrintState and the tests; only a new BuildLevel replaces them. Main needs Open first,
/// then alternates one console command through Run with a one-line state dump from PrintState until
/// input ends.
/// </summary>
public static class Program
{
    public static UIScript ui;
    public static Text noH, xpText;
    public static FPSPlayer player;
    public static WeaponBehavior grenade;

    public static void Main()
    {
        Open();
        PrintState();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
            PrintState();
        }
    }

    // Loads the level scene at the level that PlayerPrefs "CurrentLevel" names and runs its first frame.
    public static void Open()
    {
        Engine.sceneLoader = LoadScene;
        Engine.LoadScene("Level01");
        Engine.Frame(0.02f);
    }

    public static void LoadScene(string scene)
    {
        // Scene "2" arrives as a build index from SceneManager.LoadSceneAsync, which stores the
        // index as text, and "Level01" comes from Open; both build the same level.
        if (scene == "2" || scene == "Level01")
        {
            BuildLevel();
            return;
        }
        // Other scenes build nothing; a null ui makes Run and PrintState report that no level is
        // loaded, while the other static fields keep the old objects.
        ui = null;
        Debug.Log(scene == "1" ? "Main menu" : "Level select");
    }

    public static void BuildLevel()
    {
        ui = Make("UI").AddComponent<UIScript>();
        GameObject canvas = Make("Canvas");
        ui.IngameSounds = Make("IngameSounds");
        ui.Levels = Make("Levels");
        ui.PlayerPostion = Make("PlayerPostion");
        // Builds five levels. Level i holds i + 2 zombies under an "Enemies"-tagged child, starts
        // inactive and gets spawn point i at (10 * i, 0, 5); level 3, for example, has 5 zombies
        // and spawns at x = 30.
        for (int i = 0; i < 5; i++)
        {
            GameObject level = Make("Level" + i, ui.Levels);
            GameObject enemies = Make("Enemies", level, "Enemies");
            for (int j = 0; j < i + 2; j++)
            {
                Make("Zombie", enemies);
            }
            level.SetActive(false);
            Make("Spawn" + i, ui.PlayerPostion).transform.position = new Vector3(10f * i, 0f, 5f);
        }
        GameObject fpsPlayer = Make("FPS Player");
        player = fpsPlayer.AddComponent<FPSPlayer>();
        PlayerWeapons weapons = fpsPlayer.AddComponent<PlayerWeapons>();
        weapons.weaponOrder = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            weapons.weaponOrder[i] = Make("Weapon" + i, fpsPlayer);
            // Overwritten on each pass, so grenade ends as the WeaponBehavior of Weapon4, the last
            // of the five.
            grenade = weapons.weaponOrder[i].AddComponent<WeaponBehavior>();
        }
        ui.PlayerProp = new[] { Make("Arms", fpsPlayer), Make("Gun", fpsPlayer) };
        foreach (string sound in new[] { "PickUPSound", "gc", "ele", "go", "MM" })
        {
            // Only the PickUPSound source starts enabled; the other four start disabled.
            Make(sound).AddComponent<AudioSource>().enabled = sound == "PickUPSound";
        }
        ui.HudSystemeyy = Make("HUD", canvas);
        ui.TotalEnemies = Make("TotalEnemies", ui.HudSystemeyy).AddComponent<Text>();
        ui.KilledEnemies = Make("KilledEnemies", ui.HudSystemeyy).AddComponent<Text>();
        ui.levelTimeText = Make("LevelTime", ui.HudSystemeyy).AddComponent<Text>();
        noH = Make("NoH", canvas, "NoH").AddComponent<Text>();
        Make("Healthbtn", canvas).AddComponent<Animator>();
        ui.healthToAdd = 50f;
        ui.btn_pause = Make("BtnPause", canvas);
        ui.dia_pause = Make("DiaPause", canvas);
        ui.dia_success = Make("DiaSuccess", canvas);
        ui.dia_failed = Make("DiaFailed", canvas);
        XPCounter xp = Make("XP", ui.dia_success).AddComponent<XPCounter>();
        xp.clip = new AudioClip();
        xp.XPText = xpText = Make("XPText", ui.dia_success).AddComponent<Text>();
        ui.dia_cash = Make("DiaCash", canvas);
        Make("CashIcon", ui.dia_cash).transform.position = new Vector3(100f, 50f, 0f);
        ui.cashText = Make("CashText", ui.dia_cash).AddComponent<Text>();
        ui.dollarImage = Make("Dollar", canvas);
        ui.loadingScreenBG = Make("Loading", canvas);
        ui.fillImage = Make("Fill", ui.loadingScreenBG).AddComponent<Image>();
        // The dialogs and the loading screen start hidden, while the HUD and the pause button stay
        // active.
        foreach (GameObject dialog in new[] { ui.dia_pause, ui.dia_success, ui.dia_failed, ui.loadingScreenBG })
        {
            dialog.SetActive(false);
        }
    }

    private static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        // A null parent leaves the object at the root.
        go.transform.parent = parent?.transform;
        return go;
    }

    // wait S, kill, hurt N, or the name of a UIScript method that a button or pickup calls.
    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The lookup accepts only public, parameterless instance methods declared on UIScript
        // itself, and it is used only after the built-in words. A UIScript method named wait, kill
        // or hurt therefore never runs when the word count matches the built-in form.
        MethodInfo method = words.Length == 0 ? null : typeof(UIScript).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
        if (words.Length == 2 && words[0] == "wait")
        {
            // Runs whole 0.02 s frames, rounded: wait 1 gives 50 frames and wait 0.06 gives 3.
            // This branch works without a loaded level, and text that float.Parse cannot read
            // throws.
            for (int i = (int)Math.Round(float.Parse(words[1]) / 0.02f); i > 0; i--)
            {
                Engine.Frame(0.02f);
            }
        }
        else if (ui == null)
        {
            Debug.Log("No level is loaded");
        }
        else if (words.Length == 1 && words[0] == "kill")
        {
            // KilledEnemies is given the remaining count, so after one kill in level 1 (three
            // zombies) it reads 2.
            ui.RemaingEnemies--;
            ui.KilledEnemies.text = ui.RemaingEnemies.ToString();
            ui.CheckEnemiesStatus();
        }
        else if (words.Length == 2 && words[0] == "hurt")
        {
            // Subtracts straight from hit points, with no lower bound in this code.
            player.hitPoints -= float.Parse(words[1]);
        }
        else if (method != null)
        {
            method.Invoke(ui, null);
            // One frame after the call lets the scripts' Start, Update and coroutines react before
            // the state is printed.
            Engine.Frame(0.02f);
        }
        else
        {
            Debug.Log("Unknown command: " + command);
        }
    }

    private static void PrintState()
    {
        if (ui == null)
        {
            // Without a level, only the saved PlayerPrefs values can be shown.
            Debug.Log("level " + PlayerPrefs.GetInt("CurrentLevel") + " | cash " + PlayerPrefs.GetInt("Cash") + " | no level loaded");
            return;
        }
        Debug.Log("level " + PlayerPrefs.GetInt("CurrentLevel") + " | time " + ui.levelTimeText.text
            + " | enemies " + ui.KilledEnemies.text + "/" + ui.TotalEnemies.text + " | cash " + ui.cashText.text
            + " | kits " + noH.text + " | hp " + player.hitPoints + " | grenades " + grenade.ammo
            + " | hud " + ui.HudSystemeyy.activeSelf + " pause " + ui.dia_pause.activeSelf + " success " + ui.dia_success.activeSelf
            + " failed " + ui.dia_failed.activeSelf + " | xp " + xpText.text + " | loading " + ui.fillImage.fillAmount);
    }
}
