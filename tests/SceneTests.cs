/*
 * Runs whole scenes through World: each test loads a scene with a script, then checks the active
 * scene, named objects and components, and how many output lines contain a given text. The goal
 * test follows one path from reaching the goal area through the goal movie, frozen time and the
 * buttons to the next or the title scene. The others cover loading with its progress UI, the
 * managers carried between scenes, how long one-shot sounds last, and the dropdown sample's text.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Goal, scene loading, the sound manager and the dropdown sample.
public class SceneTests
{
    [Fact]
    public void GoalAreaLoadsTheNextScene()
    {
        // Placing Pinos inside the goal area is enough to reach FinalStage; no button click is
        // needed here.
        World.Load("Stage", "10\nplace Pinos -20 0 96\n10");
        Assert.Equal("FinalStage", SceneManager.GetActiveScene().name);
        // Count matches output lines by substring, so 1 means the load was requested once, not
        // once for every step Pinos spent in the area.
        Assert.Equal(1, World.Count("scene load FinalStage"));
    }

    [Fact]
    public void GoalMovieFreezesThePlayerRecordsTheTimeAndOffersTheButtons()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The goal time is written to Testdate.txt in the working directory, so a fresh temp
        // folder keeps the read below to this run; World turns off parallel tests, so no other
        // test runs while the directory is changed.
        Directory.SetCurrentDirectory(folder);
        World.Load("Stage", "60\nset ProtoGoalMovie GameObject.active true\n2");
        Assert.Equal(1, World.Count("timeline Play ProtoGoalMovie"));
        Assert.Equal(1, World.Count("SFX/Goal (cue 62)"));
        Assert.False(World.Get<PMover>("Pinos").enabled);
        Assert.StartsWith("Stage： 1.0", File.ReadAllText(Path.Combine(folder, "Testdate.txt")));
        World.Run("360");
        // With no grapple to end, the freeze throws nothing and plays no landing sound.
        Assert.Equal(0, World.Count("Exception"));
        Assert.Equal(1, World.Count("SFX/Landing (cue 6)"));
        // Time stays frozen while the buttons are shown; the Goal click below puts the time scale
        // back to 1 before the next scene loads.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(World.Find("TitleButton").activeSelf && World.Find("NextButton").activeSelf && Cursor.visible);
        World.Run("click ProtoGoalMovie ProtoGoalMovie.Goal\n10");
        Assert.Equal(1, World.Count("timeline Pause ProtoGoalMovie"));
        Assert.Equal(1, World.Count("SFX/Select (cue 0)"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("FinalStage", SceneManager.GetActiveScene().name);
        // The player in the active movie's trigger plays it again.
        World.Load("Stage", "set ProtoGoalMovie GameObject.active true\n2\nplace Pinos 0 0 -10\n2");
        // The expected count is 2, not 1, because the play line from the first load in this test
        // is still counted.
        Assert.Equal(2, World.Count("timeline Play ProtoGoalMovie"));
        World.Run("click ProtoGoalMovie ProtoGoalMovie.Title\n10");
        Assert.Equal("TitleScene2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceneLoadingKeepsOneManagerAndShowsProgress()
    {
        World.Load("TitleScene2", "5\nclick SceneManager ScenesManager.SceneLoading 1\n2");
        Assert.True(World.Find("LoadUI").activeSelf);
        Assert.False(World.Find("TitleMenu").activeSelf);
        // Read two steps after the click, the slider already shows some progress while the load
        // runs.
        Assert.True(World.Get<Slider>("LoadSlider").value > 0f);
        World.Run("10");
        Assert.Equal("Stage", SceneManager.GetActiveScene().name);
        // After arriving in Stage there is exactly one of each carried-over manager, so a second
        // copy is not kept.
        Assert.Equal(1, World.Objects("SceneManager"));
        Assert.Equal(1, World.Objects("CRIAtom"));
        Assert.Equal(1, World.Objects("SettingManager"));
        Assert.False(World.Find("LoadUI").activeSelf);
        World.Run("click SceneManager ScenesManager.PlaySelectSound\nclick SceneManager ScenesManager.LoadScene Prototype\n10");
        Assert.Equal(1, World.Count("SFX/Select (cue 0)"));
        Assert.Equal("Prototype", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OneShotSoundsGoAfterTheirWaveformWhileLoopsStay()
    {
        World.Load("Stage", "1");
        var manager = World.Get<SoundManager_01>("CRIAtom");
        // One-shot sounds are parented under the manager's object; Sound returns the latest source
        // with that cue name.
        Assert.Same(manager.transform, World.Sound("Landing").transform.parent);
        World.Run("22");
        Assert.NotNull(World.Sound("Landing"));
        World.Run("10");
        // Somewhere between 23 and 33 steps the landing sound object is gone, while the looping
        // ambience is still present.
        Assert.Null(World.Sound("Landing"));
        Assert.NotNull(World.Sound("EnvironmentLoop"));
        Assert.Equal("BGM", manager.GetCueSheetsName(SoundManager_01.SoundType.BGM));
        // The name comes from index 3 of the BGM type, so reordering that type's cues changes this
        // result.
        Assert.Equal("BossBattleMusic", manager.GetCueName(SoundManager_01.SoundType.BGM, 3));
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrTheError()
    {
        World.Load("TitleScene2", "1\nclick DropdownSample DropdownSample.OnButtonClick");
        // With neither dropdown chosen, the sample writes the error text instead of the values.
        Assert.Equal("Error: Please make a selection", World.Get<TMPro.TextMeshProUGUI>("SelectedText").text);
        World.Run("set Dropdown TMP_Dropdown.value 1\nset DropdownWithPlaceholder TMP_Dropdown.value 2\nclick DropdownSample DropdownSample.OnButtonClick");
        // Values 1 and 2 come out joined by " - " on the line under the header.
        Assert.Equal("Selected values:\n1 - 2", World.Get<TMPro.TextMeshProUGUI>("SelectedText").text);
    }
}
