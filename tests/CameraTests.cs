// The camera rig: CameraController, camera and target nodes, CameraInfluencer,
// ControlTypeTargets and CameraNodeDisplayer, built as the editor lays them out.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the camera rig through EngineTest's Build, Frames and Seconds helpers and checks, by
/// position, angle and field of view, how CameraController follows targets, eases or jumps to
/// nodes, and shakes its view. Rig, Node and At create each test's objects inside a Build call, so
/// every component's Awake runs only after the whole set is wired. The tests then step frames and
/// read the rig back. The influencer tests check that CameraInfluencer keeps its own slot in the
/// rig's followTargets list, and that CameraInfluencerNode moves it and changes the rig's
/// bonusWeight.
/// </summary>
public class CameraTests : EngineTest
{
    // The game scene's rig: tagged MainCamera, moved directly, a camera and a UI camera under it.
    static CameraController Rig(Vector3 position)
    {
        // At places the object on x only; the next line then sets the full position, y and z
        // included.
        var rig = At("CameraRig", position.x);
        rig.transform.position = position;
        rig.tag = "MainCamera";
        var controller = rig.AddComponent<CameraController>();
        // With physicsMove and physicsRot off, the controller moves and turns the transform
        // directly, so positions can be checked without a Rigidbody.
        controller.physicsMove = controller.physicsRot = false;
        // Passing false to SetParent keeps the new object's identity local pose, so this camera
        // sits exactly at the rig's position and rotation.
        new GameObject("Main Camera", typeof(Camera)).transform.SetParent(rig.transform, false);
        // uiCam is assigned directly and parented the same way; the pose test later expects its
        // field of view to match the main camera's.
        controller.uiCam = new GameObject("UI Camera").AddComponent<Camera>();
        controller.uiCam.transform.SetParent(rig.transform, false);
        return controller;
    }

