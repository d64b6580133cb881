/*
 * Plays single dives through GameTest's scripted inputs and checks how each ends: the result
 * screen and scores of a completed dive, failures from walking off, landing short or skipping the
 * air tap, the grading of the first bounce by distance, and entry accuracy for tilted poses.
 */
using AppConst;
using Lean.Touch;
using UnityEngine;
using Xunit;

public class DiveTests : GameTest
{
    [Fact]
    public void TrainingDiveEndsOnTheResultWithItsScores()
    {
        start();
        run("click Canvas/Lobby/SettingsPanel/Close");
        dive();

        Assert.Equal(GAME_STATE.RESULT, game.gameState);
        Assert.True(shown("Canvas/Result/SuccessTitle"));
        Assert.Equal("9.0", text("Canvas/Result/ScoreBox/Scores/Enter/Score").text);
        Assert.Equal("9.5", text("Canvas/Result/ScoreBox/Scores/Finish/Score").text);
        Assert.Equal("3", text("Canvas/Result/ScoreBox/Scores/Flip/Score").text);
        // The total is the mean of the two accuracies times the flip count: (9.0 + 9.5) / 2 × 3 =
        // 27.75.
        Assert.Equal("27.75", text("Canvas/Result/ScoreBox/TotalScore/TotalScoreText").text);
        Assert.Equal(0, game.ClearedStages);
        Assert.Contains("Game_Try", Facebook.Unity.FB.loggedEvents);
    }

    [Fact]
    public void WalkingOffTheBoardFails()
    {
        start();
        walkOff();

        Assert.Equal(GAME_STATE.RESULT, game.gameState);
        Assert.True(shown("Canvas/Result/FailTitle"));
        Assert.Equal(-1, game.ClearedStages);
    }

    [Fact]
    public void ADiveThatLandsShortOfThePoolHitsTheFloorAndFails()
    {
        start();
        // Tapping at once bounces near the board's start, so the dive comes down on the floor.
        run("click Canvas/Lobby/Start", "wait 0.6", "down", "up", "wait 1.5", "down", "up", "wait 3", "down", "up", "wait 2.35", "down", "wait 4");

        Assert.Equal(PLAYER_STATE.FAIL, player.playerState);
        Assert.Contains("failOnGround (pitch 1.20)", AudioSource.played);
        run("wait 1");
        Assert.True(shown("Canvas/Result/FailTitle"));
    }

    [Fact]
    public void EnteringWithoutTheAirTapFails()
    {
        start();
        // Same taps as dive() but with no press after the last wait, so the player stays in the
        // roll and the entry fails.
        run("click Canvas/Lobby/Start", "wait 2.3", "down", "up", "wait 1.5", "down", "up", "wait 3", "down", "up", "wait 6");

        Assert.Equal(JUMP_STATE.ROLL, player.jumpState);
        Assert.True(shown("Canvas/Result/FailTitle"));
    }

    /// <summary>
    /// Each grade is tied to a distance, not to an order by distance: 7.4 lies between the perfect
    /// 7.7 and the cool 7.0 yet is bad.
    /// </summary>
    [Theory]
    [InlineData(7.7f, JUMP_SCORE.PERFECT)]
    [InlineData(8.0f, JUMP_SCORE.BAD)]
    [InlineData(7.4f, JUMP_SCORE.BAD)]
    [InlineData(7.0f, JUMP_SCORE.COOL)]
    [InlineData(6.5f, JUMP_SCORE.GOOD)]
    [InlineData(6.0f, JUMP_SCORE.BAD)]
    public void TheFirstBounceIsGradedByItsDistanceFromTheStart(float distance, JUMP_SCORE expected)
    {
        start();
        run("click Canvas/Lobby/Start", "wait 0.6", "down");
        // The player is placed by hand between press and release, so the grade rests only on this
        // distance forward from the start point.
        player.transform.position = game.map.activeDivingPoint.startPoint.position + Vector3.forward * distance;
        run("up");

        Assert.Equal(expected.ToString(), text("Canvas/InGame/Feedback").text);
    }

    [Fact]
    public void EntryAccuracyFoldsTheAngleAroundUpright()
    {
        start();
        // Accuracy depends on the size of the tilt, not its sign: -10° and +10° give the same 6.7,
        // and 40° gives 0.
        player.transform.rotation = Quaternion.Euler(-10, 0, 0);
        player.firstEnter();
        float tiltedBack = player.EnterAccuracy;
        player.transform.rotation = Quaternion.Euler(10, 0, 0);
        player.firstEnter();

        Assert.Equal(6.7f, tiltedBack, 3);
        Assert.Equal(tiltedBack, player.EnterAccuracy);
        player.transform.rotation = Quaternion.Euler(40, 0, 0);
        player.firstEnter();
        Assert.Equal(0f, player.EnterAccuracy);
    }
}
