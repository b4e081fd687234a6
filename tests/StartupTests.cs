// The start-up screens: the logo sequence, the options screen, the window mode applied,
// the controls screen and rebinding on a 3D button, run through the example's scenes.
using System.Linq;
using Manager.StartupMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StartupTests : EngineTest
{
    /// <summary>
    /// Finds row `CustomControl{row}` and returns the texts of its label, first input and second
    /// input, in that order.
    /// </summary>
    static string[] RowTexts(int row)
    {
        var t = Named("CustomControl" + row).transform;
        return new[] { t.Find("Text"), t.Find("InputOne/Text"), t.Find("InputTwo/Text") }.Select(x => x.GetComponent<Text>().text).ToArray();
    }
    /// <summary>
    /// Asserts that the event system delivered the click, then runs a frame so the click's handlers
    /// take effect.
    /// </summary>
    static void Click(GameObject target) { Assert.True(EventSystem.Click(target)); Frames(1); }

    // ---- the logo sequence

    [Fact]
    public void LogoSceneShowsEachLogoInTurnWithItsSoundThenGoesOnceInTheGame()
    {
        ExampleScenes();
        EngineLoop.LoadScene("loading");
        Frames(2);
        var logoScene = Object.FindObjectOfType<LogoScene>();
        var audio = logoScene.GetComponent<AudioSource>();
        GameObject studio = Named("Logo Studio"), title = Named("Logo Title");

        // At 1.2 s the studio logo shows with the "logo change" sound. By 2.2 s the title has
        // replaced it.
        Seconds(1.2f);
        Assert.True(studio.activeSelf);
        Assert.False(title.activeSelf);
        Assert.Contains(audio.Sounding, c => c.name == "logo change");
        Seconds(1f);
        Assert.False(studio.activeSelf);
        Assert.True(title.activeSelf);
        Assert.Equal("logo", Application.loadedLevelName);

        Press(KeyCode.A); // skips the title
        Frames(2);
        // The logo scene object outlives the load of "game" with its sound still playing, and is
        // gone half a second later.
        Assert.Equal("game", Application.loadedLevelName);
        Assert.True(logoScene);
        Assert.Contains(audio.Sounding, c => c.name == "logo change");
        Seconds(0.5f);
        Assert.False(logoScene);
        Assert.Null(Object.FindObjectOfType<LogoScene>());
        AssertNoErrors();
    }

    // ---- the options screen

    [Fact]
    public void OptionsScreenSlidesInSavesTheChoicesAndGoesOn()
    {
        ExampleScenes();
        EngineLoop.LoadScene("options");
        var canvas = Named("Canvas").transform;
        // The canvas starts to the right of centre and has slid to x = 0 by 0.6 s. The screen
        // starts at 800×600 windowed.
        Assert.True(canvas.position.x > 1f);
        Seconds(0.6f);
        Assert.Equal(0f, canvas.position.x, 3);
        Assert.Equal((800, 600, false), (Screen.width, Screen.height, Screen.fullScreen));

        // Window mode: nothing saved shows Maximized (no resolution slider); the drop-down offers every mode.
        var windowMode = Named("WindowMode");
        Assert.Equal("Maximized", windowMode.GetComponent<WindowMode>().text.text);
        Assert.False(Named("ResolutionSliderParent").activeSelf);
        // Clicking the mode opens one "WindowMode(Clone)" per window mode. Choosing Windowed saves
        // 0, shows the resolution slider, and the clones are cleared within a second.
        Click(windowMode);
        var choices = EngineLoop.Objects.Where(o => o.name == "WindowMode(Clone)").ToArray();
        Assert.Equal(new[] { "FullScreen", "Maximized", "Windowed", "WindowedMaximized" },
            choices.Select(c => c.GetComponent<WindowMode>().text.text).OrderBy(t => t));
        Click(choices.First(c => c.GetComponent<WindowMode>().text.text == "Windowed"));
        Assert.Equal("Windowed", windowMode.GetComponent<WindowMode>().text.text);
        Assert.Equal(0, PlayerPrefs.GetInt("Options_WindowMode", -1));
        Assert.True(Named("ResolutionSliderParent").activeSelf);
        Seconds(1f);
        Assert.DoesNotContain(EngineLoop.Objects, o => o.name == "WindowMode(Clone)");

        // Resolution: one label a resolution, the chosen one saved.
        Assert.Equal(Screen.resolutions.Select(r => r.width + " x " + r.height),
            EngineLoop.Objects.Where(o => o.name == "ResolutionText(Clone)").Select(o => o.GetComponent<Text>().text));
        // Index 3 of the resolution list is expected to be 1280×720. The index is saved and the
        // chosen rect is updated on the next frame.
        Named("ResolutionSlider").GetComponent<Slider>().value = 3;
        Frames(1);
        Assert.Equal(3, PlayerPrefs.GetInt("Options_ResolutionSlider", -1));
        Assert.Equal(new Rect(0, 0, 1280, 720), Object.FindObjectOfType<ResolutionOptions>().resolution);

        // Volume: the listener follows the slider, saved; the test sound plays on release.
        var volume = Named("VolumeSlider");
        volume.GetComponent<Slider>().value = 0.25f;
        Frames(1);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Options_Volume", -1f));
        Assert.False(volume.GetComponent<VolumeSlider>().testAudio.isPlaying);
        // Moving the slider changes the listener volume and saves it, but the test sound starts
        // only on the click.
        Click(volume);
        Assert.Contains(volume.GetComponent<VolumeSlider>().testAudio.Sounding, c => c.name == "volume test");

        // Return slides the canvas out to the left while the scene is still options. Controls
        // follows within the next 0.15 s and the options object is gone.
        Press(KeyCode.Return);
        Seconds(0.33f);
        Assert.True(canvas.position.x < -1f);
        Assert.Equal("options", Application.loadedLevelName);
        Seconds(0.15f);
        Assert.Equal("controls", Application.loadedLevelName);
        Frames(1);
        Assert.Null(Object.FindObjectOfType<StartupOptions>());
        AssertNoErrors();
    }

    [Fact]
    public void PreviousSceneSlidesTheScreenInFromTheLeft()
    {
        ExampleScenes();
        EngineLoop.LoadScene("controls");
        Seconds(0.6f);
        // Going back brings options in from the left. Going forward again brings controls in from
        // the right.
        Object.FindObjectOfType<StartupControls>().GotoPrevScene();
        Seconds(0.5f);
        Assert.Equal("options", Application.loadedLevelName);
        var canvas = Named("Canvas").transform;
        Assert.True(canvas.position.x < -1f);
        Seconds(0.6f);
        Assert.Equal(0f, canvas.position.x, 3);
        Object.FindObjectOfType<StartupOptions>().GotoNextScene();
        Seconds(0.5f);
        Assert.Equal("controls", Application.loadedLevelName);
        Assert.True(Named("Canvas").transform.position.x > 1f);
    }

    [Theory]
    [InlineData(0, "Windowed", true, 0)]
    [InlineData(4, "Maximized", false, 3)] // beyond the modes: the default, saved anew
    public void SavedWindowModeIsShownOrFallsBack(int saved, string shown, bool sliderShown, int savedAfter)
    {
        // Windowed is stored as 0 and Maximized as 3. The out-of-range 4 falls back to Maximized,
        // is saved again as 3 and hides the resolution slider.
        PlayerPrefs.SetInt("Options_WindowMode", saved);
        ExampleScenes();
        EngineLoop.LoadScene("options");
        Frames(2);
        Assert.Equal(shown, Named("WindowMode").GetComponent<WindowMode>().text.text);
        Assert.Equal(shown, Object.FindObjectOfType<ResolutionOptions>().windowType.ToString());
        Assert.Equal(sliderShown, Named("ResolutionSliderParent").activeSelf);
        Assert.Equal(savedAfter, PlayerPrefs.GetInt("Options_WindowMode"));
    }

    [Theory]
    [InlineData(0, "640 x 480")]
    [InlineData(1, "800 x 600")]
    [InlineData(9, "1024 x 768")]  // beyond the list: the middle one
    [InlineData(-1, "1024 x 768")] // nothing saved: the middle one
    public void SavedResolutionIsChosenOrFallsBackToTheMiddle(int saved, string chosen)
    {
        // Windowed keeps the resolution slider shown. Of the labels, only the chosen one is fully
        // opaque, and a missing or out-of-range index picks 1024×768, the middle of the list.
        PlayerPrefs.SetInt("Options_WindowMode", (int)WindowType.Windowed);
        if (saved >= 0) PlayerPrefs.SetInt("Options_ResolutionSlider", saved);
        ExampleScenes();
        EngineLoop.LoadScene("options");
        Seconds(1f);
        var shown = EngineLoop.Objects.Where(o => o.name == "ResolutionText(Clone)").Select(o => o.GetComponent<Text>())
            .Where(t => t.color.a > 0.99f).Select(t => t.text);
        Assert.Equal(chosen, Assert.Single(shown));
        var r = Object.FindObjectOfType<ResolutionOptions>().resolution;
        Assert.Equal(chosen, r.width + " x " + r.height);
    }

    // ---- the window mode applied

    [Theory]
    [InlineData(WindowType.Windowed, 1280, 720, false)]
    [InlineData(WindowType.FullScreen, 1280, 720, true)]
    [InlineData(WindowType.Maximized, 800, 600, false)] // not a size to set: the start-up size stays
    public void ChosenWindowModeIsAppliedOnReachingControls(WindowType mode, int width, int height, bool fullScreen)
    {
        // Index 3 is 1280×720. Windowed and FullScreen apply it on reaching controls, while
        // Maximized leaves the 800×600 start-up size.
        PlayerPrefs.SetInt("Options_WindowMode", (int)mode);
        PlayerPrefs.SetInt("Options_ResolutionSlider", 3);
        ExampleScenes();
        EngineLoop.LoadScene("options");
        Frames(5);
        Press(KeyCode.Return);
        Seconds(0.5f);
        Assert.Equal("controls", Application.loadedLevelName);
        Assert.Equal((width, height, fullScreen), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(HQ.resolutionSet);

        // Once a run: a later ResolutionInit removes itself and leaves the screen alone.
        Screen.SetResolution(640, 480, false);
        // With `HQ.resolutionSet` already true, a later `ResolutionInit` destroys itself within
        // two frames and leaves the 640-wide screen as it is.
        var again = Build(() => new GameObject("ResolutionInit").AddComponent<ResolutionInit>());
        Frames(2);
        Assert.False(again);
        Assert.Equal(640, Screen.width);
        AssertNoErrors();
    }

    // ---- the controls screen

    [Fact]
    public void ControlsScreenRebindsAControlThatTheManagerSavesAndThePlayerReads()
    {
        ExampleScenes();
        EngineLoop.LoadScene("controls");
        Frames(2);
        // There is one row per default control, apart from the inactive "CustomControl" template.
        // Row 0 is the "GAME" heading with no input, and row 4 is Up.
        Assert.Equal(ManagerControls.defaults.Length, EngineLoop.Objects.Count(o => o.name.StartsWith("CustomControl") && o.name != "CustomControl"));
        Assert.False(Named("CustomControl").activeSelf);
        Assert.Equal("GAME", RowTexts(0)[0]);
        Assert.False(Named("CustomControl0").transform.Find("InputOne").gameObject.activeSelf);
        Assert.Equal(new[] { "Up", "Up", "-" }, RowTexts(4));

        var up = Named("CustomControl4").GetComponent<CustomControlUI>();
        // Slot 1 shows the prompt until a key arrives, and W then replaces only that slot.
        up.WaitForInput(1);
        Frames(1);
        Assert.Equal("[ Press Any ]", RowTexts(4)[1]);
        Press(KeyCode.W);
        Assert.Equal(new[] { "Up", "W", "-" }, RowTexts(4));

        // Space leaves the screen. Within 0.5 s every control is saved under `Control_<name>_...`,
        // the unchanged Restart included.
        Press(KeyCode.Space);
        Seconds(0.5f);
        Assert.Equal((int)KeyCode.W, PlayerPrefs.GetInt("Control_Up_FirstKey"));
        Assert.Equal("W", PlayerPrefs.GetString("Control_Up_FirstName"));
        Assert.Equal((int)KeyCode.R, PlayerPrefs.GetInt("Control_Restart_FirstKey"));
        Assert.Null(Object.FindObjectOfType<StartupControls>());

        EngineLoop.LoadScene("game"); // past the logos
        Frames(1);
        Assert.NotNull(HQ.player);
        // Holding W in the game must move player one up and not down, showing that the saved
        // binding was read.
        Input.Simulate(KeyCode.W, true);
        Frames(1);
        Assert.True(HQ.controls.p1Up.IsHeld());
        Assert.False(HQ.controls.p1Down.IsHeld());
        AssertNoErrors();
    }

    [Theory]
    [InlineData(true, "W")]   // every control saved: loaded
    [InlineData(false, "Up")] // one missing: all back to the defaults
    public void ControlsAreLoadedOnlyWhenEveryOneIsSaved(bool allSaved, string upShown)
    {
        // Every default is saved with Up's first key changed to W. Deleting any one key, here
        // Right's type, must make the screen ignore all saved controls and show the defaults.
        foreach (var d in ManagerControls.defaults)
        {
            var c = new CustomControl();
            c.CopyControlToThis(d);
            if (c.controlName == "Up") c.firstInput = new InputClass("W", KeyCode.W);
            c.SetToPlayerPrefs();
        }
        if (!allSaved) PlayerPrefs.DeleteKey("Control_Right_Type");
        ExampleScenes();
        EngineLoop.LoadScene("controls");
        Frames(2);
        Assert.Equal(new[] { "Up", upShown, "-" }, RowTexts(4));
        Assert.Equal(new[] { "Right", "Right", "-" }, RowTexts(7));
    }

    [Fact]
    public void AClickCancelsTheWaitAndResetRestoresTheDefaults()
    {
        ExampleScenes();
        EngineLoop.LoadScene("controls");
        Frames(2);
        var up = Named("CustomControl4").GetComponent<CustomControlUI>();
        // Waiting on slot 2, a mouse click cancels the wait, so the following S is not taken and
        // the row keeps "-".
        up.WaitForInput(2);
        Frames(1);
        Assert.Equal("[ Press Any ]", RowTexts(4)[2]);
        Press(KeyCode.Mouse0);
        Press(KeyCode.S);
        Assert.Equal(new[] { "Up", "Up", "-" }, RowTexts(4));

        up.WaitForInput(1);
        Frames(1);
        Press(KeyCode.S);
        Assert.Equal("S", RowTexts(4)[1]);
        // Enabling `ResetToDefaults` restores the Up row and also the static `customControls`
        // entry to UpArrow.
        Named("ResetToDefaults").GetComponent<ResetToDefaults>().enabled = true;
        Frames(1);
        Assert.Equal(new[] { "Up", "Up", "-" }, RowTexts(4));
        Assert.Equal(KeyCode.UpArrow, StartupControls.customControls[4].firstInput.keyCode);
    }

    // ---- rebinding on a 3D button

    [Theory]
    [InlineData(KeyCode.Alpha1, "1", KeyCode.Alpha1)]
    [InlineData(KeyCode.Mouse0, "Up", KeyCode.UpArrow)] // a click cancels
    public void ThreeDButtonWaitsForAKeyAndShowsIt(KeyCode pressed, string shown, KeyCode bound)
    {
        var input = new InputClass("UpArrow", KeyCode.UpArrow);
        var wait = Build(() =>
        {
            var button = new GameObject("RebindButton");
            // The TextMesh named "InputText" shares a parent with the input object and shows the
            // prompt while the binding is awaited.
            new GameObject("InputText").AddComponent<TextMesh>().transform.SetParent(button.transform);
            var w = new GameObject("Input").AddComponent<WaitForCustomInput>();
            w.transform.SetParent(button.transform);
            w.SetCustomInput(input);
            return w;
        });
        var text = Named("InputText").GetComponent<TextMesh>();
        Frames(1);
        Assert.Equal("[ press any ]", text.text);
        Press(pressed);
        Frames(1);
        // A key shows its short name, "1" for Alpha1. A click cancels and leaves UpArrow, shown as
        // "Up". In both cases the component disables itself afterwards.
        Assert.Equal(shown, text.text);
        Assert.Equal(bound, input.keyCode);
        Assert.False(wait.enabled);
    }
}
