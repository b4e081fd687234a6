// Boot and managers: the loading scene's Manager, the scene it loads, the objects attached to
// it, the delayed save and the held-back first quit.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Loads the example's shipped scenes and checks what the loading scene's Manager sets up: all of
/// HQ's manager references on one object, that object and its Preloads outliving a scene change,
/// and AttachToManager parenting later objects under it. The other tests check that the save
/// countdown writes prefs to the file named by PlayerPrefs.FileVariable only when it runs out, and
/// that Escape blanks the view before it quits.
/// </summary>
public class ManagerTests : EngineTest
{
    [Theory]
    [InlineData("loading", "logo")] // nothing recorded: the Manager's firstScene
    [InlineData("game", "game")]    // started without a Manager: SceneNode records it, loading brings it back
    public void LoadingSceneRegistersEveryManagerAndLoadsTheNextScene(string start, string expected)
    {
        ExampleScenes();
        EngineLoop.LoadScene(start);
        Frames(3);

        Assert.Equal(expected, Application.loadedLevelName);
        // Exactly one Manager must exist after loading, and every manager reference listed below
        // must sit on that same object.
        var manager = Assert.Single(EngineLoop.Objects, o => o.name == "Manager");
        Component[] managers = { HQ.managerDefault, HQ.main, HQ.gen, HQ.effects, HQ.sound, HQ.controls, HQ.loading };
        Assert.All(managers, m => Assert.Same(manager, m.gameObject));
        Assert.Same(manager.transform, Named("Preloads").transform.parent);
        Assert.NotNull(HQ.Preloads.Game);
        Assert.NotNull(HQ.Preloads.Effects);

        EngineLoop.LoadScene("options");
        Frames(1);
        Assert.Same(manager, HQ.managerDefault.gameObject);
        Assert.True(manager && Named("Preloads"));

        // A later scene's object goes under the Manager beside the children it already has.
        var extra = Build(() => { var go = new GameObject("Extra"); go.AddComponent<AttachToManager>().objectsToAttach = new[] { go }; return go; });
        Frames(1);
        Assert.True(extra && extra.transform.parent == manager.transform);
    }

    [Fact]
    public void SaveCountDownWritesPlayerPrefsToTheFileWhenItRunsOut()
    {
        string old = Environment.GetEnvironmentVariable(PlayerPrefs.FileVariable);
        // A fresh temporary file keeps this save apart from other prefs files; the previous
        // variable is put back in finally.
        string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        try
        {
            Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, file);
            ExampleScenes();
            EngineLoop.LoadScene("loading");
            Frames(1);
            PlayerPrefs.SetInt("Options_WindowMode", 1);
            // With the countdown at 3, two frames leave no file yet, and the third writes it and
            // leaves the countdown at 0.
            HQ.saveFrameCountDown = 3;
            Frames(2);
            Assert.False(File.Exists(file));
            Frames(1);
            Assert.Equal(0, HQ.saveFrameCountDown);
            // Reloading reads the prefs back from the file, so the value checked has come from
            // disk.
            PlayerPrefs.Reload();
            Assert.Equal(1, PlayerPrefs.GetInt("Options_WindowMode", -1));
            Assert.Contains(Log, l => l.EndsWith("SAVED TO COMPUTER"));
        }
        finally
        {
            Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, old);
            File.Delete(file);
        }
    }

    [Fact]
    public void EscapeFirstBlanksTheViewAndRestoresTheStartupSizeThenQuits()
    {
        ExampleScenes();
        EngineLoop.LoadScene("loading");
        Frames(1);
        EngineLoop.LoadScene("game");
        Frames(2);
        Assert.Equal(1024, Screen.width);

        // The first frame with Escape held must not quit; instead it sets culling mask 0 and a
        // black background. Three frames later the game has quit and the screen is back to 800x600
        // windowed, from 1024 wide.
        Input.Simulate(KeyCode.Escape, true);
        Frames(1);
        Assert.False(EngineLoop.HasQuit);
        Assert.Equal(0, Camera.main.cullingMask);
        Assert.Equal(Color.black, Camera.main.backgroundColor);

        Frames(3);
        Assert.True(EngineLoop.HasQuit);
        Assert.Equal((800, 600, false), (Screen.width, Screen.height, Screen.fullScreen));
        AssertNoErrors();
    }
}
