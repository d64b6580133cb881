/*
 * Shows the end-of-stage panel. drawUI activates it, picks one title, fills the score fields from
 * the game manager and chooses which buttons appear. Buttons wired in Start send the game manager
 * back to the lobby, replay the active stage, load the next stage, or hand off to the third-party
 * manager for an extra chance. Score data comes from the manager's training score or from its list
 * of league scores, depending on the current mode. A new best result starts chained text blinks
 * driven by DOTween and a timer.
 */
using UnityEngine;
using UnityEngine.UI;
using AppConst;
using DG.Tweening;

public class ResultUI : MonoBehaviour {
    Gamemanager gamemanager;
    Transform successBox, failBox, endBox;
    Transform bestScoreBox;
    Transform enterScoreBox, finishScoreBox, flipScoreBox;
    Transform stageBox;
    Text totalScoreText, stageScoreText;
    Transform newBestBox;

    Button homeBtn, retryBtn, nextBtn, oneMoreBtn;

	/// <summary>
	/// Caches child elements by path. If a child is missing, Find returns null and the next Find or
	/// GetComponent on it throws.
	/// </summary>
	void Awake () {
        successBox = transform.Find("SuccessTitle");
        failBox = transform.Find("FailTitle");
        endBox = transform.Find("EndTitle");

        bestScoreBox = transform.Find("BestBox");
        stageBox = bestScoreBox.Find("Stage");

        Transform scores = transform.Find("ScoreBox").Find("Scores");
        enterScoreBox = scores.Find("Enter");
        finishScoreBox = scores.Find("Finish");
        flipScoreBox = scores.Find("Flip");

        Transform totalScoreBox = transform.Find("ScoreBox").Find("TotalScore");
        totalScoreText = totalScoreBox.Find("TotalScoreText").GetComponent<Text>();
        stageScoreText = totalScoreBox.Find("StageScoreText").GetComponent<Text>();
        newBestBox = totalScoreBox.Find("NewBest");

        Transform controller = transform.Find("Controller");
        homeBtn = controller.Find("Home").GetComponent<Button>();
        retryBtn = controller.Find("Retry").GetComponent<Button>();
        nextBtn = controller.Find("Next").GetComponent<Button>();
        oneMoreBtn = controller.Find("OneMore").GetComponent<Button>();
    }
	
	/// <summary>
	/// OnEnable runs before Start and usually sets the manager already; the null check covers the
	/// case where it has not.
	/// </summary>
	void Start () {
        if(gamemanager == null) {
            gamemanager = Gamemanager.instance;
        }

        homeBtn.onClick.AddListener(() => {
            // A successful last stage switches the mode to league before returning to the lobby.
            if(gamemanager.IsSuccessStage && gamemanager.map.IsLastStage) {
                gamemanager.selectPlayMode(GAME_MODE.LEAGUE);
            }
            gamemanager.setGameState(GAME_STATE.LOBBY);
        });

        retryBtn.onClick.AddListener(() => {
            // The state goes to READY first, then the same stage is selected again.
            gamemanager.setGameState(GAME_STATE.READY);
            gamemanager.selectStage(gamemanager.map.activeStage);
        });

        nextBtn.onClick.AddListener(() => {
            gamemanager.setGameState(GAME_STATE.READY);

            DivingPoint divingPoint = gamemanager.map.activeDivingPoint;

            // Training walks through stages in order. Other modes pick a random stage one level
            // above the current diving point's level.
            if(gamemanager.gameMode == GAME_MODE.TRANING) {
                gamemanager.selectStage(divingPoint.stage + 1);
            } else {
                gamemanager.selectStage(gamemanager.map.getRandomLevelStage(divingPoint.level + 1));
            }
        });

        oneMoreBtn.onClick.AddListener(OnClickOneMoreChance);
	}

    void OnEnable() {
        if(gamemanager == null) {
            gamemanager = Gamemanager.instance;
        }
    }

    /// <summary>
    /// Activates the panel, then redraws all three parts from the manager's current state each time
    /// the panel is shown.
    /// </summary>
    public void drawUI() {
        gameObject.SetActive(true);

        drawSuccessBox();
        drawScores();
        drawController();
    }

