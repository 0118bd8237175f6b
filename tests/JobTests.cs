/*
 * Drives the game end to end through Program. Each test stores CurrentLevel and Cash in
 * PlayerPrefs and builds the level with Program.Open. It then sends commands through Program.Run
 * or calls UIScript methods directly, and checks HUD texts, active flags and saved PlayerPrefs.
 * Program, Engine and PlayerPrefs are all static, so the assembly attribute turns off parallel
 * tests. Every test reopens the level, but PlayerPrefs keys other than the two set by Open keep
 * their values from earlier tests. A wait of S seconds runs S / 0.02 frames, and each UIScript
 * command through Run adds one frame.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Setting both keys before Open keeps values from an earlier test from leaking into the level
    /// that is built.
    /// </summary>
    private static UIScript Open(int level, int cash = 0)
    {
        PlayerPrefs.SetInt("CurrentLevel", level);
        PlayerPrefs.SetInt("Cash", cash);
        Program.Open();
        return Program.ui;
    }

    private static bool Enabled(string sound)
    {
        // GameObject.Find only returns objects active in the hierarchy, so this assumes the sound
        // object is active.
        return GameObject.Find(sound).GetComponent<AudioSource>().enabled;
    }

    /// <summary>
    /// Each level index is paired with the countdown, in seconds, that it must start with.
    /// </summary>
    [Theory]
    [InlineData(0, 100f)]
    [InlineData(1, 100f)]
    [InlineData(2, 150f)]
    [InlineData(3, 180f)]
    [InlineData(4, 200f)]
    public void StartLevelActivatesItsSceneAndTime(int level, float time)
    {
        UIScript ui = Open(level, 40);
        for (int i = 0; i < 5; i++)
        {
            // Only the chosen level's child under Levels is active.
            Assert.Equal(i == level, ui.Levels.transform.GetChild(i).gameObject.activeSelf);
        }
        // The player must stand on the spawn point with the same index.
        Assert.Equal(ui.PlayerPostion.transform.GetChild(level).position, GameObject.Find("FPS Player").transform.position);
        Assert.Equal((level + 2).ToString(), ui.TotalEnemies.text);
        // Both counters start at the level's zombie count, level + 2.
        Assert.Equal((level + 2).ToString(), ui.KilledEnemies.text);
        Assert.Equal(time, ui.levelTime);
        Assert.Equal("1", Program.noH.text);
        Assert.Equal("40", ui.cashText.text);
        Assert.All(ui.PlayerProp, p => Assert.False(p.activeSelf));
    }

    [Fact]
    public void CountdownTicksEachSecondAndFailsAtZero()
    {
        UIScript ui = Open(0);
        // 100 s reads 00:01:40. One second of frames (50 of 0.02 s) takes it to 00:01:39 and 98
        // more to 00:00:01, and the last second ends the level as failed.
        Assert.Equal("00:01:40", ui.levelTimeText.text);
        Program.Run("wait 1");
        Assert.Equal("00:01:39", ui.levelTimeText.text);
        Program.Run("wait 98");
        Assert.Equal("00:00:01", ui.levelTimeText.text);
        Assert.False(ui.dia_failed.activeSelf);
        Program.Run("wait 1");
        Assert.True(ui.dia_failed.activeSelf);
    }

    [Fact]
    public void FailedHidesLevelAndOpensDialog()
    {
        UIScript ui = Open(2);
        ui.Dia_Failed();
        Assert.False(ui.IngameSounds.activeSelf);
        Assert.False(ui.Levels.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(Enabled("go"));
        Assert.True(Enabled("ele"));
        Assert.True(ui.dia_failed.activeSelf);
        Assert.False(ui.HudSystemeyy.activeSelf);
    }

    [Fact]
    public void WinOpensSuccessSixSecondsAfterLastKill()
    {
        // Level 1 has three zombies, so the third kill is the last. The time text must not change
        // after one second past that kill, and the success dialog and rewards are checked six
        // seconds after it.
        UIScript ui = Open(1, 50);
        PlayerPrefs.SetInt("LockLevels", 1);
        PlayerPrefs.SetFloat("LPImage", 0.1f);
        Program.Run("kill");
        Program.Run("kill");
        // Six seconds with enemies still alive must not open the success dialog.
        Program.Run("wait 6");
        Assert.False(ui.dia_success.activeSelf);
        Program.Run("kill");
        Program.Run("wait 1");
        string time = ui.levelTimeText.text;
        Program.Run("wait 5");
        Assert.Equal(time, ui.levelTimeText.text);
        // Winning level 1 moves CurrentLevel and LockLevels to 2, LPImage from 0.1 to 0.2 and Cash
        // from 50 to 350.
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("LockLevels"));
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("LPImage"), 4);
        Assert.Equal(350, PlayerPrefs.GetInt("Cash"));
        Assert.False(ui.btn_pause.activeSelf);
        Assert.True(ui.dia_success.activeSelf);
        Assert.False(ui.HudSystemeyy.activeSelf);
        // Btn_Next plus 0.06 s gives four frames, enough for the load to reach 0.9 and then
        // finish. The check goes through Program.ui because a new UIScript is built.
        Program.Run("Btn_Next");
        Program.Run("wait 0.06");
        Assert.True(Program.ui.Levels.transform.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void WinAtLastLevelStaysAtFour()
    {
        // Level 4 is the last of the five, so winning keeps the level, the lock and LPImage as
        // they were.
        UIScript ui = Open(4);
        PlayerPrefs.SetInt("LockLevels", 4);
        PlayerPrefs.SetFloat("LPImage", 0.4f);
        ui.Dia_Success();
        Assert.Equal(4, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(4, PlayerPrefs.GetInt("LockLevels"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("LPImage"));
    }

    [Fact]
    public void PauseHoldsTimerAndResumeRestoresAll()
    {
        UIScript ui = Open(0);
        Program.Run("Btn_Paused");
        // Three seconds of frames while paused must leave the countdown unchanged.
        Program.Run("wait 3");
        Assert.Equal("00:01:40", ui.levelTimeText.text);
        Assert.False(ui.IngameSounds.activeSelf);
        Assert.True(Enabled("MM"));
        Assert.True(ui.dia_pause.activeSelf);
        Assert.False(ui.HudSystemeyy.activeSelf);
        Program.Run("Btn_Resume");
        Assert.True(ui.IngameSounds.activeSelf);
        Assert.False(Enabled("MM"));
        Assert.False(ui.dia_pause.activeSelf);
        Assert.True(ui.HudSystemeyy.activeSelf);
        // After resuming, the countdown runs again.
        Program.Run("wait 1");
        Assert.Equal("00:01:39", ui.levelTimeText.text);
    }

    [Theory]
    [InlineData("Btn_MainMenu", "1")]
    [InlineData("Btn_Restart", "2")]
    [InlineData("Btn_Next", "2")]
    [InlineData("BtnLevels", "2")]
    [InlineData("Btn_Levels_Am", "3")]
    public void ButtonsLoadTheirSceneBehindTheLoadingBar(string button, string scene)
    {
        UIScript ui = Open(3);
        string loaded = null;
        // Records the requested scene while still building it through Program.LoadScene.
        Engine.sceneLoader = s => Program.LoadScene(loaded = s);
        StringWriter log = new StringWriter();
        // Console output is captured so the ad call's log line can be checked.
        Console.SetOut(log);
        Program.Run(button);
        Assert.Contains("Ad call", log.ToString());
        Assert.True(ui.loadingScreenBG.activeSelf);
        // Engine.Frame raises progress by 0.3 per frame up to 0.9, and the following frame loads
        // the scene. That is the fourth frame after the button: the one Run adds plus three waits.
        Assert.Equal(0.3f, ui.fillImage.fillAmount);
        Program.Run("wait 0.02");
        Assert.Equal(0.6f, ui.fillImage.fillAmount);
        Program.Run("wait 0.02");
        Assert.Equal(1f, ui.fillImage.fillAmount);
        Assert.Null(loaded);
        Program.Run("wait 0.02");
        Assert.Equal(scene, loaded);
        // Only scene 2 builds a level, and for it the rebuilt level must again be level 3; for
        // scenes 1 and 3, Program.ui is null.
        Assert.Equal(scene == "2", Program.ui != null && Program.ui.Levels.transform.GetChild(3).gameObject.activeSelf);
    }

    [Fact]
    public void MainMenuFromPauseRestoresTime()
    {
        Open(0);
        Program.Run("Btn_Paused");
        Program.Run("Btn_MainMenu");
        // Leaving through the main menu while paused must set the time scale back to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RetryReloadsLevelAtSavedLevel()
    {
        UIScript ui = Open(2);
        Program.Run("wait 5");
        // Retrying after five seconds builds a new UIScript at the saved level 2, whose countdown
        // starts again at 150 s.
        Program.Run("showlevelretry");
        Assert.NotSame(ui, Program.ui);
        Assert.True(Program.ui.Levels.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal("00:02:30", Program.ui.levelTimeText.text);
    }

    [Fact]
    public void HealthKitPickedUpAndUsed()
    {
        Open(0);
        // Picking up a kit raises the count from 1 to 2 and plays the pickup sound.
        Program.Run("HealPlayerheath");
        Assert.Equal("2", Program.noH.text);
        Assert.True(GameObject.Find("PickUPSound").GetComponent<AudioSource>().isPlaying);
        Program.Run("hurt 60");
        // At 40 hp a kit is used: 40 + 50 (healToAdd) gives 90, and the count drops to 1.
        Program.Run("ApplyExtraHealthoPlayer");
        Assert.Equal(90f, Program.player.hitPoints);
        Assert.Equal("1", Program.noH.text);
        Assert.False(GameObject.Find("Healthbtn").GetComponent<Animator>().enabled);
    }

    [Fact]
    public void HealthKitNotUsedAboveFortyOrWithNoneLeft()
    {
        Open(0);
        Program.Run("hurt 59");
        // At 41 hp no kit is used. At 40 the one kit heals to 90, and after falling to 0 with no
        // kits left nothing changes.
        Program.Run("ApplyExtraHealthoPlayer");
        Assert.Equal(41f, Program.player.hitPoints);
        Assert.Equal("1", Program.noH.text);
        Program.Run("hurt 1");
        Program.Run("ApplyExtraHealthoPlayer");
        Program.Run("hurt 90");
        Program.Run("ApplyExtraHealthoPlayer");
        Assert.Equal(0f, Program.player.hitPoints);
        Assert.Equal("0", Program.noH.text);
    }

    [Fact]
    public void GrenadePickupAddsAmmo()
    {
        Open(0);
        Program.Run("AddGrenadePick_AM");
        Program.Run("AddGrenadePick_AM");
        // Program.grenade is Weapon4's WeaponBehavior, so two pickups give it 2 rounds.
        Assert.Equal(2, Program.grenade.ammo);
    }

    [Fact]
    public void CashPickupFliesDollarAndAddsTen()
    {
        UIScript ui = Open(0, 25);
        Vector3 start = ui.dollarImage.transform.position;
        Program.Run("GiveCash");
        Assert.True(ui.dollarImage.activeSelf);
        // Mid-flight, the dollar has moved right of its start but has not yet reached the cash
        // icon at x = 100.
        Assert.InRange(ui.dollarImage.transform.position.x, start.x + 1f, 99f);
        Program.Run("wait 2");
        // After two seconds, cash is 25 + 10 = 35 in both the text and PlayerPrefs, and the dollar
        // is back at its start and hidden.
        Assert.Equal("35", ui.cashText.text);
        Assert.Equal(35, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(start, ui.dollarImage.transform.position);
        Assert.False(ui.dollarImage.activeSelf);
    }

    [Fact]
    public void HudAndPlayerPropsToggle()
    {
        UIScript ui = Open(0);
        Program.Run("hudsystemoff");
        Assert.False(ui.HudSystemeyy.activeSelf);
        Program.Run("hudsystemon");
        Assert.True(ui.HudSystemeyy.activeSelf);
        Program.Run("showPlayer");
        Assert.All(ui.PlayerProp, p => Assert.True(p.activeSelf));
        Program.Run("hidePlayer");
        Assert.All(ui.PlayerProp, p => Assert.False(p.activeSelf));
    }

    [Fact]
    public void XPCountsUpOnSuccessDialogThenGoes()
    {
        UIScript ui = Open(0);
        Program.Run("wait 1");
        // The XP counter stays empty while the success dialog is hidden.
        Assert.Equal("", Program.xpText.text);
        ui.dia_success.SetActive(true);
        Program.Run("wait 0.5");
        Assert.InRange(int.Parse(Program.xpText.text), 2, 124);
        Assert.True(GameObject.Find("XP").GetComponent<AudioSource>().isPlaying);
        Program.Run("wait 1");
        // It ends at 125, and the XP object is then removed, so Find returns null.
        Assert.Equal("125", Program.xpText.text);
        Assert.Null(GameObject.Find("XP"));
    }
}
