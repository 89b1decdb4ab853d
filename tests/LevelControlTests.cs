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
        Time.timeScale = 0;
        Engine.sceneBuilder = MissionScene.Build;
        Application.LoadLevel(1);
        return GameObject.Find("GameManager").GetComponent<LevelControl>();
    }

    private static bool Shown(string name)
    {
        return GameObject.Find("Canvas").transform.Find(name).gameObject.activeSelf;
    }

    [Fact]
    public void DayMissionOpens()
    {
        LevelControl control = Load("Day", 2);
        Assert.True(control.Levels[2].activeSelf);
        Assert.Equal("true", PlayerPrefs.GetString("MissionTwo"));
        Assert.Equal(4, GameObject.Find("M24_Gun").GetComponent<Gun>().Clip);
        Assert.True(Shown("Text_3"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void BriefingHidesAfter25Seconds()
    {
        Load("Day", 1);
        Engine.Run(24);
        Assert.True(Shown("Mission Text"));
        Engine.Run(2);
        Assert.False(Shown("Mission Text"));
    }

    [Fact]
    public void InstanceIsTheLoadedController()
    {
        Load("Day", 0).Restart();
        LevelControl.Instance.PauseBtn();
        Assert.True(GameObject.Find("GameManager").GetComponent<LevelControl>().PausePanel.activeSelf);
    }
}
