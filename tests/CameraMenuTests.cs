/*
 * Drives the Stage scene through World.Load and World.Run scripts to check mouse look, the
 * sensitivity slider and how its value carries across scenes, the pause menu's pages, time scale
 * and cues, and the FPS readout. Each test starts with World.Load and then chains World.Run steps.
 * Later assertions depend on the state the earlier steps left, so the order of steps within a test
 * matters.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Camera look and sensitivity, the pause menu and the FPS display in Stage.
public class CameraMenuTests
{
    [Fact]
    public void MouseTurnsTheFreeLookAndTheMainCameraFollows()
    {
        World.Load("Stage", "10\n30 MouseX=1 MouseY=1");
        var freeLook = World.Get<CinemachineFreeLook>("FreeLookCamera");
        // Mouse X input must turn the free-look X axis into the 30 to 50 range, while its Y axis
        // stays at 0 even with MouseY=1. The main camera must sit exactly where the free-look
        // camera is, and its x below -1 shows the turn moved it sideways.
        Assert.InRange(freeLook.m_XAxis.Value, 30f, 50f);
        Assert.Equal(0f, freeLook.m_YAxis.Value);
        Assert.Equal(World.Position("FreeLookCamera"), World.Position("MainCamera"));
        Assert.True(World.Position("MainCamera").x < -1f);
    }

    [Fact]
    public void SensitivitySliderDrivesTheTextAndCarriesIntoTheNextScene()
    {
        // A slider value of 7 must reach both the text, shown with two decimals as 7.00, and the
        // SettingManager's sensitivity.
        World.Load("Stage", "10\nset SensiSlider Slider.value 7\n2");
        Assert.Equal("7.00", World.Get<TextMeshProUGUI>("SensiText").text);
        Assert.Equal(7f, World.Get<SettingManager>("SettingManager").sensitivity);
        // After ScenesManager.SceneLoading, CameraScript and the slider both read 7, so the value
        // outlives the scene change.
        World.Run("click SceneManager ScenesManager.SceneLoading 1\n10");
        Assert.Equal(7f, World.Get<CameraScript>("CameraScript").sensitivity);
        Assert.Equal(7f, World.Get<Slider>("SensiSlider").value);
        // ResetSlider returns the stored sensitivity to 5 and plays the select cue once.
        World.Run("click CameraScript CameraScript.ResetSlider\n1");
        Assert.Equal(5f, World.Get<SettingManager>("SettingManager").sensitivity);
        Assert.Equal(1, World.Count("SFX/Select (cue 0)"));
    }

    [Fact]
    public void WithoutASettingManagerTheSensitivityFallsBackToFive()
    {
        // With the SettingManager object inactive, the slider's 8 is not taken up, and
        // CameraScript uses 5.
        World.Load("Stage", "set SettingManager GameObject.active false\nset SensiSlider Slider.value 8\n2");
        Assert.Equal(5f, World.Get<CameraScript>("CameraScript").sensitivity);
    }

    [Fact]
    public void PauseMenuStopsTimeAndWalksItsPages()
    {
        // One Escape press pauses the game: time scale 0, the cursor shown, the HUD hidden, the
        // main pause page shown and one pause cue.
        World.Load("Stage", "10\n1 Escape\n1");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.False(World.Find("HUD").activeSelf);
        Assert.True(World.Find("PauseMain").activeSelf);
        Assert.Equal(1, World.Count("SFX/Pause (cue 13)"));
        // Each of the four page calls opens its page with a confirm cue, four in all. Pause then
        // closes the sensitivity, sound and finish-check pages with one cancel cue.
        World.Run("click PauseCtrl PauseCtrl.SetSensitive\nclick PauseCtrl PauseCtrl.SetSound\nclick PauseCtrl PauseCtrl.GoToTitleCheck\nclick PauseCtrl PauseCtrl.FinChech");
        Assert.True(World.Find("SensitivityPage").activeSelf && World.Find("SoundPage").activeSelf && World.Find("TitleCheckPage").activeSelf && World.Find("FinCheckPage").activeSelf);
        Assert.Equal(4, World.Count("SFX/PauseConfirm (cue 17)"));
        World.Run("click PauseCtrl PauseCtrl.Pause");
        Assert.False(World.Find("SensitivityPage").activeSelf || World.Find("SoundPage").activeSelf || World.Find("FinCheckPage").activeSelf);
        Assert.Equal(1, World.Count("SFX/PauseCancel (cue 20)"));
        // BTG resumes the game, restoring time scale 1 and the HUD with one unpause cue. GoToTitle
        // must make TitleScene2 the active scene, and Fin, after a fresh load, must set
        // Engine.quit.
        World.Run("click PauseCtrl PauseCtrl.BTG\n1");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(World.Find("HUD").activeSelf);
        Assert.Equal(1, World.Count("SFX/Unpause (cue 16)"));
        World.Run("click PauseCtrl PauseCtrl.GoToTitle\n10");
        Assert.Equal("TitleScene2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        World.Load("Stage", "click PauseCtrl PauseCtrl.Fin\n10");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void PauseStopsScaledWaitsAndPhysicsButNotRealtimeFades()
    {
        // The pause comes after the player is placed near an enemy. While paused, the Battle AISAC
        // value still rises by more than 0.2 and the fade panel shows, but the player does not
        // move and fadeOut stays false until BTG resumes.
        World.Load("Stage", "10\nplace Pinos 45 0 0\n20\n1 Escape\n");
        var bgm = World.Get<CriWare.CriAtomSource>("BGMManager");
        float battle = bgm.aisac["Battle"];
        Vector3 position = World.Position("Pinos");
        World.Run("1 Space\n2 E I\n60");
        Assert.True(bgm.aisac["Battle"] > battle + 0.2f);
        Assert.Equal(position, World.Position("Pinos"));
        Assert.True(World.Find("FadePanel").activeSelf);
        Assert.False(World.Get<Fade>("Fade").fadeOut);
        World.Run("click PauseCtrl PauseCtrl.BTG\n40");
        Assert.True(World.Get<Fade>("Fade").fadeOut);
        Assert.True(World.Position("Pinos").y > position.y);
    }

    [Fact]
    public void FpsDisplayShowsTheRates()
    {
        World.Load("Stage", "10");
        // The FPS text must begin with fps: followed by 59.99 or 60, and it must contain fixed:50.
        Assert.Matches("^fps:(59.99|60)", World.Get<Text>("FPS").text);
        Assert.Contains("fixed:50", World.Get<Text>("FPS").text);
    }
}
