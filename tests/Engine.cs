// Test helpers: a fresh engine and game state for each test, objects built as a scene would build
// them, frames run through the engine stand-in, and the log kept for checking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Manager.StartupMenu;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected EngineTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, null);
        EngineLoop.Reset();
        EngineLoop.LogHandler = (type, message) => Log.Add(type + ": " + message);
        PlayerPrefs.Reload();
        PlayerPrefs.DeleteAll();
        HQ.previousScene = string.Empty;
        HQ.saveFrameCountDown = 0;
        HQ.resolutionSet = false;
        HQ.waitForInput = new InputClass();
        StartupControls.customControls = null;
        StartupControls.controlsLoadedAlready = false;
        StartupControls.controlsSetupAlready = false;
        StartupTransition.goForward = true;
        WindowMode.originalWindowMode = null;
        WindowMode.options.Clear();
        AttachToManager.managerDefault = null;
        // The managers that HQ still points at from an earlier test: a scene that reads them before
        // its Manager exists fails as it would in a fresh run.
        HQ.main = null; HQ.managerDefault = null; HQ.gen = null; HQ.loading = null; HQ.effects = null;
        HQ.sound = null; HQ.controls = null; HQ.camController = null; HQ.camInfluencer = null; HQ.player = null;
        HQ.Preloads.Game = null; HQ.Preloads.Effects = null;
    }

    public void Dispose() { EngineLoop.Reset(); }

    /// <summary>Builds objects as a scene does: Awake runs once the whole build is done.</summary>
    protected static T Build<T>(Func<T> build)
    {
        T result = default(T);
        EngineLoop.Build(() => result = build());
        return result;
    }

    /// <summary>The live object of that name, active or not.</summary>
    protected static GameObject Named(string name) { return EngineLoop.Objects.FirstOrDefault(o => o.name == name); }

    protected static void Frames(int count) { EngineLoop.RunFrames(count); }
    protected static void Seconds(float seconds) { EngineLoop.RunSeconds(seconds); }

    protected static void Press(KeyCode key)
    {
        Input.Simulate(key, true);
        EngineLoop.Frame();
        Input.Simulate(key, false);
        EngineLoop.Frame();
    }

    /// <summary>Registers the example's scenes (maps from the given folder, or the shipped ones).</summary>
    protected static void ExampleScenes(string maps = null)
    {
        Scenes.Register(maps ?? System.IO.Path.Combine(AppContext.BaseDirectory, "maps"));
    }

    protected void AssertNoErrors()
    {
        Assert.DoesNotContain(Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
    }
}
