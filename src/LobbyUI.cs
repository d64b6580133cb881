/*
 * Connects the lobby's buttons to Gamemanager and SoundManager. Awake finds the buttons by child
 * name, and OnEnable caches Gamemanager.instance. Start adds listeners that call through that
 * cached field, so the manager must exist before the lobby is first enabled. drawUI shows the
 * lobby with the league and hardcore buttons offered only when unlocked. The settings panel shows
 * each sound flag as an ON or OFF label.
 */
using UnityEngine;
using UnityEngine.UI;
using AppConst;

/// <summary>
/// Lobby screen: starts a dive, picks the play mode, and opens the sound settings.
/// </summary>
public class LobbyUI : MonoBehaviour {
    Gamemanager gamemanager;
    Button startBtn, traningBtn, leagueBtn, hardcoreBtn, settingsBtn;
    Transform settingsPanel;
    Button bgmBtn, sfxBtn, closeBtn;
    Text bgmText, sfxText;

    /// <summary>
    /// Each name must match a child of the lobby; Transform.Find returns null for a missing one.
    /// </summary>
    void Awake() {
        startBtn = transform.Find("Start").GetComponent<Button>();
        traningBtn = transform.Find("Training").GetComponent<Button>();
        leagueBtn = transform.Find("League").GetComponent<Button>();
        hardcoreBtn = transform.Find("Hardcore").GetComponent<Button>();
        settingsBtn = transform.Find("Settings").GetComponent<Button>();

        settingsPanel = transform.Find("SettingsPanel");
        bgmBtn = settingsPanel.Find("BGM").GetComponent<Button>();
        sfxBtn = settingsPanel.Find("SFX").GetComponent<Button>();
        closeBtn = settingsPanel.Find("Close").GetComponent<Button>();
        bgmText = bgmBtn.transform.Find("Text").GetComponent<Text>();
        sfxText = sfxBtn.transform.Find("Text").GetComponent<Text>();
    }

    void OnEnable() {
        // Filled once, on the first enable, and kept after that.
        if(gamemanager == null) {
            gamemanager = Gamemanager.instance;
        }
    }

    void Start() {
        startBtn.onClick.AddListener(() => gamemanager.setGameState(GAME_STATE.INGAME));
        traningBtn.onClick.AddListener(() => gamemanager.selectPlayMode(GAME_MODE.TRANING));
        leagueBtn.onClick.AddListener(() => gamemanager.selectPlayMode(GAME_MODE.LEAGUE));
        hardcoreBtn.onClick.AddListener(() => gamemanager.selectPlayMode(GAME_MODE.HARDCORE));
        settingsBtn.onClick.AddListener(showSettings);

        // Each toggle is saved at once.
        bgmBtn.onClick.AddListener(() => {
            // Passes the opposite of the current flag, then redraws both labels from the flags as
            // they stand after the call.
            SoundManager.instance.set_bgm_state(!gamemanager.bgmActive);
            drawSettings();
        });
        sfxBtn.onClick.AddListener(() => {
            SoundManager.instance.set_sfx_state(!gamemanager.sfxActive);
            drawSettings();
        });
        closeBtn.onClick.AddListener(() => settingsPanel.gameObject.SetActive(false));
    }

    /// <summary>
    /// The settings panel is left as it is, so the first-run settings stay open.
    /// </summary>
    public void drawUI() {
        gameObject.SetActive(true);

        // Locked modes have their buttons hidden rather than disabled.
        leagueBtn.gameObject.SetActive(gamemanager.LeagueEnabled);
        hardcoreBtn.gameObject.SetActive(gamemanager.HardcoreEnabled);
    }

    public void showFirstSettings() {
        showSettings();
    }

    void showSettings() {
        settingsPanel.gameObject.SetActive(true);
        drawSettings();
    }

    void drawSettings() {
        bgmText.text = gamemanager.bgmActive ? "BGM ON" : "BGM OFF";
        sfxText.text = gamemanager.sfxActive ? "SFX ON" : "SFX OFF";
    }
}
