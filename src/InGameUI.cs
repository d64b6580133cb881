using UnityEngine;
using UnityEngine.UI;
using AppConst;

/// <summary>
/// In-game screen: the flip count, the feedback for each bounce, the steps reached and the touch
/// mark. On stage 0 it also prompts the tutorial overlay.
/// </summary>
public class InGameUI : MonoBehaviour {
    Text flipCountText, feedbackText;
    Transform step1, step2, step3;
    Transform finger;

    void Awake() {
        flipCountText = transform.Find("FlipCount").GetComponent<Text>();
        feedbackText = transform.Find("Feedback").GetComponent<Text>();

        Transform progress = transform.Find("Progress");
        step1 = progress.Find("Step1");
        step2 = progress.Find("Step2");
        step3 = progress.Find("Step3");
        finger = transform.Find("Finger");
    }

    public void drawUI() {
        gameObject.SetActive(true);

        drawFlipCount(0);
        feedbackText.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);
        drawProgress(JUMP_STATE.NONE);

        if(tutorialUI().gameObject.activeSelf) {
            tutorialUI().showTab();
        }
    }

    public void drawFlipCount(int flip) {
        flipCountText.text = flip.ToString();
    }

    /// <summary>
    /// Marks each step reached; JUMP_STATE runs in order, so ROLL and DIVE mark all three.
    /// </summary>
    public void drawProgress(JUMP_STATE jumpState) {
        step1.gameObject.SetActive(jumpState >= JUMP_STATE.STEP1);
        step2.gameObject.SetActive(jumpState >= JUMP_STATE.STEP2);
        step3.gameObject.SetActive(jumpState >= JUMP_STATE.STEP3);

        TutorialUI tutorial = tutorialUI();
        Player player = Gamemanager.instance.ActivePlayer;
        if(!tutorial.gameObject.activeSelf || jumpState == JUMP_STATE.NONE || player == null) {
            return;
        }

        // A step is released at its bounce; after that the finger is held for the next landing.
        if(jumpState >= JUMP_STATE.ROLL) {
            tutorial.hide();
        } else if(player.jumpTouchUpMap[jumpState]) {
            tutorial.showHold();
        } else {
            tutorial.showRelease();
        }
    }

    public void drawJumpFeedback(JUMP_SCORE jumpScore) {
        feedbackText.text = jumpScore.ToString();
        feedbackText.gameObject.SetActive(true);
    }

    public void activeFinger(Vector2 pos) {
        finger.position = pos;
        finger.gameObject.SetActive(true);
    }

    TutorialUI tutorialUI() {
        return UIManager.instance.tutorialUI;
    }
}
