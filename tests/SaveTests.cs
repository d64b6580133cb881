/*
 * Tests loading and writing the save files, CONST.SAVE_PATH for progress and settings and
 * CONST.SAVE_PATH_MAP for best heights. A test plays or changes something, then calls start again
 * with freshSave: false so the game loads whatever the first start wrote, or a file the test
 * deleted or replaced in between. It then checks which values were restored and which kept their
 * defaults.
 */
using System.IO;
using AppConst;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void FirstStartOpensTheSettingsInTrainingAndWritesTheSave()
    {
        start();

        Assert.Equal(GAME_STATE.LOBBY, game.gameState);
        Assert.Equal(GAME_MODE.TRANING, game.gameMode);
        Assert.Equal(0, game.map.activeStage);
        Assert.True(shown("Canvas/Lobby/SettingsPanel"));
        Assert.Equal("BGM ON", text("Canvas/Lobby/SettingsPanel/BGM/Text").text);
        // The first start writes isFirstInstalled as false, and that is why the later starts in
        // this class do not open the settings panel.
        Assert.Contains("\"isFirstInstalled\": false", save());
    }

    [Fact]
    public void ASecondStartRestoresProgressModeSoundAndBest()
    {
        start();
        run("click Canvas/Lobby/SettingsPanel/Close");
        dive();
        next();
        // Plays stage 1, goes home and turns BGM off, leaving progress, a last stage and a sound
        // setting to restore; the 6-second wait lets that run end.
        run("click Canvas/Ready/Start", "wait 6", "click Canvas/Result/Controller/Home", "click Canvas/Lobby/Settings", "click Canvas/Lobby/SettingsPanel/BGM");
        // Set directly so the test can check that a best score set in memory survives the restart.
        game.bestTotalScore = 42.5f;
        run("click Canvas/Lobby/Hardcore");

        start(freshSave: false);

        Assert.False(shown("Canvas/Lobby/SettingsPanel"));
        Assert.Equal(0, game.ClearedStages);
        Assert.Equal(1, game.map.playerLastStage);
        Assert.Equal(GAME_MODE.HARDCORE, game.gameMode);
        Assert.Equal("hardcore sky", Scene.find("Main Camera").GetComponent<Skybox>().material.name);
        Assert.Equal(0, game.map.activeDivingPoint.level);
        Assert.False(game.bgmActive);
        Assert.False(Scene.find("SoundManager").GetComponent<AudioSource>().enabled);
        Assert.Equal(42.5f, game.bestTotalScore);
        run("click Canvas/Lobby/Training");
        Assert.Equal(1, game.map.activeStage);
    }

    [Fact]
    public void AMissingSaveAfterTheFirstRunKeepsTheDefaults()
    {
        start();
        // With the file gone, the value set in memory must not carry over, and the second start
        // keeps -1.
        File.Delete(CONST.SAVE_PATH);
        game.ClearedStages = 5;

        start(freshSave: false);

        Assert.Equal(-1, game.ClearedStages);
        Assert.Equal(GAME_STATE.LOBBY, game.gameState);
        Assert.False(shown("Canvas/Lobby/SettingsPanel"));
    }

    [Fact]
    public void APartialSaveSetsOnlyWhatItHolds()
    {
        start();
        // Only two keys are written, so mode and sound must keep their defaults; playerLastStage 3
        // becomes the active training stage.
        File.WriteAllText(CONST.SAVE_PATH, "{ \"clearedStages\": 4, \"playerLastStage\": 3 }");

        start(freshSave: false);

        Assert.Equal(4, game.ClearedStages);
        Assert.Equal(3, game.map.activeStage);
        Assert.Equal(GAME_MODE.TRANING, game.gameMode);
        Assert.True(game.bgmActive);
    }

    [Fact]
    public void BestHeightsAreSavedWithEachResultAndLoadedAtStart()
    {
        start();
        dive();
        int best = game.map.activeDivingPoint.BestHeight;
        // The best height of this dive is expected between 14 and 17, and the map save must hold
        // that exact value.
        Assert.InRange(best, 14, 17);
        Assert.Contains("\"bestHeight\": " + best, File.ReadAllText(CONST.SAVE_PATH_MAP));

        start(freshSave: false);

        Assert.Equal(best, game.map.activeDivingPoint.BestHeight);
        run("click Canvas/Lobby/Training");
    }
}
