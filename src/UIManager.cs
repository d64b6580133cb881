/*
 * Keeps one persistent UI controller that switches between the lobby, ready, in-game and result
 * screens and forwards in-game events to the in-game screen. changeUIState hides every screen,
 * including the tutorial overlay, then draws the one for the new state. The rate-us and league
 * popups are shown separately and are not hidden by a state change.
 */
using UnityEngine;
using UnityEngine.UI;
using AppConst;

public class UIManager : MonoBehaviour {

    public static UIManager instance;

    [SerializeField] LobbyUI lobbyUI;
    [SerializeField] ReadyUI readyUI;
    [SerializeField] InGameUI inGameUI;
    [SerializeField] ResultUI resultUI;
    [SerializeField] RateUsUI rateUsUI;
    [SerializeField] PlayLeaguePopupUI playLeaguePopupUI;
    [SerializeField] public LoadingUI loadingUI;
    [SerializeField] public TutorialUI tutorialUI;
    /// <summary>
    /// This field is nullable so the very first changeUIState call always proceeds.
    /// </summary>
    UI_STATE? uiState;

    /// <summary>
    /// Only the first instance is stored. A later copy is destroyed.
    /// </summary>
    void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
            return;
        }
        uiState = null;
        DontDestroyOnLoad(this);
    }

    void Start() {
        // The rate-us popup starts hidden until showRateUs is called.
        rateUsUI.gameObject.SetActive(false);
    }

    public void onFirstInstalled() {
        lobbyUI.showFirstSettings();
    }

    public void changeUIState(UI_STATE uiState) {
        // Requesting the current state again does nothing, so the screen is not redrawn.
        if(this.uiState != null && this.uiState == uiState){
            return;
        }

        this.uiState = uiState;

        lobbyUI.gameObject.SetActive(false);
        readyUI.gameObject.SetActive(false);
        inGameUI.gameObject.SetActive(false);
        resultUI.gameObject.SetActive(false);
        tutorialUI.gameObject.SetActive(false);

        switch(uiState) {
            case UI_STATE.LOBBY:
                lobbyUI.drawUI();
                break;

            case UI_STATE.READY:
                // The ready screen is drawn after a 0.1 s delay rather than at once.
                SomeUtils.timer(this, 0.1f, () => {
                    readyUI.drawUI();
                });
                break;

            case UI_STATE.INGAME:
                // Stage 0 also shows the tutorial overlay above the in-game screen.
                if(Gamemanager.instance.map.activeStage == 0) {
                    tutorialUI.drawUI();
                }
                inGameUI.drawUI();
                break;

            case UI_STATE.RESULT:
                resultUI.drawUI();
                break;
        }
    }



    public void inGameCountFlip(int flip) {
        inGameUI.drawFlipCount(flip);
    }

    public void inGameProgress(JUMP_STATE jumpState) {
        inGameUI.drawProgress(jumpState);
    }

    public void inGameJumpFeedback(JUMP_SCORE jumpScore) {
        inGameUI.drawJumpFeedback(jumpScore);
    }

    public void showRateUs() {
        rateUsUI.gameObject.SetActive(true);
    }

    public void showPlayLeague() {
        playLeaguePopupUI.gameObject.SetActive(true);
    }
    
    public void activeFinger(Vector2 pos){
        inGameUI.activeFinger(pos);
    }
}
