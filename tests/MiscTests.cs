// LSystem; ColourChanger, LightNode, DitherOffsetter; CustomPostProcessing;
// UIPanel, UIBaby, MimicAspectUtility; RotateAround, EnableOnAwake.
using UnityEngine;
using Xunit;

public class MiscTests : EngineTest
{
    /// <summary>
    /// Builds each test object: a bare GameObject, or one created with a RectTransform when `ui` is
    /// set so that UI components get a rect, placed at `position`, with `T` added and returned.
    /// </summary>
    static T Add<T>(string name, Vector3 position = default(Vector3), bool ui = false) where T : Component
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Compares only red, green and blue and ignores alpha. The summed absolute channel difference
    /// must stay under 0.06, which leaves room for an eased colour sampled a frame early or late.
    /// </summary>
    static void Near(Color expected, Color actual)
    {
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.06f, expected + " vs " + actual);
    }

    [Theory]
    [InlineData("A", 4, "A AB ABA ABAAB ABAABABA")]
    [InlineData("AB", 2, "AB ABA ABAAB")]
    [InlineData("B", 0, "B")]
    [InlineData("A+B", 2, "A+B AB+A ABA+AB")] // a symbol with no rule is copied through
    public void LSystemRewritesTheStringThroughItsRulesEachLoop(string start, int loops, string steps)
    {
        // Two rules share the symbol B. The expected strings only ever turn B into A, so the B to
        // X rule never takes effect. `system` holds the start string and then one string per loop,
        // so 4 loops give 5 entries and 0 loops give only the start.
        var algae = new LSystem(start, loops, new[] { new LSystem.Rule("A", "AB"), new LSystem.Rule("B", "A"), new LSystem.Rule("B", "X") });
        Assert.Equal(steps.Split(' '), algae.system);
    }

    [Fact]
    public void ColourChangerEasesEachNamedColourToItsNewColour()
    {
        var material = new Material(Shader.Find("Standard"));
        material.SetColor("_Color", Color.red);
        material.SetColor("_EmissionColor", Color.black);
        // The lambda returns the value of the assignment, which is true. With `activateManually`
        // set, the change is expected to begin with no further call.
        Build(() =>
        {
            var changer = Add<ColourChanger>("Changer");
            changer.targetMaterial = material;
            changer.colourChanges = new[]
            {
                new ColourChanger.MatColourChange { colourName = "_Color", newColour = Color.blue },
                new ColourChanger.MatColourChange { colourName = "_EmissionColor", newColour = Color.white },
            };
            // With linear easing, the 0.5 s checks expect the midpoints: red to blue gives (0.5,
            // 0, 0.5) and black to white gives 0.5 grey. After a further 0.6 s both colours must
            // be exactly at their targets.
            changer.easeType = HQ.MathEasing.types.Linear;
            return changer.activateManually = true;
        });
        Seconds(0.5f);
        Near(new Color(0.5f, 0f, 0.5f), material.GetColor("_Color"));
        Near(new Color(0.5f, 0.5f, 0.5f), material.GetColor("_EmissionColor"));
        Seconds(0.6f);
        Assert.True(material.GetColor("_Color") == Color.blue && material.GetColor("_EmissionColor") == Color.white);
    }

    [Fact]
    public void LightNodeEasesTheLightAndSendsItToTheNode()
    {
        var node = Build(() =>
        {
            // The node stands apart from the lamp, at (0, 3, -2) and pitched 60 degrees, so the
            // final checks can show that the lamp was carried onto the node's position and facing.
            var n = Add<LightNode>("LightNode", new Vector3(0, 3, -2));
            n.transform.rotation = Quaternion.Euler(60, 0, 0);
            n.lightObject = Add<Light>("Lamp");
            var targets = n.lightObject.gameObject.AddComponent<ControlTypeTargets>();
            // Physics-driven move and rotation are switched off on the lamp's targets, so it is
            // expected to reach the node through `ControlTypeTargets` with the multiplier of 8.
            targets.physicsMove = targets.physicsRot = false;
            n.newLightColour = Color.red;
            n.newIntensity = 3f;
            n.changeDuration = 1f;
            n.easeType = HQ.MathEasing.types.Linear;
            n.applyMyPosAndRot = true;
            n.easeMultiplierMove = 8f;
            return n;
        });
        var lamp = node.lightObject;
        node.Activate();
        // `Activate` must copy `easeMultiplierMove` onto the lamp's targets at once, before any
        // time passes.
        Assert.Equal(8f, lamp.GetComponent<ControlTypeTargets>().easeMultiplierMove);
        Seconds(0.5f);
        // A new Light starts at intensity 1 and white, so halfway through the linear 1 s change it
        // sits near 2 and at (1, 0.5, 0.5).
        Assert.InRange(lamp.intensity, 1.8f, 2.2f);
        Near(new Color(1f, 0.5f, 0.5f), lamp.color);
        Seconds(3f);
        Assert.True(lamp.intensity == 3f && lamp.color == Color.red);
        Assert.True(Vector3.Distance(node.transform.position, lamp.transform.position) < 1e-3f);
        Assert.True(Vector3.Angle(node.transform.forward, lamp.transform.forward) < 0.5f);

        // A second light that has no `ControlTypeTargets` must make `Activate` log an error naming
        // that light.
        node.lightObject = Add<Light>("Bulb");
        node.Activate();
        Assert.Contains("Error: No Control Type Targets on light Bulb", Log);
    }

    /// <summary>
    /// Both rows fit u = posPower·x + rotPower·ry and v = posPower·(z − y) + rotPower·(rz + rx).
    /// For the second row that is 2·1 + 0.5·20 = 12 and 2·4 + 0.5·40 = 28. For the first row it is
    /// 2 and 1 − 3 = −2.
    /// </summary>
    [Theory]
    [InlineData(2f, 3f, 1f, 0f, 0f, 0f, 1f, 1f, 2f, -2f)]          // the example in its comment
    [InlineData(1f, 0f, 4f, 10f, 20f, 30f, 2f, 0.5f, 12f, 28f)]   // 2*(1, 0+4) + 0.5*(20, 30+10)
    public void DitherOffsetFollowsPositionAndRotation(float x, float y, float z, float rx, float ry, float rz, float posPower, float rotPower, float u, float v)
    {
        var dither = Build(() => Add<DitherOffsetter>("Dithered", new Vector3(x, y, z)));
        // Rotation, material and powers are all set after Build, and one frame then runs. The
        // offset is therefore expected to be worked out each frame from the current transform, not
        // fixed at creation.
        dither.transform.rotation = Quaternion.Euler(rx, ry, rz);
        dither.targetMaterial = new Material(Shader.Find("Dither"));
        dither.posOffsetPower = posPower;
        dither.rotOffsetPower = rotPower;
        Frames(1);
        Vector2 offset = dither.targetMaterial.GetTextureOffset("_DitherTexture");
        Assert.Equal(u, offset.x, 2);
        Assert.Equal(v, offset.y, 2);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PostEffectTintsEachFrameThroughItsMaterialOrPassesItOn(bool withMaterial)
    {
        // The camera renders into a 4×4 texture cleared to 0.5 grey. The Tint material multiplies
        // by (1, 0, 0.5), giving (0.5, 0, 0.25). With no material the frame must come through
        // unchanged and log no error.
        var frame = new RenderTexture(4, 4, 0);
        Build(() =>
        {
            var cam = Add<Camera>("Camera");
            cam.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            cam.targetTexture = frame;
            var effect = cam.gameObject.AddComponent<CustomPostProcessing>();
            if (withMaterial) effect.material = new Material(Shader.Find("Tint")) { color = new Color(1f, 0f, 0.5f, 1f) };
            return effect;
        });
        Frames(1);
        Assert.Equal(withMaterial ? new Color(0.5f, 0f, 0.25f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f), frame.GetPixel(2, 3));
        AssertNoErrors();
    }

    [Theory]
    [InlineData(false, 512f, 192f)]
    [InlineData(true, 300f, 112.5f)]   // capped at 300 wide, height kept in proportion to the screen
    public void PanelEasesToItsScreenFractionOfSizeAndPlace(bool capped, float width, float height)
    {
        var panel = Build(() =>
        {
            var p = Add<UIPanel>("Panel", default(Vector3), true);
            p.transform.SetParent(Add<Canvas>("Canvas", default(Vector3), true).transform, false);
            // The test's expectations assume a 1024×768 screen. A size fraction of (0.5, 0.25)
            // gives 512×192. With the cap, the width is held at 300 and the height is scaled by
            // the same 300/512, giving 112.5. The cap's zero height is not used as a size.
            p.size = new Vector2(0.5f, 0.25f);
            p.positionIncrements_scnPrc = new[] { Vector2.zero, new Vector2(0.25f, 0.5f) };
            // `currentPosition` picks the second increment, (0.25, 0.5) of the screen, that is
            // (256, 384). The anchored position is then that point plus half the panel's size.
            p.currentPosition = 1;
            p.useCapSize = capped;
            p.capSize_pxls = new Vector2(300f, 0f);
            return p;
        });
        Frames(3);
        // After three frames the width must lie strictly between the start and the target, so the
        // panel eases toward its size rather than jumping there.
        Assert.InRange(panel.rectT.sizeDelta.x, 101f, width - 1f);
        Seconds(4);
        Assert.Equal(new Vector2(width, height), panel.rectT.sizeDelta);
        Assert.Equal(new Vector2(1024 * 0.25f + width / 2, 768 * 0.5f + height / 2), panel.rectT.anchoredPosition);
    }

    [Fact]
    public void UIBabyEasesToItsTargetAndSaysWhenItIsMoving()
    {
        var baby = Build(() => Add<UIBaby>("Baby", default(Vector3), true));
        // The target is set after Build. `movingToTarget` must be true while the rect is on its
        // way, false once it sits exactly on the target, and true again within a frame of a new
        // target being set.
        baby.targetAnchoredPos = new Vector2(100f, 50f);
        Frames(3);
        Assert.True(baby.movingToTarget);
        Assert.InRange(baby.rectT.anchoredPosition.x, 1f, 99f);
        Seconds(3);
        Assert.Equal(new Vector2(100f, 50f), baby.rectT.anchoredPosition);
        Assert.False(baby.movingToTarget);
        baby.targetAnchoredPos = Vector2.zero;
        Frames(1);
        Assert.True(baby.movingToTarget);
    }

    [Fact]
    public void MimicAspectTakesTheTargetsAspectAndFitsItsCamera()
    {
        var mimic = Build(() =>
        {
            // The overlay camera takes its wanted aspect from the main camera's `AspectUtility`
            // and then sets its own rect. On a 4:3 screen at 16:9 the height is (4/3)/(16/9) =
            // 0.75, with bars of (1 − 0.75)/2 = 0.125 top and bottom.
            var m = Add<Camera>("Overlay Camera").gameObject.AddComponent<MimicAspectUtility>();
            m.targetAspectUtility = Add<Camera>("Main Camera").gameObject.AddComponent<AspectUtility>();
            m.targetAspectUtility._wantedAspectRatio = 16f / 9f;
            return m;
        });
        Frames(2);
        Assert.Equal(16f / 9f, mimic._wantedAspectRatio);
        Rect rect = mimic.GetComponent<Camera>().rect;   // a 4:3 screen: bars above and below
        Assert.True(rect.x == 0f && rect.width == 1f && Mathf.Abs(rect.y - 0.125f) < 1e-4f && Mathf.Abs(rect.height - 0.75f) < 1e-4f, rect.ToString());
    }

    [Fact]
    public void EnabledOnAwakeAnObjectOrbitsWhereItsTargetStarted()
    {
        var orbit = Build(() =>
        {
            // The moon starts 2 units from the centre along +x and is inactive. `EnableOnAwake`
            // must have activated it by the time Build returns.
            var o = Add<RotateAround>("Moon", new Vector3(3, 0, 0));
            o.Target = new GameObject("Centre").transform;
            o.Target.position = new Vector3(1, 0, 0);
            o.Speed = 90f;
            o.gameObject.SetActive(false);
            Add<EnableOnAwake>("Enabler").objectsToEnable = new[] { o.gameObject };
            return o;
        });
        Assert.True(orbit.gameObject.activeSelf);
        Frames(1);
        // The target is moved after the first frame. The orbit must keep turning about (1, 0, 0),
        // the point where the target stood when the orbit started.
        orbit.Target.position = new Vector3(50, 0, 0);
        Frames(59);
        // A quarter turn about the up axis carries the offset (2, 0, 0) to (0, 0, -2). This
        // matches 90 degrees a second over the sixty frames run in all, if a frame lasts a
        // sixtieth of a second.
        Assert.True(Vector3.Distance(new Vector3(1, 0, -2), orbit.transform.position) < 1e-3f, orbit.transform.position.ToString());
    }
}
