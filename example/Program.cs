// The start: does the engine's part and no more. It composes the game's scene in code (engine scene
// files are not written) and plays it frame by frame, through the engine stand-in, from commands
// typed on standard input, printing a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

// Builds the scene and runs one frame so the enabled behaviours get their Start before the first
// status line. Each input line is then matched to one command, which sets the mouse position,
// mouse button and keys on Host and runs its frames. Every command leaves the mouse up and no key
// held, and a fresh status line follows it. Load must run before Status, which reads the game's
// instance fields and the kept background.
Scene.Load();
Host.Frame();
Console.WriteLine(Scene.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    int count = 0;
    // Needs exactly one non-negative integer: "wait 30" gives 30, while "wait -1" or "wait 1 2"
    // falls to default; "wait 0" runs no frame but still prints the status.
    bool counted = words.Length == 2 && int.TryParse(words[1], out count) && count >= 0;
    // A bare tap keeps the screen centre, (360, 640) on the 720 by 1280 screen; with three words
    // both coordinates are parsed in invariant culture, so the dot is always the decimal mark.
    float x = Camera.ScreenWidth / 2, y = Camera.ScreenHeight / 2;
    bool point = words.Length == 3 && float.TryParse(words[1], CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], CultureInfo.InvariantCulture, out y);
    // A known word with the wrong arguments fails its when guard, and default then prints the
    // usage and skips the status line through continue.
    switch (words.FirstOrDefault())
    {
        case "wait" when counted: Scene.Play(count, false); break;
        case "hold" when counted: Scene.Play(count, true); break;
        case "tap" when words.Length == 1 || point: Scene.Tap(x, y); break;
        case "escape" when words.Length == 1: Scene.Escape(); break;
        case "pause" when words.Length == 1: Host.Send("OnApplicationPause", true); break;
        case "resume" when words.Length == 1: Host.Send("OnApplicationPause", false); break;
        default:
            Console.WriteLine("unknown command: " + line + " (wait N, hold N, tap, tap X Y, escape, pause, resume)");
            continue;
    }
    Console.WriteLine(Scene.Status());
}

public static class Scene
{
    public static RotateBG background;

    /// <summary>
    /// TrackPool with its lights and piece templates, the ball, PluginsManager, GameManager with its
    /// labels and textures, and the background, in that order.
    /// </summary>
    public static void Load()
    {
        // Unloading first lets a second Load start at frame 0 with no old objects, coroutines or
        // held input, and with PlayerPrefs read again from its file.
        Host.Unload();
        TrackPool pool = Make<TrackPool>("TrackPool");
        pool.lights = new[] { Make<Light>("Light"), Make<Light>("Light") };
        pool.prefabs.Add(Piece(TrackType.right, false));
        foreach (TrackType type in Enum.GetValues<TrackType>())
        {
            pool.prefabs.Add(Piece(type, true));
            pool.prefabs.Add(Piece(type, true));
        }

        GameObject ball = new GameObject("Ball") { tag = "Player" };
        // The host sends OnTriggerEnter only to objects with a Rigidbody, and nothing else built
        // here has one, so every trigger touch goes to the ball's behaviours.
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<CapsuleCollider>();
        ball.AddComponent<AudioSource>();
        ball.AddComponent<Player_Controller>().audioClips = new[] { new AudioClip { name = "powerup" }, new AudioClip { name = "death" }, new AudioClip { name = "start" } };
        Child(ball.transform, "Mesh", Vector3.zero).AddComponent<MeshRenderer>();
        GameObject eye = Child(ball.transform, "Camera", new Vector3(0, 0, -10));
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();

        Make<PluginsManager>("PluginsManager");

        GameManager game = Make<GameManager>("GameManager");
        game.scoreLabel = Make<UILabel>("Score");
        game.highScoreLabel = Make<UILabel>("High Score");
        game.titleLabel = Make<UILabel>("Title");
        game.howToPlay = new[] { Make<UITexture>("How To Play"), Make<UITexture>("How To Play") };
        game.leaderboards = Make<UITexture>("Leaderboards");

        background = Make<RotateBG>("Background");
        background.rotation = new Vector3(0, 0, 1);
        background.speed = 2;
    }

    /// <summary>Frames with no input, or holding the mouse at the screen centre and Space.</summary>
    public static void Play(int frames, bool hold)
    {
        Host.mousePosition = new Vector3(Camera.ScreenWidth / 2, Camera.ScreenHeight / 2, 0);
        Host.mouse = hold;
        // With 0 frames nothing is seen, since both the mouse and Space are cleared before any
        // frame runs.
        if (hold) Host.keys.Add(KeyCode.Space);
        for (int k = 0; k < frames; k++) Host.Frame();
        Host.mouse = false;
        // The release shows on the next command's first frame, where GetKeyUp(Space) is true
        // because the last frame still held the key.
        Host.keys.Remove(KeyCode.Space);
    }

    /// <summary>A click: a frame pressed at that point, then a frame released.</summary>
    public static void Tap(float x = Camera.ScreenWidth / 2, float y = Camera.ScreenHeight / 2)
    {
        Host.mousePosition = new Vector3(x, y, 0);
        Host.mouse = true;
        Host.Frame();
        Host.mouse = false;
        Host.Frame();
    }

