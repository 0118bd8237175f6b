/*
 * Runs a single level's HUD, countdown, cash pickups and end-of-level dialogs, keeping progress
 * across scenes in PlayerPrefs keys CurrentLevel, LockLevels, Cash and ExtraHealth. Awake reads
 * the saved level index, and Start uses it to activate that level, place the player, count enemies
 * and pick a time limit before starting the countdown. The countdown restarts itself once per
 * second and opens the failure dialog at zero. CheckEnemiesStatus stops the clock and schedules
 * the success dialog, which advances saved progress and pays cash. Button handlers pause and
 * resume through Time.timeScale and load scenes asynchronously behind a fill bar.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIScript : MonoBehaviour
{

    public GameObject IngameSounds;
    private AudioSource source;
    public AudioClip clip;
    /// <summary>
    /// Both counts are set from the child count of the object tagged Enemies, and only for level
    /// indices 0 to 4.
    /// </summary>
    public int TotalCurrentLevelEnemies;
    /// <summary>
    /// CheckEnemiesStatus treats exactly 0 here as the win condition.
    /// </summary>
    public int RemaingEnemies;
    public Text TotalEnemies;
    public Text KilledEnemies;
    public GameObject Levels, PlayerPostion;
    public GameObject HudSystemeyy;
    public GameObject[] PlayerProp;
    public int score = 0;
    /// <summary>
    /// Seconds left on the clock. Start overwrites it per level; for any other level index the
    /// Inspector value stays.
    /// </summary>
    public float levelTime = 100f;
    public Text levelTimeText;
    public GameObject btn_pause, dia_pause, dia_success, dia_failed, dia_cash, dollarImage;
    public Text cashText;
    private int cashCounter, howManyCash;
    /// <summary>
    /// The dollar icon's starting position, restored after each flight so the next pickup starts
    /// from the same spot.
    /// </summary>
    private Vector3 dollarPrePos;
    /// <summary>
    /// While dollarCheck is true, Update moves the dollar icon toward the cash dialog.
    /// </summary>
    private bool dollarCheck, startTime;
    private AsyncOperation ao;
    public GameObject loadingScreenBG;
    public Image fillImage;
    private bool stop;
    private int ca;
    private bool Cashcountbool;
    private int currentCash;
    private int maxCurrentCash;
    private int TotalRewardedCash;
    private int currentlevel;
    private float duration1 = 1f;
    private float duration2 = 2f;
    private float duration3 = 1f;
    private int startValue = 1;
    private int DefaultExtraHealth = 0;
    public float healthToAdd;
    /// <summary>
    /// Guards against opening the failure dialog more than once.
    /// </summary>
    private bool failedShown = false;
    private bool amTrue = false;
    /// <summary>
    /// Once true, the next scheduled Time_Counter run exits without drawing or rescheduling, which
    /// freezes the clock.
    /// </summary>
    private bool timestop = false;
    private PlayerWeapons playerWeapons;
    private bool grendeCheck;
    private GameObject ShootingPlayer;
    public void hudsystemoff()
    {
        HudSystemeyy.SetActive(false);
    }
    public void hudsystemon()
    {
        HudSystemeyy.SetActive(true);
    }
    void Awake()
    {
        // The level index is read in Awake so that StartZombieGame, called from Start, already has
        // it for indexing the Levels and PlayerPostion children.
        this.currentlevel = PlayerPrefs.GetInt("CurrentLevel");
        print("1932");
        PlayerPrefs.SetInt("CLCGernade", 0);
        hidePlayer();
    }

    void Start()
    {
        print(PlayerPrefs.GetInt("CurrentLevel"));
        cashCounter = 0;
        howManyCash = 0;
        dollarImage.SetActive(false);
        dollarCheck = false;
        dollarPrePos = dollarImage.transform.position;
        Time.timeScale = 1;
        cashText.text = PlayerPrefs.GetInt("Cash").ToString();
        // The counter is reset to 0 here and StartZombieGame then adds 1, so every level starts
        // with one heal charge.
        PlayerPrefs.SetInt("ExtraHealth", 0);
        // Adds an AudioSource when none is attached, so source is never null for the counting
        // sound.
        if (GetComponent<AudioSource>() != null)
        {
            source = GetComponent<AudioSource>();
        }
        else
        {
            gameObject.AddComponent<AudioSource>();
            source = GetComponent<AudioSource>();
        }
        StartZombieGame();
        // Each branch sets the same enemy counts; only the time limit differs, for example 150
        // seconds for level 2 and 200 for level 4.
        if (currentlevel == 0)
        {
            TotalCurrentLevelEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            RemaingEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            TotalEnemies.text = TotalCurrentLevelEnemies.ToString();
            KilledEnemies.text = RemaingEnemies.ToString();
            levelTime = 100f;
            Debug.Log("Level Time " + levelTime);
        }
        else if (currentlevel == 1)
        {
            TotalCurrentLevelEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            RemaingEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            TotalEnemies.text = TotalCurrentLevelEnemies.ToString();
            KilledEnemies.text = RemaingEnemies.ToString();
            levelTime = 100;
            Debug.Log("Level Time " + levelTime);
        }
        else if (currentlevel == 2)
        {
            TotalCurrentLevelEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            RemaingEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            TotalEnemies.text = TotalCurrentLevelEnemies.ToString();
            KilledEnemies.text = RemaingEnemies.ToString();
            levelTime = 150f;
            Debug.Log("Level Time " + levelTime);
        }
        else if (currentlevel == 3)
        {
            TotalCurrentLevelEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            RemaingEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            TotalEnemies.text = TotalCurrentLevelEnemies.ToString();
            KilledEnemies.text = RemaingEnemies.ToString();
            levelTime = 180f;
            Debug.Log("Level Time " + levelTime);
        }
        else if (currentlevel == 4)
        {
            TotalCurrentLevelEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            RemaingEnemies = GameObject.FindGameObjectWithTag("Enemies").gameObject.transform.childCount;
            TotalEnemies.text = TotalCurrentLevelEnemies.ToString();
            KilledEnemies.text = RemaingEnemies.ToString();
            levelTime = 200f;
            Debug.Log("Level Time " + levelTime);
        }
        StartCoroutine(Time_Counter());
    }
    /// <summary>
    /// Adds one heal charge, plays the pickup sound and refreshes the charge label tagged NoH.
    /// </summary>
    public void HealPlayerheath()
    {
        PlayerPrefs.SetInt("ExtraHealth", (PlayerPrefs.GetInt("ExtraHealth") + 1));
        GameObject.Find("PickUPSound").gameObject.GetComponent<AudioSource>().Play();
        GameObject.FindGameObjectWithTag("NoH").gameObject.GetComponent<Text>().text = PlayerPrefs.GetInt("ExtraHealth").ToString();
    }
    void Update()
    {
       
        // Slerp with Time.deltaTime * 1.5 closes a fixed fraction of the remaining gap each frame,
        // about 2.5% at 60 fps, so the icon slows as it nears the cash dialog.
        if (dollarCheck)
        {
            dollarImage.transform.position = Vector3.Slerp(dollarImage.transform.position, dia_cash.transform.GetChild(0).transform.position, Time.deltaTime * 1.5f);
        }


    }
    /// <summary>
    /// Each run draws the clock, waits one scaled second, subtracts one and starts a fresh copy of
    /// itself while time remains. Setting Time.timeScale to 0 while paused stalls the wait.
    /// </summary>
    public IEnumerator Time_Counter()
    {
        

        if(!timestop)
        {
            string seconds, minutes;
            // For levelTime 150 the minutes are Floor(2.5) = 2 and the seconds are 150 % 60 = 30,
            // which gives "00:02:30".
            minutes = Mathf.Floor(levelTime / 60).ToString("00");
            seconds = (levelTime % 60).ToString("00");
            levelTimeText.text = "00:" + minutes + ":" + seconds;
            
            yield return new WaitForSeconds(1f);
            levelTime = levelTime - 1;

            // Starting at a whole number and subtracting 1 each tick, the value reaches exactly 0,
            // which fails the level unless the dialog was already shown.
            if (levelTime > 0)
            {
                StartCoroutine(Time_Counter());
            }
            else if (levelTime == 0 && failedShown == false)
            {
                Dia_Failed();
                failedShown = true;
            }

        }
    }
    public void showlevelretry()
    {
        Application.LoadLevel("Level01");
    }
    /// <summary>
    /// Counts a label up from startValue to targetVal over about duration seconds after an optional
    /// delay, playing the clip whenever the source is idle.
    /// </summary>
    IEnumerator CountUpToTarget(Text label, int targetVal, float duration, float delay = 1f, string prefix = "")
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        var current = startValue;
        int step = 1;
        while (current < targetVal)
        {
            // The step equals targetVal * deltaTime / duration. For a target of 125, a duration of
            // 1 and a deltaTime of 0.02, that is 2.5, truncated to 2. The minimum is 1, so the
            // loop always ends, and the clamp below stops on the exact target.
            step = (int)(targetVal / (duration / Time.deltaTime));
            if (step == 0)
                step = 1;

            current += step;

            if (!source.isPlaying)
                source.PlayOneShot(clip);
            current = Mathf.Clamp(current, 0, targetVal);
            label.text = prefix + current;
            yield return null;
        }
    }
    public void CheckEnemiesStatus()
    {
        if (RemaingEnemies == 0)
        {
            timestop = true;
            // The success dialog opens after a 6-second delay, and the clock is frozen in the
            // meantime.
            Invoke("Dia_Success", 6);
        }
    }
    public void Dia_Success()
    {
        IngameSounds.SetActive(false);

       GameObject.Find("gc").gameObject.GetComponent<AudioSource>().enabled = true;
       GameObject.Find("ele").gameObject.GetComponent<AudioSource>().enabled = true;
        print("helo_ammm");
        currentlevel = PlayerPrefs.GetInt("CurrentLevel");
        // Level 4 does not advance CurrentLevel. From level 2 with LockLevels at 2, CurrentLevel
        // and LockLevels both become 3 and LPImage rises by 0.1.
        if (PlayerPrefs.GetInt("CurrentLevel") != 4)
        {
            PlayerPrefs.SetInt("CurrentLevel", (PlayerPrefs.GetInt("CurrentLevel") + 1));
            print(PlayerPrefs.GetInt("CurrentLevel"));
            if (PlayerPrefs.GetInt("LockLevels") < PlayerPrefs.GetInt("CurrentLevel"))
            {
                PlayerPrefs.SetInt("LockLevels", PlayerPrefs.GetInt("CurrentLevel"));
                PlayerPrefs.SetFloat("LPImage", (PlayerPrefs.GetFloat("LPImage") + 0.1f));
            }
        }
        btn_pause.SetActive(false);
        dia_success.SetActive(true);
        // The payout is the score plus a flat 300.
        PlayerPrefs.SetInt("Cash", (PlayerPrefs.GetInt("Cash") + score + 300));

        hudsystemoff();
    }
    public void Dia_Failed()
    {
        IngameSounds.SetActive(false);
        // The level is hidden using the index read in Awake, before the index is re-read from
        // PlayerPrefs.
        Levels.gameObject.transform.GetChild(currentlevel).gameObject.SetActive(false);
        GameObject.Find("go").gameObject.GetComponent<AudioSource>().enabled = true;
        GameObject.Find("ele").gameObject.GetComponent<AudioSource>().enabled = true;

        currentlevel = PlayerPrefs.GetInt("CurrentLevel");
        dia_failed.SetActive(true);
        hudsystemoff();

    }
    public void Dia_Paused()
    {
        IngameSounds.SetActive(false);
        GameObject.Find("MM").gameObject.GetComponent<AudioSource>().enabled = true;
        // Setting the time scale to 0 freezes scaled-time motion and the countdown until
        // Btn_Resume sets it back to 1.
        Time.timeScale = 0;
        dia_pause.SetActive(true);
        hudsystemoff();
    }

    public void Btn_MainMenu()
    {
        // Each navigation button resets the time scale before loading, so the next scene does not
        // start frozen.
        Time.timeScale = 1;
        AdManager.Ads();
        LoadTheLevel(1);
    }
    public void Btn_Paused()
    {
        Dia_Paused();
    }

    public void Btn_Restart()
    {

        Time.timeScale = 1;
        AdManager.Ads();
        LoadTheLevel(2);
    }
    public void Btn_Levels_Am()
    {
        Time.timeScale = 1;

        AdManager.Ads();
        LoadTheLevel(3);
    }
    public void Btn_Resume()
    {
        Time.timeScale = 1;
        IngameSounds.SetActive(true);
       GameObject.Find("MM").gameObject.GetComponent<AudioSource>().enabled = false;
        dia_pause.SetActive(false);
        hudsystemon();
    }
    public void Btn_Next()
    {

        Time.timeScale = 1;
        AdManager.Ads();
        LoadTheLevel(2);
    }

    public void StartZombieGame()
    {
        Time.timeScale = 1;
        // The children of Levels and PlayerPostion are indexed by level number, so each needs a
        // child for every level index that can be used.
        Levels.gameObject.transform.GetChild(currentlevel).gameObject.SetActive(true);
        playerWeapons = FindObjectOfType<PlayerWeapons>();
        GameObject.Find("FPS Player").gameObject.transform.position = PlayerPostion.transform.GetChild(currentlevel).gameObject.transform.position;
        ShootingPlayer = GameObject.Find("FPS Player").gameObject;
        hudsystemon();

        PlayerPrefs.SetInt("ExtraHealth", (PlayerPrefs.GetInt("ExtraHealth") + 1));
        GameObject.FindGameObjectWithTag("NoH").gameObject.GetComponent<Text>().text = PlayerPrefs.GetInt("ExtraHealth").ToString();
    }
    public void AddGrenadePick_AM()
    {
        // The weapon in slot 4 of weaponOrder gets one extra round of ammo.
        playerWeapons.weaponOrder[4].GetComponent<WeaponBehavior>().ammo = playerWeapons.weaponOrder[4].GetComponent<WeaponBehavior>().ammo + 1;
    }
    public void ApplyExtraHealthoPlayer()
    {
        // Healing happens only when a charge remains and hit points are at 40 or below. In that
        // case one charge is used up, the heal button's Animator is turned off and the label is
        // refreshed either way.
        if (PlayerPrefs.GetInt("ExtraHealth") > 0 && ShootingPlayer.GetComponent<FPSPlayer>().hitPoints <= 40)
        {
            ShootingPlayer.GetComponent<FPSPlayer>().HealPlayer(healthToAdd, false);
            PlayerPrefs.SetInt("ExtraHealth", (PlayerPrefs.GetInt("ExtraHealth") - 1));
            print(ShootingPlayer.GetComponent<FPSPlayer>().hitPoints.ToString());
            GameObject.Find("Healthbtn").gameObject.GetComponent<Animator>().enabled = false;

        }
        GameObject.FindGameObjectWithTag("NoH").gameObject.GetComponent<Text>().text = PlayerPrefs.GetInt("ExtraHealth").ToString();
    }
    public void BtnLevels()
    {
        AdManager.Ads();

        LoadTheLevel(2);
    }
    public void LoadTheLevel(int sceneIndex)
    {
        loadingScreenBG.gameObject.SetActive(true);
        fillImage.gameObject.SetActive(true);
        StartCoroutine(LoadLevelWithRealProgressBar(sceneIndex));
    }

    IEnumerator LoadLevelWithRealProgressBar(int sceneIndex)
    {
        ao = SceneManager.LoadSceneAsync(sceneIndex);
        ao.allowSceneActivation = true;
        while (!ao.isDone)
        {
            fillImage.fillAmount = ao.progress;
            // Unity's scene loading reports progress up to 0.9 before activation, so the bar jumps
            // to full at that point.
            if (ao.progress == 0.9f)
            {
                fillImage.fillAmount = 1;
            }
            yield return null;
        }
    }
    /// <summary>
    /// The icon flies for 2 seconds before DollarMethod pays out. Two calls within that window
    /// queue two payouts of 10 each.
    /// </summary>
    public void GiveCash()
    {
        dollarImage.gameObject.SetActive(true);
        dollarCheck = true;
        Invoke("DollarMethod", 2f);
    }
    void DollarMethod()
    {
        // Each payout adds 10 to the saved Cash, then resets and hides the icon and refreshes the
        // cash label.
        cashCounter += 10;
        howManyCash = 10;
        PlayerPrefs.SetInt("Cash", (PlayerPrefs.GetInt("Cash") + howManyCash));
        dollarCheck = false;
        dollarImage.transform.position = dollarPrePos;
        dollarImage.gameObject.SetActive(false);
        cashText.text = PlayerPrefs.GetInt("Cash").ToString();
    }
    /// <summary>
    /// Turns every object in PlayerProp on; hidePlayer, called from Awake, turns them all off.
    /// </summary>
    public void showPlayer()
    {
        foreach (GameObject go in PlayerProp)
        {
            go.SetActive(true);
        }
    }
    public void hidePlayer()
    {
        foreach (GameObject go in PlayerProp)
        {
            go.SetActive(false);
        }
    }

}
