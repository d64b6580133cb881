/*
 * Runs the league and hardcore modes stage by stage through GameTest's helpers. The league test
 * checks the summed total, the saved and reported best, a clear event logged once, and the end
 * pose; the hardcore test checks its score bonus and that the one-more-chance offer comes only on
 * a fail, once per run.
 */
using AppConst;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class LeagueTests : GameTest
{
    /// <summary>One dive on a stage of each level, from the lobby's start.</summary>
    static void leagueRun()
    {
        dive();
        // Starts at 1 because the first dive comes before the loop, giving CONST.LEAGUE_STAGES
        // dives in all with next() between each.
        for (int level = 1; level < CONST.LEAGUE_STAGES; level++)
        {
            next();
            dive("Canvas/Ready/Start");
        }
    }

    [Fact]
    public void ALeagueRunSumsItsScoresAndKeepsAndReportsANewBest()
    {
        start();
        run("click Canvas/Lobby/League");
        dive();
        Assert.False(game.map.IsLastStage);
        next();
        dive("Canvas/Ready/Start");
        Assert.Equal(string.Format("{0:0.00}", game.leagueScores[0].totalScore + game.leagueScores[1].totalScore), text("Canvas/Result/ScoreBox/TotalScore/TotalScoreText").text);
        Assert.True(shown("Canvas/Result/ScoreBox/TotalScore/NewBest"));
        Assert.Equal("2 / 5", text("Canvas/Result/BestBox/Stage/Text").text);
        run("click Canvas/Result/Controller/Home", "click Canvas/Lobby/League");

        leagueRun();
        float total = 0;
        game.leagueScores.ForEach(s => total += s.totalScore);
        Assert.True(game.map.IsLastStage);
        Assert.True(shown("Canvas/Result/EndTitle"));
        Assert.Equal(total, game.bestTotalScore);
        Assert.Contains("\"bestTotalScore\": " + total.ToString(System.Globalization.CultureInfo.InvariantCulture), save());
        Assert.Equal(new[] { GPGSIds.leaderboard_world_ranking + "=" + (long)total }, Social.reportedScores);
        Assert.Single(FB.loggedEvents, "League_First_Clear");
        Assert.True(shown("Canvas/RateUs"));
        Assert.Equal(game.map.activeDivingPoint.leagueEndPosition.position, player.transform.position);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.False(shown("Canvas/Result/Controller/Next"));

        // Lowering the stored best makes the next full run a new best, so it is reported a second
        // time while League_First_Clear still appears once.
        game.bestTotalScore = 1;
        run("click Canvas/Result/Controller/Home");
        leagueRun();
        Assert.Equal(2, Social.reportedScores.Count);
        Assert.Single(FB.loggedEvents, "League_First_Clear");
    }

    [Fact]
    public void HardcoreAddsItsBonusAndGivesOneMoreChanceOncePerRun()
    {
        start();
        run("click Canvas/Lobby/Hardcore");
        int stage = game.map.activeStage;
        dive();
        Score first = game.leagueScores[0];
        Assert.Equal((first.firstAccuracy + first.lastAccuracy) / 2 * first.flip * CONST.HARDCORE_BONUS, first.totalScore, 3);
        Assert.False(shown("Canvas/Result/Controller/OneMore"));

        next();
        // Read again after next(), so the retry can be checked to replay this second stage.
        stage = game.map.activeStage;
        walkOff("Canvas/Ready/Start");
        Assert.True(shown("Canvas/Result/Controller/OneMore"));
        Assert.False(shown("Canvas/Result/Controller/Next"));
        run("wait 1", "click Canvas/Result/Controller/OneMore");
        Assert.Contains("RV_Onemore", FB.loggedEvents);
        Assert.Equal(new[] { "rewarded video" }, AdManager.Instance.shown);
        Assert.Equal(GAME_STATE.READY, game.gameState);
        Assert.Equal(stage, game.map.activeStage);
        // The list holds only the first stage's score, none for the failed attempt.
        Assert.Single(game.leagueScores);
        Assert.False(shown("Canvas/Loading"));

        run("wait 0.2");
        // A second fail in the same run gets no OneMore, and its score joins the list.
        walkOff("Canvas/Ready/Start");
        Assert.False(shown("Canvas/Result/Controller/OneMore"));
        Assert.Equal(2, game.leagueScores.Count);
    }
}
