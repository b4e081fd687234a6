// The scenes, built as the editor would have laid them out: only the objects that the scripts look
// up or that their fields point at, with blank placeholder art (silent clips with names and
// lengths, plain sprites and materials). Maps are read from plain PBM files (1 = black = the hole).
using System;
using System.IO;
using System.Linq;
using Manager;
using Manager.StartupMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds each scene in code when EngineLoop loads it, setting every inspector field directly on
/// the components it creates.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// PosePoint objects are put on PointerLayer and the 3D buttons on PointerUILayer.
    /// </summary>
    public const int PointerLayer = 8, PointerUILayer = 9;

    public static void Register(string mapFolder)
    {
        EngineLoop.RegisterScene("options", Options);
        EngineLoop.RegisterScene("controls", Controls);
        EngineLoop.RegisterScene("loading", Loading);
        EngineLoop.RegisterScene("logo", Logo);
        // Maps are read each time the game scene is built, not at registration, so a missing
        // folder only throws when "game" loads.
        EngineLoop.RegisterScene("game", () => Game(LoadMaps(mapFolder)));
    }

    // ---- placeholder art and small builders

    static GameObject Obj(string name, Transform parent = null, bool ui = false)
    {
        // UI objects get a RectTransform at creation, which the RectTransform casts in Text,
        // Options and Controls rely on.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // worldPositionStays is false, so the child keeps its local values under the new parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    static GameObject Obj(string name, Transform parent, Vector3 position)
    {
        var go = Obj(name, parent);
        // The world position is set after parenting, so it is absolute, not relative to the
        // parent.
        go.transform.position = position;
        return go;
    }
    static Text Text(string name, Transform parent, string text, float width = 160f, float height = 20f)
    {
        var go = Obj(name, parent, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        var t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }
    /// <summary>
    /// One channel at 44100 Hz, truncated to whole samples: 0.5 seconds gives 22050 samples of
    /// silence.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
    /// <summary>
    /// A 1×1 texture with its pivot at the centre.
    /// </summary>
    static Sprite BlankSprite() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); }
    static Material HsvMaterial()
    {
        var m = new Material(Shader.Find("Sprites/HSV"));
        // Hue shift 0, saturation 1 and value 1 leave colours unchanged.
        m.SetFloat("_HueShift", 0f); m.SetFloat("_Saturation", 1f); m.SetFloat("_Value", 1f);
        return m;
    }
    static Camera Cam(string name, Transform parent, bool orthographic)
    {
        var cam = Obj(name, parent).AddComponent<Camera>();
        cam.orthographic = orthographic;
        return cam;
    }
    static Canvas StartupCanvas(out Camera camera)
    {
        // An orthographic camera tagged MainCamera with the AudioListener, at z -10 so the canvas
        // in front of it is visible; it is returned through out so the startup controllers can
        // receive both the camera and the canvas.
        camera = Cam("Main Camera", null, true);
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<AudioListener>();
        camera.transform.position = new Vector3(0, 0, -10);
        var canvas = Obj("Canvas", null, true).AddComponent<Canvas>();
        // The canvas renders through that camera instead of as an overlay.
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        return canvas;
    }
    /// <summary>
    /// Each startup scene builds its own EventSystem.
    /// </summary>
    static void EventSystemObject() { Obj("EventSystem").AddComponent<EventSystem>(); }

    // ---- options: window mode, resolution and volume

    static void Options()
    {
        var canvas = StartupCanvas(out Camera camera);
        var options = Obj("StartupOptions").AddComponent<StartupOptions>();
        // The options scene hands over to "controls".
        options.nextScene = "controls";
        options.mainCanvas = canvas;
        options.mainCamera = camera;
        options.gameObject.AddComponent<ResolutionOptions>();

        var sliderParent = Obj("ResolutionSliderParent", canvas.transform, true);
        // The slider's labels are siblings under ResolutionSliderParent, not children of the
        // slider, placed 30 up at x -150, 0 and 150.
        var slider = Obj("ResolutionSlider", sliderParent.transform, true);
        slider.AddComponent<Slider>();
        var resolutionSlider = slider.AddComponent<ResolutionSlider>();
        resolutionSlider.textXLeftObject = Text("TextXLeft", sliderParent.transform, "").rectTransform;
        resolutionSlider.textXLeftObject.anchoredPosition = new Vector2(-150, 30);
        resolutionSlider.textXRightObject = Text("TextXRight", sliderParent.transform, "").rectTransform;
        resolutionSlider.textXRightObject.anchoredPosition = new Vector2(150, 30);
        var resText = Text("ResolutionText", sliderParent.transform, "");
        resText.rectTransform.anchoredPosition = new Vector2(0, 30);
        resolutionSlider.originalResText = resText.gameObject.AddComponent<ResolutionSliderText>();

        var windowMode = Obj("WindowMode", canvas.transform, true).AddComponent<WindowMode>();
        windowMode.rectT = (RectTransform)windowMode.transform;
        windowMode.rectT.sizeDelta = new Vector2(160, 24);
        windowMode.rectT.anchoredPosition = new Vector2(0, 120);
        // WindowMode gets the slider's parent, not the slider itself.
        windowMode.resolutionSliderParent = sliderParent;
        Text("Text", windowMode.transform, "");

        var volume = Obj("VolumeSlider", canvas.transform, true);
        volume.transform.localPosition = new Vector3(0, -80, 0);
        volume.AddComponent<Slider>();
        var volumeSlider = volume.AddComponent<VolumeSlider>();
        volumeSlider.testAudio = Obj("TestSound", volume.transform).AddComponent<AudioSource>();
        volumeSlider.testAudio.clip = Clip("volume test", 0.5f);
        // The test sound is kept from playing on load, so it is heard only when played explicitly.
        volumeSlider.testAudio.playOnAwake = false;
        EventSystemObject();
    }

    // ---- controls: one row a control, reset, and the window mode applied

    static void Controls()
    {
        var canvas = StartupCanvas(out Camera camera);
        // The single control row is built here and passed to StartupControls as
        // customControlPiece.
        var row = Obj("CustomControl", canvas.transform, true).AddComponent<CustomControlUI>();
        row.rectT = (RectTransform)row.transform;
        row.rectT.anchoredPosition = new Vector2(0, 150);
        Text("Text", row.transform, "Control", 160, 20);
        // The row and each of InputOne and InputTwo all have a child named "Text", so Program's
        // Find returns whichever of them comes first.
        Text("Text", Obj("InputOne", row.transform, true).transform, "-");
        Text("Text", Obj("InputTwo", row.transform, true).transform, "-");

        var controls = Obj("StartupControls").AddComponent<StartupControls>();
        controls.nextScene = "loading";
        // Controls sits between options (back) and loading (next).
        controls.prevScene = "options";
        controls.mainCanvas = canvas;
        controls.mainCamera = camera;
        controls.customControlPiece = row;

        var reset = Obj("ResetToDefaults").AddComponent<ResetToDefaults>();
        reset.startupController = controls;
        // ResetToDefaults starts disabled.
        reset.enabled = false;
        Obj("ResolutionInit").AddComponent<ResolutionInit>();
        EventSystemObject();
    }

    // ---- loading: the Manager with every manager, and the preloads it asks for by name

    static void Loading()
    {
        // A perspective camera, unlike the orthographic ones in the startup scenes.
        Cam("Main Camera", null, false).tag = "MainCamera";
        var manager = Obj("Manager");
        var loading = manager.AddComponent<Loading>();
        // Every manager component sits on one "Manager" object, and ManagerDefault continues to
        // the "logo" scene.
        manager.AddComponent<ManagerDefault>().firstScene = "logo";
        manager.AddComponent<ManagerMain>();
        manager.AddComponent<ManagerGen>();
        manager.AddComponent<ManagerEffects>();
        manager.AddComponent<ManagerSound>();
        manager.AddComponent<ManagerControls>();

        var preloads = Obj("Preloads");
        // Preloads lists itself as the object to attach.
        preloads.AddComponent<AttachToManager>().objectsToAttach = new[] { preloads };
        // Hierarchy: Preloads/GamePreloaded/Misc holds SoundEmpty and TweenEffectParent, and
        // Preloads/EffectsPreloaded holds FadeEffect, MiscEffect, TextEffect and
        // ChopsquareEffects, each group marked with PreCreType.
        var game = Obj("GamePreloaded", preloads.transform);
        game.AddComponent<GamePreloaded>();
        var misc = Obj("Misc", game.transform);
        misc.AddComponent<PreCreType>();
        Obj("SoundEmpty", misc.transform).AddComponent<AudioSource>().playOnAwake = false;
        Obj("TweenEffectParent", misc.transform).AddComponent<TweenEffectParent>();

        var effects = Obj("EffectsPreloaded", preloads.transform);
        var effectsPreloaded = effects.AddComponent<EffectsPreloaded>();
        var fade = Obj("FadeEffect", effects.transform);
        fade.AddComponent<PreCreType>();
        var fadeNormal = Obj("Fade_Normal", fade.transform);
        fadeNormal.AddComponent<FadeScript>();
        Obj("graphic", fadeNormal.transform).AddComponent<SpriteRenderer>().sharedMaterial = HsvMaterial();
        // The fade camera has depth 10.
        Obj("Fade Camera", fade.transform).AddComponent<Camera>().depth = 10;

        var miscEffect = Obj("MiscEffect", effects.transform);
        miscEffect.AddComponent<PreCreType>();
        Obj("Sparks", miscEffect.transform).AddComponent<Effect>();
        var textEffect = Obj("TextEffect", effects.transform);
        textEffect.AddComponent<PreCreType>();
        effectsPreloaded.textEffects = new[] { Obj("Popup", textEffect.transform).AddComponent<TextMesh>() };
        var spriteEffects = Obj("ChopsquareEffects", effects.transform);
        spriteEffects.AddComponent<PreCreType>();
        var burst = Obj("Burst", spriteEffects.transform);
        burst.AddComponent<Effect>();
        burst.AddComponent<HSVParticleColourController>();
        Obj("particle", burst.transform).AddComponent<SpriteRenderer>().sharedMaterial = HsvMaterial();
        // GetChild(0) of MiscEffect is Sparks, built just above, so effects holds Sparks at index
        // 0 and Burst at index 1.
        effectsPreloaded.effects = new[] { miscEffect.transform.GetChild(0).gameObject, burst };

        // preloadsObject is GamePreloaded, not the Preloads root above it.
        loading.preloadsObject = game;
        loading.preloadsEffectObjects = effects;
    }

    // ---- logo: each logo in turn with its sound

    static void Logo()
    {
        Cam("Main Camera", null, true).tag = "MainCamera";
        var logoScene = Obj("LogoScene").AddComponent<LogoScene>();
        logoScene.gameObject.AddComponent<AudioSource>().playOnAwake = false;
        logoScene.nextScene = "game";
        // Each logo gets 1 second, with a 0.4-second sound for the change.
        logoScene.durationPerLogo = 1f;
        logoScene.titleAt = 1;
        logoScene.logoChangeSound = Clip("logo change", 0.4f);
        // Both names start with "Logo", which is what makes Program's Show list them.
        logoScene.logos = new[] { "Logo Studio", "Logo Title" }.Select(n =>
        {
            var logo = Obj(n, logoScene.transform);
            logo.AddComponent<SpriteRenderer>().sprite = BlankSprite();
            return logo;
        }).ToArray();
    }

    // ---- game: the skeleton, the wall, the camera rig, the buttons and the displays

    public static Texture2D[] LoadMaps(string folder)
    {
        // Paths are sorted ordinally, so the order does not depend on the OS listing, and "10.pbm"
        // comes before "2.pbm"; an empty folder gives an empty array.
        return Directory.GetFiles(folder, "*.pbm").OrderBy(f => f, StringComparer.Ordinal).Select(ReadPbm).ToArray();
    }

    /// <summary>Reads a plain PBM (P1) image: 1 is black (the hole), 0 is white (the wall).</summary>
    public static Texture2D ReadPbm(string path)
    {
        // '#' comments are removed per line before splitting on whitespace (a null separator array
        // means whitespace), which leaves the magic word, width, height and then the pixels.
        var tokens = File.ReadAllLines(path).Select(l => l.Split('#')[0])
            .SelectMany(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToList();
        if (tokens[0] != "P1") throw new InvalidDataException(path + " is not a plain PBM (P1) file");
        int width = int.Parse(tokens[1]), height = int.Parse(tokens[2]);
        // The pixel tokens are joined, so "0 1 0" and "010" give the same row.
        string bits = string.Concat(tokens.Skip(3));
        // The texture is named after the file without its extension.
        var texture = new Texture2D(width, height) { name = Path.GetFileNameWithoutExtension(path) };
        // Rows are read top-down, but texture y counts from the bottom, so row r goes to y =
        // height-1-r; with height 3 the first row lands at y 2. Any character other than '1' is
        // white, extra bits are ignored, and too few bits throw.
        for (int row = 0; row < height; row++)
            for (int x = 0; x < width; x++)
                texture.SetPixel(x, height - 1 - row, bits[row * width + x] == '1' ? Color.black : Color.white);
        return texture;
    }

    static readonly Vector3 Ahead = Vector3.forward;

    /// <summary>
    /// Places a node at position looking at lookAt, gives it its own Camera with that field of view
    /// and returns the CameraNode type added last.
    /// </summary>
    static T Node<T>(string name, Vector3 position, Vector3 lookAt, float fieldOfView) where T : CameraNode
    {
        var node = Obj(name, null, position);
        node.transform.LookAt(lookAt);
        node.AddComponent<Camera>().fieldOfView = fieldOfView;
        return node.AddComponent<T>();
    }

    static T Button3D<T>(string name, Vector3 position) where T : Component
    {
        var go = Obj(name, null, position);
        // A 0.4 × 0.4 × 0.1 box on PointerUILayer is what makes the button hittable.
        go.layer = PointerUILayer;
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<T>();
    }

    static Button Button3D(string name, Vector3 position, Action onReleased)
    {
        var button = Button3D<Button>(name, position);
        // A fresh event is created before the listener goes in, and the map buttons later get more
        // listeners appended to it.
        button.onReleased = new UnityEvent();
        button.onReleased.AddListener(onReleased);
        return button;
    }

    static TextMeshPro Display(string name, Vector3 position, string text)
    {
        var display = Obj(name, null, position).AddComponent<TextMeshPro>();
        display.text = text;
        return display;
    }

    static Rigidbody Bone(string name, Transform skeleton, Vector3 position, Vector3 direction, Vector3 size, float score, Rigidbody torso, Sprite circle)
    {
        var bone = Obj(name, skeleton, position);
        // With a direction, local +z points along the limb, and the box is shifted by half its
        // depth so it runs from the bone's position out to its full length; the torso passes zero,
        // so it keeps its rotation and a centred box.
        if (direction != Vector3.zero) bone.transform.rotation = Quaternion.LookRotation(direction, Vector3.back);
        var body = bone.AddComponent<Rigidbody>();
        body.isKinematic = true;
        var box = bone.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, 0, direction == Vector3.zero ? 0 : size.z / 2f);
        var scoreBone = bone.AddComponent<ScoreBone>();
        scoreBone.boneName = name;
        scoreBone.score = score;
        // The torso, passed with no torso of its own, stops here: no joint and no pose point.
        if (torso == null) return body;

        var joint = bone.AddComponent<CharacterJoint>();
        joint.connectedBody = torso;
        // Each limb joins the torso with a break force of 40.
        joint.breakForce = 40f;
        bone.AddComponent<SkeletonJoint>();
        var point = Obj("PosePoint", bone.transform);
        // The pose point sits at the far end of the limb, size.z along local +z, on PointerLayer
        // with a 0.3 trigger cube.
        point.transform.localPosition = new Vector3(0, 0, size.z);
        point.layer = PointerLayer;
        var trigger = point.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = Vector3.one * 0.3f;
        var pose = point.AddComponent<PosePoint>();
        pose.circleBank = new[] { circle };
        pose.normalColour = Color.white;
        pose.usableColour = Color.green;
        pose.hoveredColour = Color.yellow;
        // The Circle renderer starts with no sprite; the single shared circle sprite is given to
        // the PosePoint as its circleBank.
        Obj("Circle", point.transform).AddComponent<SpriteRenderer>();
        return body;
    }

    static void Game(Texture2D[] maps)
    {
        // SceneNode, Main and Effects carry no components here beyond SceneNode on the first.
        Obj("SceneNode").AddComponent<SceneNode>();
        Obj("Main");
        Obj("Effects");

        var rig = Obj("CameraRig", null, new Vector3(0, 1.2f, -6f));
        // Both the rig and its child camera carry the MainCamera tag.
        rig.tag = "MainCamera";
        var camController = rig.AddComponent<CameraController>();
        camController.physicsMove = false;
        camController.physicsRot = false;
        var cam = Cam("Main Camera", rig.transform, false);
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<AudioListener>();
        // The depth-of-field effect, with focal size 0.7, is also handed to SkeletonManager as
        // dof.
        var dof = cam.gameObject.AddComponent<DepthOfField>();
        dof.focalSize = 0.7f;
        camController.uiCam = Cam("UI Camera", rig.transform, false);

        // PoseNode has the same position as the rig's start, (0, 1.2, -6).
        var poseNode = Node<CameraNode>("PoseNode", new Vector3(0, 1.2f, -6f), new Vector3(0, 1.2f, 0), 60);
        var seeWallNode = Node<CameraNode>("SeeWallNode", new Vector3(4f, 2.5f, -3f), new Vector3(0, 1.5f, 5f), 50);
        var playingNode = Node<CameraNode>("PlayingNode", new Vector3(-5f, 2.5f, -5f), new Vector3(0, 1.2f, 0), 55);
        var scoringNode = Node<CameraNode>("ScoringNode", new Vector3(0, 3f, -7f), new Vector3(0, 0.5f, -2f), 60);

        Obj("PointerManager").AddComponent<PointerManager>();

        var soundMom = Obj("SoundMom").AddComponent<SoundMom>();
        soundMom.boneBreakLight = new[] { Clip("bone break light 1", 0.3f), Clip("bone break light 2", 0.3f) };
        soundMom.boneBreakMid = new[] { Clip("bone break mid", 0.4f) };
        soundMom.boneBreakHeavy = new[] { Clip("bone break heavy", 0.5f) };
        soundMom.selectJoint = Clip("select joint", 0.2f);
        soundMom.hitWall = Clip("hit wall", 0.8f);
        soundMom.levelSuccess = Clip("level success", 1.5f);
        soundMom.levelPerfect = Clip("level perfect", 2f);
        soundMom.clearedLevel = Clip("cleared level", 1f);
        soundMom.perfectedLevel = Clip("perfected level", 1f);
        soundMom.posingMusic = Clip("posing music", 30f);
        soundMom.playingMusic = Clip("playing music", 30f);
        soundMom.afterWallHitMusic = Clip("after wall hit music", 30f);
        soundMom.scoreTallyMusic = Clip("score tally music", 30f);
        soundMom.scoreTallyOver90Music = Clip("score tally over 90 music", 30f);

        var wallObject = Obj("WallManager", null, new Vector3(0, 0, 5f));
        // A kinematic body at z 5 carries the wall, whose panel is scaled to 4 × 4 × 0.1.
        wallObject.AddComponent<Rigidbody>().isKinematic = true;
        var wallManager = wallObject.AddComponent<WallManager>();
        wallManager.maps = maps;
        wallManager.wall = Obj("WallPanel", wallObject.transform).transform;
        wallManager.wall.localScale = new Vector3(4f, 4f, 0.1f);

        var scoreCounter = Obj("ScoreCounter", null, new Vector3(0, 2f, 0.5f));
        var scoreZone = scoreCounter.AddComponent<BoxCollider>();
        scoreZone.isTrigger = true;
        // The trigger is centred at (0, 2, 0.5) with size 8 × 6 × 1.9, so it spans x -4 to 4, y -1
        // to 5 and z -0.45 to 1.45, which takes in the skeleton at z 0.
        scoreZone.size = new Vector3(8f, 6f, 1.9f);

        var circle = BlankSprite();
        var skeleton = Obj("Skeleton");
        skeleton.AddComponent<SkeletonParent>();
        // The torso scores 2 and the five limbs 1 each, for 7 over six bones, and every limb is
        // jointed to the torso.
        var torso = Bone("Torso", skeleton.transform, new Vector3(0, 1.3f, 0), Vector3.zero, new Vector3(0.5f, 0.8f, 0.2f), 2f, null, circle);
        Bone("Head", skeleton.transform, new Vector3(0, 1.7f, 0), Vector3.up, new Vector3(0.3f, 0.2f, 0.35f), 1f, torso, circle);
        Bone("ArmLeft", skeleton.transform, new Vector3(-0.3f, 1.6f, 0), new Vector3(-1, -1, 0), new Vector3(0.15f, 0.15f, 0.7f), 1f, torso, circle);
        Bone("ArmRight", skeleton.transform, new Vector3(0.3f, 1.6f, 0), new Vector3(1, -1, 0), new Vector3(0.15f, 0.15f, 0.7f), 1f, torso, circle);
        Bone("LegLeft", skeleton.transform, new Vector3(-0.15f, 0.9f, 0), new Vector3(-0.2f, -1, 0), new Vector3(0.18f, 0.18f, 0.85f), 1f, torso, circle);
        Bone("LegRight", skeleton.transform, new Vector3(0.15f, 0.9f, 0), new Vector3(0.2f, -1, 0), new Vector3(0.18f, 0.18f, 0.85f), 1f, torso, circle);
        var ground = Obj("GroundSkeleton", null, new Vector3(0, 0.1f, 1.5f));
        // The ground object is turned 90° about x.
        ground.transform.rotation = Quaternion.Euler(90, 0, 0);

        var manager = Obj("SkeletonManager").AddComponent<SkeletonManager>();
        manager.defaultSkeleton = skeleton;
        manager.groundSkeleton = ground;
        manager.poseNode = poseNode;
        manager.seeWallNode = seeWallNode;
        manager.playingNode = playingNode;
        manager.scoringNode = scoringNode;
        manager.dof = dof;
        manager.seeWallButton1 = Button3D<SeeWall>("SeeWallButton", new Vector3(1.6f, 0.3f, -1f));
        manager.seeWallButton1.onRelease = new UnityEvent();
        manager.seeWallButton2 = Button3D<SeeWall>("SeeWallCloseButton", new Vector3(1.6f, 0.3f, 1f));
        manager.seeWallButton2.onRelease = new UnityEvent();
        // as the editor wires them: each see-wall button hides itself and shows the other one
        manager.seeWallButton1.onRelease.AddListener(() => { manager.seeWallButton1.gameObject.SetActive(false); manager.seeWallButton2.gameObject.SetActive(true); });
        manager.seeWallButton2.onRelease.AddListener(() => { manager.seeWallButton2.gameObject.SetActive(false); manager.seeWallButton1.gameObject.SetActive(true); });
        manager.resetSkeleButton = Button3D("ResetSkeletonButton", new Vector3(-1.6f, 0.3f, -1f), manager.ResetSkeleton);
        manager.leftMapButton = Button3D("LeftMapButton", new Vector3(-1.2f, 2.6f, -1f), wallManager.GoLeftAMap);
        manager.rightMapButton = Button3D("RightMapButton", new Vector3(1.2f, 2.6f, -1f), wallManager.GoRightAMap);
        foreach (var mapButton in new[] { manager.leftMapButton, manager.rightMapButton })
        {
            // These listeners are added after the map change that Button3D wired, so the button
            // updates come after GoLeftAMap or GoRightAMap.
            mapButton.onReleased.AddListener(manager.UpdateLeftMapButton);
            mapButton.onReleased.AddListener(manager.UpdateRightMapButtons);
        }
        manager.rightButtonTexture = new Texture2D(1, 1) { name = "right arrow" };
        manager.rightButtonLocked = new Texture2D(1, 1) { name = "right arrow locked" };
        // Play, Stop and RestartRound share one position.
        manager.playButton = Button3D("PlayButton", new Vector3(0.8f, 0.3f, -1f), manager.Play);
        manager.stopButton = Button3D("StopButton", new Vector3(0.8f, 0.3f, -1f), manager.Stop);
        manager.restartRoundButton = Button3D("RestartRoundButton", new Vector3(0.8f, 0.3f, -1f), manager.BeginRound);
        manager.highScoreDisplay = Display("HighScore", new Vector3(0, 2.6f, -1f), "");
        manager.credits = Obj("Credits", null, new Vector3(0, 3f, -1f));
        manager.credits.AddComponent<TextMesh>().text = "Credits";
        manager.scoreCounter = scoreCounter.AddComponent<ScoreCounter>();
        manager.scoreDisplay = Display("Score", new Vector3(0, 2.2f, -2f), "");
        manager.goodWordDisplay = Display("GoodWord", new Vector3(0, 1.8f, -2f), "");
        // The cleared and perfected displays carry their text from the start.
        manager.clearedStage = Display("Cleared", new Vector3(0, 2.8f, -2f), "STAGE CLEARED");
        manager.perfectedStage = Display("Perfected", new Vector3(0, 3.2f, -2f), "PERFECTED");

        Obj("Player").AddComponent<Player>();
    }
}
