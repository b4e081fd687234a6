// Sound, effects and generation, and the HSV sprites, with the example's loading
// scene as the Manager.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A plain subclass that the tests add wherever an `HSVSpriteBase` component is needed.
/// </summary>
public class Chopsquare : HSVSpriteBase { }

public class SoundEffectsTests : EngineTest
{
    // The example's loading scene, which then loads a stage with the Main and Effects objects.
    static void StartManager()
    {
        ExampleScenes();
        // The stage holds empty Main and Effects objects, which later checks use as the expected
        // parents of fades and effects.
        EngineLoop.RegisterScene("stage", () => { new GameObject("Main"); new GameObject("Effects"); });
        // This must be set before the loading scene starts, since that scene goes on to the scene
        // named here.
        HQ.previousScene = "stage";
        EngineLoop.LoadScene("loading");
        Frames(1);
    }

    /// <summary>
    /// Builds a root with a child named "graphic" that carries a SpriteRenderer with an HSV
    /// material set to the given hue, saturation 0.6 and value 0.9. The component is added to the
    /// root only after the child exists.
    /// </summary>
    static T Sprite<T>(string name, float hue) where T : HSVSpriteBase
    {
        var go = new GameObject(name);
        var graphic = new GameObject("graphic");
        graphic.transform.SetParent(go.transform, false);
        var material = new Material(Shader.Find("Sprites/HSV"));
        new HSVMaterial(hue, 0.6f, 0.9f).SetToMaterial(material);
        graphic.AddComponent<SpriteRenderer>().sharedMaterial = material;
        return go.AddComponent<T>();
    }

    static float[] Hsv(Component c)
    {
        // Reads the renderer's own material rather than the shared one. The values are returned in
        // the order hue shift, saturation, value.
        var m = c.GetComponentInChildren<SpriteRenderer>().material;
        return new[] { m.GetFloat("_HueShift"), m.GetFloat("_Saturation"), m.GetFloat("_Value") };
    }

    [Fact]
    public void OneShotsPickAClipPlayUnderTheirParentAndGoWhenDone()
    {
        StartManager();
        var clips = new[] { Scenes.Clip("crack 1", 0.3f), Scenes.Clip("crack 2", 0.3f) };
        var joint = new GameObject("Joint");
        joint.transform.position = new Vector3(1, 2, 3);
        // Eight random picks from two clips, each parented under the joint at volume 0.8. Both
        // clips must appear among the eight, named after the clip with " SFX" added.
        var shots = Enumerable.Range(0, 8).Select(i => HQ.sound.OneShot_Random(clips, 0.8f, joint.transform)).ToArray();
        Assert.Equal(new[] { "crack 1 SFX", "crack 2 SFX" }, shots.Select(s => s.name).Distinct().OrderBy(n => n));
        Assert.All(shots, s => Assert.True(s.isPlaying && s.volume == 0.8f && s.transform.position == joint.transform.position));
        // With no parent given, a one-shot goes under the sound manager at volume 0.6. Passing
        // true as the second argument gives it full volume instead.
        var quiet = HQ.sound.OneShot(clips[0]);
        Assert.True(quiet.volume == 0.6f && quiet.transform.parent == HQ.sound.transform);
        Assert.Equal(1f, HQ.sound.OneShot(clips[0], true).volume);
        // The clips last 0.3 s, so all eight are still under the joint at 0.2 s and all gone by
        // 0.35 s. The destroyed source then compares equal to null.
        Seconds(0.2f);
        Assert.Equal(8, joint.transform.childCount);
        Seconds(0.15f);
        Assert.Equal(0, joint.transform.childCount);
        Assert.True(quiet == null);
        AssertNoErrors();
    }

