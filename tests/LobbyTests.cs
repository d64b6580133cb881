/*
 * Tests for the lobby: each test calls start, drives the UI through run with scripted clicks and
 * waits, then checks scene objects found by name. The sky and mainLight helpers look up their
 * components on every read, so they always see the scene that the latest start built. Saved
 * settings are checked by searching the text returned by save() for a key and value.
 */
using System.Linq;
using AppConst;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// These are expression-bodied properties, so every read repeats the lookup instead of holding
    /// a component from an earlier scene.
    /// </summary>
    static Skybox sky => Scene.find("Main Camera").GetComponent<Skybox>();
    static Light mainLight => Scene.find("Main Light").GetComponent<Light>();

    [Fact]
    public void ChoosingAModeChangesLightSkyAndStage()
    {
        start();
        // Three cleared stages make stage 2 selectable, and the Training click at the end of the
        // test must come back to stage 2.
        game.ClearedStages = 3;
        game.selectStage(2);

        run("click Canvas/Lobby/League");
        Assert.Equal("league sky", sky.material.name);
        Assert.Equal(CONST.LIGHT.LEAGUE.mainLightColor, mainLight.color);
        Assert.Equal(CONST.LIGHT.LEAGUE.mainLightAngle.eulerAngles, mainLight.transform.rotation.eulerAngles);
        // League and Hardcore both start at diving point level 0, whichever training stage was
        // selected before.
        Assert.Equal(0, game.map.activeDivingPoint.level);

        run("click Canvas/Lobby/Hardcore");
        Assert.Equal("hardcore sky", sky.material.name);
        Assert.Equal(CONST.LIGHT.HARDCORE.subLightColor, Scene.find("Sub Light").GetComponent<Light>().color);
        Assert.Equal(0, game.map.activeDivingPoint.level);

        run("click Canvas/Lobby/Training");
        Assert.Equal("training sky", sky.material.name);
        Assert.Equal(2, game.map.activeStage);
        // On the switch back to Training, the player must be placed at the start point of that
        // stage's diving point.
        Assert.Equal(game.map.activeDivingPoint.startPoint.position, player.transform.position);
    }

    [Fact]
    public void SoundTogglesSwitchTheSourcesAndAreSaved()
    {
        start();
        var sources = Scene.find("SoundManager").transform.GetComponents<AudioSource>();

        // Two clicks in one run call turn BGM off and then SFX off; the settings panel is already
        // open on a first start.
        run("click Canvas/Lobby/SettingsPanel/BGM", "click Canvas/Lobby/SettingsPanel/SFX");
        Assert.False(sources[0].enabled);
        Assert.False(sources[1].enabled);
        Assert.Equal("SFX OFF", text("Canvas/Lobby/SettingsPanel/SFX/Text").text);
        Assert.Contains("\"bgmActive\": false", save());
        Assert.Contains("\"sfxActive\": false", save());
        // Clears the shared log of played sounds so that only the dive is counted; with both
        // toggles off, the log must stay empty.
        AudioSource.played.Clear();
        dive();
        Assert.Empty(AudioSource.played);

        // The panel has to be reopened through Settings before BGM can be turned back on, and
        // turning it on plays exactly one clip, bgm.
        run("click Canvas/Result/Controller/Home", "click Canvas/Lobby/Settings", "click Canvas/Lobby/SettingsPanel/BGM");
        Assert.True(sources[0].enabled);
        Assert.Equal(new[] { "bgm" }, AudioSource.played);
        Assert.Contains("\"bgmActive\": true", save());
        run("click Canvas/Lobby/SettingsPanel/Close");
        Assert.False(shown("Canvas/Lobby/SettingsPanel"));
    }

    [Fact]
    public void ALaterCopyOfAManagerIsDestroyedAndPlaysNothing()
    {
        start();
        AudioSource.played.Clear();
        // Clones each manager while the originals exist. After half a second every clone must read
        // as null (Unity's == treats destroyed objects as null), no sound may have played, and the
        // game must still be in the lobby.
        var copies = new[] { "SoundManager", "Gamemanager", "UIManager", "ThirdPartyManager" }.Select(name => Object.Instantiate(Scene.find(name))).ToArray();
        run("wait 0.5");

        Assert.All(copies, copy => Assert.True(copy == null));
        Assert.Empty(AudioSource.played);
        Assert.Equal(GAME_STATE.LOBBY, game.gameState);
    }
}
