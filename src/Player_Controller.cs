/*
 * Moves the ball along the current piece's PathCurvedFinal, one node at a time, while the game is
 * playing. Speed rises toward a cap, and after the first second of play the ball sinks unless
 * input is held. When the nodes run out it hands over to the next linked piece and asks TrackPool
 * to keep the chain built two pieces ahead. Trigger contacts score pickups, schedule hiding of
 * passed pieces or kill the ball. GameManager writes node, running_speed, current_piece and
 * _transform on every reset, and it starts ScalePlayer for the idle pulse.
 */
using UnityEngine;
using System.Collections;

public class Player_Controller : MonoBehaviour
{
	public static Player_Controller instance;
    public PiecePrefab current_piece;
	/// <summary>
	/// Update stops raising running_speed at this value. It is also the numerator of the delay used
	/// to hide passed pieces.
	/// </summary>
	public float running_speed_cap = 60f;
    public float running_speed = 30f;
    public float rotation_speed = 5f;
    /// <summary>
    /// Update squares this radius and scales it by frame time and speed to decide when a node has
    /// been reached.
    /// </summary>
    private float path_point_radius = 5f;

    /// <summary>
    /// Index into current_piece.PathCurvedFinal. It goes back to 0 whenever the ball moves onto
    /// another piece.
    /// </summary>
    [System.NonSerialized]
    public int node;
    [System.NonSerialized]
    public Rigidbody rb;
    /// <summary>
    /// Cached in Awake, so GameManager can use it in any Start or reset that follows.
    /// </summary>
    [System.NonSerialized]
    public Transform _transform;

    public AudioClip[] audioClips;

    /// <summary>
    /// Awake sets the static instance and cached components before any Start runs, and GameManager
    /// and TrackPool depend on them.
    /// </summary>
    private void Awake()
    {
        instance = this;
        _transform = transform;
        rb = GetComponent<Rigidbody>();
    }

    // Use this for initialization
    void Start()
	{
        current_piece = TrackPool.instance.GetStartPiece(Vector3.zero);
		_transform.position = current_piece.StartNode.transform.position;
        _transform.rotation = Quaternion.Euler(0, 90, 0);
    }

    private void OnTriggerEnter(Collider col)
    {
        // Each pickup adds one point and is hidden, so it cannot be collected twice until
        // something reactivates it. audioClips[0] is played for it.
        if (col.tag.Equals("Powerup"))
        {
            GameManager.instance.score++;
            col.gameObject.SetActive(false);
            GetComponent<AudioSource>().clip = audioClips[0];
            GetComponent<AudioSource>().Play();
        }
        else if (col.tag.Equals("Deactivate"))
        {
            // Hiding is delayed for running_speed_cap / running_speed seconds, so the piece stays
            // visible longer at low speed. For example, 60 / 5 gives 12 s, and at the cap it gives
            // 1 s. TrackPool runs the delay, so the ball's StopAllCoroutines on a resume leaves it
            // running and TrackPool.Reset drops it.
            TrackPool.instance.StartCoroutine(DeactivateTrackPiece(col.transform.parent.gameObject));
        }
        else
        {
            // Any other tagged trigger is lethal, but only while playing, so hits while idle or
            // dead are ignored. StopAllCoroutines ends the idle pulse.
            if (GameManager.instance.gameState == GameState.playing)
            {
                // The state is set to dead first, so later trigger hits are ignored and
                // ShrinkPlayer's final check sees dead and calls ResetGame. The score is saved
                // after the sound starts.
                GameManager.instance.gameState = GameState.dead;
                StopAllCoroutines();
                GameManager.instance.StartCoroutine("ShrinkPlayer");
                GetComponent<AudioSource>().clip = audioClips[1];
                GetComponent<AudioSource>().Play();
                GameManager.instance.SaveAndSubmit();
            }
        }
    }