    [Fact]
    public void FadesRaiseOrLowerATrackAndAFadeOutStopsAFadeIn()
    {
        StartManager();
        var music = new ManagerSound.AudioStruct(Scenes.Clip("music", 30f));
        var held = new ManagerSound.AudioStruct(Scenes.Clip("held", 30f));
        // With false, the track starts at volume 0, looping, and rises over the second. With true,
        // it is started at 0 and left there until a later FadeIn with false raises it.
        HQ.sound.FadeIn(music, false, 1f);
        HQ.sound.FadeIn(held, true, 1f);
        Assert.True(music.source.isPlaying && music.source.loop && music.source.volume == 0f);
        Seconds(0.5f);
        Assert.InRange(music.source.volume, 0.4f, 0.6f);
        // The fade-out must take over from the running fade-in at once, so the volume falls from
        // its value at this point. With true, the source is removed once the fade ends, which here
        // is within 1.1 s.
        HQ.sound.FadeOut(music, true, 1f);
        float volume = music.source.volume;
        Seconds(0.6f);
        Assert.InRange(music.source.volume, 0.01f, volume - 0.1f);
        Seconds(0.5f);
        Assert.True(music.source == null);
        Assert.True(held.source.isPlaying && held.source.volume == 0f);
        HQ.sound.FadeIn(held, false, 1f);
        Seconds(1.1f);
        Assert.Equal(1f, held.source.volume);
    }