    /// <summary>
    /// Hides all three titles, then shows exactly one. On the last stage, training and hardcore
    /// show the end title on success and the fail title otherwise, while league always shows the
    /// end title. Earlier stages show success or fail.
    /// </summary>
    void drawSuccessBox() {
        successBox.gameObject.SetActive(false);
        failBox.gameObject.SetActive(false);
        endBox.gameObject.SetActive(false);

        if(gamemanager.map.IsLastStage) {
            if(gamemanager.gameMode == GAME_MODE.TRANING) {
                if(gamemanager.IsSuccessStage) {
                    endBox.gameObject.SetActive(true);
                } else {
                    failBox.gameObject.SetActive(true);
                }
            } else if(gamemanager.gameMode == GAME_MODE.HARDCORE) {
                if(!gamemanager.IsSuccessStage) {
                    failBox.gameObject.SetActive(true);
                } else {
                    endBox.gameObject.SetActive(true);
                }
            } else {
                endBox.gameObject.SetActive(true);
            }
        } else if(gamemanager.IsSuccessStage) {
            successBox.gameObject.SetActive(true);
        } else {
            failBox.gameObject.SetActive(true);
        }
    }

    void drawScores() {
        // Starts as a fresh Score so the fields still get text when no mode case matches.
        Score score = new Score();
        float totalScore = 0;

        Text enterScoreText = enterScoreBox.Find("Score").GetComponent<Text>();
        Text finishScoreText = finishScoreBox.Find("Score").GetComponent<Text>();
        Text flipScoreText = flipScoreBox.Find("Score").GetComponent<Text>();

        // gameMode is null only until the first mode is picked.
        if(gamemanager.gameMode != null) {
            switch(gamemanager.gameMode) {

                case GAME_MODE.TRANING:
                    score = gamemanager.traningScore;
                    totalScore = score.totalScore;
                    break;

                case GAME_MODE.LEAGUE:
                case GAME_MODE.HARDCORE:
                    // League and hardcore show the latest stage score and sum every stage for the
                    // total; for example, stage totals 3.2 and 4.5 give 7.7. The list must hold at
                    // least one entry here, or the index is out of range.
                    score = gamemanager.leagueScores[gamemanager.leagueScores.Count - 1];
                    gamemanager.leagueScores.ForEach(s => {
                        totalScore = totalScore + s.totalScore;
                    });
                    break;
            }
        }

        enterScoreText.text = string.Format("{0:0.0}", score.firstAccuracy);
        finishScoreText.text = string.Format("{0:0.0}", score.lastAccuracy);
        flipScoreText.text = score.flip.ToString();
        // The stage score uses one decimal, while the total and best scores use two.
        stageScoreText.text = string.Format("{0:0.0}", score.totalScore);

        Text bestScoreText = bestScoreBox.Find("Text").GetComponent<Text>();
        bestScoreText.text = string.Format("{0:0.00}", gamemanager.bestTotalScore);

        Text stageText = stageBox.GetComponentInChildren<Text>();
        // Training shows the active stage over StageCount - 1, so stage 3 with 11 stages reads "3
        // / 10". Other modes show the number of stages played over the league length.
        if(gamemanager.gameMode == GAME_MODE.TRANING) {
            stageText.text = gamemanager.map.activeStage + " / " + (gamemanager.map.StageCount - 1);
        } else {
            stageText.text = gamemanager.leagueScores.Count + " / " + AppConst.CONST.LEAGUE_STAGES;
        }

        // The running total, not the stage score, is compared with the best. A tie counts as a new
        // best, and training never takes this branch.
        if(gamemanager.gameMode != GAME_MODE.TRANING && totalScore >= gamemanager.bestTotalScore) {
            totalScoreText.text = string.Format("{0:0.00}", totalScore);

            if(gamemanager.map.IsLastStage) {
                // On the last stage the best text is replaced with the unformatted total and
                // blinked.
                bestScoreText.text = totalScore.ToString();
                textBlank(bestScoreText, 0.3f);
            }

            newBestBox.gameObject.SetActive(true);

            // Blinks the total, then after 0.5 s blinks the New and Best labels. Each step returns
            // early if the panel was hidden in the meantime.
            textBlank(totalScoreText, 0.2f, () => {
                if(!gameObject.activeSelf) {
                    return;
                }

                SomeUtils.timer(this, 0.5f, () => {

                    if(!gameObject.activeSelf) {
                        return;
                    }

                    Text newText = newBestBox.Find("New").GetComponent<Text>();
                    Text bestText = newBestBox.Find("Best").GetComponent<Text>();
                    textBlank(newText, 0.4f);
                    textBlank(bestText, 0.4f);
                });
            });
        } else {
            totalScoreText.text = string.Format("{0:0.00}", totalScore);
            newBestBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tips each box 90 degrees about X, then rotates them back to zero one after another with a
    /// bounce. Each takes 0.4 s, so the whole run lasts 1.2 s before cb.
    /// </summary>
    void flipScoreBoxes(Transform enter, Transform finish, Transform flip, System.Action cb = null) {
        Vector3 rotate = new Vector3(90, 0, 0);
        enter.Rotate(rotate);
        finish.Rotate(rotate);
        flip.Rotate(rotate);

        DOTween.Sequence()
            .Append(enter.DORotate(Vector3.zero, 0.4f).SetEase(Ease.OutBounce))
            .Append(finish.DORotate(Vector3.zero, 0.4f).SetEase(Ease.OutBounce))
            .Append(flip.DORotate(Vector3.zero, 0.4f).SetEase(Ease.OutBounce))
            .OnComplete(() => {
                if(cb != null) {
                    cb();
                }
            });
    }

    /// <summary>
    /// Fades the text to alpha 0 and back, and the pair loops twice, so it lasts four times time;
    /// 0.2 gives 0.8 s. The color in effect at the call is the one restored.
    /// </summary>
    void textBlank(Text text, float time, System.Action cb = null) {
        Color startColor = text.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0);
        DOTween.Sequence()
            .Append(text.DOColor(endColor, time))
            .Append(text.DOColor(startColor, time))
            .SetLoops(2)
            .OnComplete(() => {
                if(cb != null) {
                    cb();
                }
            });
    }

    /// <summary>
    /// Home is always visible. The other buttons start hidden and are switched on by mode.
    /// </summary>
    void drawController() {
        homeBtn.gameObject.SetActive(true);
        retryBtn.gameObject.SetActive(false);
        nextBtn.gameObject.SetActive(false);
        oneMoreBtn.gameObject.SetActive(false);

        if(gamemanager.gameMode != null) {
            switch(gamemanager.gameMode) {
                // Training offers retry, plus next after a success before the last stage. A
                // success on the last stage leaves only home.
                case GAME_MODE.TRANING:
                    retryBtn.gameObject.SetActive(true);
                    if(gamemanager.IsSuccessStage && !gamemanager.map.IsLastStage) {
                        nextBtn.gameObject.SetActive(true);
                    }
                    if(gamemanager.IsSuccessStage && gamemanager.map.IsLastStage) {
                        retryBtn.gameObject.SetActive(false);
                    }
                    break;

                // League does not check success: the last stage clears the league, and any other
                // stage offers next. clearLeague runs on every draw of this panel at the last
                // stage.
                case GAME_MODE.LEAGUE:
                    if(gamemanager.map.IsLastStage) {
                        gamemanager.clearLeague();
                    } else {
                        nextBtn.gameObject.SetActive(true);
                    }
                    break;

                // Hardcore clears the league only on a last-stage success, and an earlier success
                // offers next. Any failure offers the one-more button while UseOneMoreChance is
                // false.
                case GAME_MODE.HARDCORE:
                    if(gamemanager.map.IsLastStage) {
                        if(gamemanager.IsSuccessStage) {
                            gamemanager.clearLeague();
                        } else if(!gamemanager.UseOneMoreChance) {
                            oneMoreBtn.gameObject.SetActive(true);
                        }

                    } else if(gamemanager.IsSuccessStage) {
                        nextBtn.gameObject.SetActive(true);
                    } else {
                        if(!gamemanager.UseOneMoreChance) {
                            oneMoreBtn.gameObject.SetActive(true);
                        }
                    }
                    break;
            }
        }
    }

    void OnClickOneMoreChance() {
        ThirdPartyManager.instance.showOneMoreChance();
    }
}