    private IEnumerator DeactivateTrackPiece(GameObject piece)
    {
        yield return new WaitForSeconds(running_speed_cap / running_speed);
        piece.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
	{
        if (!TrackPool.instance.Frozen)
        {
            if (current_piece != null)
            {
                if (GameManager.instance.gameState == GameState.playing)
                {
                    if (running_speed < running_speed_cap)
                    {
                        // Grows by 0.1 per second of play. From the reset value of 5, reaching the
                        // cap of 60 takes 550 seconds.
                        running_speed += Time.deltaTime / 10f;
                    }
                }

                if (current_piece.PathCurvedFinal.Count > node)
                {
                    if (GameManager.instance.gameState == GameState.playing)
                    {
                        // MoveTowards never steps past the target node, so a large speed cannot
                        // overshoot it within one frame.
                        _transform.position = Vector3.MoveTowards(_transform.position, current_piece.PathCurvedFinal[node], running_speed * Time.deltaTime);

                        // CurrentTime only advances while playing, so the drift starts one second
                        // into a run. Each frame the ball drops running_speed/180 along its local
                        // up, and holding input adds twice that, so the net rise is the same size.
                        // At speed 9 that is 0.05 units per frame, not scaled by frame time.
                        if (TrackPool.instance.CurrentTime > 1f)
                        {
                            _transform.position -= (_transform.up / 180f) * running_speed;

                            if (Input.GetKey(KeyCode.Space) || Input.GetMouseButton(0))
                            {
                                _transform.position += (_transform.up * 2f / 180f) * running_speed;
                            }
                        }
                        
                        // The ball turns toward the node it is heading for, easing by
                        // rotation_speed times frame time instead of snapping.
                        Vector3 dir = current_piece.PathCurvedFinal[node] - _transform.position;
                        Quaternion rot = Quaternion.LookRotation(dir);
                        _transform.rotation = Quaternion.Slerp(_transform.rotation, rot, Time.deltaTime * rotation_speed);
                        
                    }

                    // Only x and y are compared, so depth along z does not affect reaching a node.
                    // With radius 5, a frame of 1/60 s and speed 6, the threshold is 2.5, which is
                    // about 1.58 units.
                    Vector2 playerPos = new Vector2(_transform.position.x, _transform.position.y);
                    Vector2 pathPos = new Vector2(current_piece.PathCurvedFinal[node].x, current_piece.PathCurvedFinal[node].y);
                    float distToPoint2 = (playerPos - pathPos).sqrMagnitude;

                    if (distToPoint2 < (path_point_radius * path_point_radius * Time.deltaTime * running_speed))
                    {
                        node++;
                    }
                }
                else
                {
                    // The last node of this piece has been passed, so the ball restarts at node 0
                    // of the next piece.
                    node = 0;

                    // If there is no link yet, a new piece is fetched and given its own successor
                    // right away.
                    if (current_piece.NextPath == null)
                    {
                        current_piece = TrackPool.instance.GetNextPiece(current_piece, false);
                        current_piece.NextPath = TrackPool.instance.GetNextPiece(current_piece, false).transform;
                    }
                    else
                    {
                        // After advancing, the walk covers two links and fills any gap, so the
                        // track stays built at least two pieces beyond the ball.
                        current_piece = current_piece.NextPath.GetComponent<PiecePrefab>();
                        PiecePrefab nextPiece = current_piece;
                        for (int k = 0; k < 2; k++)
                        {
                            if (nextPiece.NextPath == null)
                            {
                                PiecePrefab pi = TrackPool.instance.GetNextPiece(nextPiece, false);
                                // GetNextPiece returns null when no compatible piece is free.
                                if(pi != null)
                                {
                                    nextPiece.NextPath = pi.transform;
                                }
                            }
                            if (nextPiece.NextPath != null)
                            {
                                nextPiece = nextPiece.NextPath.GetComponent<PiecePrefab>();
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Pulses the ball while idle. The collider radius is set to 0.5 so the tap raycast in
	/// GameManager hits more easily, and GameManager sets it back to 0.1 when a run starts. Each
	/// half of the pulse eases from the current scale toward the target over about 0.5 s and then
	/// snaps to it. The coroutine restarts itself, so it loops until the state is not idle at the
	/// start of a cycle or StopAllCoroutines ends it.
	/// </summary>
	public IEnumerator ScalePlayer()
	{
        if (GameManager.instance.gameState == GameState.idle)
        {
            GetComponent<CapsuleCollider>().radius = 0.5f;

            // scale 1 to 2
            float time = 0f;

            while (time < 0.5f)
            {
                _transform.localScale = Vector3.Lerp(_transform.localScale, new Vector3(2f, 2f, 2f), time / 0.5f);
                yield return null;
                time += Time.deltaTime;
            }
            _transform.localScale = new Vector3(2f, 2f, 2f);

            // scale 2 to 1
            time = 0f;

            while (time < 0.5f)
            {
                _transform.localScale = Vector3.Lerp(_transform.localScale, Vector3.one, time / 0.5f);
                yield return null;
                time += Time.deltaTime;
            }
            _transform.localScale = Vector3.one;

            StartCoroutine(ScalePlayer());
        }
    }
}