    [Fact]
    public void SoundMomCrossFadesTheMusicAndSwitchesItInstantlyWhenAsked()
    {
        var mom = Build(() =>
        {
            var m = new GameObject("SoundMom").AddComponent<SoundMom>();
            // All five tracks share one clip, and `GetSource` is read in enum order. The checks
            // show the order as Posing at 0, Playing at 1, ScorTally at 3 and the last track at 4.
            m.posingMusic = m.playingMusic = m.afterWallHitMusic = m.scoreTallyMusic = m.scoreTallyOver90Music = Scenes.Clip("music", 30f);
            return m;
        });
        var tracks = System.Enum.GetValues(typeof(SoundMom.BGMMusics)).Cast<SoundMom.BGMMusics>().Select(mom.GetSource).ToArray();
        System.Func<float[]> volumes = () => tracks.Select(s => s.volume).ToArray();
        Assert.All(tracks, s => Assert.True(s.isPlaying && s.loop));
        // At start the last track is at 0.5 and the others are silent. Within four seconds it
        // cross-fades so that only Posing plays, at 0.75.
        Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0.5f }, volumes());
        Seconds(4);
        Assert.Equal(new[] { 0.75f, 0f, 0f, 0f, 0f }, volumes());
        mom.SwitchBGM(SoundMom.BGMMusics.Playing);
        Seconds(0.3f);
        // Three tenths of a second into the switch, both the outgoing and the incoming track must
        // be partway, neither silent nor full.
        Assert.True(volumes()[0] is > 0.1f and < 0.7f && volumes()[1] is > 0.05f and < 0.65f);
        Seconds(4);
        Assert.Equal(new[] { 0f, 0.75f, 0f, 0f, 0f }, volumes());
        // Passing (true, true) sets the new track to 0.75 and silences all others at once.
        mom.SwitchBGM(SoundMom.BGMMusics.ScorTally, true, true);
        Assert.Equal(new[] { 0f, 0f, 0f, 0.75f, 0f }, volumes());
        // Passing (true, false) raises Posing at once but leaves ScorTally playing, and ScorTally
        // then fades out over the following seconds.
        mom.SwitchBGM(SoundMom.BGMMusics.Posing, true, false);
        Assert.Equal(new[] { 0.75f, 0f, 0f, 0.75f, 0f }, volumes());
        Seconds(4);
        Assert.Equal(new[] { 0.75f, 0f, 0f, 0f, 0f }, volumes());
    }

    [Fact]
    public void SleepFreezesTimeForRealSecondsThenRestoresIt()
    {
        StartManager();
        // A time scale other than 1 shows that Sleep restores the previous scale, not 1. The
        // restore falls between frames 13 and 17, so the 5 s call made during the 0.25 s sleep
        // does not lengthen it.
        Time.timeScale = 0.5f;
        HQ.effects.Sleep(0.25f);
        HQ.effects.Sleep(5f);
        Frames(13);
        Assert.Equal(0f, Time.timeScale);
        Frames(4);
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Theory]
    [InlineData(FadeScript.Type.FadeOut, 1f, -3f)]
    [InlineData(FadeScript.Type.FadeIn, -3f, 1f)]
    public void FadesEaseTheirGraphicUnderTheFadeCameraThenGo(FadeScript.Type type, float from, float to)
    {
        StartManager();
        // The material value runs linearly between 1 and −3, reaching the midpoint −1 at 0.25 s
        // and the end value by 0.55 s. The fade object is gone by 0.85 s. It must sit under the
        // fade camera, which itself sits under Main.
        var fade = HQ.effects.GenFade(type, 0.5f, 0.25f, HQ.MathEasing.types.Linear);
        Assert.True(fade.transform.parent == HQ.effects.fadeCamera.transform && fade.transform.parent.parent.name == "Main");
        Frames(1);
        Assert.Equal(from, Hsv(fade)[2], 1);
        Seconds(0.25f);
        Assert.Equal(-1f, Hsv(fade)[2], 0);
        Seconds(0.3f);
        Assert.Equal(new[] { 0f, 1f, to }, Hsv(fade));
        Seconds(0.3f);
        Assert.True(fade == null);
        // The pre-created fade template's shared material must still read 1 after a fade has run.
        Assert.Equal(1f, ManagerEffects.precreFadeScript.GetComponentInChildren<SpriteRenderer>(true).sharedMaterial.GetFloat("_Value"));
    }

    [Fact]
    public void ManagersCopyPreCreatedObjectsWhereTheGameAsks()
    {
        StartManager();
        // The preloads hold a "Misc" group whose templates, SoundEmpty and TweenEffectParent, are
        // kept inactive.
        var misc = HQ.loading.preloadsObject.GetComponentsInChildren<PreCreType>(true).Single(t => t.name == "Misc");
        Assert.Equal(new[] { "SoundEmpty", "TweenEffectParent" }, misc.preCres.Select(p => p.name));
        Assert.All(misc.preCres, p => Assert.False(p.activeSelf));

        var at = new Vector3(1, 2, 3);
        var popup = HQ.effects.GenTextEffect("Popup", "+10", at);
        Assert.Equal("+10", popup.text);
        // Text, misc and world effects must each land under Effects, at the given position, and be
        // active.
        foreach (Component c in new Component[] { HQ.effects.GenMiscEffect("Sparks", at), HQ.effects.GenWorldEffect("ChopsquareEffects", "Burst", at), popup })
            Assert.True(c.transform.parent.name == "Effects" && c.transform.position == at && c.gameObject.activeInHierarchy, c.name);

        var holder = new GameObject("Holder", typeof(RectTransform)).transform;
        // GenPreCre keeps the template's name without "(Clone)", activates the copy and places it
        // at a world position under the holder.
        var empty = HQ.gen.GenPreCre("Misc", "SoundEmpty", at, holder, true);
        Assert.True(empty.name == "SoundEmpty" && empty.activeSelf && empty.transform.parent == holder && empty.transform.position == at);
        var row = new GameObject("Row", typeof(RectTransform));
        row.transform.localScale = new Vector3(2, 2, 1);
        row.SetActive(false);
        // GenUI copies an inactive source into an active "(Clone)" under the holder. The copy
        // keeps the source's scale and takes the given anchored position.
        var copy = HQ.gen.GenUI(row, new Vector2(30, -40), holder);
        Assert.True(copy.name == "Row(Clone)" && copy.activeSelf && copy.transform.parent == holder && copy.transform.localScale == row.transform.localScale);
        Assert.Equal(new Vector2(30, -40), ((RectTransform)copy.transform).anchoredPosition);

        var fadeCamera = HQ.effects.fadeCamera;
        // Reloading the stage destroys the old fade camera, and a new one must appear under the
        // new Main.
        Application.LoadLevel("stage");
        Frames(1);
        Assert.True(fadeCamera == null && HQ.effects.fadeCamera.transform.parent.name == "Main");
    }

    [Theory]
    [InlineData(TweenEffects.Bob_Down_Up, -0.18f)]
    [InlineData(TweenEffects.Bob_Up_Down, 0.18f)]
    [InlineData(TweenEffects.Shake_Medium, 0f)]
    public void TweenEffectsMoveTheGraphicAndPutItBack(TweenEffects effect, float bob)
    {
        StartManager();
        var square = Build(() => Sprite<Chopsquare>("Square", 0f));
        var graphic = square.hsvgraphic.transform;
        // Running the effect inserts a `TweenEffectParent` between the square and its graphic. The
        // extra child added beside the graphic checks that siblings are handed back to the square
        // afterwards.
        square.RunTweenEffect(effect, 0.5f, false);
        Assert.True(square.runningTweenEffect && graphic.parent.GetComponent<TweenEffectParent>() != null);
        var beside = new GameObject("Beside").transform; // a second child of the effect parent
        beside.SetParent(graphic.parent, false);
        float low = 0f, high = 0f, far = 0f;
        for (int i = 0; i < 30; i++)
        {
            Frames(1);
            low = Mathf.Min(low, graphic.position.y);
            high = Mathf.Max(high, graphic.position.y);
            far = Mathf.Max(far, graphic.position.magnitude);
        }
        // The bobs must reach exactly 0.18 below or above the origin. The shake only has to stray
        // between 0.05 and 0.36 from it.
        if (bob != 0f) Assert.Equal(bob, bob < 0f ? low : high, 3);
        else Assert.InRange(far, 0.05f, 0.36f);
        Seconds(0.2f);
        Assert.False(square.runningTweenEffect);
        // After the 0.5 s effect and the 0.2 s wait, the graphic must be back under the square at
        // the origin, with no `TweenEffectParent` left.
        Assert.True(graphic.parent == square.transform && graphic.position == Vector3.zero);
        Assert.True(beside && beside.parent == square.transform);
        Assert.Empty(square.GetComponentsInChildren<TweenEffectParent>(true));
    }

    [Fact]
    public void HsvShiftPingPongsBackAndAMimicFollowsIt()
    {
        MimicHSV mimic = null;
        var square = Build(() =>
        {
            // The mimic's own hue of 0.5 is replaced within two frames by the square's values.
            mimic = Sprite<MimicHSV>("Shadow", 0.5f);
            return mimic.targetHSV = Sprite<Chopsquare>("Square", 0.1f);
        });
        Frames(2);
        Assert.Equal(new[] { 0.1f, 0.6f, 0.9f }, Hsv(mimic));
        // This is a linear one-second shift from hue 0.1 to 0.9, so at 0.5 s the hue is near 0.5.
        // With the last argument true it climbs to 0.9 and returns, ending back on the starting
        // values.
        square.ShiftHSVMat(new HSVMaterial(0.9f, 0.2f, 2f), 1f, HQ.MathEasing.types.Linear, true);
        Seconds(0.5f);
        Assert.InRange(Hsv(square)[0], 0.45f, 0.55f);
        float peak = 0f, mimicPeak = 0f;
        for (int i = 0; i < 100; i++)
        {
            Frames(1);
            peak = Mathf.Max(peak, Hsv(square)[0]);
            mimicPeak = Mathf.Max(mimicPeak, Hsv(mimic)[0]);
        }
        Assert.Equal(0.9f, peak, 3);
        Assert.Equal(0.9f, mimicPeak, 3);
        Frames(1);
        Assert.Equal(new[] { 0.1f, 0.6f, 0.9f }, Hsv(square));
        Assert.Equal(new[] { 0.1f, 0.6f, 0.9f }, Hsv(mimic));
    }

    [Fact]
    public void SpriteParticlesTakeTheObjectsColourAndWaitOutTheirCooldown()
    {
        StartManager();
        var square = Build(() => Sprite<Chopsquare>("Square", 0.3f));
        var effects = GameObject.Find("Effects").transform;
        // This effect has a 0.5 s cooldown and takes the square's colour, so the second immediate
        // call spawns nothing. The effect made with 0 cooldown and no colour flag shows the
        // default (0, 1, 1).
        var coloured = new HSVSpriteBase.SpriteParticleEffect("Burst", 0.5f, true, square);
        coloured.RunEffect(new Vector3(1, 1, 0));
        coloured.RunEffect(new Vector3(1, 1, 0));
        new HSVSpriteBase.SpriteParticleEffect("Burst", 0f, square).RunEffect(Vector3.zero);
        Frames(1);
        Assert.Equal(2, effects.childCount);
        Assert.Equal(new Vector3(1, 1, 0), effects.GetChild(0).position);
        Assert.Equal(new[] { 0.3f, 0.6f, 0.9f }, Hsv(effects.GetChild(0)));
        Assert.Equal(new[] { 0f, 1f, 1f }, Hsv(effects.GetChild(1)));
        // At 0.4 s the cooldown still blocks a new effect. By 0.55 s it has passed and a third
        // child appears.
        Seconds(0.4f);
        coloured.RunEffect(Vector3.zero);
        Assert.Equal(2, effects.childCount);
        Seconds(0.15f);
        coloured.RunEffect(Vector3.zero);
        Assert.Equal(3, effects.childCount);
    }
}
