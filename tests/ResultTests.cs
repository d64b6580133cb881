/*
 * Tests the three result buttons: Retry, Next and Home. Each test ends a run with dive or walkOff,
 * clicks a button, and checks the game state, the active stage or diving level, and which Canvas
 * objects are shown.
 */
using AppConst;
using Xunit;

public class ResultTests : GameTest
{
    [Fact]
    public void RetryReplaysTheStageFromTheReadyScreen()
    {
        start();
        game.selectStage(0);
        walkOff();
        // Keeps the failed player so the test can check that Retry puts a new player object in its
        // place.
        Player failed = player;

        run("click Canvas/Result/Controller/Retry");
        Assert.Equal(GAME_STATE.READY, game.gameState);
        // Right after Retry the state is already READY, but the Ready canvas only appears after
        // the 0.2-second wait.
        Assert.False(shown("Canvas/Ready"));
        run("wait 0.2");
        Assert.True(shown("Canvas/Ready/Start"));
        Assert.NotSame(failed, player);
        Assert.Equal(PLAYER_STATE.READY, player.playerState);
        Assert.Equal(0, game.map.activeStage);

        dive("Canvas/Ready/Start");
        Assert.True(shown("Canvas/Result/SuccessTitle"));
    }

    [Fact]
    public void NextGoesToTheFollowingStageInTrainingAndTheNextLevelInLeague()
    {
        start();
        dive();
        // Next must not be shown while the current stage is the last one.
        Assert.False(shown("Canvas/Result/Controller/Next") && game.map.IsLastStage);
        next();
        Assert.Equal(1, game.map.activeStage);

        start();
        run("click Canvas/Lobby/League");
        dive();
        next();
        // In League, Next raises the diving point level. After a failed league run, Next still
        // moves on, from level 1 to level 2.
        Assert.Equal(1, game.map.activeDivingPoint.level);
        walkOff("Canvas/Ready/Start");
        next();
        Assert.Equal(2, game.map.activeDivingPoint.level);
    }

    [Fact]
    public void HomeReturnsToTheLobbyAndDropsTheRun()
    {
        start();
        run("click Canvas/Lobby/League");
        walkOff();
        Assert.False(shown("Canvas/Result/Controller/Retry"));
        // A failed league run records one score and hides Retry; Home then empties leagueScores
        // but keeps League mode.
        Assert.Single(game.leagueScores);

        run("click Canvas/Result/Controller/Home");
        Assert.Equal(GAME_STATE.LOBBY, game.gameState);
        Assert.True(shown("Canvas/Lobby/Start"));
        Assert.False(shown("Canvas/Result"));
        Assert.Empty(game.leagueScores);
        Assert.Equal(GAME_MODE.LEAGUE, game.gameMode);
    }
}