    /// <summary>
    /// Builds a node with its own Camera, whose fieldOfView is the value the rig eases or jumps to;
    /// the type parameter lets one builder make either a CameraNode or a CameraInfluencerNode.
    /// </summary>
    static T Node<T>(string name, Vector3 position, float fieldOfView) where T : CameraNode
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // LookAt gives every node a definite forward, which the pose test later compares against
        // the rig's forward.
        go.transform.LookAt(Vector3.zero);
        go.AddComponent<Camera>().fieldOfView = fieldOfView;
        return go.AddComponent<T>();
    }

    static GameObject At(string name, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        return go;
    }

    [Fact]
    public void CameraNodesEaseOrSetTheRigAndTheDisplayerClearsItsList()
    {
        // The nodes are captured outside the Build lambda so the test can drive them after Awake
        // has run.
        CameraNode pose = null, wall = null;
        var rig = Build(() =>
        {
            var r = Rig(new Vector3(0, 0, -10));
            pose = Node<CameraNode>("PoseNode", new Vector3(4, 2, -6), 40);
            pose.changeZoomEasing = TargetsNode.ChangeEasing.Change_To;
            pose.easeMultiplierZoom = 8;
            pose.adjustCameraFollow = CameraNode.AdjustCamFollow.Force_Following;
            r.followTargets.Add(pose.gameObject);
            wall = Node<CameraNode>("WallNode", new Vector3(-3, 1, -8), 70);
            // The pose node goes into the displayer's static list before the displayer exists; one
            // frame later both the list and the displayer component are expected to be gone.
            CameraNodeDisplayer.editorCameraNodes.Add(pose);
            At("Displayer", 0).AddComponent<CameraNodeDisplayer>();
            return r;
        });
        // The node's own Camera is expected to be disabled as soon as the build ends, before any
        // frame has run.
        Assert.False(pose.GetComponent<Camera>().enabled);
        Frames(1);
        Assert.True(CameraNodeDisplayer.editorCameraNodes.Count == 0 && GameObject.Find("Displayer").GetComponent<CameraNodeDisplayer>() == null);

        // Activate with no argument eases: three frames in, the rig must still be over 1 unit from
        // the node, with its field of view still above 40.5 rather than at the node's 40.
        pose.Activate();
        Frames(3);
        Assert.True(Vector3.Distance(rig.transform.position, pose.transform.position) > 1f && rig.cam.fieldOfView > 40.5f);
        // Five seconds later Force_Following has switched following on, and the node's
        // easeMultiplierZoom of 8 has been copied to the rig; position, forward and field of view
        // have all arrived.
        Seconds(5);
        Assert.True(rig.following && rig.easeMultiplierZoom == 8f);
        Assert.True(Vector3.Distance(rig.transform.position, pose.transform.position) < 1e-3f);
        Assert.True(Vector3.Angle(rig.transform.forward, pose.transform.forward) < 0.5f);
        Assert.Equal(40f, rig.cam.fieldOfView, 3);
        Assert.Equal(rig.cam.fieldOfView, rig.uiCam.fieldOfView);

        // With following off, Activate(true) is expected to place the rig on the wall node and set
        // its 70 field of view at once, since no frame runs before these asserts.
        rig.following = false;
        wall.Activate(true);
        Assert.Equal(wall.transform.position, rig.transform.position);
        Assert.Equal(70f, rig.cam.fieldOfView);
    }

    // Targets at x = 10 and x = 0; each weighs 1 plus its bonus (CameraController.LateUpdate).
    [Theory]
    [InlineData(true, true, HQ.MathEasing.types.Linear, 3f, 8f)]                  // (4*10 + 1*0) / 5
    [InlineData(true, false, HQ.MathEasing.types.Linear, 3f, 40f / 6.5f)]        // bonus eased 1 -> 0 over 2: 3, 1.5
    [InlineData(true, false, HQ.MathEasing.types.ExpoEaseIn, 3f, 40f / 7.906f)] // 3, 3*(1 - 2^-5) rounded
    [InlineData(true, false, HQ.MathEasing.types.Linear, 0f, 5f)]
    [InlineData(false, true, HQ.MathEasing.types.Linear, 3f, 10f)]               // no averaging: follows [0]
    public void RigFollowsTheWeightedPointOfItsTargets(bool average, bool onlyOnElement0, HQ.MathEasing.types easing, float bonus, float x)
    {
        // Five seconds of directly moved following lets the rig settle before x is read; with
        // bonus 0 both targets weigh 1, so the point is the plain midpoint (10 + 0) / 2 = 5.
        var rig = Build(() =>
        {
            var r = Rig(Vector3.zero);
            r.followTargets.AddRange(new[] { At("First", 10), At("Second", 0) });
            r.following = true;
            r.averageBetweenTargets = average;
            r.onlyOnElement0 = onlyOnElement0;
            r.weightEasingType = easing;
            r.bonusWeight = bonus;
            return r;
        });
        Seconds(5);
        Assert.Equal(x, rig.transform.position.x, 3);
    }

    [Fact]
    public void ShakesAndSmacksMoveTheViewAndDecayBack()
    {
        var home = new Vector3(1, 2, 3);
        // Turning the rig 90 degrees about y takes its view plane off the world XY plane, so the
        // dot-product check below really tests that the shake offset follows the camera's own
        // axes.
        var rig = Build(() => { var r = Rig(home); r.transform.rotation = Quaternion.Euler(0, 90, 0); return r; });
        rig.ShakeCamera(new Vector2(0.5f, 0.5f), 5f, 10f);
        // Each measure keeps the largest value seen over ten frames, because a shake swings and
        // any single frame may sit near zero.
        float moved = 0f, zoomed = 0f, rolled = 0f;
        for (int i = 0; i < 10; i++)
        {
            Frames(1);
            Assert.Equal(0f, Vector3.Dot(rig.transform.position - home, rig.cam.transform.forward), 3); // in the view plane
            moved = Mathf.Max(moved, Vector3.Distance(rig.transform.position, home));
            zoomed = Mathf.Max(zoomed, Mathf.Abs(rig.cam.fieldOfView - 60f));
            // DeltaAngle folds the z Euler angle into -180..180, so a roll stored as 355 counts as
            // 5 degrees.
            rolled = Mathf.Max(rolled, Mathf.Abs(Mathf.DeltaAngle(0f, rig.cam.transform.localEulerAngles.z)));
        }
        Assert.True(moved > 0.25f && zoomed > 2f && rolled > 4f, moved + " " + zoomed + " " + rolled);
        // After six more seconds the position, the field of view (back to 60) and the roll must
        // all have settled.
        Seconds(6);
        Assert.True(Vector3.Distance(rig.transform.position, home) < 1e-3f);
        Assert.Equal(60f, rig.cam.fieldOfView, 2);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, rig.cam.transform.localEulerAngles.z), 1);

        // Only the middle amount is non-zero here, and the field of view is expected to rise above
        // 62, over 2 past its resting 60.
        rig.SmackCamera(Vector2.zero, 3f, 0f);
        float peak = 0f;
        // The peak is sampled over 60 frames because the smack need not reach its largest value on
        // the first frame.
        for (int i = 0; i < 60; i++) { Frames(1); peak = Mathf.Max(peak, rig.cam.fieldOfView); }
        Assert.True(peak > 62f, "peak " + peak);
        Seconds(5);
        Assert.Equal(60f, rig.cam.fieldOfView, 2);

        // A roll smack tilts the view by its full size, and the roll comes back to its target.
        rig.SmackCamera(Vector2.zero, 0f, 10f);
        peak = 0f;
        for (int i = 0; i < 60; i++) { Frames(1); peak = Mathf.Max(peak, Mathf.DeltaAngle(0f, rig.cam.transform.localEulerAngles.z)); }
        Assert.Equal(10f, peak, 1);
        Seconds(5);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, rig.cam.transform.localEulerAngles.z), 1);
    }

    [Fact]
    public void InfluencerKeepsItsPlaceInTheFollowTargets()
    {
        CameraInfluencer influencer = null;
        var rig = Build(() =>
        {
            var r = Rig(Vector3.zero);
            r.followTargets.AddRange(new[] { At("A", 1), At("B", 2) });
            influencer = At("Influencer", 3).AddComponent<CameraInfluencer>();
            return r;
        });
        // The three objects are held by reference so the list order can be compared after the
        // influencer reorders it.
        GameObject a = rig.followTargets[0], b = rig.followTargets[1], me = influencer.gameObject;
        // After one frame the influencer, absent from the list before, has put itself at index 1,
        // between A and B.
        Frames(1);
        Assert.Equal(new[] { a, me, b }, rig.followTargets);
        // Moving it to the front by hand is undone within a frame: it goes back to index 1.
        rig.followTargets.Remove(me);
        rig.followTargets.Insert(0, me);
        Frames(1);
        Assert.Equal(new[] { a, me, b }, rig.followTargets);
        // An aimForIndex past the end of the list places it last rather than failing.
        influencer.aimForIndex = 9;
        Frames(1);
        Assert.Equal(new[] { a, b, me }, rig.followTargets);
        // Setting active false takes it out of the list entirely.
        influencer.active = false;
        Frames(1);
        Assert.Equal(new[] { a, b }, rig.followTargets);
    }

    [Fact]
    public void InfluencerNodeMovesTheInfluencerAndSetsTheBonusWeight()
    {
        CameraInfluencerNode node = null;
        var rig = Build(() =>
        {
            var r = Rig(Vector3.zero);
            r.followTargets.Add(At("Skeleton", 0));
            r.following = r.onlyOnElement0 = true;
            var influencer = At("Influencer", 0).AddComponent<CameraInfluencer>();
            // The influencer's ControlTypeTargets is switched to direct moves, so it can reach the
            // node's x of 6 without a Rigidbody.
            influencer.GetComponent<ControlTypeTargets>().physicsMove = false;
            node = Node<CameraInfluencerNode>("InfluencerNode", new Vector3(6, 0, 0), 30);
            node.gameObject.AddComponent<TargetsNode>();
            node.cameraInfluencer = influencer;
            node.doActualMove = node.doActualRot = node.doActualZoom = false;   // as edit mode leaves it
            node.changeBonusWeight = TargetsNode.ChangeEasing.Change_To;
            node.bonusWeight = 2;
            return r;
        });
        // Change_To applies at once: rig.bonusWeight is 2 before any frame has run, while the
        // influencer's move to x = 6 needs time.
        node.Activate();
        Assert.Equal(2f, rig.bonusWeight);
        Seconds(6);
        Assert.Equal(6f, GameObject.Find("Influencer").transform.position.x, 3);
        Assert.Equal(1.5f, rig.transform.position.x, 3);   // (3*0 + 1*6) / 4

        // Reset_To_Original restores the rig's starting bonus, and the rig then sits at 3, halfway
        // between 0 and 6, so both targets weigh the same again.
        node.changeBonusWeight = TargetsNode.ChangeEasing.Reset_To_Original;
        node.Activate();
        Seconds(6);
        Assert.Equal(3f, rig.transform.position.x, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TargetsControlMovesAndTurnsByPhysicsOrDirectly(bool physics)
    {
        var mover = Build(() =>
        {
            var go = At("Mover", 0);
            // Drag of 10 on both axes damps the body so it can settle within the ten seconds the
            // test allows.
            if (physics) { var body = go.AddComponent<Rigidbody>(); body.drag = body.angularDrag = 10f; }
            var c = go.AddComponent<ControlTypeTargets>();
            c.physicsMove = c.physicsRot = physics;
            // Both modes must end within 0.01 of (3, 0, 1) and within 2 degrees of facing +x.
            c.targetPosition = new Vector3(3, 0, 1);
            c.targetForwardDirection = Vector3.right;
            c.targetUpDirection = Vector3.up;
            return c;
        });
        // A quarter second in, either mode must be partway, strictly between x 0.1 and 2.9; only
        // the physics mode should show an x velocity above 0.5, which tells the two modes apart.
        Seconds(0.25f);
        Assert.InRange(mover.transform.position.x, 0.1f, 2.9f);
        Assert.Equal(physics, mover.rbody != null && mover.rbody.velocity.x > 0.5f);
        Seconds(10);
        Assert.True(Vector3.Distance(mover.transform.position, new Vector3(3, 0, 1)) < 0.01f);
        Assert.True(Vector3.Angle(mover.transform.forward, Vector3.right) < 2f);
    }
}
