// The game round: the example's game scene (through loading, as the player starts
// it) with small PBM maps written per test, driven by the pointer, the buttons and the keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the example's game scene end to end with maps written per test. StartGame writes the given
/// 8x8 strings as plain PBM files in a temporary folder, registers that folder, loads the game
/// scene and waits three frames; tests then press buttons, keys and the pointer and read state from
/// SkeletonManager.ins and WallManager.ins. Run steps one frame at a time, recording in heard and
/// music each live object named with an " SFX" suffix and each BGM track that was current. The
/// explicit Dispose resets the engine and then deletes the folder.
/// </summary>
public class GameTests : EngineTest, IDisposable
{
    // 8x8 maps, top row first, 1 = black = hole. The wall spans x -2..2 and y 0..4, 0.5 a cell.
    const string Solid = "00000000 00000000 00000000 00000000 00000000 00000000 00000000 00000000";
    const string Hole = "00000000 00000000 00000000 00111100 00111100 00111100 00111100 00111100"; // x -1..1, y 0..2.5: all pass
    const string LowHole = "00000000 00000000 00000000 00000000 00111100 00111100 00111100 00111100"; // y 0..2: the head is hit
    const string LegHole = "00000000 00000000 00000000 00000000 00000000 00000000 00111100 00111100"; // y 0..1: only the legs pass

    /// <summary>
    /// A GUID in the folder name gives each test instance its own folder for maps and prefs, so
    /// files written by one test are not read by another.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// heard and music build up across every Run call in a test and are never cleared, so a check
    /// sees everything since StartGame.
    /// </summary>
    readonly HashSet<string> heard = new HashSet<string>();
    readonly HashSet<SoundMom.BGMMusics> music = new HashSet<SoundMom.BGMMusics>();

    static SkeletonManager Game { get { return SkeletonManager.ins; } }
    static WallManager Wall { get { return WallManager.ins; } }
    /// <summary>
    /// The wall's blocks are the children of this named child of the WallManager; tests count them
    /// to tell which map's wall was built.
    /// </summary>
    static Transform WallParent { get { return Wall.transform.Find("> wall parent"); } }
    static Transform Bone(string name) { return Game.activeSkeleton.transform.Find(name); }
    /// <summary>
    /// Release calls PointerRelease on the button directly, so unlike PointerClick it needs no
    /// screen position.
    /// </summary>
    static void Release(string button) { GameObject.Find(button).GetComponent<Button>().PointerRelease(); }

    /// <summary>Moves the pointer onto this button, which must be on the screen, and clicks it.</summary>
    static void PointerClick(string button)
    {
        // The button's world position is projected through the rig's camera; z > 0 in the check
        // below means it lies in front of the camera.
        Vector3 screen = HQ.camController.cam.WorldToScreenPoint(GameObject.Find(button).transform.position);
        Assert.True(screen.x > 0 && screen.x < Screen.width && screen.y > 0 && screen.y < Screen.height && screen.z > 0, button + " is on the screen");
        Input.SimulateMouse(screen.x, screen.y);
        // Press holds Mouse0 for one frame and releases it on the next.
        Press(KeyCode.Mouse0);
    }

    /// <summary>Starts in the game scene with these maps; it goes through loading and comes back.</summary>
    void StartGame(params string[] maps)
    {
        // Each map string becomes a plain P1 PBM file: the header gives width and height 8 8, then
        // each row's digits are joined with spaces, so "0011" becomes "0 0 1 1"; files are named
        // map0.pbm, map1.pbm and so on in argument order, which fixes each map's index.
        Directory.CreateDirectory(folder);
        for (int i = 0; i < maps.Length; i++)
            File.WriteAllText(Path.Combine(folder, "map" + i + ".pbm"),
                "P1\n8 8\n" + string.Join("\n", maps[i].Split(' ').Select(row => string.Join(" ", row.ToCharArray()))) + "\n");
        ExampleScenes(folder);
        // Three frames pass before the scene name is checked, leaving time for the trip through
        // loading and back into the game scene.
        EngineLoop.LoadScene("game");
        Frames(3);
        Assert.Equal("game", Application.loadedLevelName);
        Log.Clear(); // Player.Update's error on the first frame, before the Manager exists
    }