    public static void Escape()
    {
        // Escape is held for one frame; the release frame is the one where GetKeyUp(Escape) reads
        // true.
        Host.keys.Add(KeyCode.Escape);
        Host.Frame();
        Host.keys.Remove(KeyCode.Escape);
        Host.Frame();
    }

    public static string Status()
    {
        GameManager game = GameManager.instance;
        Player_Controller ball = Player_Controller.instance;
        string pieces = ball.current_piece.type.ToString();
        for (Transform next = ball.current_piece.NextPath; next != null; next = next.GetComponent<PiecePrefab>().NextPath)
            pieces += " > " + next.GetComponent<PiecePrefab>().type;
        return string.Format(CultureInfo.InvariantCulture,
            "frame {0} | {1} | score \"{2}\" | \"{3}\" | title {4} | how-to-play {5} | speed {6:F2} | ball {7} x{8:F2} | pieces {9} | active pieces {10} | light {11} | background {12} | sound {13}",
            Host.frame, game.gameState, game.scoreLabel.text, game.highScoreLabel.text, game.titleLabel.enabled ? "shown" : "hidden",
            game.howToPlay[0].enabled ? "shown" : "hidden", ball.running_speed, ball._transform.position, ball._transform.localScale.x,
            pieces, TrackPool.instance.TrackPieces.Count(p => p.gameObject.activeSelf), TrackPool.instance.lights[0].color,
            background.transform.rotation, ball.GetComponent<AudioSource>().clip?.name ?? "none");
    }

    /// <summary>
    /// A new object is active, so AddComponent runs the component's Awake and OnEnable at once,
    /// before the caller sets any of its fields.
    /// </summary>
    static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static GameObject Child(Transform parent, string name, Vector3 position)
    {
        GameObject child = new GameObject(name);
        // The parent is set first because its setter keeps the world position; the position setter
        // then turns the given world point into a local one.
        child.transform.parent = parent;
        child.transform.position = position;
        return child;
    }

    /// <summary>
    /// A piece about 20 units long in the XY plane: the type names its entry, then its exit heading.
    /// </summary>
    static PiecePrefab Piece(TrackType type, bool withObstacles)
    {
        // Splits before each capital: "right" stays one word, so entry and exit are both right and
        // the points run (0,0,0), (10,0,0), (20,0,0), a straight 20 units; a two-word name bends
        // at the second point.
        string[] headings = Regex.Split(type.ToString(), "(?=[A-Z])");
        Vector3 entry = Heading(headings[0]), exit = Heading(headings[^1]);
        PiecePrefab piece = Make<PiecePrefab>(type.ToString());
        piece.type = type;
        piece.smoothness = 4;
        Vector3[] points = { Vector3.zero, entry * 10, entry * 10 + exit * 10 };
        piece.StartNode = Child(piece.transform, "StartNode", points[0]);
        foreach (Vector3 point in points) piece.Path.Add(Child(piece.transform, "Path", point).transform);
        piece.PathCurved.AddRange(piece.MakeSmoothCurve(piece.Path.Select(node => node.position).ToArray()));
        piece.EndNode = Child(piece.transform, "EndNode", points[2]);
        Child(piece.transform, "Mesh", Vector3.zero).AddComponent<MeshRenderer>();

        List<Vector3> curve = piece.PathCurved;
        int middle = curve.Count / 2;
        Trigger(piece, "Powerup", curve[curve.Count / 4], 1f);
        if (withObstacles)
        {
            // The neighbours of the middle point give the heading there. Turning it 90 degrees in
            // the XY plane, and flipping it when it points down, puts above on the upper side:
            // along (2,0,0) gives above (0,1,0), so the obstacles sit 1.2 units above and below
            // the middle of the curve.
            Vector3 along = curve[middle + 1] - curve[middle - 1];
            Vector3 above = new Vector3(-along.y, along.x, 0).normalized;
            if (above.y < 0) above = -above;
            piece.Obstacles.Add(Trigger(piece, "Obstacle", curve[middle] + above * 1.2f, 0.7f));
            piece.Obstacles.Add(Trigger(piece, "Obstacle", curve[middle] - above * 1.2f, 0.7f));
            // Inactive objects are left out of Host's collider list, so only the second obstacle
            // can be touched until the first is activated.
            piece.Obstacles[0].SetActive(false);
        }
        Trigger(piece, "Deactivate", points[2], 2f);
        return piece;
    }

    static GameObject Trigger(PiecePrefab piece, string tag, Vector3 position, float radius)
    {
        GameObject trigger = Child(piece.transform, tag, position);
        trigger.tag = tag;
        // Against the ball's radius of 0.5 at scale 1, a trigger is touched when the centres come
        // closer than its radius plus 0.5: 1.5 for a powerup, 1.2 for an obstacle and 2.5 for
        // Deactivate.
        trigger.AddComponent<CapsuleCollider>().radius = radius;
        return trigger;
    }

    static Vector3 Heading(string word) => word.ToLowerInvariant() switch
    {
        "right" => Vector3.right,
        "left" => -Vector3.right,
        "up" => Vector3.up,
        _ => -Vector3.up,
    };
}
