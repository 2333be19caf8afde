/*
 * Drives the arena scene through Arena, which loads it and steps it by typed lines and checks the
 * engine state that results. Each line is a count of steps, optionally followed by "Space" or by
 * semicolon-separated axis=value inputs. Every test first reloads the arena, so no state carries
 * between tests, and most then call StartRound so the clock is running. The helpers read state
 * through the main camera's CoinCounter and its list of current players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each part of the game, played in the example's arena through typed input lines.
/// </summary>
public class ArenaTests
{
    static CoinCounter Counter => Camera.main.GetComponent<CoinCounter>();
    /// <summary>
    /// Ids are 1-based, so player 1 is element 0 of the counter's list.
    /// </summary>
    static PlayerMovement Player(int id) => Counter.currentPlayers[id - 1].GetComponent<PlayerMovement>();
    static string Score(GameObject text) => text.GetComponent<Text>().text;
    /// <summary>
    /// Counts every object tagged Coin, loose ones included, so coins knocked loose raise it.
    /// </summary>
    static int Coins => GameObject.FindGameObjectsWithTag("Coin").Length;

    /// <summary>
    /// Fails the test on the first line Arena.Play rejects, using that line as the message.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (string line in lines)
            Assert.True(Arena.Play(line), line);
    }

    /// <summary>
    /// One plain step, then a step with Space starts the 90-second round.
    /// </summary>
    static void StartRound()
    {
        Arena.Load();
        Play("1", "1 Space");
    }

    [Fact]
    public void PlayersAndTopsWaitForSpaceThenTheClockCountsDown()
    {
        Arena.Load();
        // Input held before Space moves nothing: the players stay at x -4 and 4 and the tops stay
        // at z -2.
        Play("20 Player Horizontal 1=1; Player Vertical 2=1; Top Vertical 1=-1");
        Assert.Equal(new[] { 1, 2 }, Counter.currentPlayers.Select(p => p.GetComponent<PlayerMovement>().playerID));
        // Player 1 reports to the p2score text, so later score checks read that object.
        Assert.Same(Counter.p2score, Player(1).coinCounter);
        Assert.True(Player(1).transform.position == new Vector3(-4, 0, 0) && Player(2).transform.position == new Vector3(4, 0, 0));
        Assert.Equal(-2, Player(1).topObject.transform.position.z);
        Assert.Equal("GAME", Counter.timeUI.text);
        Assert.Equal(3, Camera.main.orthographicSize);

        Play("1 Space");
        Assert.Equal("01:30", Counter.timeUI.text);
        Assert.Equal("", Counter.spaceText.text);
        // With the clock running the same input now counts. In 75 steps player 1 goes from x -4 to
        // 0.5 and player 2 from z 0 to 4.5, which is 3 units per 50 steps.
        Play("75 Player Horizontal 1=1; Player Vertical 2=1; Top Vertical 1=-1");
        Assert.Equal("01:29", Counter.timeUI.text);
        Assert.Equal(0.5f, Player(1).transform.position.x, 3);
        Assert.Equal(4.5f, Player(2).transform.position.z, 3);
        Assert.True(Player(1).topObject.transform.position.z < -2.5f);
    }

    [Theory]
    [InlineData(2, 1, "winImage2", "PRESS SPACE TO RESTART")]
    [InlineData(1, 2, "winImage1", "PRESS SPACE TO RESTART")]
    [InlineData(1, 1, null, "DRAW!! SPACE TO RESTART")]
    public void RoundEndShowsTheWinnerAndSpaceRestarts(int first, int second, string sprite, string prompt)
    {
        StartRound();
        Player(1).score = first;
        Player(2).score = second;
        // A nearly empty clock ends the round within the next 5 steps.
        Counter.gameTime = 0.05f;
        Play("5");
        Vector3 at = Player(1).transform.position;
        // After the end, held input moves neither the player nor its top.
        Play("20 Player Horizontal 1=1; Top Vertical 1=-1");
        Assert.True(at == Player(1).transform.position);
        Assert.Equal(-2, Player(1).topObject.transform.position.z);
        Assert.Equal("GAME", Counter.timeUI.text);
        Assert.Equal(prompt, Counter.spaceText.text);
        Assert.True(Counter.transform.parent.GetChild(0).GetComponent<ParticleSystem>().emission.enabled);
        // The leader picks the sprite: player 1 ahead shows winImage2 and player 2 ahead shows
        // winImage1. A draw hides the image.
        Assert.Equal(sprite != null, Counter.winImage.activeSelf);
        if (sprite != null)
            Assert.Equal(sprite, Counter.winImage.GetComponent<Image>().sprite.name);

        // Space resets the scores, the counter text and the clock. The 10 steps after it leave the
        // player at x -4, so a restart waits for Space again, as at load.
        Play("1 Space", "10 Player Horizontal 1=1");
        Assert.Equal(0, Player(1).score + Player(2).score);
        Assert.Equal("0", Score(Counter.p2score));
        Assert.Equal(90, Counter.gameTime);
        Assert.Equal(-4, Player(1).transform.position.x);
    }

    [Fact]
    public void ClockShowsOneMinuteNotSixtySeconds()
    {
        StartRound();
        // 1525 steps into the round the clock must read 01:00, not 00:60.
        Play("1525");
        Assert.Equal("01:00", Counter.timeUI.text);
    }

    [Fact]
    public void StopwatchHandShowsTimeLeftAndPulsesInTheLastSeconds()
    {
        StartRound();
        Play("25");
        Transform watch = Counter.stopwatch.transform;
        // The hand turns 4 degrees per second left, so it reaches 360 at the full 90 seconds. The
        // expected angle adds one deltaTime, matching a hand set from the clock value one step
        // earlier.
        Assert.Equal(4 * (Counter.gameTime + Time.deltaTime), watch.GetChild(1).eulerAngles.z, 1);
        Assert.True(watch.localScale == Vector3.one);

        // At 10 seconds left the watch scale leaves one and differs between two consecutive steps.
        Counter.gameTime = 10;
        Play("1");
        Vector3 pulse = watch.localScale;
        Play("1");
        Assert.True(pulse != Vector3.one && pulse != watch.localScale);
    }

    [Fact]
    public void FaceStepsOncePerPushAndWrapsBothWays()
    {
        Arena.Load();
        // Faces change even before the round starts. Face() is the index of the head material in
        // the faces array.
        Play("1");
        int Face() => Array.IndexOf(Player(1).faces, Player(1).transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial);
        int start = Face();
        // Six steps of one held push advance the face only once.
        Play("6 Player Horizontal 1=1");
        Assert.Equal((start + 1) % 3, Face());
        // A 0.1 input counts as a release, so the next full push steps again. Two steps from
        // start+1 wrap back to start.
        Play("1 Player Horizontal 1=0.1", "1 Player Horizontal 1=1", "1", "1 Player Horizontal 1=1");
        Assert.Equal(start, Face());
        // Three pushes left, each after a neutral step, wrap a full cycle.
        Play("1", "1 Player Horizontal 1=-1", "1", "1 Player Horizontal 1=-1", "1", "1 Player Horizontal 1=-1");
        Assert.Equal(start, Face());
        Play("1", "1 Player Horizontal 1=-1");
        Assert.Equal((start + 2) % 3, Face());

        while (Face() != 2)
            Play("1", "1 Player Horizontal 1=1");
        // An input of 0.6 counts as a push, and stepping past face 2 wraps to 0.
        Play("1", "1 Player Horizontal 1=0.6");
        Assert.Equal(0, Face());
    }

    [Fact]
    public void DiagonalMovesNoFasterThanStraight()
    {
        StartRound();
        Play("50 Player Horizontal 1=1; Player Horizontal 2=1; Player Vertical 2=1");
        Assert.Equal(3, Vector3.Distance(new Vector3(-4, 0, 0), Player(1).transform.position), 3);
        Assert.Equal(3, Vector3.Distance(new Vector3(4, 0, 0), Player(2).transform.position), 3);
    }

    [Fact]
    public void TopIsControlledOnlyInReachAndInSight()
    {
        StartRound();
        Play("30");
        PlayerMovement player = Player(1);
        LineRenderer beam = player.GetComponent<LineRenderer>();
        // Control shows in four places at once: the flag, the beam, and the focused head and hand
        // materials against the worried head and open hand.
        void Controls(bool yes)
        {
            Assert.Equal(yes, player.canControlTop);
            Assert.Equal(yes, beam.enabled);
            Assert.Same(yes ? player.focusedHead : player.worriedHead, player.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Same(yes ? player.focusedHandMat : player.openHandMat, player.transform.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial);
        }
        Controls(true);
        Assert.Equal(1.5f, beam.GetPosition(0).y, 3);
        Assert.True(beam.GetPosition(1) == player.topObject.transform.position);

        // A coin between player 1 at z 0 and its top at z -2 does not block sight.
        UnityEngine.Object.Instantiate(player.coinPrefab, new Vector3(-4, 0, -1), Quaternion.identity);
        Play("2");
        Controls(true);

        Transform otherTop = Player(2).topObject.transform;
        // Player 2's top at z -1.3 does block it, and moving that top away restores control.
        otherTop.position = new Vector3(-4, 0, -1.3f);
        Play("2");
        Controls(false);
        otherTop.position = new Vector3(4, 0, -2);
        Play("2");
        Controls(true);

        Play("80 Player Vertical 1=1");
        Controls(false);
    }

    [Fact]
    public void TopIsPushedOnlyWhileControlledAndTiltsAtRest()
    {
        StartRound();
        Play("30");
        Transform top = Player(1).topObject.transform;
        // A controlled top moves with Top input and stays upright while moving.
        Play("30 Top Vertical 1=-1");
        Assert.True(top.position.z < -2.5f);
        Assert.Equal(0, top.GetChild(0).eulerAngles.z);

        // Once pushed past reach, control is lost and the top is not at the 45-degree tilt.
        Play("120 Top Vertical 1=-1");
        Assert.False(Player(1).canControlTop);
        Assert.NotEqual(45, top.GetChild(0).eulerAngles.z, 1);

        // Player 2 first walks out of reach, so its Top input leaves its top at the start, tilted
        // 45 degrees at rest.
        Play("150 Player Vertical 2=1", "30 Top Vertical 2=-1; Top Horizontal 2=1");
        Assert.True(Player(2).topObject.transform.position == new Vector3(4, 0, -2));
        Assert.Equal(45, Player(2).topObject.transform.GetChild(0).eulerAngles.z, 3);
    }

    [Fact]
    public void CoinsBobScoreForPlayerOrTopAndRespawn()
    {
        StartRound();
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Coin Spawn");
        Assert.All(spawns, s => Assert.Single(s.GetComponentsInChildren<CoinMovement>()));
        // The coin's first child bobs, so its local height changes within 5 steps.
        Transform bob = spawns[0].GetComponentInChildren<CoinMovement>().transform.GetChild(0);
        float height = bob.localPosition.y;
        Play("5");
        Assert.NotEqual(height, bob.localPosition.y);
        Play("40 Player Vertical 1=1");
        Assert.Equal("1", Score(Counter.p2score));
        Assert.Empty(spawns[0].GetComponentsInChildren<CoinMovement>());

        // About 240 steps after the pickup the spawn is still empty, and 15 more steps bring a new
        // coin.
        Play("40 Player Vertical 1=-1", "200");
        Assert.Empty(spawns[0].GetComponentsInChildren<CoinMovement>());
        Play("15");
        Assert.Single(spawns[0].GetComponentsInChildren<CoinMovement>());

        // The top, pushed south, collects the third spawn's coin for its player.
        Play("60 Top Vertical 1=-1");
        Assert.Equal("2", Score(Counter.p2score));
        Assert.Empty(spawns[2].GetComponentsInChildren<CoinMovement>());
    }

    [Fact]
    public void AnotherTopKnocksUpToThreeCoinsLoose()
    {
        StartRound();
        Play("20");
        PlayerMovement player = Player(1);
        Transform otherTop = Player(2).topObject.transform;
        void Hit(Transform top)
        {
            // Puts the top just above the player for one step, then moves it far off so it cannot
            // hit again.
            top.position = player.transform.position + new Vector3(0, 0.9f, 0);
            Play("1");
            top.position = new Vector3(4, 0, -6);
        }
        // From 5 coins, a hit by player 2's top knocks three loose, leaving a score of 2 and three
        // more Coin objects.
        player.score = 5;
        int coins = Coins;
        Hit(otherTop);
        Assert.Equal("2", Score(Counter.p2score));
        Assert.Equal(coins + 3, Coins);

        List<bool> shown = new List<bool>();
        // A hit player blinks, so over these steps its renderer is off at least once.
        for (int i = 0; i < 5; i++)
        {
            Play("2");
            shown.Add(player.GetComponentInChildren<MeshRenderer>().enabled);
        }
        Assert.Contains(false, shown);
        // While the player still blinks, a second hit and a coin placed on the player both leave
        // the score at 2.
        Hit(otherTop);
        UnityEngine.Object.Instantiate(player.coinPrefab, player.transform.position, Quaternion.identity);
        Play("1");
        Assert.Equal(2, player.score);

        Play("150");
        // Player 1's own top takes no coins.
        Hit(player.topObject.transform);
        Assert.Equal(2, player.score);
        // With only 2 coins left the hit takes both. That makes six more coins in all: 3 from the
        // first hit, the placed one, and these 2.
        Hit(otherTop);
        Assert.Equal(0, player.score);
        Assert.Equal(coins + 6, Coins);
    }

    /// <summary>
    /// The targets' average on the ground, with x scaled as the rig scales it.
    /// </summary>
    static Vector3 Centre(List<GameObject> actors, float xScale) =>
        new Vector3(actors.Average(a => a.transform.position.x) * xScale, 0, actors.Average(a => a.transform.position.z));

    /// <summary>
    /// This is the orthographic size the rig should reach: the farthest target's offset from
    /// desired, with x divided by aspect, plus 4, and never below 6.5. For example, a target 5 away
    /// on z gives 9.
    /// </summary>
    static float Size(List<GameObject> actors, Vector3 desired, float aspect) =>
        Math.Max(actors.Max(a => Math.Max(Math.Abs(a.transform.position.z - desired.z), Math.Abs(a.transform.position.x - desired.x) / aspect)) + 4, 6.5f);

    [Fact]
    public void CameraRigFramesEveryPlayerAndTop()
    {
        StartRound();
        // Player 2 walks east, then 150 idle steps let the rig settle on its target.
        Play("100 Player Horizontal 2=1", "150");
        Camera camera = Camera.main;
        Transform rig = camera.transform.parent;
        CameraControl control = rig.GetComponent<CameraControl>();
        Vector3 desired = Centre(control.actors, 0.5f);
        Assert.Equal(4, control.actors.Count);
        Assert.True((rig.position - desired).magnitude < 0.01f);
        Assert.Equal(Size(control.actors, desired, camera.aspect), camera.orthographicSize, 2);
        // The camera sits at minus the desired x and yaws by the desired x times m_Rotation, read
        // from the quaternion's y.
        Assert.Equal(-desired.x, camera.transform.position.x, 2);
        Assert.Equal(desired.x * control.m_Rotation, camera.transform.rotation.y, 2);

        Play("30 Player Horizontal 1=-1");
        // SetStartPositionAndSize snaps position and size at once, so the match is exact.
        control.SetStartPositionAndSize();
        desired = Centre(control.actors, 0.5f);
        Assert.True(rig.position == desired);
        Assert.Equal(Size(control.actors, desired, camera.aspect), camera.orthographicSize, 4);

        // A Player-tagged object without a top still joins the actors on the next step.
        PlayerWithoutTop();
        Play("1");
        Assert.Equal(5, control.actors.Count);
    }

    /// <summary>
    /// A player whose movement has not started, so its top is not spawned.
    /// </summary>
    static void PlayerWithoutTop() =>
        new GameObject("Player 3") { tag = "Player" }.AddComponent<PlayerMovement>().enabled = false;

    [Fact]
    public void PerspectiveRigPushesTheCameraBackBySize()
    {
        // Load(true) gives a CameraDirector rig, which leaves x unscaled.
        Arena.Load(true);
        Play("1", "1 Space", "100 Player Horizontal 2=1", "150");
        Transform rig = Camera.main.transform.parent;
        CameraDirector director = rig.GetComponent<CameraDirector>();
        Vector3 desired = Centre(director.actors, 1);
        Assert.True((rig.position - desired).magnitude < 0.01f);
        // The camera backs off on z by twice the size, computed with an aspect of 1.
        Assert.Equal(-2 * Size(director.actors, desired, 1), Camera.main.transform.position.z, 2);

        PlayerWithoutTop();
        Play("1");
        Assert.Equal(5, director.actors.Count);
    }
}