    /// <summary>Runs frames, noting every one-shot sound heard and every track that was current.</summary>
    void Run(float seconds)
    {
        // CeilToInt(seconds * 60) counts frames at 60 a second: Run(1) runs 60 frames, Run(1/60f)
        // one, and Run(2/60f) two.
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60f); i++)
        {
            Frames(1);
            // Stripping the four-character " SFX" suffix leaves the sound's name, so "hit wall
            // SFX" is recorded as "hit wall".
            foreach (var o in EngineLoop.Objects.Where(o => o.name.EndsWith(" SFX"))) heard.Add(o.name.Substring(0, o.name.Length - 4));
            music.Add(SoundMom.ins.currentBGM);
        }
    }

    /// <summary>
    /// The interface is implemented explicitly because the base Dispose is not virtual; xUnit
    /// disposes through IDisposable, which runs the base reset first and then removes the folder.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void PointerGrowsAndEnablesTheNearestPosePointDraggingTurnsTheBoneAndResetBringsAFreshSkeleton()
    {
        StartGame(Hole, Solid);
        Camera cam = HQ.camController.cam;
        Transform arm = Bone("ArmLeft"), point = arm.Find("PosePoint");
        Vector3 screen = cam.WorldToScreenPoint(point.position);
        Input.SimulateMouse(screen.x, screen.y);
        // Two frames let the pose points react to the pointer: only the nearest point's collider
        // is expected to be enabled, with its scale grown to 0.8..1, and every other point is
        // expected to stay at 0.2.
        Frames(2);
        foreach (var p in Game.activeSkeleton.GetComponentsInChildren<PosePoint>())
        {
            bool nearest = p.transform == point;
            Assert.Equal(nearest, p.GetComponent<Collider>().enabled);
            if (nearest) Assert.InRange(p.transform.localScale.x, 0.8f, 1f); // grown: the pointer is on it
            else Assert.Equal(0.2f, p.transform.localScale.x, 3);
        }

        Vector3 before = arm.forward;
        // Holding Mouse0 for two frames selects the joint; the pointer then moves 0.8 left and 0.4
        // up of the arm and stays there five frames before the button is released.
        Input.Simulate(KeyCode.Mouse0, true);
        Run(2 / 60f);
        Assert.Contains("select joint", heard);
        Vector3 aside = cam.WorldToScreenPoint(arm.position + new Vector3(-0.8f, 0.4f, 0f));
        Input.SimulateMouse(aside.x, aside.y);
        Frames(5);
        Input.Simulate(KeyCode.Mouse0, false);
        Frames(1);
        var toPointer = new Vector2(-0.8f, 0.4f);
        // The arm counts as turned when its angle to the pointer direction is under half the angle
        // it had before the drag.
        Assert.True(Vector2.Angle(toPointer, arm.forward) < Vector2.Angle(toPointer, before) / 2f, "the dragged arm turns toward the pointer");

        GameObject posed = Game.activeSkeleton;
        // The old skeleton is expected to be destroyed, and a destroyed Unity object compares
        // false; the fresh one has the original arm direction and 6 kinematic bodies.
        Release("ResetSkeletonButton");
        Frames(1);
        Assert.False(posed);
        Assert.True(Vector3.Angle(before, Bone("ArmLeft").forward) < 0.01f);
        Assert.Equal(6, Game.activeSkeleton.GetComponentsInChildren<Rigidbody>().Count(b => b.isKinematic));
        AssertNoErrors();
    }

    [Fact]
    public void MapButtonsGoThroughUnlockedMapsRebuildingTheWallShowingHighScoreAndCreditsAndSavingTheChoice()
    {
        StartGame(Solid, Hole, LowHole);
        // Writing straight into map 1's slot lets the test see it shown as "87.5%" after moving
        // there.
        Wall.highScores[1] = 87.5f;
        Assert.Equal(0, Wall.currentMap);
        // Map 0 is Solid (one block) and map 1 is Hole (three blocks), so the child count shows
        // which wall was built.
        Assert.Equal(1, WallParent.childCount);
        // On map 0 there is no left button, and the credits are shown on map 0 but hidden on map
        // 1.
        Assert.False(GameObject.Find("LeftMapButton"));
        Assert.True(Game.credits.activeSelf);

        Release("RightMapButton");
        Frames(1);
        Assert.Equal(1, Wall.currentMap);
        Assert.Equal(3, WallParent.childCount);
        Assert.Equal("87.5%", Game.highScoreDisplay.text);
        Assert.False(Game.credits.activeSelf);
        // The choice is saved under CurrentMap at once; -1 is only the default returned when the
        // key is missing.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentMap", -1));

        Release("RightMapButton"); // map 2 is still locked (lockedMap 2)
        Frames(1);
        Assert.Equal(1, Wall.currentMap);

        Release("LeftMapButton");
        Frames(1);
        Assert.Equal(0, Wall.currentMap);
        Assert.Equal(1, WallParent.childCount);
        // Map 0 has no stored score and shows "0%".
        Assert.Equal("0%", Game.highScoreDisplay.text);
        Assert.True(Game.credits.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentMap", -1));
        AssertNoErrors();
    }

    [Fact]
    public void MapButtonsShowWhereThePlayerCanGoAfterAMove()
    {
        StartGame(Solid, Hole, LowHole);
        Assert.False(GameObject.Find("LeftMapButton"));
        Release("RightMapButton");
        Frames(1);
        Assert.True(GameObject.Find("LeftMapButton"));
        // On map 1, with map 2 still locked, the right button takes the "right arrow locked"
        // texture and its collider is disabled.
        Assert.Equal("right arrow locked", Game.rightMapButton.GetComponent<MeshRenderer>().material.mainTexture.name);
        Assert.False(Game.rightMapButton.GetComponent<Collider>().enabled);
        Release("LeftMapButton");
        Frames(1);
        Assert.False(GameObject.Find("LeftMapButton"));
        Assert.True(Game.rightMapButton.GetComponent<Collider>().enabled);
    }

    [Theory]
    [InlineData(Solid, 1)]
    [InlineData(Hole, 3)]   // the rows above the hole, and the two sides of it
    [InlineData(LegHole, 3)]
    [InlineData("10000001 00000000 00000000 00000000 00000000 00000000 00000000 10000001", 3)]
    [InlineData("11111111 11111111 11111111 11111111 11111111 11111111 11111111 11111111", 0)]
    public void WallCoversTheMapsWhiteCellsWithTheFewestBiggestBlocks(string map, int blocks)
    {
        StartGame(map);
        // World-space bounds from each block's BoxCollider are used, so the checks test where the
        // blocks really are.
        var boxes = WallParent.Cast<Transform>().Select(b => b.GetComponent<BoxCollider>().bounds).ToList();
        Assert.Equal(blocks, boxes.Count);
        // Each cell is 0.5 by 0.5, so the block areas must add up to 0.25 per '0'; with the
        // per-cell check below, the blocks cover the white cells exactly once.
        Assert.Equal(map.Count(c => c == '0') * 0.25f, boxes.Sum(b => b.size.x * b.size.y), 3);
        string[] rows = map.Split(' ');
        for (int row = 0; row < 8; row++)
            for (int col = 0; col < 8; col++)
            {
                // Cell centres start at x -1.75 for column 0 and y 3.75 for the top row, stepping
                // 0.5, so row 7, column 0 is (-1.75, 0.25); z 5 is where the wall rests in the
                // play test.
                var cell = new Vector3(-1.75f + col * 0.5f, 3.75f - row * 0.5f, 5f);
                Assert.Equal(rows[row][col] == '0' ? 1 : 0, boxes.Count(b => b.Contains(cell)));
            }
    }

    [Fact]
    public void PlayFreesTheSkeletonAndRunsTheWallWhoseHitSlowsTimeAndSwitchesMusicAndStopGoesBackToPosing()
    {
        StartGame(Solid, Hole);
        // Space starts play: the asserts that follow expect free bodies, no CharacterJoints, five
        // FixedJoints with break force 40, and the Play button and pose points hidden.
        Press(KeyCode.Space);
        Assert.Equal(SkeletonManager.PoseMode.Playing, Game.poseMode);
        Assert.Equal(SoundMom.BGMMusics.Playing, SoundMom.ins.currentBGM);
        Rigidbody[] bones = Game.activeSkeleton.GetComponentsInChildren<Rigidbody>();
        Assert.All(bones, b => Assert.False(b.isKinematic));
        Assert.Empty(Game.activeSkeleton.GetComponentsInChildren<CharacterJoint>());
        Assert.All(Game.activeSkeleton.GetComponentsInChildren<FixedJoint>(), j => Assert.Equal(40f, j.breakForce));
        Assert.Equal(5, Game.activeSkeleton.GetComponentsInChildren<FixedJoint>().Length);
        Assert.False(GameObject.Find("PlayButton"));
        Assert.False(GameObject.Find("PosePoint"));

        Run(1);
        // One second in, the wall (resting at z 5) is expected between 3 and 3.6, with no hit yet.
        Assert.InRange(Wall.transform.position.z, 3f, 3.6f);
        Assert.DoesNotContain("hit wall", heard);
        while (!heard.Contains("hit wall") && Time.time < 4f) Run(1 / 60f);
        // The hit is searched for frame by frame, with Time.time < 4 capping the wait; it slows
        // time to 0.1..0.2 and switches music to the after-hit track at volume 0.75 while the
        // playing track falls to 0.
        Assert.Contains("hit wall", heard);
        Assert.InRange(Time.timeScale, 0.1f, 0.2f);
        Assert.Equal(SoundMom.BGMMusics.Playing_AfterWallHit, SoundMom.ins.currentBGM);
        Assert.Equal(0.75f, SoundMom.ins.GetSource(SoundMom.BGMMusics.Playing_AfterWallHit).volume);
        Assert.Equal(0f, SoundMom.ins.GetSource(SoundMom.BGMMusics.Playing).volume);

        // 1.5 seconds later joints have broken, time scale is back above 0.3 and the wall has
        // moved on to z -0.25..1.
        Run(1.5f);
        Assert.Contains(heard, s => s.StartsWith("bone break")); // the shoved bones' joints broke
        Assert.True(Time.timeScale > 0.3f, "time eases back");
        Assert.InRange(Wall.transform.position.z, -0.25f, 1f);

        // Stop returns to posing within two frames: wall at z 5, bones kinematic and Posing music;
        // the wall then stays at 5 through five more seconds.
        Release("StopButton");
        Frames(2);
        Assert.Equal(SkeletonManager.PoseMode.Pose, Game.poseMode);
        Assert.Equal(5f, Wall.transform.position.z);
        Assert.All(Game.activeSkeleton.GetComponentsInChildren<Rigidbody>(), b => Assert.True(b.isKinematic));
        Assert.Equal(SoundMom.BGMMusics.Posing, SoundMom.ins.currentBGM);
        Assert.True(GameObject.Find("PlayButton"));
        Run(5);
        Assert.Equal(5f, Wall.transform.position.z); // the wall waits for the next Play

        // Stop while the score is tallied ends the tally: the round stays in posing.
        Press(KeyCode.Space);
        while (Game.goodWordDisplay.text == string.Empty && Time.time < 30f) Run(1 / 60f);
        // Stopping once the good word appears, during the tally, must leave both score texts
        // empty, the camera clearing to Skybox and the Play button shown.
        Release("StopButton");
        Run(8);
        Assert.Equal(SkeletonManager.PoseMode.Pose, Game.poseMode);
        Assert.Equal(string.Empty, Game.scoreDisplay.text + Game.goodWordDisplay.text);
        Assert.Equal(CameraClearFlags.Skybox, HQ.camController.cam.clearFlags);
        Assert.True(GameObject.Find("PlayButton"));
        AssertNoErrors();
    }

    [Theory]
    [InlineData(Hole, 50f, "100%", "IMMACULATE", true, true, 100f)]
    [InlineData(LowHole, 90f, "85.71%", "SUPER GREAT", true, false, 90f)]
    [InlineData(LegHole, 0f, "28.57%", "YEAH ALRIGHT", false, false, 28.57f)]
    public void ScoringTalliesTheBonesLeftThenWordHighScoreUnlockBannersAndMusic(string map, float stored, string score, string word, bool cleared, bool perfect, float high)
    {
        // The prefs are set before StartGame so the scene opens on map 1 with a stored score; the
        // high score afterwards is the larger of stored and scored, e.g. 90 kept over 85.71, and
        // 100 over 50.
        PlayerPrefs.SetInt("CurrentMap", 1);
        PlayerPrefs.SetFloat("HighscoreOnMap_1", stored);
        StartGame(Solid, map, Solid);
        Release("PlayButton");
        // Ten seconds is allowed for the wall to pass and the tally to finish before any text is
        // read.
        Run(10);

        Assert.Equal(score, Game.scoreDisplay.text);
        Assert.Equal(word, Game.goodWordDisplay.text);
        Assert.Equal(cleared, Game.clearedStage.gameObject.activeSelf);
        Assert.Equal(perfect, Game.perfectedStage.gameObject.activeSelf);
        Assert.Equal(high, Wall.highScores[1], 2);
        Assert.Equal(high, PlayerPrefs.GetFloat("HighscoreOnMap_1"), 2);
        Assert.Equal(cleared ? 3 : 2, Wall.lockedMap);   // the next map is unlocked at 60% or more...
        Assert.Equal(cleared ? 2 : 1, Wall.currentMap);  // ...and the game moves on to it
        Assert.Equal(cleared ? 3 : 2, PlayerPrefs.GetInt("LockedMap"));
        Assert.Contains(SoundMom.BGMMusics.ScorTally, music);
        // The higher tally track is expected for the perfect run and for the uncleared run, but
        // not for the 85.71% run.
        Assert.Equal(!cleared || perfect, music.Contains(SoundMom.BGMMusics.ScorTally_Over90));
        Assert.Equal(perfect, heard.Contains("level perfect"));
        Assert.Equal(!cleared, heard.Contains("level success"));
        Assert.True(GameObject.Find("RestartRoundButton"));
        AssertNoErrors();
    }

    [Fact]
    public void RestartRoundBringsBackThePoseThatWasPlayed()
    {
        StartGame(Solid);
        Transform arm = Bone("ArmRight");
        // A hand-set local rotation serves as the pose; rotation and local position are saved to
        // compare with after the restart.
        arm.localRotation = Quaternion.Euler(0, 90, 40);
        Quaternion pose = arm.localRotation;
        Vector3 place = arm.localPosition;
        Press(KeyCode.Space);
        Run(10); // the wall knocks the skeleton over
        // A turn over 1 degree or a shift over 0.1 counts as the skeleton having been knocked out
        // of the pose.
        Assert.True(Quaternion.Angle(pose, Bone("ArmRight").localRotation) > 1f || Vector3.Distance(place, Bone("ArmRight").localPosition) > 0.1f);

        Press(KeyCode.Space); // the restart button's key once the score is up
        // No frame runs after the key press: posing mode, an empty score, the arm's rotation back
        // to two decimal places and its exact position are all expected at once.
        Assert.Equal(SkeletonManager.PoseMode.Pose, Game.poseMode);
        Assert.Equal(string.Empty, Game.scoreDisplay.text);
        Assert.Equal(0f, Quaternion.Angle(pose, Bone("ArmRight").localRotation), 2);
        Assert.Equal(place, Bone("ArmRight").localPosition);
        Assert.True(GameObject.Find("PlayButton"));
        AssertNoErrors();
    }

    [Fact]
    public void SeeWallTogglesBetweenThePoseAndWallViewsEasingTheDepthOfField()
    {
        StartGame(Solid);
        // One frame after the click the rig targets the see-wall node and the focal size is
        // partway between 0.7 and 1; after two seconds it reaches 1.
        PointerClick("SeeWallButton");
        Frames(1);
        Assert.Equal(Game.seeWallNode.transform.position, HQ.camController.targetPosition);
        Assert.InRange(Game.dof.focalSize, 0.7001f, 0.99f);
        Seconds(2);
        Assert.Equal(1f, Game.dof.focalSize);
        Assert.True(Vector3.Distance(HQ.camController.transform.position, Game.seeWallNode.transform.position) < 0.01f);

        // Closing sets the target back to the pose node and the focal size back to 0.7.
        PointerClick("SeeWallCloseButton");
        Seconds(2);
        Assert.Equal(Game.poseNode.transform.position, HQ.camController.targetPosition);
        Assert.Equal(0.7f, Game.dof.focalSize);
        AssertNoErrors();
    }

    [Fact]
    public void ProgressIsSavedWhenTheGameQuitsAndLoadedAtTheNextRun()
    {
        // The prefs file sits in the per-test folder, so Dispose removes it along with the maps.
        string file = Path.Combine(folder, "prefs.txt");
        Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, file);
        StartGame(Solid, Hole, Solid);
        Release("RightMapButton");
        Release("PlayButton");
        Run(10); // 100% on map 1: map 2 unlocked and chosen
        // Escape followed by five frames ends the run with HasQuit set; the second run below finds
        // the progress saved by then.
        Press(KeyCode.Escape);
        Frames(5);
        Assert.True(EngineLoop.HasQuit);

        // Resetting the engine and reloading prefs from the file acts as the next launch, and
        // clearing previousScene lets the scene start as on a fresh run.
        EngineLoop.Reset(); // the next run
        PlayerPrefs.Reload();
        HQ.previousScene = string.Empty;
        StartGame(Solid, Hole, Solid);
        Assert.Equal(2, Wall.currentMap);
        Assert.Equal(3, Wall.lockedMap);
        // highScores holds one entry per map file, here three, with 100 on map 1.
        Assert.Equal(new[] { 0f, 100f, 0f }, Wall.highScores);
        Assert.Equal(1, WallParent.childCount); // the wall of the map restored
        Release("LeftMapButton");
        Frames(1);
        Assert.Equal("100%", Game.highScoreDisplay.text);
        Assert.Equal(3, WallParent.childCount);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(100f, "bone break light")]
    [InlineData(500f, "bone break mid")]
    [InlineData(900f, "bone break heavy")]
    public void BrokenJointPlaysABreakSoundByForceAndShakesTheCamera(float force, string sound)
    {
        StartGame(Solid);
        Transform leg = Bone("LegLeft");
        Vector3 rig = HQ.camController.transform.position;
        // OnJointBreak is sent straight to the leg with the given force; the clip's name must
        // start with the light, mid or heavy name for forces 100, 500 and 900.
        EngineLoop.SendToObject(leg.gameObject, "OnJointBreak", force);
        // Exactly one AudioSource is expected under the leg, playing on the same frame.
        var source = Assert.Single(leg.GetComponentsInChildren<AudioSource>());
        Assert.StartsWith(sound, source.clip.name);
        Assert.True(source.isPlaying);
        Frames(1);
        // A frame later the rig has moved off its earlier position, the camera shake that comes
        // with the break.
        Assert.NotEqual(rig, HQ.camController.transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void SkeletonPushesShovesARandomBoneEveryFewSeconds()
    {
        // Two Rigidbody children under a bare SkeletonPushes, without the game scene: they must
        // stay still for 1.9 seconds, and at least one must be pushed over 0.1 away by 7.9
        // seconds.
        Rigidbody[] bodies = Build(() =>
        {
            var skeleton = new GameObject("Skeleton");
            skeleton.AddComponent<SkeletonPushes>();
            return new[] { "A", "B" }.Select(n =>
            {
                var bone = new GameObject(n);
                bone.transform.SetParent(skeleton.transform, false);
                return bone.AddComponent<Rigidbody>();
            }).ToArray();
        });
        Seconds(1.9f);
        Assert.All(bodies, b => Assert.Equal(Vector3.zero, b.position));
        Seconds(6);
        Assert.Contains(bodies, b => b.position.magnitude > 0.1f);
        AssertNoErrors();
    }
}
