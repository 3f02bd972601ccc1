/*
 * Keeps a pool of track pieces, two instances per prefab. GetStartPiece places piece 0 at a point,
 * and GetNextPiece picks a random inactive piece whose type may follow the current one and moves
 * its StartNode onto the current EndNode. Reset hides every piece and cancels delayed hiding
 * started on the pool. Update counts playing time and blends the lights toward a colour chosen by
 * the ball's speed. Player_Controller and GameManager read and write the shared flags Frozen,
 * HasStarted and CurrentTime. TrackPieces must be filled by SpawnTrack before any piece is
 * requested.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TrackPool : MonoBehaviour
{
    public static TrackPool instance;
    public float TimeLength;
    public List<PiecePrefab> prefabs = new List<PiecePrefab>();
    /// <summary>
    /// Index 0 is the first copy of prefabs[0] and is reserved as the start piece. Random picks
    /// only come from index 1 upward.
    /// </summary>
    public List<PiecePrefab> TrackPieces = new List<PiecePrefab>();
    /// <summary>
    /// While false, the next GetNextPiece call returns piece 0 instead of a random piece. Reset
    /// clears it, and GetStartPiece and that branch set it again.
    /// </summary>
    [System.NonSerialized]
    public bool gotstartpiece = true;
    private PiecePrefab StartPiece;
    private PiecePrefab EndPiece;
    /// <summary>
    /// Seconds of play since the last GetStartPiece. Player_Controller waits until this passes 1
    /// before applying vertical drift.
    /// </summary>
    public float CurrentTime;
    private int index;
    private int rnd;
    private int activeCount;
    private bool ready;
    /// <summary>
    /// While set, the clock, the light colours and the ball's movement all stop.
    /// </summary>
    [System.NonSerialized]
    public bool Frozen;
    /// <summary>
    /// While false, GetNextPiece still returns and links the chosen piece but deactivates it.
    /// GameManager sets it on every reset.
    /// </summary>
    [System.NonSerialized]
    public bool HasStarted;
    public Light[] lights;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        SpawnTrack();
    }

    // Update is called once per frame
    void Update()
    {
        if (!Frozen)
        {
            if (GameManager.instance.gameState == GameState.playing)
            {
                CurrentTime += Time.deltaTime;
            }
            ChangeTrackColor();
        }
    }

    public void Reset()
    {
        // Stopping coroutines cancels pending hide delays that Player_Controller started here, so
        // they cannot hide pieces of the rebuilt track. Lights are set straight to red, the colour
        // of the lowest speed band.
        StopAllCoroutines();

        foreach (PiecePrefab piece in TrackPieces)
        {
            if (piece.gameObject.activeSelf)
            {
                piece.gameObject.SetActive(false);
            }
        }

        gotstartpiece = false;

        foreach (Light light in lights)
        {
            light.color = Color.red;
        }
    }

    private void SpawnTrack()
    {
        // With 5 prefabs the pool holds 10 pieces, and indices 0 and 1 are copies of prefabs[0].
        // The prefab originals are then deactivated so only pool copies appear.
        for (int k = 0; k < prefabs.Count; k++)
        {
            for (int i = 0; i < 2; i++)
            {
                PiecePrefab piece = Instantiate(prefabs[k], prefabs[k].transform.position, prefabs[k].transform.rotation);
                TrackPieces.Add(piece);
            }
        }

        foreach (PiecePrefab piece in prefabs)
        {
            piece.gameObject.SetActive(false);
        }
    }

    public PiecePrefab GetNextPiece(PiecePrefab currentPiece, bool Extension_Path)
    {
        // The time value is never read. If no compatible piece is inactive, the walk below gives up
        // after one pass over the pool and null is returned.
        float time = Time.realtimeSinceStartup;

        PiecePrefab choosenPiece = null;

        int limit = 0;

        while (choosenPiece == null)
        {
            limit++;
            
            // get random piece
            if (gotstartpiece)
            {
                // Range with int bounds gives 1 to Count-2. The walk below increments before its
                // first check, so with 10 pieces the first index examined is 2 to 9, and it wraps
                // from Count-1 back to 1.
                rnd = Random.Range(1, TrackPieces.Count - 1);
                ready = false;
                // This steps forward from the random start until it finds an inactive piece whose
                // type may follow the current one, at most once around the pool.
                while (!ready)
                {
                    ready = true;
                    // limit is already 1 from the outer loop. With 10 pieces, indices are checked
                    // while limit runs from 2 to 10, which covers 9 checks, one for each of
                    // indices 1 to 9.
                    if (++limit > TrackPieces.Count)
                    {
                        return null;
                    }

                    if (rnd < TrackPieces.Count - 1)
                    {
                        rnd++;
                    }
                    else
                    {
                        rnd = 1;
                    }
                    if (TrackPieces[rnd].gameObject.activeInHierarchy)
                    {
                        ready = false;
                        continue;
                    }

                    // Straight left and right pieces may continue straight or climb or drop in the
                    // same direction. Up and down pieces that turn right lead into the right
                    // family, and those that turn left lead into the left family. Pieces that
                    // climb lead to upRight or upLeft, and pieces that drop lead to downRight or
                    // downLeft. For example, after rightUp only upRight or upLeft fits.
                    if (currentPiece.type == TrackType.left && TrackPieces[rnd].type == TrackType.left ||
                        currentPiece.type == TrackType.left && TrackPieces[rnd].type == TrackType.leftUp ||
                        currentPiece.type == TrackType.left && TrackPieces[rnd].type == TrackType.leftDown ||
                        
                        currentPiece.type == TrackType.right && TrackPieces[rnd].type == TrackType.right ||
                        currentPiece.type == TrackType.right && TrackPieces[rnd].type == TrackType.rightUp ||
                        currentPiece.type == TrackType.right && TrackPieces[rnd].type == TrackType.rightDown ||
                        
                        currentPiece.type == TrackType.upRight && TrackPieces[rnd].type == TrackType.right ||
                        currentPiece.type == TrackType.upRight && TrackPieces[rnd].type == TrackType.rightUp ||
                        currentPiece.type == TrackType.upRight && TrackPieces[rnd].type == TrackType.rightDown ||

                        currentPiece.type == TrackType.upLeft && TrackPieces[rnd].type == TrackType.left ||
                        currentPiece.type == TrackType.upLeft && TrackPieces[rnd].type == TrackType.leftUp ||
                        currentPiece.type == TrackType.upLeft && TrackPieces[rnd].type == TrackType.leftDown ||

                        currentPiece.type == TrackType.downRight && TrackPieces[rnd].type == TrackType.right ||
                        currentPiece.type == TrackType.downRight && TrackPieces[rnd].type == TrackType.rightUp ||
                        currentPiece.type == TrackType.downRight && TrackPieces[rnd].type == TrackType.rightDown ||

                        currentPiece.type == TrackType.downLeft && TrackPieces[rnd].type == TrackType.left ||
                        currentPiece.type == TrackType.downLeft && TrackPieces[rnd].type == TrackType.leftUp ||
                        currentPiece.type == TrackType.downLeft && TrackPieces[rnd].type == TrackType.leftDown ||

                        currentPiece.type == TrackType.leftUp && TrackPieces[rnd].type == TrackType.upRight ||
                        currentPiece.type == TrackType.leftUp && TrackPieces[rnd].type == TrackType.upLeft ||

                        currentPiece.type == TrackType.rightUp && TrackPieces[rnd].type == TrackType.upRight ||
                        currentPiece.type == TrackType.rightUp && TrackPieces[rnd].type == TrackType.upLeft||

                        currentPiece.type == TrackType.leftDown && TrackPieces[rnd].type == TrackType.downRight ||
                        currentPiece.type == TrackType.leftDown && TrackPieces[rnd].type == TrackType.downLeft ||

                        currentPiece.type == TrackType.rightDown && TrackPieces[rnd].type == TrackType.downRight ||
                        currentPiece.type == TrackType.rightDown && TrackPieces[rnd].type == TrackType.downLeft)
                    {
                        break;
                    }
                    else
                    {
                        ready = false;
                        continue;
                    }
                }

                if (!TrackPieces[rnd].gameObject.activeInHierarchy)
                {
                    TrackPieces[rnd].gameObject.SetActive(true);
                    // Clears any link left from an earlier use of this pooled piece, so the caller
                    // builds the chain forward from here.
                    TrackPieces[rnd].NextPath = null;

                    // align starting pieces
                    TrackPieces[rnd].StartNode.transform.parent = null;
                    TrackPieces[rnd].transform.parent = TrackPieces[rnd].StartNode.transform;
                    TrackPieces[rnd].StartNode.transform.position = currentPiece.EndNode.transform.position;
                    
                    TrackPieces[rnd].StartNode.transform.rotation = Quaternion.Euler(Vector3.zero);
                    TrackPieces[rnd].transform.parent = null;
                    TrackPieces[rnd].StartNode.transform.parent = TrackPieces[rnd].transform;
                    
                    choosenPiece = TrackPieces[rnd];
                    // SetActive above already ran Init through OnEnable at the old position.
                    // Calling it again recomputes the world path at the new placement.
                    choosenPiece.Init();
                }
            }
            else
            {
                // Used when a piece is requested after Reset but before GetStartPiece. Piece 0 is
                // placed at the current end in the same way, and the flag is set so later calls
                // pick at random again.
                gotstartpiece = true;
                TrackPieces[0].NextPath = null;
                TrackPieces[0].gameObject.SetActive(true);
                // align starting pieces
                TrackPieces[0].StartNode.transform.parent = null;
                TrackPieces[0].transform.parent = TrackPieces[0].StartNode.transform;
                TrackPieces[0].StartNode.transform.position = currentPiece.EndNode.transform.position;
                TrackPieces[0].StartNode.transform.rotation = Quaternion.Euler(Vector3.zero);
                TrackPieces[0].transform.parent = null;
                TrackPieces[0].StartNode.transform.parent = TrackPieces[0].transform;

                choosenPiece = TrackPieces[0];
                choosenPiece.Init();
            }
        }
        if(choosenPiece != null)
        {
            if (!HasStarted)
            {
                choosenPiece.gameObject.SetActive(false);
            }
            else
            {
                choosenPiece.gameObject.SetActive(true);
            }
        }
        return choosenPiece;
    }

    public PiecePrefab GetStartPiece(Vector3 pos)
    {
        PiecePrefab choosenPiece = null;

        int rnd = 0;

        TrackPieces[rnd].NextPath = null;
        TrackPieces[rnd].gameObject.SetActive(true);

        // align starting pieces
        TrackPieces[rnd].StartNode.transform.parent = null;
        TrackPieces[rnd].transform.parent = TrackPieces[rnd].StartNode.transform;
        TrackPieces[rnd].StartNode.transform.position = pos;
        TrackPieces[rnd].StartNode.transform.rotation = Quaternion.Euler(Vector3.zero);
        TrackPieces[rnd].transform.parent = null;
        TrackPieces[rnd].StartNode.transform.parent = TrackPieces[rnd].transform;

        choosenPiece = TrackPieces[rnd];
        choosenPiece.gameObject.SetActive(true);
        choosenPiece.Init();

        CurrentTime = 0;
        gotstartpiece = true;
        return choosenPiece;
    }

    public void ChangeTrackColor()
    {
        // The speed bands are 1.4 wide: below 6.4 is red, then black, green and magenta, and 10.6
        // or above is blue. Speed starts at 5 and rises 0.1 per second, so each band lasts 14
        // seconds of play and blue arrives after 56. Each frame the light moves a frame-time
        // fraction of the way toward the target colour.
        float speed = Player_Controller.instance.running_speed;
        foreach (Light light in lights)
        {
            if (speed < 6.4f)
            {
                light.color = Color.Lerp(light.color, Color.red, Time.deltaTime);
            }
            if(speed >= 6.4f && speed < 7.8f)
            {
                light.color = Color.Lerp(light.color, Color.black, Time.deltaTime);
            }

            if (speed >= 7.8f && speed < 9.2f)
            {
                light.color = Color.Lerp(light.color, Color.green, Time.deltaTime);
            }

            if (speed >= 9.2f && speed < 10.6f)
            {
                light.color = Color.Lerp(light.color, Color.magenta, Time.deltaTime);
            }

            if (speed >= 10.6f)
            {
                light.color = Color.Lerp(light.color, Color.blue, Time.deltaTime);
            }
        }
    }
}
