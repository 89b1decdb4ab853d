/*
 * Runs one mission scene. Awake reads the saved "Mode" and "Level" preferences, activates the
 * matching entry of Levels, sets the gun's Clip and shows that mission's text, while Brief hides
 * "Mission Text" after 25 seconds. Each frame, Update counts down one of two timers chosen by
 * Level; when that timer runs out, it freezes time and shows GameOver with an interstitial ad.
 * Update then starts WinPanel once no object tagged "Enemy" remains, and the won flag keeps that
 * to a single start. The public methods are meant for pause, resume, restart, home and next
 * buttons, and OnApplicationQuit resets Mode and Level.
 */
using System.Collections;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;

public class LevelControl : MonoBehaviour
{
    /// <summary>
    /// Indexed from Awake: Day levels 0 to 4 use the same index, and Night levels 6 to 10 use Level
    /// minus one, so every branch needs ten entries.
    /// </summary>
    public GameObject[] Levels;
    /// <summary>
    /// Receives the countdown string that Update writes on every frame of a timed level.
    /// </summary>
    public Text text;
    public GameObject GameOver;
    public GameObject Player;
    public GameObject GameWin;
    public GameObject PausePanel;
    public GameObject PauseButton;
    /// <summary>
    /// Countdown in scaled seconds for Levels 0, 1, 2, 3 and 6. It drops by Time.deltaTime each
    /// frame and triggers game over once it goes below zero.
    /// </summary>
    private float timeleft = 35;
    /// <summary>
    /// Countdown for Levels 4, 7, 8, 9 and 10. It is handled the same way as timeleft but formatted
    /// with 80 instead of 70.
    /// </summary>
    private float FiveTime = 40;
    /// <summary>
    /// Set when WinPanel starts, so the win is handled once and not again on every later frame.
    /// </summary>
    private bool won = false;

    private static LevelControl instance = null;

    /// <summary>
    /// Awake stores the scene's component in instance, so this getter returns that component once
    /// Awake has run.
    /// </summary>
    public static LevelControl Instance
    {
        get { if(instance == null)
            {
                instance = new LevelControl();
            }
            return instance;  } }


