/*
 * Tests progress tracking: ClearedStages, the league popup, the rate prompt, the end of training,
 * training stage memory and score arithmetic. Most tests set game.ClearedStages and call
 * game.selectStage to reach a stage without playing up to it, then finish runs with dive, walkOff
 * and next. Saved values are checked by searching the save text.
 */
using AppConst;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void ClearedStagesGrowOnlyOnASuccessPastTheBest()
    {
        start();
        walkOff();
        // A failed first run leaves ClearedStages at -1, its value when no stage is cleared.
        Assert.Equal(-1, game.ClearedStages);

        run("click Canvas/Result/Controller/Retry", "wait 0.2");
        // After Retry, the 0.2-second wait is needed before the Ready screen's Start button can be
        // clicked.
        dive("Canvas/Ready/Start");
        Assert.Equal(0, game.ClearedStages);
        next();
        dive("Canvas/Ready/Start");
        Assert.Equal(1, game.ClearedStages);
        Assert.Contains("\"clearedStages\": 1", save());

        run("click Canvas/Result/Controller/Home");
        // Replaying stage 0 after stage 1 is cleared leaves the count at 1, because it only grows
        // on a success past the best.
        game.selectStage(0);
        dive();
        Assert.Equal(1, game.ClearedStages);
    }

    [Fact]
    public void TheLeaguePopupShowsOnceOnTheFirstSuccess()
    {
        start();
        dive();
        Assert.True(shown("Canvas/PlayLeaguePopup"));
        run("click Canvas/PlayLeaguePopup/Close");
        Assert.False(shown("Canvas/PlayLeaguePopup"));

        next();
        dive("Canvas/Ready/Start");
        Assert.False(shown("Canvas/PlayLeaguePopup"));
        // The flag is saved as true after the first success, and this matches the popup staying
        // hidden on the next success.
        Assert.Contains("\"firstPlayableLeague\": true", save());
    }

    [Fact]
    public void TheRatePromptTheClearEventAndTheEndTitleComeAtTheirStages()
    {
        start();
        // With Stages - 5 cleared, stage Stages - 4 is the next one to clear, and a success there
        // must show the rate prompt.
        game.ClearedStages = Scene.Stages - 5;
        game.selectStage(Scene.Stages - 4);
        dive();
        Assert.True(shown("Canvas/RateUs"));
        run("click Canvas/RateUs/Rate");
        Assert.False(shown("Canvas/RateUs"));
        // Rate must open the market URL built from the app's own identifier.
        Assert.Equal("market://details?id=" + Application.identifier, Application.openedURLs[0]);

        run("click Canvas/Result/Controller/Home");
        game.ClearedStages = Scene.Stages - 2;
        game.selectStage(Scene.Stages - 1);
        dive();
        // A success on the last stage logs Traning_Clear and shows the end title with Retry and
        // Next hidden.
        Assert.Contains("Traning_Clear", Facebook.Unity.FB.loggedEvents);
        Assert.True(shown("Canvas/Result/EndTitle"));
        Assert.False(shown("Canvas/Result/Controller/Retry"));
        Assert.False(shown("Canvas/Result/Controller/Next"));

        run("click Canvas/Result/Controller/Home");
        // Going home from the end of training leaves the game in League mode.
        Assert.Equal(GAME_MODE.LEAGUE, game.gameMode);
        Assert.Equal(GAME_STATE.LOBBY, game.gameState);
    }

    [Fact]
    public void TrainingRemembersOnlyStagesUpToOnePastTheLastCleared()
    {
        start();
        game.ClearedStages = 3;
        // Stage 4 is one past the 3 cleared, so it is remembered. Stage 5 is two past, so
        // playerLastStage stays 4 even though stage 5 is made active.
        game.selectStage(4);
        Assert.Equal(4, game.map.playerLastStage);
        game.selectStage(5);
        Assert.Equal(4, game.map.playerLastStage);
        Assert.Equal(5, game.map.activeStage);
    }

    [Fact]
    public void ScoresAreMeanAccuracyTimesFlipsWithTheHardcoreBonus()
    {
        var score = new Score();
        // Worked example: the mean of 0.8 and 0.6 is 0.7, and 0.7 times 3 gives 2.1, compared to
        // four decimal places. The hardcore variant multiplies this by CONST.HARDCORE_BONUS.
        score.setData(3, 3, 0.8f, 0.6f, true);
        Assert.Equal(2.1f, score.totalScore, 4);
        score.setHardcoreData(3, 3, 0.8f, 0.6f, true);
        Assert.Equal(2.1f * CONST.HARDCORE_BONUS, score.totalScore, 4);
    }
}
