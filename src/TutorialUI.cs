/*
 * Overlays tutorial prompts during play. Each frame, Update reads the active player's state from
 * the game manager and swaps the hold and release guides for the diving guide. The show methods
 * switch one prompt image and set the caption text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour {
    Gamemanager gamemanager;
    Player player;
    Transform holdImage;
    Transform releaseImage;
    Transform imageTextBG;
    Transform holdGuideImage;
    Transform releaseGuideImage;
    Transform divingGuideImage;
    Text imageText;

    Coroutine tutorialCoroutine;

    void Awake() {
        holdImage = transform.Find("HoldImage");
        releaseImage = transform.Find("ReleaseImage");
        holdGuideImage = transform.Find("HoldGuideImage");
        releaseGuideImage = transform.Find("ReleaseGuideImage");
        divingGuideImage = transform.Find("DivingGuideImage");
        imageTextBG = transform.Find("ImageText");
        imageText = imageTextBG.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// Resolves the manager on each enable, because Update skips frames until both it and an active
    /// player exist.
    /// </summary>
    void OnEnable() {
        if(gamemanager == null) {
            gamemanager = Gamemanager.instance;
        }
    }

    /// <summary>
    /// Any state other than jumping or diving only hides the diving guide and leaves the hold and
    /// release guides as they were.
    /// </summary>
    void Update() {
        if(gamemanager == null || gamemanager.ActivePlayer == null) {
            return;
        }

        if(gamemanager.ActivePlayer.playerState == AppConst.PLAYER_STATE.JUMPING) {
            holdGuideImage.gameObject.SetActive(true);
            releaseGuideImage.gameObject.SetActive(true);
            divingGuideImage.gameObject.SetActive(false);

        } else if(gamemanager.ActivePlayer.playerState == AppConst.PLAYER_STATE.DIVING) {
            holdGuideImage.gameObject.SetActive(false);
            releaseGuideImage.gameObject.SetActive(false);
            divingGuideImage.gameObject.SetActive(true);

        } else {
            divingGuideImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the overlay with every prompt hidden; the guide images are left to Update.
    /// </summary>
    public void drawUI() {
        gameObject.SetActive(true);

        holdImage.gameObject.SetActive(false);
        releaseImage.gameObject.SetActive(false);
        imageTextBG.gameObject.SetActive(false);
    }

    public void showHold() {
        releaseImage.gameObject.SetActive(false);
        holdImage.gameObject.SetActive(true);
        imageText.text = "HOLD !";
        imageTextBG.gameObject.SetActive(true);
    }

    public void hide() {
        holdImage.gameObject.SetActive(false);
        releaseImage.gameObject.SetActive(false);
        imageTextBG.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reuses the hold image and differs from showHold only in its caption.
    /// </summary>
    public void showTab() {
        releaseImage.gameObject.SetActive(false);
        holdImage.gameObject.SetActive(true);
        imageText.text = "TAP !";
        imageTextBG.gameObject.SetActive(true);
    }

    public void showRelease() {
        releaseImage.gameObject.SetActive(true);
        holdImage.gameObject.SetActive(false);
        imageText.text = "RELEASE !";
        imageTextBG.gameObject.SetActive(true);
    }
}
