/*
 * Runs the pose, play and score loop for a ragdoll skeleton. Awake loads saved progress, totals
 * the bone scores and builds a hidden ground copy; Start calls BeginRound, which clones a fresh
 * active skeleton, restores the last recorded pose and enters Pose mode. SetPoseMode sets music,
 * buttons, camera and physics; entering Playing records the pose, stiffens the joints and runs the
 * wall. WallFinished starts BeginScoring after a delay, and that coroutine counts the bones the
 * ScoreCounter caught, moves them onto the ground copy, shows a percentage, updates unlocks and
 * high scores, and saves. Every frame, Update tracks the pointer, highlights the nearest pose
 * point and eases the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SkeletonManager : MonoBehaviour
{
    /// <summary>
    /// One captured pose: the local position and rotation of each rigidbody in the active skeleton,
    /// keyed by that rigidbody's GameObject name.
    /// </summary>
    public class SkeletonRecord
    {
        public Dictionary<string, TransformSave> transformSaves;

        public SkeletonRecord()
        {
            this.transformSaves = new Dictionary<string, TransformSave>();
        }
    }

    public struct TransformSave
    {
        public Vector3 pos;
        public Quaternion rot;

        public TransformSave(Vector3 position, Quaternion rotation)
        {
            pos = position;
            rot = rotation;
        }
    }

    public enum PoseMode { Pose, Locked, Playing }
    /// <summary>
    /// Assigned in Awake; SeeWall reaches the manager through it.
    /// </summary>
    public static SkeletonManager ins;

    [Header("Parts")]
    public GameObject defaultSkeleton;
    /// <summary>
    /// The clone the player poses and plays; ResetSkeleton destroys and replaces it each round.
    /// </summary>
    public GameObject activeSkeleton;
    /// <summary>
    /// Starts as a scene placeholder; Awake swaps it for a hidden clone of defaultSkeleton at the
    /// same place, whose bones serve as move targets during scoring.
    /// </summary>
    public GameObject groundSkeleton;
    /// <summary>
    /// Cached from the current active clone by ResetSkeleton; SetPoseMode and BeginScoring loop
    /// over these, so they must be refreshed whenever activeSkeleton changes.
    /// </summary>
    Rigidbody[] activeSkeletonRbodies;
    PosePoint[] activeSkeletonPosePoints;
    public GameObject credits;

    [Header("Camera Parts")]
    public CameraNode poseNode;
    public CameraNode seeWallNode;
    public CameraNode playingNode;
    public CameraNode scoringNode;

    [Header("Posing")]
    public DepthOfField dof;
    public SeeWall seeWallButton1;
    public SeeWall seeWallButton2;

    public Button resetSkeleButton;
    public Button leftMapButton;
    public Button rightMapButton;
    public TMPro.TextMeshPro highScoreDisplay;
    public Texture2D rightButtonTexture;
    public Texture2D rightButtonLocked;

    [Header("Playing")]
    public Button playButton;
    public Button stopButton;

    [Header("Scoring")]
    public ScoreCounter scoreCounter;
    public TMPro.TextMeshPro scoreDisplay;
    public TMPro.TextMeshPro goodWordDisplay;
    public TMPro.TextMeshPro clearedStage;
    public TMPro.TextMeshPro perfectedStage;
    public Button restartRoundButton;
    /// <summary>
    /// Sum of every ScoreBone score on defaultSkeleton, used as the denominator of the displayed
    /// percentage.
    /// </summary>
    float totalSkeleScore;

    [Header("Game (Debug)")]
    public PoseMode poseMode = PoseMode.Locked;

    float normalTimeScale = 1;
    float slowTimescale = 0.1f;

    /// <summary>
    /// Point on the pointer ray at the active skeleton's distance, refreshed in Update.
    /// </summary>
    Vector3 pointerOnSkeleton;

    bool seeingWall = false;
    bool wallFinished = false;
    bool timeStepSlow = false;

    /// <summary>
    /// Holds WallFinished_Enum at first and BeginScoring once scoring starts, so a single
    /// StopCoroutine cancels whichever one is running.
    /// </summary>
    IEnumerator wallFinishedCoroutine;
    IEnumerator seeWallDOFCoroutine;

    private void Awake()
    {
        ins = this;
        // LoadGame writes into WallManager.ins, so that object must already be assigned when this
        // Awake runs.
        LoadGame();

        // The total comes from the template, so it covers every bone, including those the counter
        // never catches.
        ScoreBone[] bones = this.defaultSkeleton.GetComponentsInChildren<ScoreBone>();
        this.totalSkeleScore = 0;
        for (int i = 0; i < bones.Length; i++)
        {
            this.totalSkeleScore += bones[i].score;
        }

        // The placeholder is kept only long enough to copy its position, rotation and name onto
        // the clone.
        GameObject copy = this.groundSkeleton;

        // Cloning defaultSkeleton gives the ground copy the same ScoreBone boneNames as the active
        // clones, which BeginScoring matches on.
        this.groundSkeleton = Instantiate(this.defaultSkeleton, this.defaultSkeleton.transform.position, this.defaultSkeleton.transform.rotation, this.defaultSkeleton.transform.parent);
        this.groundSkeleton.transform.position = copy.transform.position;
        this.groundSkeleton.transform.rotation = copy.transform.rotation;
        this.groundSkeleton.name = copy.name;
        this.groundSkeleton.gameObject.SetActive(false);

        Destroy(copy);
        // defaultSkeleton remains as an inactive template; ResetSkeleton activates each of its
        // clones explicitly.
        this.defaultSkeleton.gameObject.SetActive(false);

        this.clearedStage.gameObject.SetActive(false);
        this.perfectedStage.gameObject.SetActive(false);
    }

    private void Start()
    {
        BeginRound();
    }

    private void Update()
    {
        // Projects along the pointer ray by the distance from the ray origin to the skeleton root.
        // For example, an origin 5 units from the root gives origin plus direction times 5.
        pointerOnSkeleton = PointerManager.ins.pointerRay.origin + (PointerManager.ins.pointerRay.direction * (activeSkeleton.transform.position - PointerManager.ins.pointerRay.origin).magnitude) ;
        PosePointsUpdate();
        TimeSlowUpdate();
    }

    public void SetPoseMode(PoseMode mode)
    {
        this.poseMode = mode;
        switch (mode)
        {
            case PoseMode.Pose:
                {
                    SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.Posing);
                }
                break;
            case PoseMode.Locked:
                {
                    SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.Posing);
                }
                break;
            case PoseMode.Playing:
                {
                    SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.Playing);
                }
                break;
        }

        // Buttons
        switch (poseMode)
        {
            case PoseMode.Pose:
                {
                    SetButtonActiveness(seeWall: true, seeWallClose: false, play: true, stop: false, resetRound: false, resetSkele: true, leftMap: true, rightMap: true);
                }
                break;
            case PoseMode.Locked:
                {
                    SetButtonActiveness(seeWall: false, seeWallClose: false, play: false, stop: false, resetRound: false, resetSkele: false, leftMap: false, rightMap: false);
                }
                break;
            case PoseMode.Playing:
                {
                    SetButtonActiveness(seeWall: false, seeWallClose: false, play: false, stop: true, resetRound: false, resetSkele: false, leftMap: false, rightMap: false);
                }
                break;
        }

        // Cameras
        switch (mode)
        {
            case PoseMode.Pose:
                {
                    this.poseNode.Activate();
                    WallManager.ins.Reset();
                    seeingWall = false;
                    // Cancels a pending wall finish or a running tally, so going back to posing
                    // mid-score stops the scoring.
                    if (wallFinishedCoroutine != null)
                    {
                        StopCoroutine(wallFinishedCoroutine);
                    }
                    // Kinematic bodies let the pose points move the bones without physics pulling
                    // them around.
                    for (int i = 0; i < this.activeSkeletonRbodies.Length; i++)
                    {
                        this.activeSkeletonRbodies[i].isKinematic = true;
                    }
                }
                break;
            case PoseMode.Locked:
                {
                    this.poseNode.Activate();
                    WallManager.ins.Reset();
                    seeingWall = false;
                    if (wallFinishedCoroutine != null)
                    {
                        StopCoroutine(wallFinishedCoroutine);
                    }
                    for (int i = 0; i < this.activeSkeletonRbodies.Length; i++)
                    {
                        this.activeSkeletonRbodies[i].isKinematic = true;
                    }
                }
                break;
            case PoseMode.Playing:
                {
                    // The pose is recorded before physics starts, so the next BeginRound restores
                    // the skeleton exactly as it was when play began.
                    RecordSkeleton();

                    // Turn on character physics
                    for (int i = 0; i < this.activeSkeletonRbodies.Length; i++)
                    {
                        this.activeSkeletonRbodies[i].isKinematic = false;
                        // Each CharacterJoint is replaced by a FixedJoint with the same connected
                        // body, anchor and break limits, so the posed limbs hold rigid but can
                        // still snap apart. Destroy takes effect at the end of the frame, so
                        // charJoint can still be read after the call.
                        CharacterJoint charJoint = this.activeSkeletonRbodies[i].GetComponent<CharacterJoint>();
                        if (charJoint != null)
                        {
                            Destroy(charJoint);
                            FixedJoint fixedJoint = this.activeSkeletonRbodies[i].gameObject.AddComponent<FixedJoint>();
                            fixedJoint.connectedBody = charJoint.connectedBody;
                            fixedJoint.connectedAnchor = charJoint.connectedAnchor;
                            fixedJoint.breakForce = charJoint.breakForce;
                            fixedJoint.breakTorque = charJoint.breakTorque;
                        }
                    }

                    OnPlayingBegins();
                }
                break;
        }


        // Pose points are visible only in Pose mode.
        for (int i = 0; i < this.activeSkeletonPosePoints.Length; i++)
        {
            if (mode == PoseMode.Pose)
            {
                this.activeSkeletonPosePoints[i].gameObject.SetActive(true);
            }
            else
            {
                this.activeSkeletonPosePoints[i].gameObject.SetActive(false);
            }
        }
    }

    public void ResetSkeleton()
    {
        if (this.activeSkeleton != null)
        {
            Destroy(this.activeSkeleton);
        }
        this.activeSkeleton = Instantiate(defaultSkeleton, this.defaultSkeleton.transform.position, this.defaultSkeleton.transform.rotation, this.defaultSkeleton.transform.parent);
        this.activeSkeleton.gameObject.SetActive(true);
        // These arrays come from the new clone; SetPoseMode depends on them, which is why
        // BeginRound calls this before SetPoseMode.
        this.activeSkeletonRbodies = this.activeSkeleton.GetComponentsInChildren<Rigidbody>();
        this.activeSkeletonPosePoints = this.activeSkeleton.GetComponentsInChildren<PosePoint>();
        // In Playing, the bodies keep the kinematic settings of the template.
        if (this.poseMode == SkeletonManager.PoseMode.Pose || this.poseMode == SkeletonManager.PoseMode.Locked)
        {
            for (int i = 0; i < this.activeSkeletonRbodies.Length; i++)
            {
                this.activeSkeletonRbodies[i].isKinematic = true;
            }
        }
    }

    public void BeginRound()
    {
        // Scoring ends by setting clearFlags to Nothing, so each round restores the skybox here.
        HQ.camController.cam.clearFlags = CameraClearFlags.Skybox;
        wallFinished = false;
        scoreDisplay.text = string.Empty;
        goodWordDisplay.text = string.Empty;
        // Instant, so a round never starts in slow motion left over from earlier.
        SetTimeSlow(false, true);
        ResetSkeleton();

        clearedStage.gameObject.SetActive(false);
        perfectedStage.gameObject.SetActive(false);

        // Restores the latest recorded pose so the player can keep editing their previous attempt.
        if (skeletonRecordings.Count != 0)
        {
            LoadSkeleton();
        }

        SetPoseMode(PoseMode.Pose);
    }

    public IEnumerator BeginScoring()
    {
        // Scoring only makes sense while the skeleton is playing.
        if (this.poseMode != PoseMode.Playing)
        {
            yield break;
        }

        // Not instant: TimeSlowUpdate eases the time scale back to 1 over the following frames.
        SetTimeSlow(false, false);

        DisplayScore(0);
        // The counter collects for two fixed steps. Because its trigger handler waits one fixed
        // step itself, this window is very short.
        this.scoreCounter.StartScoring();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        this.scoreCounter.StopScoring();

        SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.ScorTally);

        // The list is copied because the counter clears its own list the next time scoring starts.
        // Sorting by ascending score makes the tally climb from the cheapest bone to the most
        // valuable.
        List<ScoreBone> scoreBones = new List<ScoreBone>(this.scoreCounter.scoreBonesInside);
        scoreBones.Sort((a, b) => { return a.score.CompareTo(b.score); });

        // Re-checked after the yields, since the mode may have changed while waiting.
        if (this.poseMode != PoseMode.Playing)
        {
            yield break;
        }

        ScoreBone[] groundScoreBones = this.groundSkeleton.gameObject.GetComponentsInChildren<ScoreBone>();
        float score = 0;
        float displayScore = 0;
        // Removing the joints frees each bone so it can drift to its ground target on its own.
        for (int i = 0; i < this.activeSkeletonRbodies.Length; i++)
        {
            Destroy(this.activeSkeletonRbodies[i].GetComponent<Joint>());
        }    
        for (int i = 0; i < scoreBones.Count; i++)
        {
            score += scoreBones[i].score;

            Transform groundBoneTarget = null;
            // Matches the ground bone by boneName; if several share a name, the last one wins.
            for (int j = 0; j < groundScoreBones.Length; j++)
            {
                if (groundScoreBones[j].boneName == scoreBones[i].boneName)
                {
                    groundBoneTarget = groundScoreBones[j].transform;
                }
            }

            // With gravity off and high drag, the bone is steered only by ControlTypeTargets
            // toward the ground bone's position and facing.
            Rigidbody boneRbody = scoreBones[i].GetComponent<Rigidbody>();
            boneRbody.drag = 5f;
            boneRbody.angularDrag = 4;
            boneRbody.useGravity = false;
            boneRbody.ResetCenterOfMass();
            ControlTypeTargets ctargets = scoreBones[i].gameObject.AddComponent<ControlTypeTargets>();
            ctargets.easeMultiplierMove = 16;
            ctargets.easeLinearMove = 5;
            ctargets.easeMultiplierRot = 16;
            ctargets.easeLinearRot = 2;
            if (groundBoneTarget == null)
            {
                Debug.LogError("Ground bone is null for " + scoreBones[i].boneName + " on " + scoreBones[i].gameObject.name);
            }
            ctargets.targetPosition = groundBoneTarget.transform.position;
            ctargets.targetUpDirection = groundBoneTarget.up;
            ctargets.targetForwardDirection = groundBoneTarget.forward;

            // Each counted bone takes at least 0.25 seconds of scaled time, so 8 bones take at
            // least 2 seconds while the displayed score eases toward the running total.
            float timer = 0;
            while (timer < 0.25f)
            {
                TallyFX();
                displayScore = HQ.EaseFloat(displayScore, score, 3.0f, 0.5f);
                DisplayScore(displayScore);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        // After the last bone, easing continues until the displayed value reaches the full score.
        while (displayScore != score)
        {
            TallyFX();
            displayScore = HQ.EaseFloat(displayScore, score, 3.0f, 0.5f);
            DisplayScore(displayScore);
            yield return null;
        }
        // finalPercent is rounded to two decimals, so 99.996 shows as 100 and counts as perfect,
        // while 99.99 gets "WOW!!!!".
        float finalPercent = DisplayScore(displayScore);

        // Messages step in 5-point bands; a band includes its lower bound, so exactly 60 gets "YOU
        // MADE IT!".
        if (finalPercent < 5)
        {
            goodWordDisplay.text = "OH NO!!";
        }
        else if (finalPercent < 10)
        {
            goodWordDisplay.text = "STRONG EFFORT";
        }
        else if (finalPercent < 15)
        {
            goodWordDisplay.text = "NICE TRY";
        }
        else if (finalPercent < 20)
        {
            goodWordDisplay.text = "WELL TRIED!";
        }
        else if (finalPercent < 25)
        {
            goodWordDisplay.text = "A GOOD EFFORT";
        }
        else if (finalPercent < 30)
        {
            goodWordDisplay.text = "YEAH ALRIGHT";
        }
        else if (finalPercent < 35)
        {
            goodWordDisplay.text = "YOU DID OK!";
        }
        else if (finalPercent < 40)
        {
            goodWordDisplay.text = "HEY, NOT BAD";
        }
        else if (finalPercent < 45)
        {
            goodWordDisplay.text = "ALMOST";
        }
        else if (finalPercent < 50)
        {
            goodWordDisplay.text = "VERY CLOSE";
        }
        else if (finalPercent < 55)
        {
            goodWordDisplay.text = "JUST ABOUT";
        }
        else if (finalPercent < 60)
        {
            goodWordDisplay.text = "SO CLOSE!!!!";
        }
        else if (finalPercent < 65)
        {
            goodWordDisplay.text = "YOU MADE IT!";
        }
        else if (finalPercent < 70)
        {
            goodWordDisplay.text = "GREAT";
        }
        else if (finalPercent < 75)
        {
            goodWordDisplay.text = "SPLENDID";
        }
        else if (finalPercent < 80)
        {
            goodWordDisplay.text = "DANGG";
        }
        else if (finalPercent < 85)
        {
            goodWordDisplay.text = "NICE ONE!!!";
        }
        else if (finalPercent < 90)
        {
            goodWordDisplay.text = "SUPER GREAT";
        }
        else if (finalPercent < 95)
        {
            goodWordDisplay.text = "VERY AMAZING";
        }
        else if (finalPercent < 100)
        {
            goodWordDisplay.text = "WOW!!!!";
        }
        else if (finalPercent == 100)
        {
            goodWordDisplay.text = "IMMACULATE";
        }

        // Below 60 and exactly 100 both switch to the ScorTally_Over90 track. Below 60 also plays
        // levelSuccess a quarter lower in pitch, and 100 plays levelPerfect.
        if (finalPercent < 60 || finalPercent == 100)
        {
            SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.ScorTally_Over90);
        }

        if (finalPercent < 60)
        {
            AudioSource src = HQ.sound.OneShot(SoundMom.ins.levelSuccess);
            src.pitch -= 0.25f;
        }

        if (finalPercent == 100)
        {
            HQ.sound.OneShot(SoundMom.ins.levelPerfect);
        }

        // Written for the current map before GoRightAMap below can change currentMap.
        if (WallManager.ins.highScores[WallManager.ins.currentMap] < finalPercent)
        {
            WallManager.ins.highScores[WallManager.ins.currentMap] = finalPercent;
            WallManager.ins.UpdateHighScoreDisplay();
        }

        yield return new WaitForSeconds(0.25f);

        // The camera stops clearing, so the frozen final frame stays on screen until BeginRound
        // restores the skybox.
        HQ.camController.cam.clearFlags = CameraClearFlags.Nothing;

        // 60 or more clears the stage. The next map unlocks only when the current map is the last
        // unlocked one: with lockedMap 3 and currentMap 2, lockedMap becomes 4.
        if (finalPercent >= 60)
        {
            if (WallManager.ins.currentMap == (WallManager.ins.lockedMap - 1))
            {
                WallManager.ins.lockedMap++;
            }
            WallManager.ins.GoRightAMap();
            clearedStage.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.25f);

        if (finalPercent == 100)
        {
            perfectedStage.gameObject.SetActive(true);
        }

        // Saves the map index (possibly advanced by GoRightAMap), the unlock count and every high
        // score.
        SaveGame(true);

        // Only the restart button remains, which also limits the space key to restarting.
        SetButtonActiveness(seeWall: false, seeWallClose: false, play: false, stop: false, resetRound: true, resetSkele: false, leftMap: false, rightMap: false);

        // If the player has not returned to posing within 5 seconds, the louder track chosen above
        // goes back to ScorTally.
        yield return new WaitForSeconds(5f);

        if (poseMode != PoseMode.Pose && poseMode != PoseMode.Locked)
        {
            if (finalPercent < 60 || finalPercent == 100)
            {
                SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.ScorTally);
            }
        }
    }

    float DisplayScore(float currentScore)
    {
        // Rounds to two decimals. For example, 37 out of 120 gives 30.8333…%, times 100 is
        // 3083.33, rounded to 3083, divided by 100 is 30.83.
        float displayedPercentage = Mathf.Round(((currentScore / this.totalSkeleScore) * 100) * 100) / 100;
        this.scoreDisplay.text = displayedPercentage + "%";
        return displayedPercentage;
    }

    void TallyFX()
    {
        // Two separate rolls: 25% light break, otherwise 25% mid break (18.75% overall), so each
        // frame has a 43.75% chance of a sound and a camera smack.
        bool boneBreak = false;
        if (UnityEngine.Random.value < 0.25f)
        {
            HQ.sound.OneShot_Random(SoundMom.ins.boneBreakLight);
            boneBreak = true;
        }
        else if (UnityEngine.Random.value < 0.25f)
        {
            HQ.sound.OneShot_Random(SoundMom.ins.boneBreakMid);
            boneBreak = true;
        }

        if (boneBreak) HQ.camController.SmackCamera(Vector2.zero, 1.5f, 0);
    }

    /// <summary>
    /// Play only works from Pose, so Locked and Playing ignore the button.
    /// </summary>
    public void Play()
    {
        if (this.poseMode == PoseMode.Pose)
        {
            SetPoseMode(PoseMode.Playing);
        }
    }

    /// <summary>
    /// Stopping starts a fresh round, which restores the pose recorded when play began.
    /// </summary>
    public void Stop()
    {
        if (this.poseMode == PoseMode.Playing)
        {
            BeginRound();
        }
    }

    void OnPlayingBegins()
    {
        // Depth of field is eased back to the posing value, since the wall may have been in focus
        // when play started.
        this.playingNode.Activate();
        WallManager.ins.Run();
        ChangeSeeWallDepthOfField(false);
    }

    public void WallFinished()
    {
        // A repeated call restarts the one-second delay instead of scoring twice.
        if (wallFinishedCoroutine != null)
        {
            StopCoroutine(wallFinishedCoroutine);
        }
        wallFinishedCoroutine = WallFinished_Enum();
        StartCoroutine(wallFinishedCoroutine);
    }

    IEnumerator WallFinished_Enum()
    {
        // Scaled seconds, so slow motion lengthens the delay.
        yield return new WaitForSeconds(1);
        this.scoringNode.Activate();
        // Kept in wallFinishedCoroutine, so going back to posing stops the scoring too.
        wallFinishedCoroutine = BeginScoring();
        StartCoroutine(wallFinishedCoroutine);
    }

    public void SeeWallToggle()
    {
        // Ignored outside Pose mode; the flag flips between the wall camera and the posing camera.
        if (poseMode == PoseMode.Pose)
        {
            this.seeingWall = !this.seeingWall;

            if (this.seeingWall)
            {
                this.seeWallNode.Activate();
                ChangeSeeWallDepthOfField(this.seeingWall);
            }
            else
            {
                this.poseNode.Activate();
                ChangeSeeWallDepthOfField(this.seeingWall);
            }
        }
    }

    public void ChangeSeeWallDepthOfField(bool seeingWall)
    {
        // Stopping the previous easing keeps two coroutines from pulling focalSize toward
        // different targets.
        if (seeWallDOFCoroutine != null)
        {
            StopCoroutine(seeWallDOFCoroutine);
        }
        seeWallDOFCoroutine = SeeWallDepthOfField(seeingWall);
        StartCoroutine(seeWallDOFCoroutine);
    }

    IEnumerator SeeWallDepthOfField(bool seeingWall)
    {
        // Focal size 1 while viewing the wall, 0.7 otherwise; the loop ends once EaseFloat lands
        // exactly on the target.
        float newFocalSize = seeingWall ? 1 : 0.7f;
        
        while (this.dof.focalSize != newFocalSize)
        {
            this.dof.focalSize = HQ.EaseFloat(this.dof.focalSize, newFocalSize, 4, 0.2f);
            yield return null;
        }
    }

    public void SetButtonActiveness(bool seeWall, bool seeWallClose, bool play, bool stop, bool resetRound, bool resetSkele, bool leftMap, bool rightMap)
    {
        // seeWallButton1 follows seeWall and seeWallButton2 follows seeWallClose; every call sets
        // all eight buttons.
        this.seeWallButton1.gameObject.SetActive(seeWall);
        this.seeWallButton2.gameObject.SetActive(seeWallClose);
        this.playButton.gameObject.SetActive(play);
        this.stopButton.gameObject.SetActive(stop);
        this.restartRoundButton.gameObject.SetActive(resetRound);
        this.resetSkeleButton.gameObject.SetActive(resetSkele);
        this.leftMapButton.gameObject.SetActive(leftMap);
        this.rightMapButton.gameObject.SetActive(rightMap);

        // These refreshes run after SetActive and may hide the left button again or lock the right
        // one.
        if (leftMap)
        {
            UpdateLeftMapButton();
        }
        if (rightMap)
        {
            UpdateRightMapButtons();
        }

        // High scores and credits appear only alongside the map buttons; credits show on the first
        // and last maps.
        if (leftMap || rightMap)
        {
            highScoreDisplay.gameObject.SetActive(true);
            if (WallManager.ins.currentMap == 0 || WallManager.ins.currentMap == WallManager.ins.maps.Length - 1)
            {
                credits.gameObject.SetActive(true);
            }
            else
            {
                credits.gameObject.SetActive(false);
            }
        }
        else
        {
            highScoreDisplay.gameObject.SetActive(false);
            credits.gameObject.SetActive(false);
        }
    }

    public void UpdateLeftMapButton()
    {
        if (WallManager.ins.currentMap <= 0)
        {
            this.leftMapButton.gameObject.SetActive(false);
        }
        else
        {
            this.leftMapButton.gameObject.SetActive(true);
        }
    }

    public void UpdateRightMapButtons()
    {
        // Maps with index below lockedMap are playable. For example, with 5 maps, currentMap 1 and
        // lockedMap 2, the next map (index 2) is not below 2, so the button shows the locked
        // texture with its collider off.
        bool canGoRight = WallManager.ins.currentMap < WallManager.ins.maps.Length - 1;
        if (canGoRight && WallManager.ins.currentMap+1 < WallManager.ins.lockedMap)
        {
            this.rightMapButton.GetComponent<MeshRenderer>().enabled = true;
            this.rightMapButton.GetComponent<MeshRenderer>().material.mainTexture = rightButtonTexture;
            this.rightMapButton.GetComponent<Collider>().enabled = true;
        }
        else
        {
            if (canGoRight)
            {
                this.rightMapButton.GetComponent<MeshRenderer>().enabled = true;
                this.rightMapButton.GetComponent<MeshRenderer>().material.mainTexture = rightButtonLocked;
            }
            else
            {
                // On the last map the button is hidden entirely.
                this.rightMapButton.GetComponent<MeshRenderer>().enabled = false;
            }
            
            this.rightMapButton.GetComponentInChildren<Collider>(true).enabled = false;
        }
    }

    void PosePointsUpdate()
    {
        PosePoint closestPoint = null;
        float closestDist = float.MaxValue;
        // Distances use only x and y, so depth does not matter. Clamping to 0.5 means every point
        // farther than 0.5 gets the same scale.
        for (int i = 0; i < activeSkeletonPosePoints.Length; i++)
        {
            Vector3 reference = activeSkeletonPosePoints[i].transform.position;
            reference.z = 0;
            Vector3 target = this.pointerOnSkeleton;
            target.z = 0;
            float dist = (reference - target).magnitude;
            activeSkeletonPosePoints[i].transform.localScale = Vector3.one * HQ.MathEasing.ExpoEaseOut(1, 0.2f, Mathf.Clamp(dist, 0, 0.5f), 0.5f);

            if (dist < closestDist)
            {
                closestDist = dist;
                closestPoint = activeSkeletonPosePoints[i];
            }

            // All points are cleared first, then only the nearest is made usable, so at most one
            // is usable per frame.
            activeSkeletonPosePoints[i].SetUsability(false);
        }
        if (closestPoint != null)
        {
            closestPoint.SetUsability(true);
        }

        // Space presses the first visible button among play, stop and restart, in that order.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (this.playButton.gameObject.activeSelf)
            {
                this.playButton.onReleased.Invoke();
            }
            else if (this.stopButton.gameObject.activeSelf)
            {
                this.stopButton.onReleased.Invoke();
            }
            else if (this.restartRoundButton.gameObject.activeSelf)
            {
                this.restartRoundButton.onReleased.Invoke();
            }
        }
    }

    public void LockJoints()
    {

    }

    List<SkeletonRecord> skeletonRecordings = new List<SkeletonRecord>();

    public void RecordSkeleton()
    {
        // Each call appends a new record; LoadSkeleton reads only the newest one.
        Rigidbody[] skeleGuys = this.activeSkeleton.GetComponentsInChildren<Rigidbody>();

        SkeletonRecord record = new SkeletonRecord();
        this.skeletonRecordings.Add(record);

        for (int i = 0; i < skeleGuys.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so rigidbody names within a skeleton must
            // be unique.
            record.transformSaves.Add(skeleGuys[i].name, new TransformSave(skeleGuys[i].transform.localPosition, skeleGuys[i].transform.localRotation));
        }
    }

    public void LoadSkeleton()
    {
        Rigidbody[] skeleGuys = this.activeSkeleton.GetComponentsInChildren<Rigidbody>();

        // Needs at least one record; BeginRound checks this before calling.
        SkeletonRecord record = this.skeletonRecordings[this.skeletonRecordings.Count - 1];

        for (int i = 0; i < skeleGuys.Length; i++)
        {
            // Every rigidbody name in the new clone must exist in the record, or the dictionary
            // lookup throws.
            TransformSave transformSave = record.transformSaves[skeleGuys[i].name];
            skeleGuys[i].transform.localPosition = transformSave.pos;
            skeleGuys[i].transform.localRotation = transformSave.rot;
        }
    }

    public void SetTimeSlow(bool value, bool instant)
    {
        timeStepSlow = value;
        // Instant sets the time scale immediately; otherwise only the flag changes and
        // TimeSlowUpdate moves toward the target each frame.
        if (instant)
        {
            if (this.timeStepSlow)
            {
                Time.timeScale = slowTimescale;
            }
            else
            {
                Time.timeScale = normalTimeScale;
            }
        }
    }

    void TimeSlowUpdate()
    {
        // Runs every frame, so after an instant change it simply holds the target value.
        if (this.timeStepSlow)
        {
            Time.timeScale = HQ.EaseFloat(Time.timeScale, slowTimescale, 1, 0.05f);
        }
        else
        {
            Time.timeScale = HQ.EaseFloat(Time.timeScale, normalTimeScale, 1, 0.05f);
        }
    }

    public void SaveGame(bool saveHighScores)
    {
        // PlayerPrefs keys shared with LoadGame; high scores use one key per map index.
        PlayerPrefs.SetInt("CurrentMap", WallManager.ins.currentMap);
        PlayerPrefs.SetInt("LockedMap", WallManager.ins.lockedMap);
        
        if (saveHighScores)
        {
            for (int i = 0; i < WallManager.ins.highScores.Length; i++)
            {
                PlayerPrefs.SetFloat("HighscoreOnMap_" + i, WallManager.ins.highScores[i]);
            }
        }
    }

    public void LoadGame()
    {
        // The defaults start on map 0 with maps 0 and 1 unlocked; missing high scores read as 0.
        WallManager.ins.currentMap = PlayerPrefs.GetInt("CurrentMap", 0);
        WallManager.ins.lockedMap = PlayerPrefs.GetInt("LockedMap", 2);
        for (int i = 0; i < WallManager.ins.highScores.Length; i++)
        {
            WallManager.ins.highScores[i] = PlayerPrefs.GetFloat("HighscoreOnMap_" + i);
        }
    }
}
