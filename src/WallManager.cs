/*
 * Builds a wall of cube blocks from a map texture and slides it along z from startZ to endZ
 * through its rigidbody, then tells SkeletonManager the pass is over. Map browsing moves
 * currentMap within the unlocked range, rebuilds the wall, refreshes the high-score text and
 * saves. Reset must run before Run can start another pass, because starting a pass clears
 * canStart. The first contact with the skeleton in a pass plays the hit sound, slows time and
 * switches the music.
 */
using UnityEngine;

public class WallManager : MonoBehaviour
{
    /// <summary>
    /// Set to the last instance to wake; other scripts reach the wall through it.
    /// </summary>
    public static WallManager ins;

    public Texture2D[] maps;
    /// <summary>
    /// One score per map, indexed by currentMap, and sized to the map count in Awake, so every
    /// score starts at zero.
    /// </summary>
    public float[] highScores;
    public int currentMap;

    [Header("Parts")]
    public Transform wall;
    public Transform wallParent;
    Rigidbody rbody;

    bool canStart;
    bool running;
    bool touchedPlayerAtAll;

    /// <summary>
    /// Pass progress from 0 to 1, used as the lerp factor between startZ and endZ.
    /// </summary>
    float movementValue;

    [Header("Progress")]
    public int lockedMap = 2;

    [Header("Settings")]
    public float startZ = 5;
    public float endZ = -0.24f;

    void Awake() 
    {
        ins = this;
        // rbody must be fetched before Reset, which moves it.
        rbody = GetComponent<Rigidbody>();
        Reset();
        wall.gameObject.SetActive(false);
        // Replaces any array set in the inspector with a zeroed one matching the map count.
        highScores = new float[maps.Length];
    }

    void Start()
    {
        GenerateWall(maps[currentMap]);
    }

	void Update() 
    {
        if (running)
        {
            // Adds a third of the elapsed time, so a full pass takes about three seconds.
            movementValue += Time.deltaTime / 3f;
            // Clamping to 1 and clearing running before WallFinished makes the callback fire once
            // per pass and leaves the wall exactly at endZ.
            if (movementValue > 1f) {
                running = false;
                movementValue = 1f;
                SkeletonManager.ins.WallFinished();
            }

            // Only z changes, and x and y keep their current values; the move goes through the
            // rigidbody so the physics step carries the motion.
            rbody.MovePosition(new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(startZ, endZ, movementValue)));
        }
    }

    public void GoLeftAMap()
    {
        // At map 0 nothing changes and nothing is saved.
        if (currentMap > 0) {
            currentMap--;
            UpdateHighScoreDisplay();
            GenerateWall(maps[currentMap]);
            SkeletonManager.ins.SaveGame(false);
        }
    }

    public void GoRightAMap()
    {
        // Checks both the array end and the unlock limit: with lockedMap 2 and currentMap 1, 2 < 2
        // fails, so the move is refused.
        if (currentMap < maps.Length - 1 && currentMap + 1 < lockedMap) {
            currentMap++;
            UpdateHighScoreDisplay();
            GenerateWall(maps[currentMap]);
            SkeletonManager.ins.SaveGame(false);
        }
    }

    public void UpdateHighScoreDisplay()
    {
        // Shows the stored score with a percent sign, so 87.5 becomes "87.5%".
        SkeletonManager.ins.highScoreDisplay.text = highScores[currentMap] + "%";

        // The credits object is shown only on the first and last map.
        if (ins.currentMap == 0 || ins.currentMap == ins.maps.Length - 1) {
            SkeletonManager.ins.credits.gameObject.SetActive(true);
        } else {
            SkeletonManager.ins.credits.gameObject.SetActive(false);
        }
    }

    public void Run()
    {
        // Has no effect unless Reset has run since the last pass, so repeated calls during a pass
        // do nothing.
        if (canStart) {
            running = true;
            canStart = false;
            // Cleared so the new pass can register one hit.
            touchedPlayerAtAll = false;
        }
    }

    public void Reset()
    {
        canStart = true;
        running = false;
        touchedPlayerAtAll = false;
        movementValue = 0f;
        // Puts the wall back at startZ and leaves x and y as they are.
        rbody.MovePosition(new Vector3(transform.position.x, transform.position.y, startZ));
    }

    public void GenerateWall(Texture2D texture)
    {
        // Remove previous
        if (wallParent != null) {
            // Destroying the old parent removes all of its blocks at once.
            Destroy(wallParent.gameObject);
        }
        // The new parent sits under this object with an identity local transform, so blocks are
        // laid out in grid units before it is scaled.
        wallParent = new GameObject().transform;
        wallParent.transform.parent = transform;
        wallParent.transform.localScale = Vector3.one;
        wallParent.transform.localPosition = Vector3.zero;
        wallParent.transform.localRotation = Quaternion.identity;
        wallParent.name = "> wall parent";

        // Check if texture is square, no support for other cases yet
        if (texture.width != texture.height) {
            // Only warns; the wall is still generated from the non-square texture.
            Debug.LogWarning("Trying to generate a wall with a non-square texture, probably wont work...");
        }

        // Generate initial grid
        bool[,] initialGrid = new bool[texture.width, texture.height];
        for (int x = 0; x < initialGrid.GetLength(0); x++) {
            for (int y = 0; y < initialGrid.GetLength(1); y++) {
                // Only exact black gives false; any other colour, even near-black grey, counts as
                // true.
                initialGrid[x, y] = (texture.GetPixel(x, y) == Color.black) ? false : true;
            }
        }

        // Get the biggest rectangles in grid
        var biggestBlocks = HQ.FillGridWithBiggestRects(initialGrid);

        // Spawn them to the scene
        for (int i = 0; i < biggestBlocks.Count; i++) {
            // Each unit cube is scaled to its rectangle and one unit deep, and placed at the
            // rectangle's center.
            GameObject block = GameObject.CreatePrimitive(PrimitiveType.Cube);
            block.transform.parent = wallParent;
            block.transform.localPosition = new Vector3(biggestBlocks[i].center.x, biggestBlocks[i].center.y, 0f);
            block.transform.localScale = new Vector3(biggestBlocks[i].width, biggestBlocks[i].height, 1f);
        }

        // Finalize wall manager size
        wallParent.transform.localScale = Vector3.one / (texture.width / wall.localScale.x);
        // Shifts the parent left by half the wall width, so the grid, which starts at x 0, is
        // centred on the wall.
        wallParent.transform.localPosition = new Vector3(-wall.localScale.x / 2f, wallParent.transform.localPosition.x, wallParent.transform.localPosition.z);
    }

    public void OnCollisionEnter(Collision collision)
    {
        // touchedPlayerAtAll limits the reaction to the first contact with anything under a
        // SkeletonParent during a pass.
        if (!touchedPlayerAtAll && collision.gameObject.GetComponentInParent<SkeletonParent>()) {
            touchedPlayerAtAll = true;
            var auds = HQ.sound.OneShot(SoundMom.ins.hitWall, 1f);
            // A spatialBlend of 0 plays the hit as a 2D sound, and its pitch is raised 0.2 above
            // what OneShot set.
            auds.spatialBlend = 0f;
            auds.pitch += 0.2f;

            SkeletonManager.ins.SetTimeSlow(true, true);
            SkeletonManager.ins.SetTimeSlow(false, false);

            // Both instant flags are set, so the after-hit track jumps to full volume and the old
            // track goes silent at once.
            SoundMom.ins.SwitchBGM(SoundMom.BGMMusics.Playing_AfterWallHit, true, true);
        }
    }
}