    /// <summary>
    /// Mode selects the Day branch (Levels 0 to 4) or the Night branch (Levels 6 to 10). Any other
    /// combination, such as Level 5 or Mode "empty", activates no level and leaves Clip untouched.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // Brief waits in scaled time, so time spent paused postpones hiding the mission text.
        StartCoroutine(Brief());
        if(PlayerPrefs.GetString("Mode") == "Day")
        {
            // timeScale is global and survives scene loads, and GameOver, WinPanel and PauseBtn
            // leave it at 0, so it must be set back to 1 here.
            Time.timeScale = 1;
            if(PlayerPrefs.GetInt("Level") == 0)
            {
                print("Level 1");
                Levels[0].SetActive(true);
                PlayerPrefs.SetString("MissionZero", "true");
                // Transform.Find returns null if Player, FPSmain or M24_Gun is missing along this
                // path, and the chained call would then throw. For Level 0 the gun starts with a
                // Clip of 2.
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 2;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_1").gameObject.SetActive(true);
            }          
            else if (PlayerPrefs.GetInt("Level") == 1)
            {

                PlayerPrefs.SetString("MissionOne", "true");
                Levels[1].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 3;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_2").gameObject.SetActive(true);

            }
            else if (PlayerPrefs.GetInt("Level") == 2)
            {
                PlayerPrefs.SetString("MissionTwo", "true");
                Levels[2].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 4;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_3").gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") == 3)
            {
                PlayerPrefs.SetString("MissionThree", "true");
                Levels[3].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 5;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_4").gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") == 4)
            {

                PlayerPrefs.SetString("MissionFour", "true");
                Levels[4].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 10;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_5").gameObject.SetActive(true);
            }
        }
        else if(PlayerPrefs.GetString("Mode") == "Night")
        {
            Time.timeScale = 1;
            if (PlayerPrefs.GetInt("Level") == 6)
            {

                PlayerPrefs.SetString("MissionSix", "true");
                // Night levels are offset by one in the array: Level 6 activates Levels[5], and
                // Level 10 activates Levels[9].
                Levels[5].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 8;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_6").gameObject.SetActive(true);
            }

            else if (PlayerPrefs.GetInt("Level") == 7)
            {
                PlayerPrefs.SetString("MissionSeven", "true");
                Levels[6].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 10;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_7").gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") == 8)
            {
                PlayerPrefs.SetString("MissionEight", "true");
                Levels[7].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 7;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_8").gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") == 9)
            {
                PlayerPrefs.SetString("MissionNine", "true");
                Levels[8].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 7;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_9").gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") == 10)
            {

                PlayerPrefs.SetString("MissionTen", "true");
                Levels[9].SetActive(true);
                GameObject.Find("Player").gameObject.transform.Find("FPSmain").gameObject.transform.Find("M24_Gun").GetComponent<Gun>().Clip = 7;
                GameObject.Find("Canvas").gameObject.transform.Find("Text_10").gameObject.SetActive(true);
            }
        }

    }
    void Update()
    {
        // Level picks the timer: 0, 1, 2, 3 and 6 use timeleft, while 4, 7, 8, 9 and 10 use
        // FiveTime. Any other Level runs no timer and can never reach game over through time.
        if (PlayerPrefs.GetInt("Level") == 0 || PlayerPrefs.GetInt("Level") == 1 || PlayerPrefs.GetInt("Level") == 2 || PlayerPrefs.GetInt("Level") == 3 || PlayerPrefs.GetInt("Level") == 6)
        {
            print("level 1 to 4");
            timeleft -= Time.deltaTime;

            // Worked example: timeleft 20 gives minutes 20/70 ≈ 0.29 and seconds 20 % 70 = 20,
            // which the format pads to "00 : 20". Starting from 35, seconds equals timeleft for
            // the whole run.
            float minutes = timeleft / 70;
            float seconds = timeleft % 70;
            float fraction = ((timeleft * 70) % 100);

            text.text = string.Format("{0:00} : {1:00}", minutes, seconds, fraction);
       
            // The activeSelf check stops this block from running again on later frames. Once
            // timeScale is 0, deltaTime is also 0, so the timer stops falling.
            if (timeleft < 0 && !GameOver.activeSelf)
            {
                Time.timeScale = 0;
                PauseButton.SetActive(false);
                GameOver.SetActive(true);
                // GameObject.Find only returns active objects, so GameManager, Canvas, 4x, 8x and
                // ScopeText must all be active here or the chained calls throw.
                GameObject.Find("GameManager").GetComponent<AudioSource>().enabled = false;
                GameObject.Find("Canvas").gameObject.transform.Find("Slider").gameObject.SetActive(false);
                GameObject.Find("4x").gameObject.SetActive(false);
                GameObject.Find("8x").gameObject.SetActive(false);
                GameObject.Find("ScopeText").gameObject.SetActive(false);
                ShowAds.instance.ShowInterstecialAd();


            }
        }
        else if (PlayerPrefs.GetInt("Level") == 4 || PlayerPrefs.GetInt("Level") == 7 || PlayerPrefs.GetInt("Level") == 8 || PlayerPrefs.GetInt("Level") == 9 || PlayerPrefs.GetInt("Level") == 10)
        {
            print("level 5");
            FiveTime -= Time.deltaTime;

            // Example: FiveTime 30 gives 30/80 = 0.375 and 30 % 80 = 30, which is shown as "00 :
            // 30".
            float minutes = FiveTime / 80;
            float seconds = FiveTime % 80;
            float fraction = ((FiveTime * 80) % 100);

            text.text = string.Format("{0:00} : {1:00}", minutes, seconds, fraction);

            // Same game-over sequence as the timeleft branch, with the same activeSelf guard.
            if (FiveTime < 0 && !GameOver.activeSelf)
            {
                Time.timeScale = 0;
                PauseButton.SetActive(false);
                GameOver.SetActive(true);
                GameObject.Find("GameManager").GetComponent<AudioSource>().enabled = false;
                GameObject.Find("Canvas").gameObject.transform.Find("Slider").gameObject.SetActive(false);
                GameObject.Find("4x").gameObject.SetActive(false);
                GameObject.Find("8x").gameObject.SetActive(false);
                GameObject.Find("ScopeText").gameObject.SetActive(false);
                ShowAds.instance.ShowInterstecialAd();


            }
        }
     
        // The timer code above runs before this return, so it keeps counting on frames after a win
        // until WinPanel freezes time.
        if (won)
        {
            return;
        }

        // Level 0 counts as won as soon as no active object tagged Enemy exists, because
        // FindWithTag ignores inactive objects.
        if (PlayerPrefs.GetInt("Level") == 0)
        {
            if (GameObject.FindWithTag("Enemy") == null)
            {
                print("Game Win");
                // StartCoroutine runs WinPanel up to its first yield at once, so won is already
                // true by the ad check below and on every later frame.
                StartCoroutine(WinPanel());
                // WinPanel writes "true" to Show only after its delay, which is after this check,
                // so this ad appears only if the flag was already true beforehand. Showing the ad
                // sets the flag to "false".
                if (PlayerPrefs.GetString("Show") == "true")
                {
                    ShowAds.instance.ShowInterstecialAd();
                    PlayerPrefs.SetString("Show", "false");
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 1)
        {
            // From Level 1 on, the enemy check only counts while an active object with the level's
            // root name exists, here Level_2.
            if (GameObject.Find("Level_2"))
            {
                print("level 2");
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 2)
        {
            if (GameObject.Find("Level_3"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 3)
        {
            if (GameObject.Find("Level_4"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 4)
        {
            if (GameObject.Find("Level_5"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 6)
        {
            // No branch exists for Level 5, so that value is never won here.
            if (GameObject.Find("Level_6"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 7)
        {
            if (GameObject.Find("Level_7"))
            {
                print("level 5");
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 8)
        {
            if (GameObject.Find("Level_8"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 9)
        {
            if (GameObject.Find("Level_9"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }
        else if (PlayerPrefs.GetInt("Level") == 10)
        {
            if (GameObject.Find("Level_10"))
            {
                if (GameObject.FindWithTag("Enemy") == null)
                {
                    print("Game Win");
                    StartCoroutine(WinPanel());
                    if (PlayerPrefs.GetString("Show") == "true")
                    {
                        ShowAds.instance.ShowInterstecialAd();
                        PlayerPrefs.SetString("Show", "false");
                    }
                }
            }
        }

    }
    /// <summary>
    /// The 0.8 second wait uses scaled time. After it, time is frozen and the same scope UI as on
    /// game over is hidden, this time through Canvas's Transform.Find, which also reaches inactive
    /// children.
    /// </summary>
    IEnumerator WinPanel()
    {
        won = true;
        yield return new WaitForSeconds(0.8f);
        Time.timeScale = 0;
        GameWin.SetActive(true);
        PauseButton.SetActive(false);
        GameObject.Find("GameManager").GetComponent<AudioSource>().enabled = false;
        GameObject.Find("Canvas").gameObject.transform.Find("Slider").gameObject.SetActive(false);
        GameObject.Find("Canvas").gameObject.transform.Find("4x").gameObject.SetActive(false);
        GameObject.Find("Canvas").gameObject.transform.Find("8x").gameObject.SetActive(false);
        GameObject.Find("Canvas").gameObject.transform.Find("ScopeText").gameObject.SetActive(false);
        // Saved so that the win check in Update can show an ad on a later win.
        PlayerPrefs.SetString("Show", "true");
    }
    public void Restart()
    {

        // Reloads the current scene by build index. Awake then runs again and, for Day or Night
        // mode, resets timeScale and the timers.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Home()
    {

        // Loads scene 0 by build index and leaves Mode and Level unchanged.
        Application.LoadLevel(0);
    }
    /// <summary>
    /// Stores a level_N key for the current Level as the loaded scene index plus an offset, then
    /// returns to scene 0. Example: Day Level 2 in scene 1 stores level_3 = 1 + 3 = 4. Level 3 and
    /// Level 4 both add 4, and Level itself is never changed here.
    /// </summary>
    public void Next()
    {
        if (PlayerPrefs.GetString("Mode") == "Day")
        {
            if (PlayerPrefs.GetInt("Level") == 0)
            {
                print("1");
                PlayerPrefs.SetInt("level_1", Application.loadedLevel + 1);
            }
            else if (PlayerPrefs.GetInt("Level") == 1)
            {
                print("2");
                PlayerPrefs.SetInt("level_2", Application.loadedLevel + 2);
            }
            else if (PlayerPrefs.GetInt("Level") == 2)
            {
                print("3");
                PlayerPrefs.SetInt("level_3", Application.loadedLevel + 3);
            }
            else if (PlayerPrefs.GetInt("Level") == 3)
            {
                print("4");
                PlayerPrefs.SetInt("level_4", Application.loadedLevel + 4);
            }
            else if (PlayerPrefs.GetInt("Level") == 4)
            {
                print("5");
                PlayerPrefs.SetInt("level_5", Application.loadedLevel + 4);
            }
        }
        // This is a separate if rather than else if, but Mode can equal only one of the two
        // strings, so at most one key is written.
        if (PlayerPrefs.GetString("Mode") == "Night")
        {
            if (PlayerPrefs.GetInt("Level") == 6)
            {
                print("1");
                PlayerPrefs.SetInt("level_6", Application.loadedLevel + 5);
            }
            else if (PlayerPrefs.GetInt("Level") == 7)
            {
                print("2");
                PlayerPrefs.SetInt("level_7", Application.loadedLevel + 6);
            }
            else if (PlayerPrefs.GetInt("Level") == 8)
            {
                print("3");
                PlayerPrefs.SetInt("level_8", Application.loadedLevel + 7);
            }
            else if (PlayerPrefs.GetInt("Level") == 9)
            {
                print("4");
                PlayerPrefs.SetInt("level_9", Application.loadedLevel + 8);
            }
            else if (PlayerPrefs.GetInt("Level") == 10)
            {
                print("5");
                PlayerPrefs.SetInt("level_10", Application.loadedLevel + 9);
            }
        }
        Application.LoadLevel(0);
    }


    IEnumerator Brief()
    {
        yield return new WaitForSeconds(25f);
        // Transform.Find also reaches the child if it is inactive. If Canvas is absent or inactive
        // when the wait ends, GameObject.Find returns null and this line throws.
        GameObject.Find("Canvas").gameObject.transform.Find("Mission Text").gameObject.SetActive(false);
    }

    private void OnApplicationQuit()
    {
        // With Mode set to "empty", the next Awake matches neither branch, so no level is
        // activated until Mode is set again.
        PlayerPrefs.SetString("Mode", "empty");
        PlayerPrefs.SetInt("Level", 0);
        
    }

    public void Resume()
    {
        // Restores normal speed and hides PausePanel. PauseButton is not touched here.
        Time.timeScale = 1;
        PausePanel.SetActive(false);
    }

    public void PauseBtn()
    {
        // Freezing scaled time also halts both timers, Brief's wait and WinPanel's delay.
        Time.timeScale = 0;
        PausePanel.SetActive(true);
    }
}
