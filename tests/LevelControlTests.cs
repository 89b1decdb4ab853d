/*
 * Checks the mission controller by loading scene 1 with a given mode and level, running frames and
 * pressing its buttons. Load resets the prefs, the interstitial count and timeScale first, so
 * every test starts from the same point. PlayerPrefs, the scene list, Time.timeScale and
 * Console.Error are static and shared between tests, which is why parallel runs are turned off. A
 * controller must be looked up again after any reload.
 */
using System;
using System.IO;
using FyberPlugin;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelControlTests
{
    private static LevelControl Load(string mode, int level)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("Mode", mode);
        PlayerPrefs.SetInt("Level", level);
        Interstitial.shown = 0;
        // timeScale starts at 0 so that a load that opens no mission can be seen leaving it there.
        Time.timeScale = 0;
        Engine.sceneBuilder = MissionScene.Build;
        Application.LoadLevel(1);
        return GameObject.Find("GameManager").GetComponent<LevelControl>();
    }

    private static bool Shown(string name)
    {
        return GameObject.Find("Canvas").transform.Find(name).gameObject.activeSelf;
    }

    /// <summary>
    /// The end of a mission: its panel shown, play stopped, and one interstitial and no error,
    /// however many frames follow.
    /// </summary>
    private static void AssertEnded(LevelControl control, GameObject panel)
    {
        Assert.True(panel.activeSelf);
        Assert.False(control.PauseButton.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(GameObject.Find("GameManager").GetComponent<AudioSource>().enabled);
        Assert.All(new[] { "Slider", "4x", "8x", "ScopeText" }, name => Assert.False(Shown(name)));
        Assert.Equal(1, Interstitial.shown);
        // Standard error is captured for 50 more frames, because Send logs exceptions there rather
        // than throwing them.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        Engine.Run(1);
        Console.SetError(error);
        Assert.Equal(1, Interstitial.shown);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    /// <summary>
    /// Day 2 opens index 2 with clip 4, Night 6 opens index 5 with clip 8, and mode "empty" opens
    /// nothing and leaves the flag unset.
    /// </summary>
    [Theory]
    [InlineData("Day", 2, 2, "MissionTwo", 4)]
    [InlineData("Night", 6, 5, "MissionSix", 8)]
    [InlineData("empty", 2, -1, "MissionTwo", 0)]
    public void MissionOpens(string mode, int level, int opened, string flag, int clip)
    {
        LevelControl control = Load(mode, level);
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal(i == opened, control.Levels[i].activeSelf);
            Assert.Equal(i == opened, Shown("Text_" + (i + 1)));
        }
        Assert.Equal(opened >= 0 ? "true" : "", PlayerPrefs.GetString(flag));
        Assert.Equal(clip, GameObject.Find("M24_Gun").GetComponent<Gun>().Clip);
        Assert.Equal(opened >= 0 ? 1 : 0, Time.timeScale);
    }

    [Theory]
    [InlineData("Day", 0, 35)]
    [InlineData("Night", 8, 40)]
    public void CountdownEndsInGameOver(string mode, int level, int seconds)
    {
        LevelControl control = Load(mode, level);
        // Day gives 35 seconds: after 5 seconds, which is 250 frames, the timer reads "00 : 30".
        Engine.Run(5);
        Assert.Equal("00 : " + (seconds - 5), control.text.text);
        // This brings the total to 34.9 seconds, just short of the limit; the next 0.2 seconds
        // crosses it.
        Engine.Run(seconds - 5.1f);
        Assert.False(control.GameOver.activeSelf);
        Engine.Run(0.2f);
        AssertEnded(control, control.GameOver);
    }

    [Theory]
    [InlineData("Day", 0)]
    [InlineData("Night", 7)]
    public void LastEnemyGoneWins(string mode, int level)
    {
        LevelControl control = Load(mode, level);
        PlayerPrefs.SetString("Show", "true");
        GameObject.FindWithTag("Enemy").SetActive(false);
        Engine.Run(2);
        Assert.False(control.GameWin.activeSelf);
        // The win panel is expected to appear between 0.7 and 0.9 seconds after the last enemy
        // goes.
        GameObject.FindWithTag("Enemy").SetActive(false);
        Engine.Run(0.7f);
        Assert.False(control.GameWin.activeSelf);
        Engine.Run(0.2f);
        AssertEnded(control, control.GameWin);
    }

    [Fact]
    public void PauseStopsTheCountdownAndResumeGoesOn()
    {
        LevelControl control = Load("Day", 0);
        Engine.Run(1);
        control.PauseBtn();
        // While paused, the countdown stays at 34 for two seconds; after the resume, two more
        // seconds bring it to 32.
        Engine.Run(2);
        Assert.True(control.PausePanel.activeSelf);
        Assert.Equal("00 : 34", control.text.text);
        control.Resume();
        Engine.Run(2);
        Assert.False(control.PausePanel.activeSelf);
        Assert.Equal("00 : 32", control.text.text);
    }

    [Fact]
    public void RestartOpensTheMissionAnew()
    {
        Load("Day", 0);
        // This goes past the 35-second limit, so the mission has already ended in game over before
        // the restart.
        Engine.Run(35.1f);
        GameObject.Find("GameManager").GetComponent<LevelControl>().Restart();
        // The controller is fetched again because the restart rebuilt the scene.
        LevelControl control = GameObject.Find("GameManager").GetComponent<LevelControl>();
        Engine.Run(1);
        Assert.Equal("00 : 34", control.text.text);
        Assert.Equal(1, Time.timeScale);
        Assert.False(control.GameOver.activeSelf);
        Assert.True(control.PauseButton.activeSelf);
        Assert.True(control.Levels[0].activeSelf);
        Assert.True(Shown("Slider"));
    }

    [Fact]
    public void HomeLoadsTheMenu()
    {
        Load("Day", 0).Home();
        Assert.Equal(0, Application.loadedLevel);
        // Find returns null here, which the implicit bool conversion turns into false.
        Assert.False(GameObject.Find("GameManager"));
    }

    [Theory]
    [InlineData("Day", 2, "level_3", 4)]
    [InlineData("Night", 10, "level_10", 10)]
    public void NextSavesTheLevelAndLoadsTheMenu(string mode, int level, string key, int value)
    {
        Load(mode, level).Next();
        Assert.Equal(value, PlayerPrefs.GetInt(key));
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void QuitClearsTheMissionPick()
    {
        Load("Day", 3);
        Engine.Quit();
        Assert.Equal("empty", PlayerPrefs.GetString("Mode"));
        Assert.Equal(0, PlayerPrefs.GetInt("Level"));
        // Reloading after the quit shows that the cleared pick opens no level and leaves the clip
        // at 0.
        Application.LoadLevel(1);
        Assert.DoesNotContain(GameObject.Find("GameManager").GetComponent<LevelControl>().Levels, level => level.activeSelf);
        Assert.Equal(0, GameObject.Find("M24_Gun").GetComponent<Gun>().Clip);
    }

    [Fact]
    public void BriefingHidesAfter25Seconds()
    {
        Load("Day", 1);
        // The briefing text is still shown at 24 seconds and hidden by 26.
        Engine.Run(24);
        Assert.True(Shown("Mission Text"));
        Engine.Run(2);
        Assert.False(Shown("Mission Text"));
    }

    [Fact]
    public void InstanceIsTheLoadedController()
    {
        Load("Day", 0).Restart();
        // After the restart, Instance must point to the new controller, not the one that was
        // replaced.
        LevelControl.Instance.PauseBtn();
        Assert.True(GameObject.Find("GameManager").GetComponent<LevelControl>().PausePanel.activeSelf);
    }
}
