/*
 * Checks single rules directly: the compatibility table GetNextPiece follows, the high-score guard
 * in SaveAndSubmit, lethal triggers being ignored while idle, and the interstitial on every third
 * reset. The expected followers of each track type come from its name through Heading, not from a
 * hand-written table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public async Task GetNextPiece_FollowsTheCompatibilityTableForEveryType()
    {
        Launch();
        foreach (TrackType type in Enum.GetValues<TrackType>())
        {
            // An inactive piece of each type becomes the current one. Each of 300 draws is
            // deactivated again so it can recur, and together they collect every type allowed to
            // follow.
            PiecePrefab current = Pieces.First(p => p.type == type && !p.gameObject.activeSelf);
            current.gameObject.SetActive(true);
            HashSet<TrackType> chosen = new HashSet<TrackType>();
            for (int k = 0; k < 300; k++)
            {
                PiecePrefab next = TrackPool.instance.GetNextPiece(current, false);
                chosen.Add(next.type);
                next.gameObject.SetActive(false);
            }
            current.gameObject.SetActive(false);

            // A piece may follow when it enters heading the way the current one exits.
            Assert.Equal(Enum.GetValues<TrackType>().Where(t => Heading(t, 0) == Heading(type, 1)).Order(), chosen.Order());
        }

        // With every piece active, none is left to follow: null, not a search without end.
        Pieces.ForEach(p => p.gameObject.SetActive(true));
        // The search runs on a worker task, so a five-second race can catch one that never
        // returns.
        Task<PiecePrefab> search = Task.Run(() => TrackPool.instance.GetNextPiece(Pieces[0], false));
        Assert.Same(search, await Task.WhenAny(search, Task.Delay(5000)));
        Assert.Null(await search);
    }

    static string Heading(TrackType type, int exit)
    {
        // Splits the name before each capital. Exit 0 picks words[0], the entry heading, and exit
        // 1 picks words[Length - 1], so a three-word name gives index 0 or 2.
        string[] words = Regex.Split(type.ToString(), "(?=[A-Z])");
        return words[exit * (words.Length - 1)].ToLowerInvariant();
    }

    [Fact]
    public void SaveAndSubmit_ALowerScoreKeepsTheSavedHighScore()
    {
        Launch();
        PlayerPrefs.SetInt("HighScore", 10);
        // A score of 3, below the stored 10, must leave the stored value unchanged.
        Game.score = 3;
        Game.SaveAndSubmit();
        Assert.Equal(10, PlayerPrefs.GetInt("HighScore"));
    }

    [Fact]
    public void LethalTrigger_WhileIdleIsIgnored()
    {
        Launch();
        // The next piece's active obstacle is moved onto the idle ball. Touching it must play no
        // clip and store no high score.
        GameObject obstacle = Pieces[0].NextPath.GetComponent<PiecePrefab>().Obstacles.Single(o => o.activeSelf);
        obstacle.transform.position = Ball._transform.position;
        Scene.Play(2, false);

        Assert.Equal(GameState.idle, Game.gameState);
        Assert.Null(Ball.GetComponent<AudioSource>().clip);
        Assert.False(PlayerPrefs.HasKey("HighScore"));
    }

    [Fact]
    public void Interstitial_ShowsOnlyOnEveryThirdReset()
    {
        Launch();
        // Resets are numbered 2 to 7, the launch standing as the first, and the interstitial must
        // show on 3 and 6 only.
        int[] shown = Enumerable.Range(2, 6).Where(reset => Ads(() => Game.ResetGame()).Contains("shown")).ToArray();
        Assert.Equal(new[] { 3, 6 }, shown);
    }
}
