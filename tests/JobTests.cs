/*
 * Drives the game through the static Play helpers, one scenario per test. Each test launches the
 * scene, feeds taps, escapes and frames, then checks the ball, the pooled track pieces, the game
 * state, labels, audio clips and the ad log. Launch(afresh: false) relaunches but keeps
 * PlayerPrefs, so a high score or launch count stored between two launches is seen by the second.
 * Scene.Play(n, flag) advances n frames with a boolean input that the run tests switch on and off.
 * Until polls frames until its condition holds, with an optional frame limit.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>One test a job, from the launch, through the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void Launch_SpawnsThePoolAndPutsTheBallOnTheStartPieceWithTwoAhead()
    {
        // The first launch starts afresh, the preference is stored, and the second launch keeps
        // it, so the label must read the stored 7.
        Launch();
        PlayerPrefs.SetInt("HighScore", 7);
        Launch(afresh: false);

        // The pool makes two copies of each prefab, and the prefab templates themselves stay
        // inactive.
        Assert.Equal(2 * TrackPool.instance.prefabs.Count, Pieces.Count);
        Assert.All(TrackPool.instance.prefabs, template => Assert.False(template.gameObject.activeSelf));
        Assert.Same(Pieces[0], Ball.current_piece);
        Assert.Equal(Pieces[0].StartNode.transform.position, Ball._transform.position);
        // An x of 1 for the rotated forward vector means the ball faces along +X.
        Assert.Equal(1f, (Ball._transform.rotation * Vector3.forward).x, 4);
        PiecePrefab second = Pieces[0].NextPath.GetComponent<PiecePrefab>();
        Assert.NotNull(second.NextPath);
        // Only the start piece and the two chained after it are active.
        Assert.Equal(3, Pieces.Count(p => p.gameObject.activeSelf));
        Assert.True(Game.titleLabel.enabled);
        Assert.Equal("High Score: 7", Game.highScoreLabel.text);
    }

    [Fact]
    public void IdlePulse_GrowsTheBallToTwoAndBackToOne()
    {
        Launch();
        // Samples the x scale over 60 frames. A peak of 2 and a final 1 show one full pulse, while
        // the collider radius stays 0.5 whatever the visual scale.
        float[] scales = Enumerable.Range(0, 60).Select(_ => { Host.Frame(); return Ball._transform.localScale.x; }).ToArray();

        Assert.Equal(2f, scales.Max());
        Assert.Equal(1f, scales.Last());
        Assert.Equal(0.5f, Ball.GetComponent<CapsuleCollider>().radius);
    }

    [Fact]
    public void StartARun_TapOnTheBallShowsHowToPlayThenTheNextTapPlays()
    {
        Launch();
        // A tap at (10, 10) misses the ball and leaves the game idle, while the parameterless tap
        // hits it.
        Scene.Tap(10, 10);
        Assert.Equal(GameState.idle, Game.gameState);

        Scene.Tap();
        Assert.Equal(GameState.tutorial, Game.gameState);
        Assert.True(Game.howToPlay.All(texture => texture.enabled));
        Assert.False(Game.titleLabel.enabled);
        Assert.Equal("start", Ball.GetComponent<AudioSource>().clip.name);

        // The second tap leaves the tutorial and hides every how-to-play texture.
        Scene.Tap();
        Assert.Equal(GameState.playing, Game.gameState);
        Assert.DoesNotContain(Game.howToPlay, texture => texture.enabled);
    }

    [Fact]
    public void Run_FollowsTheCurveSinksLiftsAndChainsPiecesTwoDeep()
    {
        Launch();
        Scene.Tap();
        Scene.Tap();
        // After 50 frames with false the ball is still at height 0 and has sped up past 5.
        Scene.Play(50, false);
        Assert.Equal(0f, Ball._transform.position.y);
        Assert.True(Ball.running_speed > 5f);

        // Forty more frames with false sink it below zero, and 30 with true raise it again.
        Scene.Play(40, false);
        float sunk = Ball._transform.position.y;
        Assert.True(sunk < 0);
        Scene.Play(30, true);
        Assert.True(Ball._transform.position.y > sunk);

        PiecePrefab next = Pieces[0].NextPath.GetComponent<PiecePrefab>();
        // Steps in 10-frame chunks for at most 400 frames until the ball leaves the start piece,
        // passing true whenever it is below zero.
        for (int k = 0; k < 40 && Ball.current_piece == Pieces[0]; k++) Scene.Play(10, Ball._transform.position.y < 0);
        // The ball must land on the piece chained earlier. Another piece is then chained two deep,
        // and the ball sits within 2 units of the new piece's first curve point.
        Assert.Same(next, Ball.current_piece);
        Assert.NotNull(next.NextPath.GetComponent<PiecePrefab>().NextPath);
        Assert.True((Ball._transform.position - next.PathCurvedFinal[0]).magnitude < 2);

        // Starting just under the cap, speed reaches the cap within two frames and then stays
        // there.
        Ball.running_speed = Ball.running_speed_cap - 0.001f;
        Scene.Play(2, false);
        Assert.Equal(Ball.running_speed_cap, Ball.running_speed, 2);
        float capped = Ball.running_speed;
        Scene.Play(1, false);
        Assert.Equal(capped, Ball.running_speed);
    }

    [Fact]
    public void Score_APowerupAddsOneHidesAndPlaysItsSound()
    {
        Launch();
        // The start piece has exactly one capsule tagged Powerup, and the ball meets it within 90
        // frames of running.
        GameObject powerup = Pieces[0].GetComponentsInChildren<CapsuleCollider>().Single(c => c.tag == "Powerup").gameObject;
        Scene.Tap();
        Scene.Tap();
        Scene.Play(90, false);

        Assert.Equal(1, Game.score);
        Assert.Equal("1", Game.scoreLabel.text);
        Assert.False(powerup.activeSelf);
        Assert.Equal("powerup", Ball.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void Recycling_HidesAPassedPieceCapOverSpeedSecondsAfterItsDeactivateTrigger()
    {
        Launch();
        // The Deactivate trigger is found by tag. The reach is the sum of both radii, the distance
        // at which the two capsules overlap.
        CapsuleCollider deactivate = Pieces[0].GetComponentsInChildren<CapsuleCollider>().Single(c => c.tag == "Deactivate");
        Scene.Tap();
        Scene.Tap();
        float reach = deactivate.radius + Ball.GetComponent<CapsuleCollider>().radius;
        Assert.True(Until(() => (Ball._transform.position - deactivate.transform.position).magnitude < reach));
        // The delay is cap over speed seconds, counted in frames. At half the cap this gives 2 *
        // 60 = 120 frames.
        int delay = (int)(Ball.running_speed_cap / Ball.running_speed * 60);
        // The pool is frozen, then escape and tap pause and resume the run, and the assertion
        // confirms play resumed.
        TrackPool.instance.Frozen = true;
        Scene.Escape();
        Scene.Tap();
        Assert.Equal(GameState.playing, Game.gameState);

        // The piece is still shown six frames before the computed delay and hidden three frames
        // later, so hiding falls in that window.
        Scene.Play(delay - 6, false);
        Assert.True(Pieces[0].gameObject.activeSelf);
        Scene.Play(3, false);
        Assert.False(Pieces[0].gameObject.activeSelf);
    }

    [Fact]
    public void DeathAndReset_ALethalTriggerKillsShrinksSavesAHigherScoreAndResets()
    {
        Launch();
        // A stored high score of 1 lets the test check that a higher run score overwrites it.
        PlayerPrefs.SetInt("HighScore", 1);
        Launch(afresh: false);
        Scene.Tap();
        Scene.Tap();
        Scene.Play(90, true);
        // Allows up to 600 frames for the ball to hit a lethal trigger.
        Assert.True(Until(() => Game.gameState == GameState.dead, 600));
        int score = Game.score;

        Assert.True(score > 1);
        Assert.Equal(score, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("death", Ball.GetComponent<AudioSource>().clip.name);
        // Ten frames after death the ball is below unit scale. Within 30 more the game resets to
        // idle, with the ball at node 0 on the start piece at the origin.
        Scene.Play(10, false);
        Assert.True(Ball._transform.localScale.x < 1);
        Assert.True(Until(() => Game.gameState == GameState.idle, 30));
        Assert.Equal("High Score: " + score, Game.highScoreLabel.text);
        Assert.Same(Pieces[0], Ball.current_piece);
        Assert.Equal(0, Ball.node);
        Assert.Equal(Vector3.zero, Ball._transform.position);
    }

    [Fact]
    public void Pause_EscapeOrTheAppLeavingIdlesAndATapResumesWithoutTheTutorial()
    {
        Launch();
        Scene.Tap();
        Scene.Tap();
        Scene.Play(10, false);
        Scene.Escape();
        Assert.Equal(GameState.idle, Game.gameState);
        Scene.Tap();
        Assert.Equal(GameState.playing, Game.gameState);
        Assert.DoesNotContain(Game.howToPlay, texture => texture.enabled);

        // Ads returns the ad log written while its action runs. Pausing the app shows a banner and
        // idles the game, and a tap resumes straight into play.
        Assert.Contains("AdMob: banner", Ads(() => Host.Send("OnApplicationPause", true)));
        Assert.Equal(GameState.idle, Game.gameState);
        Scene.Tap();
        Assert.Equal(GameState.playing, Game.gameState);
    }

    [Fact]
    public void Ads_BannerAndInterstitialsAtStartAndTutorialAndTheSecondUnitsFromTheThirdLaunch()
    {
        // The first launch starts both ad networks, shows the first banner unit, and requests and
        // caches interstitials. The tap into the tutorial requests another.
        string first = Ads(() => Launch());
        Assert.Contains("Chartboost: started", first);
        Assert.Contains("AdMob: banner ca-app-pub-0000000000000000/1111111111", first);
        Assert.Contains("AdMob: interstitial ca-app-pub-0000000000000000/2222222222 requested", first);
        Assert.Contains("Chartboost: interstitial cached", first);
        Scene.Tap();
        Assert.Contains("requested", Ads(() => Scene.Tap()));

        // The second launch is discarded, and from the third launch the second pair of ad units is
        // used.
        Ads(() => Launch(afresh: false));
        string third = Ads(() => Launch(afresh: false));
        Assert.Contains("AdMob: banner ca-app-pub-1111111111111111/3333333333", third);
        Assert.Contains("AdMob: interstitial ca-app-pub-1111111111111111/4444444444 requested", third);
    }

    [Fact]
    public void TrackLights_EaseToTheSpeedBandColourAndTurnRedOnReset()
    {
        Launch();
        // The first pool light starts red. At speed 8 it eases over 600 frames to almost pure
        // green, and ResetGame turns it red at once.
        Light light = TrackPool.instance.lights[0];
        Assert.Equal(Color.red, light.color);
        Ball.running_speed = 8f;
        Scene.Play(600, false);
        Assert.True(light.color.g > 0.99f && light.color.r < 0.01f);

        Game.ResetGame();
        Assert.Equal(Color.red, light.color);
    }

    [Fact]
    public void Background_SpinsByRotationTimesSpeedTimesRunningSpeed()
    {
        Launch();
        Scene.Play(59, false);
        RotateBG background = Scene.background;
        // The angle in degrees comes from the quaternion's w. It must equal rotation.z * speed *
        // running_speed per second times the elapsed seconds, Host.frame / 60.
        float degrees = 2 * MathF.Acos(background.transform.rotation.w) * 180 / MathF.PI;

        Assert.Equal(background.rotation.z * background.speed * Ball.running_speed * Host.frame / 60, degrees, 1);
    }

    [Fact]
    public void Obstacles_APieceEnabledAfterTheFirstSecondKeepsExactlyOne()
    {
        Launch();
        // At launch every active piece with obstacles shows only its second obstacle.
        Assert.All(Pieces.Where(p => p.gameObject.activeSelf && p.Obstacles.Count > 0),
            p => Assert.Equal(new[] { false, true }, p.Obstacles.Select(o => o.activeSelf)));
        Scene.Play(60, false);

        // Each piece still inactive after 60 frames is enabled and keeps exactly one obstacle.
        // Both index 0 and 1 must occur across pieces, so the choice varies.
        int[] kept = Pieces.Where(p => !p.gameObject.activeSelf && p.Obstacles.Count > 0).Select(p =>
        {
            p.gameObject.SetActive(true);
            Assert.Single(p.Obstacles, o => o.activeSelf);
            return p.Obstacles.FindIndex(o => o.activeSelf);
        }).ToArray();
        Assert.Contains(0, kept);
        Assert.Contains(1, kept);
    }

    [Fact]
    public void PathSmoothing_GivesPointsTimesRoundedSmoothnessSamplesFromFirstToLast()
    {
        // A bare PiecePrefab outside the scene. Four points at smoothness 2.4, which rounds to 2,
        // give 4 * 2 = 8 samples from the first point to the last.
        PiecePrefab piece = new GameObject("Piece").AddComponent<PiecePrefab>();
        Vector3[] points = { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 10, 0), new Vector3(20, 10, 0) };
        piece.smoothness = 2.4f;
        Vector3[] curve = piece.MakeSmoothCurve(points);
        Assert.Equal(8, curve.Length);
        Assert.Equal(points[0], curve[0]);
        Assert.Equal(points[3], curve[7]);

        // Smoothness 0.3 rounds to zero, yet three points still give three samples. The middle
        // sample weighs the points 0.25, 0.5, 0.25.
        piece.smoothness = 0.3f;
        Vector3[] three = piece.MakeSmoothCurve(points.Take(3).ToArray());
        Assert.Equal(3, three.Length);
        Assert.Equal(0.25f * points[0] + 0.5f * points[1] + 0.25f * points[2], three[1]);
    }

    [Fact]
    public void Android_TheBallAndEveryPieceTakeTheLowPerformanceMaterial()
    {
        // The ball's renderer and every pool piece's renderer carry the material named
        // LowPerformance.
        Launch();
        Assert.Equal("LowPerformance", Ball.GetComponentInChildren<MeshRenderer>().material?.name);
        Assert.All(Pieces, p => Assert.Equal("LowPerformance", p.GetComponentInChildren<MeshRenderer>().material?.name));
    }
}
