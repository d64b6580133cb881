using AppConst;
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
        Assert.Equal(0, game.ClearedStages);
        Assert.Contains("Game_Try", Facebook.Unity.FB.loggedEvents);
        Assert.Empty(Loop.exceptions);
    }

    [Fact]
    public void WalkingOffTheBoardFails()
    {
        start();
        run("click Canvas/Lobby/Start", "wait 6");

        Assert.Equal(GAME_STATE.RESULT, game.gameState);
        Assert.True(shown("Canvas/Result/FailTitle"));
        Assert.Equal(-1, game.ClearedStages);
        Assert.Empty(Loop.exceptions);
    }
}
