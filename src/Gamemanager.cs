/*
 * Runs the game's lifetime as one persistent instance. It loads saved progress at startup and
 * drives a LOBBY, READY, INGAME, RESULT state machine. It picks stages for the three play modes
 * and respawns the player on the map's active diving point. Each state change switches the
 * UIManager screen, and MainCamera reads gameState every frame to choose its framing. Touch input
 * reaches the player only during INGAME. Settings, progress and mode go to one JSON save file,
 * while per-stage best heights go through Map's own file; Score and SaveDataFormat are the
 * serialized shapes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using UnityEngine;

public class Gamemanager : MonoBehaviour
{
    [HideInInspector]
    public static Gamemanager instance;

    [SerializeField]
    private Light mainLight;
    [SerializeField]
    private Light subLight;
    [SerializeField]
    private Material skybox_TR;
    [SerializeField]
    private Material skybox_LG;
    [SerializeField]
    private Material skybox_HC;
    [SerializeField]
    public Player playerPrefab;
    [SerializeField]
    public MainCamera mainCamera;
    [SerializeField]
    public Map map;
    [SerializeField]
    public UIManager uiManager;
    [SerializeField]
    public ThirdPartyManager thirdPartyManager;
    [SerializeField]
    public GameObject waterParticlePrefab;

    /// <summary>
    /// Null until loadData restores a value or a state is first set, so the first setGameState call
    /// always passes its equality check.
    /// </summary>
    [HideInInspector]
    public AppConst.GAME_STATE? gameState = null;
    /// <summary>
    /// Null until loadData restores a mode or the first LOBBY entry picks one; saveData reads
    /// .Value, so a save attempted while it is null throws and is caught and logged.
    /// </summary>
    [HideInInspector]
    public AppConst.GAME_MODE? gameMode = null;
    /// <summary>
    /// Scores of the current LEAGUE or HARDCORE run, in play order. It is cleared on each LOBBY
    /// entry, and its count decides Map.IsLastStage outside TRANING. oneMoreChance drops its last
    /// entry.
    /// </summary>
    [HideInInspector]
    public List<Score> leagueScores = new List<Score>();
    [HideInInspector]
    public Score traningScore = new Score();
    /// <summary>
    /// Highest league sum so far; 0 means no league has set a best yet, which clearLeague uses to
    /// fire the first-clear event.
    /// </summary>
    [HideInInspector]
    public float bestTotalScore = 0;
    /// <summary>
    /// Set on the first cleared TRANING stage so the league prompt shows once; saved and restored
    /// with the rest.
    /// </summary>
    [HideInInspector]
    public bool firstPlayableLeague = false;
    [HideInInspector]
    public bool bgmActive = true;
    [HideInInspector]
    public bool sfxActive = true;
    [HideInInspector]
    public bool isFirstInstalled = true;

    /// <summary>
    /// True only while the current player's state is SUCCESS; resultStage uses it to decide whether
    /// a TRANING score counts as progress.
    /// </summary>
    public bool IsSuccessStage { get { return player.playerState == AppConst.PLAYER_STATE.SUCCESS; } }
    public bool UseOneMoreChance { get { return useOneMoreChance; } }
    public int ClearedStages { get { return clearedStages; } set { clearedStages = value; } }
    public bool LeagueEnabled { get { return true; } }
    public bool HardcoreEnabled { get { return true; } }
    public Player ActivePlayer { get { return player; } }

    private Player player;
    private bool useOneMoreChance = false;

    /// <summary>
    /// Highest TRANING stage cleared; -1 means none, so selectStage can remember stage 0
    /// (clearedStages + 1) from the start.
    /// </summary>
    private int clearedStages = -1;

    private void Awake()
    {
        // Keeps the first instance; a later copy is destroyed so it never runs.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Turns off all Debug output, including the LogError calls in the catch blocks below.
        Debug.unityLogger.logEnabled = false;

        // Matches the 1/60 s base step that setTimeScale scales.
        Application.targetFrameRate = 60;
        // Keeps the manager and everything it holds across scene loads.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // Handlers filter out GUI touches and anything outside INGAME, so subscribing once here is
        // enough.
        Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
        Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;

        try
        {
            // Must run before entering LOBBY so the restored gameMode and playerLastStage decide
            // the opening stage.
            loadData();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        finally
        {
            // Runs whether loading succeeded or threw, so a missing or broken save still reaches
            // the lobby using default values.
            setGameState(AppConst.GAME_STATE.LOBBY);
            SoundManager.instance.set_bgm_state(bgmActive, false);
            SoundManager.instance.set_sfx_state(sfxActive, false);

            // pre-roading
            SomeUtils.timer(this, 1.0f, () => AdManager.Instance.RoadVideo());
        }
    }

    public void setGameState(AppConst.GAME_STATE gameState)
    {
        // Re-requesting the current state does nothing, so callers need not check it first.
        if (this.gameState == gameState)
        {
            return;
        }

        this.gameState = gameState;

        switch (gameState)
        {
            case AppConst.GAME_STATE.LOBBY:
                {
                    // Leaving a run discards its league scores and spawns a fresh, inactive
                    // player; selectPlayMode then places and activates it on the mode's stage.
                    leagueScores.Clear();
                    resetPlayer();

                    // TRANING is the default with no saved or chosen mode; otherwise the same mode
                    // is selected again, which also re-rolls a LEAGUE or HARDCORE stage.
                    if (!this.gameMode.HasValue)
                    {
                        selectPlayMode(AppConst.GAME_MODE.TRANING);
                    }
                    else
                    {
                        selectPlayMode(this.gameMode.Value);
                    }

                    uiManager.changeUIState(AppConst.UI_STATE.LOBBY);
                    break;
                }
            case AppConst.GAME_STATE.READY:
                {
                    // Rebuilds an inactive player and re-enables the floor and map colliders; the
                    // player appears only when selectStage places it, as oneMoreChance does right
                    // after.
                    resetPlayer();
                    map.setFloorCollider(true);
                    uiManager.changeUIState(AppConst.UI_STATE.READY);
                    break;
                }
            case AppConst.GAME_STATE.INGAME:
                {
                    thirdPartyManager.sendFBLog(AppConst.FB_EVENTS.Game_Try);
                    uiManager.changeUIState(AppConst.UI_STATE.INGAME);
                    SomeUtils.timer(this, 0.2f, () => player.startJump());
                    break;
                }
            case AppConst.GAME_STATE.RESULT:
                {
                    // Stage 0 results don't count toward interstitials.
                    if (map.activeStage != 0)
                    {
                        ThirdPartyManager.instance.countInterstitial();
                    }
                    uiManager.changeUIState(AppConst.UI_STATE.RESULT);
                    break;
                }
        }
    }

    public void selectPlayMode(AppConst.GAME_MODE gameMode)
    {
        // Skybox and lights change only on a real mode change, but the stage is re-chosen and data
        // saved on every call.
        if (this.gameMode != gameMode)
        {
            setLight(gameMode);
        }

        this.gameMode = gameMode;

        switch (gameMode)
        {
            case AppConst.GAME_MODE.TRANING:
                {
                    // TRANING resumes at the remembered stage; LEAGUE and HARDCORE each draw a
                    // random level-0 stage.
                    selectStage(map.playerLastStage);
                    break;
                }
            case AppConst.GAME_MODE.LEAGUE:
                {
                    selectStage(map.getRandomLevelStage(0));
                    break;
                }
            case AppConst.GAME_MODE.HARDCORE:
                {
                    // A new HARDCORE run gets its one extra chance back.
                    useOneMoreChance = false;
                    selectStage(map.getRandomLevelStage(0));
                    break;
                }
        }

        // Persists the mode so the next launch restores it; gameMode is non-null from here on,
        // which saveData needs.
        saveData();
    }

    /// <summary>
    /// Each of the three modes sets the skybox and both lights' rotation and color from its own
    /// AppConst.CONST.LIGHT entry.
    /// </summary>
    private void setLight(AppConst.GAME_MODE gameMode)
    {
        if (gameMode == AppConst.GAME_MODE.TRANING)
        {
            mainCamera.setSkybox(skybox_TR);
            mainLight.transform.rotation = AppConst.CONST.LIGHT.TRANING.mainLightAngle;
            subLight.transform.rotation = AppConst.CONST.LIGHT.TRANING.subLightAngle;
            mainLight.color = AppConst.CONST.LIGHT.TRANING.mainLightColor;
            subLight.color = AppConst.CONST.LIGHT.TRANING.subLightColor;

        }
        else if (gameMode == AppConst.GAME_MODE.LEAGUE)
        {
            mainCamera.setSkybox(skybox_LG);
            mainLight.transform.rotation = AppConst.CONST.LIGHT.LEAGUE.mainLightAngle;
            subLight.transform.rotation = AppConst.CONST.LIGHT.LEAGUE.subLightAngle;
            mainLight.color = AppConst.CONST.LIGHT.LEAGUE.mainLightColor;
            subLight.color = AppConst.CONST.LIGHT.LEAGUE.subLightColor;
        }
        else if (gameMode == AppConst.GAME_MODE.HARDCORE)
        {
            mainCamera.setSkybox(skybox_HC);
            mainLight.transform.rotation = AppConst.CONST.LIGHT.HARDCORE.mainLightAngle;
            subLight.transform.rotation = AppConst.CONST.LIGHT.HARDCORE.subLightAngle;
            mainLight.color = AppConst.CONST.LIGHT.HARDCORE.mainLightColor;
            subLight.color = AppConst.CONST.LIGHT.HARDCORE.subLightColor;
        }
    }

    /// <summary>
    /// Replays the stage just failed. Removing the last score keeps the run's sum and stage count
    /// as they were, READY respawns the player, and selectStage puts it back on the same diving
    /// point. leagueScores must hold at least one entry, or RemoveAt(-1) throws.
    /// </summary>
    public void oneMoreChance()
    {
        useOneMoreChance = true;
        leagueScores.RemoveAt(leagueScores.Count - 1);
        setGameState(AppConst.GAME_STATE.READY);
        selectStage(map.activeStage);
    }

    public void selectStage(int stage)
    {
        // In TRANING only stages up to one past the highest cleared become the resume point. With
        // clearedStages 3, stage 4 is stored, while stage 6 still loads but is not remembered.
        if (gameMode == AppConst.GAME_MODE.TRANING && stage <= clearedStages + 1)
        {
            map.playerLastStage = stage;
        }

        // selectDivingPoint must run first so setPlayerOnBoard reads the new start point.
        map.selectDivingPoint(stage);
        setPlayerOnBoard();
    }

    public void resultStage(Score score)
    {
        float totalScore = 0;

        if (gameMode.HasValue)
        {
            switch (gameMode.Value)
            {
                case AppConst.GAME_MODE.TRANING:
                    {
                        traningScore = score;
                        totalScore = score.totalScore;

                        // Progress counts only with a SUCCESS state on a stage beyond the best so
                        // far, so replaying an earlier stage changes nothing.
                        if (IsSuccessStage && clearedStages < score.stage)
                        {
                            // Milestones compare old and new cleared stages with the stage count.
                            // With 20 stages, clearing 16 right after 15 shows the rate prompt,
                            // and clearing 19 right after 18 sends Traning_Clear.
                            if (clearedStages == (map.StageCount - 5) && score.stage == (map.StageCount - 4))
                            {
                                uiManager.showRateUs();
                            }

                            if (clearedStages == (map.StageCount - 2) && score.stage == (map.StageCount - 1))
                            {
                                thirdPartyManager.sendFBLog(AppConst.FB_EVENTS.Traning_Clear);
                            }

                            if (!firstPlayableLeague && LeagueEnabled)
                            {
                                firstPlayableLeague = true;
                                uiManager.showPlayLeague();
                            }

                            clearedStages = score.stage;
                            saveData();
                        }
                        break;
                    }
                case AppConst.GAME_MODE.LEAGUE:
                case AppConst.GAME_MODE.HARDCORE:
                    {
                        // Every finished LEAGUE or HARDCORE stage is appended whether cleared or
                        // not, and the run total is the sum of all entries so far.
                        leagueScores.Add(score);
                        leagueScores.ForEach(sc =>
                        {
                            totalScore += sc.totalScore;
                        });
                        break;
                    }
            }
        }

        // Best heights are written after every result in any mode, before the RESULT screen shows.
        map.saveMapData();
        setGameState(AppConst.GAME_STATE.RESULT);
    }

    public void clearLeague()
    {
        // Only diving points with a leagueEndPosition take part; others return before any scoring
        // or player change.
        if (map.activeDivingPoint.leagueEndPosition == null)
        {
            return;
        }

        float totalScore = 0;

        leagueScores.ForEach(rs =>
        {
            totalScore += rs.totalScore;
        });

        // A new best is kept only on the run's last stage, once leagueScores reaches LEAGUE_STAGES
        // entries. The very first best, found while the stored best is still 0, also fires
        // League_First_Clear and the rate prompt.
        if (bestTotalScore < totalScore && map.IsLastStage)
        {
            if (bestTotalScore == 0)
            {
                thirdPartyManager.sendFBLog(AppConst.FB_EVENTS.League_First_Clear);
                uiManager.showRateUs();
            }

            bestTotalScore = totalScore;
            saveData();

            // The long cast drops the fraction, so a total of 12.9 is reported as 12.
            thirdPartyManager.reportScore((long)totalScore);
        }

        // A fresh kinematic player is shown at the league end point. It is turned 180° only after
        // setCameraTarget has taken its yaw from the diving point's direction.
        resetPlayer();

        Vector3 pos = map.activeDivingPoint.leagueEndPosition.position;

        player.transform.position = pos;
        player.transform.rotation = map.activeDivingPoint.direction;
        player.gameObject.SetActive(true);
        player.setPlayerKinematic(true);

        mainCamera.setCameraTarget(player.transform);
        player.transform.Rotate(0, 180, 0);
    }

    /// <summary>
    /// Scales game time and the physics step together, so physics keeps the same steps per game
    /// second. Scale 0.5 gives a fixedDeltaTime of about 0.00833, and the default 0 stops both.
    /// </summary>
    public void setTimeScale(float scale = 0)
    {
        float ftime = 0.016666668f;
        Time.timeScale = scale;
        Time.fixedDeltaTime = ftime * scale;
    }

    private void resetPlayer()
    {
        if (player != null)
        {
            // Destroy takes effect at the end of the frame, so the old and new player briefly
            // coexist.
            Destroy(player.gameObject);
        }

        player = Instantiate(playerPrefab);
        // Stays hidden until setPlayerOnBoard or clearLeague positions and shows it.
        player.gameObject.SetActive(false);
    }

    private void setPlayerOnBoard()
    {
        player.transform.position = map.activeDivingPoint.startPoint.position;
        player.transform.rotation = map.activeDivingPoint.direction;
        player.gameObject.SetActive(true);
        // Non-kinematic so physics moves the player; setCameraTarget then snaps the camera to the
        // new start.
        player.setPlayerKinematic(false);

        mainCamera.setCameraTarget(player.transform);
    }

    private void OnFingerDown(Lean.Touch.LeanFinger leanFinger)
    {
        // Touches over UI or outside INGAME are ignored. Only a finger down also sends its screen
        // position to uiManager.activeFinger.
        if (leanFinger.IsOverGui)
        {
            return;
        }

        if (gameState != AppConst.GAME_STATE.INGAME)
        {
            return;
        }

        uiManager.activeFinger(leanFinger.ScreenPosition);
        ActivePlayer.OnFingerDown();
    }

    private void OnFingerUp(Lean.Touch.LeanFinger leanFinger)
    {
        if (leanFinger.IsOverGui)
        {
            return;
        }

        if (gameState != AppConst.GAME_STATE.INGAME)
        {
            return;
        }

        ActivePlayer.OnFingerUp();
    }

    public bool saveData()
    {
        // Builds a full snapshot from this object, the map and thirdPartyManager and overwrites
        // the file. It returns false after logging any exception, including one from gameMode
        // still being null. noAdsEndTime is stored as DateTime ticks so loadData can rebuild it
        // exactly.
        try
        {
            SaveDataFormat saveData = new SaveDataFormat();
            saveData.bgmActive = this.bgmActive;
            saveData.bestTotalScore = this.bestTotalScore;
            saveData.clearedStages = this.clearedStages;
            saveData.firstPlayableLeague = this.firstPlayableLeague;
            saveData.gameMode = this.gameMode.Value;
            saveData.isFirstInstalled = this.isFirstInstalled;
            saveData.isNoAds = this.thirdPartyManager.IsNoAds;
            saveData.isInstantAds = this.thirdPartyManager.IsInstantAds;
            saveData.noAdsEndTime = this.thirdPartyManager.noAdsEndTime.Ticks;
            saveData.playerLastStage = this.map.playerLastStage;
            saveData.sfxActive = this.sfxActive;

            string saveDataJson = JsonUtility.ToJson(saveData, true);
            File.WriteAllText(AppConst.CONST.SAVE_PATH, saveDataJson, Encoding.UTF8);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        return false;
    }

    private bool loadData()
    {
        // The PlayerPrefs flag, not the save file, marks a first launch. On one, the flag is set,
        // the UI is told and a save is attempted, but nothing is loaded.
        if (!PlayerPrefs.HasKey("HasPlayed"))
        {
            PlayerPrefs.SetInt("HasPlayed", 1);
            uiManager.onFirstInstalled();
            this.isFirstInstalled = false;
            this.saveData();

            return false;
        }

        SaveDataFormat saveData = new SaveDataFormat();
        try
        {
            // A missing file is turned into an exception so it takes the same log-and-return-false
            // path as a corrupt one, leaving the fields unchanged.
            if (!File.Exists(AppConst.CONST.SAVE_PATH))
            {
                throw new Exception("file does not exists, cannot load");
            }

            string dataAsJson = File.ReadAllText(AppConst.CONST.SAVE_PATH, Encoding.UTF8);
            // Filling a defaulted SaveDataFormat means keys absent from the file keep the declared
            // defaults, such as clearedStages -1.
            JsonUtility.FromJsonOverwrite(dataAsJson, saveData);

            this.bgmActive = saveData.bgmActive;
            this.clearedStages = saveData.clearedStages;
            this.isFirstInstalled = saveData.isFirstInstalled;
            this.thirdPartyManager.IsNoAds = saveData.isNoAds;
            this.thirdPartyManager.IsInstantAds = saveData.isInstantAds;
            this.thirdPartyManager.noAdsEndTime = new DateTime(saveData.noAdsEndTime);
            this.sfxActive = saveData.sfxActive;
            this.bestTotalScore = saveData.bestTotalScore;
            this.map.playerLastStage = saveData.playerLastStage;
            this.firstPlayableLeague = saveData.firstPlayableLeague;
            this.gameMode = saveData.gameMode;
            // Lighting is applied here because the selectPlayMode call that follows in
            // setGameState sees the same mode and skips setLight.
            setLight(saveData.gameMode);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        return false;
    }
}

/// <summary>
/// One stage result, serializable by JsonUtility, with totalScore derived in the two setters.
/// </summary>
[Serializable]
public class Score
{
    public int stage;
    public int flip;
    public float firstAccuracy;
    public float lastAccuracy;
    public float totalScore;
    public bool cleared;

    public void setData(int stage, int flip, float firstAccuracy, float lastAccuracy, bool cleared)
    {
        this.stage = stage;
        this.flip = flip;
        this.firstAccuracy = firstAccuracy;
        this.lastAccuracy = lastAccuracy;
        this.cleared = cleared;
        // Averages both accuracies and multiplies by flips: 0.8 and 0.6 with 3 flips give 0.7 × 3
        // = 2.1, and zero flips score 0.
        this.totalScore = ((firstAccuracy + lastAccuracy) / 2) * flip;
    }

    public void setHardcoreData(int stage, int flip, float firstAccuracy, float lastAccuracy, bool cleared)
    {
        this.stage = stage;
        this.flip = flip;
        this.firstAccuracy = firstAccuracy;
        this.lastAccuracy = lastAccuracy;
        this.cleared = cleared;
        // Same formula, scaled by AppConst.CONST.HARDCORE_BONUS.
        this.totalScore = ((firstAccuracy + lastAccuracy) / 2) * flip * AppConst.CONST.HARDCORE_BONUS;
    }
}

/// <summary>
/// Field names are the JSON keys saveData writes; the initializers are what loadData keeps for keys
/// missing from the file.
/// </summary>
[Serializable]
public class SaveDataFormat
{
    public bool isNoAds = false;
    public bool isInstantAds = false;
    public bool isFirstInstalled = true;
    public int clearedStages = -1;
    public bool bgmActive = true;
    public bool sfxActive = true;
    public float bestTotalScore = 0;
    public long noAdsEndTime = 0;
    public int playerLastStage = 0;
    public bool firstPlayableLeague = false;
    public AppConst.GAME_MODE gameMode = AppConst.GAME_MODE.TRANING;
}
