/*
 * Tests play inside a stage: the stage 0 tutorial prompts, the springboard jump guide, and the
 * splash size and audio pitch on entry. The TimeTests class covers time scaling and the last-stage
 * rule. Input goes to run as down, up and wait steps, and UI state is read by object path through
 * shown and text.
 */
using AppConst;
using UnityEngine;
using Xunit;

public class StageTests : GameTest
{
    /// <summary>
    /// Gives an empty string while the prompt image is hidden, so a test can check that no prompt
    /// shows.
    /// </summary>
    static string prompt => shown("Canvas/Tutorial/ImageText") ? text("Canvas/Tutorial/ImageText/Text").text : "";

    [Fact]
    public void TheStageZeroTutorialPromptsFollowTheTaps()
    {
        start();
        // After the 2.3-second wait, the first prompt is TAP !.
        run("click Canvas/Lobby/Start", "wait 2.3");
        Assert.Equal("TAP !", prompt);
        run("down");
        Assert.Equal("RELEASE !", prompt);
        Assert.True(shown("Canvas/InGame/Progress/Step1"));
        run("up");
        Assert.Equal("HOLD !", prompt);
        Assert.True(shown("Canvas/Tutorial/HoldGuideImage"));
        // After 1.5 seconds, the HOLD ! prompt turns to RELEASE ! and step 2 of the progress
        // shows.
        run("wait 1.5");
        Assert.Equal("RELEASE !", prompt);
        Assert.True(shown("Canvas/InGame/Progress/Step2"));
        // A second tap, a wait and a final tap bring HOLD ! again. It clears within 0.2 seconds,
        // the diving guide then shows, and one flip is counted.
        run("down", "up", "wait 3", "down", "up");
        Assert.Equal("HOLD !", prompt);
        run("wait 0.2");
        Assert.Equal("", prompt);
        Assert.True(shown("Canvas/Tutorial/DivingGuideImage"));
        Assert.Equal("1", text("Canvas/InGame/FlipCount").text);

        run("wait 6", "click Canvas/Result/Controller/Home");
        // Stage 1 skips the tutorial: Start goes straight to the in-game canvas with no progress
        // steps.
        game.selectStage(1);
        run("click Canvas/Lobby/Start");
        Assert.False(shown("Canvas/Tutorial"));
        Assert.True(shown("Canvas/InGame"));
        Assert.False(shown("Canvas/InGame/Progress/Step1"));
    }

    [Fact]
    public void TheBoardGuideShowsInTrainingBelowStageSixOnly()
    {
        start();
        // Eight cleared stages let both stage 5 and stage 6 be selected. The guide shows on stage
        // 5 but not on stage 6, and not on the league board.
        game.ClearedStages = 8;
        game.selectStage(5);
        Assert.True(shown("Map/Stage5/SpringBoard(Clone)/JumpGuide"));
        game.selectStage(6);
        Assert.True(shown("Map/Stage6/SpringBoard(Clone)"));
        Assert.False(shown("Map/Stage6/SpringBoard(Clone)/JumpGuide"));

        run("click Canvas/Lobby/League");
        string board = "Map/Stage" + game.map.activeStage + "/SpringBoard(Clone)";
        Assert.True(shown(board));
        Assert.False(shown(board + "/JumpGuide"));
    }

    [Fact]
    public void TheSplashIsSmallerTheCleanerTheEntry()
    {
        start();
        // Seeds Unity's random generator so that the clean dive's splash comes out the same on
        // every run.
        Random.InitState(1);
        dive();
        Assert.Contains("water (pitch 1.80)", AudioSource.played);
        int clean = movingCubes();

        start();
        // With airTap at 1.5, the entry scores 0.0 and plays at the lower pitch. All 8 cubes move
        // sideways, more than in the clean dive.
        dive(airTap: "1.5");
        Assert.Equal("0.0", text("Canvas/Result/ScoreBox/Scores/Enter/Score").text);
        Assert.Contains("water (pitch 0.90)", AudioSource.played);
        Assert.Equal(8, movingCubes());
        Assert.True(clean < 8);
    }

    /// <summary>Cubes of the splash that the explosion threw sideways; the others only fall.</summary>
    static int movingCubes()
    {
        int moving = 0;
        foreach (var cube in GameObject.Find("WaterParticle(Clone)").transform.GetComponentsInChildren<Rigidbody>())
        {
            // A cube counts as moving when its x or z velocity is non-zero; vertical speed from
            // falling is ignored.
            if (Mathf.Max(System.Math.Abs(cube.velocity.x), System.Math.Abs(cube.velocity.z)) > 0) moving++;
        }
        return moving;
    }
}

/// <summary>
/// Tests setTimeScale through the player's position and Time.fixedDeltaTime, and tests IsLastStage
/// in Training and in League.
/// </summary>
public class TimeTests : GameTest
{
    [Fact]
    public void SetTimeScalePausesAndSlowsTheGameAndItsPhysics()
    {
        start();
        run("click Canvas/Lobby/Start", "wait 0.5");
        float z = player.transform.position.z;

        // With no argument, setTimeScale pauses: the player does not move and the fixed step is 0.
        game.setTimeScale();
        run("wait 1");
        Assert.Equal(z, player.transform.position.z);
        Assert.Equal(0f, Time.fixedDeltaTime);

        game.setTimeScale(0.5f);
        run("wait 1");
        // At scale 0.5 the fixed step is 1/120 s. The player covers 1.85 units, half the 3.7 units
        // that one second at scale 1 adds in the next step.
        Assert.Equal(1f / 120f, Time.fixedDeltaTime, 6);
        Assert.Equal(z + 3.7f * 0.5f, player.transform.position.z, 1);

        game.setTimeScale(1);
        run("wait 1");
        Assert.Equal(z + 3.7f * 1.5f, player.transform.position.z, 1);
    }

    [Fact]
    public void TheLastStageIsTheLastPointInTrainingAndTheLastLevelElsewhere()
    {
        start();
        // In Training, the last stage is Stages - 1.
        game.selectStage(Scene.Stages - 2);
        Assert.False(game.map.IsLastStage);
        game.selectStage(Scene.Stages - 1);
        Assert.True(game.map.IsLastStage);

        run("click Canvas/Lobby/League");
        // LEAGUE_STAGES - 1 scores leave one level to go, and adding one more score makes the
        // current level the last.
        for (int i = 1; i < CONST.LEAGUE_STAGES; i++) game.leagueScores.Add(new Score());
        Assert.False(game.map.IsLastStage);
        game.leagueScores.Add(new Score());
        Assert.True(game.map.IsLastStage);
    }
}
