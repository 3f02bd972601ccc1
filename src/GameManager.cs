using UnityEngine;
using System.Collections;
using AnimationOrTween;
using Prime31;

public enum GameState
{
	idle,
	playing,
	dead,
    tutorial
}

public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	[System.NonSerialized]
	public bool beginTimer;
	[System.NonSerialized]
	public float timer;
	[System.NonSerialized]
	public Camera mainCam;
	public UILabel scoreLabel;
	public UILabel highScoreLabel;
	public UILabel titleLabel;
    [System.NonSerialized]
    public int score;
	[System.NonSerialized]
	public GameState gameState;
	public UITexture leaderboards;
    public UITexture[] howToPlay;

    private bool onPause;

    // Use this for initialization
    void Awake ()
	{
        #if UNITY_IPHONE || UNITY_ANDROID
        Application.targetFrameRate = 60;

        GameObject.FindWithTag("Player").GetComponentInChildren<MeshRenderer>().material = Resources.Load<Material>("Materials/LowPerformance");

        for(int k = 0; k < TrackPool.instance.prefabs.Count; k++)
        {
            MeshRenderer[] trackPieceRenderers = TrackPool.instance.prefabs[k].GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer renderer in trackPieceRenderers)
            {
                renderer.material = Resources.Load<Material>("Materials/LowPerformance");
            }
        }
        #endif

        instance = this;
		mainCam = Camera.main;
		gameState = GameState.idle;
	}

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Player_Controller.instance != null)
            {
                if(gameState == GameState.playing)
                {
                    onPause = true;
                    gameState = GameState.idle;
                    Player_Controller.instance.StartCoroutine("ScalePlayer");

                    PluginsManager.instance.BannerAd();
                }
            }
        }
    }

    void Start()
	{
        PluginsManager.instance.CacheInterstitial();
        PluginsManager.instance.BannerAd();

        ResetGame();
	}

	public void ResetGame()
	{
        if(PluginsManager.instance != null)
        {
            if (PluginsManager.instance.adCount > 1)
            {
                PluginsManager.instance.adCount = 0;
            }
            else
            {
                PluginsManager.instance.adCount++;
            }

            if (PluginsManager.instance.adCount == 0)
            {
                PluginsManager.instance.DisplayInterstitial();
            }
        }

        if (TrackPool.instance.Frozen)
        {
            TrackPool.instance.Frozen = false;
        }
        TrackPool.instance.HasStarted = true;

        gameState = GameState.idle;
        score = 0;

        if (PlayerPrefs.HasKey("HighScore"))
        {
            highScoreLabel.text = "High Score: " + PlayerPrefs.GetInt("HighScore").ToString();
        }
        else
        {
            highScoreLabel.text = string.Empty;
        }

		scoreLabel.text = string.Empty;
		titleLabel.enabled = true;
        foreach (UITexture rend in howToPlay)
        {
            rend.enabled = false;
        }
		TrackPool.instance.Reset();

        Player_Controller.instance._transform.localScale = Vector3.one;
        Player_Controller.instance.running_speed = 5f;
        Player_Controller.instance.node = 0;
        Player_Controller.instance.current_piece = null;
		Player_Controller.instance.current_piece = TrackPool.instance.GetStartPiece(Vector3.zero);
		Player_Controller.instance._transform.position = Player_Controller.instance.current_piece.StartNode.transform.position;
		Player_Controller.instance._transform.rotation = Quaternion.Euler(0, 90, 0);

		Player_Controller.instance.current_piece.NextPath = TrackPool.instance.GetNextPiece(Player_Controller.instance.current_piece, false).transform;

        Player_Controller.instance.StartCoroutine("ScalePlayer");

        PiecePrefab nextPiece = Player_Controller.instance.current_piece;
        for (int k = 0; k < 2; k++)
        {
            if (nextPiece.NextPath == null)
            {
                nextPiece.NextPath = TrackPool.instance.GetNextPiece(nextPiece, false).transform;
            }
            nextPiece = nextPiece.NextPath.GetComponent<PiecePrefab>();
        }
    }

    void Update()
    {
        if (gameState == GameState.playing)
        {
            scoreLabel.text = score.ToString();
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(Player_Controller.instance != null)
            {
                if(gameState == GameState.playing)
                {
                    onPause = true;
                    gameState = GameState.idle;
                    Player_Controller.instance.StartCoroutine("ScalePlayer");
                }
            }
        }
        
        if (gameState == GameState.tutorial)
        {
            if (Input.GetMouseButtonDown(0))
            {
                PluginsManager.instance.CacheInterstitial();
                foreach (UITexture rend in howToPlay)
                {
                    rend.enabled = false;
                }
                gameState = GameState.playing;
            }
        }

        if (gameState == GameState.idle)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider == Player_Controller.instance.GetComponent<Collider>())
                    {
                        Player_Controller.instance.StopAllCoroutines();

                        Player_Controller.instance._transform.localScale = Vector3.one;
                        Player_Controller.instance.GetComponent<CapsuleCollider>().radius = 0.1f;
                        highScoreLabel.text = string.Empty;
                        titleLabel.enabled = false;
                        Player_Controller.instance.GetComponent<AudioSource>().clip = Player_Controller.instance.audioClips[2];
                        Player_Controller.instance.GetComponent<AudioSource>().Play();
                        if (!onPause)
                        {
                            foreach (UITexture rend in howToPlay)
                            {
                                rend.enabled = true;
                            }
                            gameState = GameState.tutorial;
                        }
                        else
                        {
                            onPause = false;
                            gameState = GameState.playing;
                        }
                    }
                }
            }
        }
    }

	public IEnumerator ShrinkPlayer()
	{
		// scale 1 to 0
		float time = 0f;
		
		while (time < 0.5f)
		{
			Player_Controller.instance._transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, time / 0.5f);
			yield return null;
			time += Time.deltaTime;
		}
		Player_Controller.instance._transform.localScale = Vector3.zero;
		
		if (gameState == GameState.dead)
		{
			ResetGame();
		}
	}

    public void SaveAndSubmit()
    {
        if (PlayerPrefs.HasKey("HighScore"))
        {
            if (score > PlayerPrefs.GetInt("HighScore"))
            {
                PlayerPrefs.SetInt("HighScore", score);
            }
        }
        else
        {
            PlayerPrefs.SetInt("HighScore", score);
        }
    }
}
