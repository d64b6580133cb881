/*
 * Runs one dive attempt for the player body as a state machine. Awake parks the body kinematic in
 * READY, startJump releases physics and enters JUMPING after 0.3 s, and touch input then steps
 * through STEP1, STEP2 and STEP3. The first finger-up in each step calls jump(), which turns the
 * foot's measured force into an impulse and shows a feedback grade; STEP3 switches to DIVING,
 * spins the body and later hands it to the ragdoll. While DIVING, LateUpdate counts flips and each
 * tap damps the spin and sets DIVE. RagDollController ends the attempt through firstEnter,
 * setSuccess or setFail, which build a Score and pass it to gamemanager.resultStage after one
 * second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    [HideInInspector]
    public Gamemanager gamemanager;
    [HideInInspector]
    public AppConst.PLAYER_STATE playerState;
    [HideInInspector]
    public AppConst.JUMP_STATE jumpState;
    [HideInInspector]
    public Dictionary<AppConst.JUMP_STATE, bool> jumpTouchDownMap = new Dictionary<AppConst.JUMP_STATE, bool>();
    [HideInInspector]
    public Dictionary<AppConst.JUMP_STATE, bool> jumpTouchUpMap = new Dictionary<AppConst.JUMP_STATE, bool>();
    [HideInInspector]
    public float EnterAccuracy => getAccuracy(enterAngle);

    /// <summary>
    /// Cleared by startJump and set true when the STEP1 impulse is applied.
    /// </summary>
    [HideInInspector]
    public bool step1MoveBlock;

    // 점프 관련 Vars
    [SerializeField]
    private float force = 1f;
    /// <summary>
    /// Size of the impulse torque about transform.right that rolling() applies to start the spin.
    /// </summary>
    [SerializeField]
    private float Torque = 30f;
    /// <summary>
    /// Forward impulses for the run-up, STEP1 and STEP3; STEP2 pushes only upward.
    /// </summary>
    private float jumpStartForwardForce = 3.7f;
    private float jump1ForwardForce = 1.8f;
    private float jump3ForwardForce = 2.9f;

    private Foot foot;
    private RagDollController ragDoll;
    private Animator animator;
    private Rigidbody playerRigidbody;
    private SphereCollider playerCollider;

    /// <summary>
    /// Both angles are the raw euler x values in the range 0 to 360, taken at the first water
    /// contact and at success, and folded by getAccuracy.
    /// </summary>
    private float enterAngle;
    private float finishAngle;
    private float playerLastAngle; // 이전 프레임에서의 플레이어 회전값. 플립 횟수 카운터에 사용함.
    /// <summary>
    /// Reset to 0 by startJump and raised by countFlip, both from LateUpdate and once when the
    /// STEP3 roll starts.
    /// </summary>
    private int flipCount;
    /// <summary>
    /// Stays false until startFlipCount is called, and until then LateUpdate neither counts flips
    /// nor updates playerLastAngle.
    /// </summary>
    private bool enableFlipCount;
    /// <summary>
    /// Holds the pending result callback, so a later setFail or setSuccess can cancel it and only
    /// one result reaches resultStage.
    /// </summary>
    private Coroutine resultUiTimerCoroutine;

    private void Awake()
    {
        // Must be assigned first, because setJumpState below calls gamemanager.uiManager.
        gamemanager = Gamemanager.instance;
        ragDoll = GetComponentInChildren<RagDollController>();
        animator = GetComponentInChildren<Animator>();
        playerRigidbody = GetComponent<Rigidbody>();
        playerCollider = GetComponent<SphereCollider>();
        foot = GetComponentInChildren<Foot>();

        // Starts kinematic in READY with the ragdoll off, so the body stays put until startJump
        // hands it to physics.
        setPlayerKinematic(true);
        playerState = AppConst.PLAYER_STATE.READY;
        setJumpState(AppConst.JUMP_STATE.NONE);
        setPlayerRagdoll(false);
        foot.initialize();
        playerRigidbody.velocity = Vector3.zero;

        // Dictionary 초기화
        jumpTouchUpMap[AppConst.JUMP_STATE.NONE] = jumpTouchDownMap[AppConst.JUMP_STATE.NONE] = false;
        // Every jump step starts with neither a press nor a release recorded.
        jumpTouchUpMap[AppConst.JUMP_STATE.STEP1] = jumpTouchDownMap[AppConst.JUMP_STATE.STEP1] = false;
        jumpTouchUpMap[AppConst.JUMP_STATE.STEP2] = jumpTouchDownMap[AppConst.JUMP_STATE.STEP2] = false;
        jumpTouchUpMap[AppConst.JUMP_STATE.STEP3] = jumpTouchDownMap[AppConst.JUMP_STATE.STEP3] = false;

        enableFlipCount = false;
    }

    private void OnEnable()
    {
        playDance();
    }

    private void LateUpdate()
    {
        // A flip is counted when x rotation wraps from above 300 to below 60, for example from 350
        // in one frame to 10 in the next; returning here skips the JUMPING check.
        if (playerState == AppConst.PLAYER_STATE.DIVING)
        {
            if (!enableFlipCount)
            {
                return;
            }
            
            if (playerLastAngle > 300f)
            {
                if (transform.rotation.eulerAngles.x < 60f)
                {
                    countFlip();
                }
            }
            playerLastAngle = transform.rotation.eulerAngles.x;
            return;
        }

        // stopAnim sets animator speed to 0, so holding the finger during a step with a stopped
        // animation restores normal speed.
        if (playerState == AppConst.PLAYER_STATE.JUMPING)
        {
            // 점프키를 누른 상태에서 배속이 느려진 경우, 잘못되었다고 판단하고 배속을 다시 원복한다.
            if (jumpTouchDownMap[jumpState] && animator.speed == 0f)
            {
                animator.speed = 1f;
            }
        }
    }

    private void playDance()
    {
        // The integer overload of Random.Range excludes its upper bound, so one of dance_1 to
        // dance_7 plays on each enable.
        animator.Play("dance_" + UnityEngine.Random.Range(1, 8));
    }

    public void setPlayerKinematic(bool isActive)
    {
        playerRigidbody.isKinematic = isActive;
    }

    public void firstEnter()
    {
        // 첫 진입시 발구름판에 있는 상태라면 Fail
        if (jumpState == AppConst.JUMP_STATE.ROLL)
        {
            // Reaching water still in ROLL, meaning no tap during DIVING switched to DIVE through
            // diving(), counts as a failed entry.
            setFail();
            return;
        }

        playerState = AppConst.PLAYER_STATE.ENTER;
        // The first contact angle is kept for the entry accuracy used by setSuccess and
        // EnterAccuracy.
        enterAngle = transform.rotation.eulerAngles.x;
    }

    public void setFail()
    {
        // Freezes the body and its animation where it fell.
        setPlayerKinematic(true);
        animator.enabled = false;
        playerState = AppConst.PLAYER_STATE.FAIL;


        // A failed Score carries only the stage number.
        Score score = new Score();
        score.stage = gamemanager.map.activeStage;

        // After 0.3 s the map's floor collider is switched back on; this timer is not stored, so
        // it still runs if the result timer is replaced.
        SomeUtils.timer(this, 0.3f, () =>
        {
            gamemanager.map.setFloorCollider(true);
        });

        // Cancels any earlier pending result, so a second outcome replaces the first instead of
        // reporting twice.
        if (resultUiTimerCoroutine != null)
        {
            StopCoroutine(resultUiTimerCoroutine);
        }
        resultUiTimerCoroutine = SomeUtils.timer(this, 1f, () =>
        {
            gamemanager.resultStage(score);
        });
    }

    public void setSuccess()
    {
        // The finish angle is sampled when every ragdoll part has reached the water trigger.
        finishAngle = transform.rotation.eulerAngles.x;
        playerState = AppConst.PLAYER_STATE.SUCCESS;
        // Turns the sphere collider back on after STEP3 disabled it, and the ragdoll is switched
        // off.
        playerCollider.enabled = true;

        setPlayerRagdoll(false);

        float enterAccuracy = getAccuracy(enterAngle); // 입수 정확도
        float finishAccuracy = getAccuracy(finishAngle); // 마무리 정확도

        Score score = new Score();
        // Hardcore and normal scoring get the same inputs: stage, flips, both accuracies and the
        // success flag.
        if (gamemanager.gameMode == AppConst.GAME_MODE.HARDCORE)
        {
            score.setHardcoreData(gamemanager.map.activeStage, flipCount, enterAccuracy, finishAccuracy, true);
        }
        else
        {
            score.setData(gamemanager.map.activeStage, flipCount, enterAccuracy, finishAccuracy, true);
        }

        if (resultUiTimerCoroutine != null)
        {
            StopCoroutine(resultUiTimerCoroutine);
        }
        resultUiTimerCoroutine = SomeUtils.timer(this, 1f, () =>
        {
            gamemanager.resultStage(score);
        });
    }

    public void startJump()
    {
        step1MoveBlock = false;

        setPlayerKinematic(false);
        // JUMPING begins only after 0.3 s, so until then the JUMPING branches in LateUpdate,
        // OnFingerDown and OnFingerUp do nothing.
        SomeUtils.timer(this, 0.3f, () =>
        {
            playerState = AppConst.PLAYER_STATE.JUMPING;
        });
        animator.SetTrigger("Walk");
        animator.SetInteger("DiveState", -1);

        // Clearing velocity first makes every run-up start with the same speed from the same
        // impulse.
        playerRigidbody.velocity = Vector3.zero;
        playerRigidbody.AddForce(transform.forward * jumpStartForwardForce, ForceMode.Impulse);

        flipCount = 0;
    }

    public void slowAnim()
    {
        // Roll and dive poses always play at full speed.
        if (jumpState == AppConst.JUMP_STATE.ROLL || jumpState == AppConst.JUMP_STATE.DIVE)
        {
            animator.speed = 1f;
            return;
        }
        
        // Once the current step is released the speed is left alone; before that it drops to 0.07.
        if (jumpTouchUpMap[jumpState])
        {
            return;
        }

        animator.speed = .07f;
    }

    public void stopAnim()
    {
        animator.speed = 0f;
    }

    public void startFlipCount()
    {
        enableFlipCount = true;
    }

    public void setPlayerRagdoll(bool isActive)
    {
        // Turning the ragdoll on enables the child colliders and makes the child rigidbodies
        // dynamic; turning it off does the reverse.
        ragDoll.setColliderState(isActive);
        ragDoll.setKinematic(!isActive);
    }

    public void setJumpState(AppConst.JUMP_STATE jumpState)
    {
        // The progress UI is updated before the new state is stored.
        gamemanager.uiManager.inGameProgress(jumpState);
        this.jumpState = jumpState;
    }

    private void countFlip()
    {
        SoundManager.instance.play_flip();
        flipCount += 1;
        gamemanager.uiManager.inGameCountFlip(flipCount);
    }

    // 입수 정확도를 계산하는 함수
    // 출력 범위는 0 ~ 10으로 한다.
    private float getAccuracy(float angle)
    {
        // Folds the angle to its distance from 0, so 350 becomes 10. The result is (1 - angle /
        // ANGLE_CHECKER) * 100, clamped to 0..100, rounded and divided by 10. An angle of 0 gives
        // 10.0, half of ANGLE_CHECKER gives 5.0, and ANGLE_CHECKER or more gives 0.
        angle = angle > 180 ? 360f - angle : angle;
        return Mathf.Round(Mathf.Clamp((1f - angle / AppConst.CONST.ANGLE_CHECKER) * 100f, 0f, 100f)) / 10f;
    }

    private void startAnim()
    {
        animator.speed = 1f;
    }

    public void jump()
    {
        // Restores speed after slowAnim or stopAnim lowered it.
        startAnim();
        
        var footForce = foot.getForce();
        if (footForce > 0.1f)
        {
            SoundManager.instance.play_board_recurve();
        }
        // The foot's measured force is scaled by the serialized force multiplier to give the
        // upward impulse.
        var upForce = footForce * force;
        Vector3 result = Vector3.zero;
        // Feedback is graded before the impulse is added, so it uses the vertical velocity from
        // before this jump.
        jumpFeedback(jumpState, upForce, playerRigidbody.velocity.y);

        switch (jumpState)
        {
            // STEP1 pushes up and forward, STEP2 only up, and STEP3 up and forward before the
            // dive; other states apply no force.
            case AppConst.JUMP_STATE.STEP1:
                step1MoveBlock = true;
                result = transform.up * upForce + transform.forward * jump1ForwardForce;
                playerRigidbody.AddForce(result, ForceMode.Impulse);
                break;

            case AppConst.JUMP_STATE.STEP2:
                result = transform.up * upForce;
                playerRigidbody.AddForce(result, ForceMode.Impulse);
                break;

            case AppConst.JUMP_STATE.STEP3:
                // DIVING is set at once, so later taps go to diving() instead of recording
                // presses.
                playerState = AppConst.PLAYER_STATE.DIVING;
                result = transform.up * upForce + transform.forward * jump3ForwardForce;
                playerRigidbody.AddForce(result, ForceMode.Impulse);
                // After 0.1 s the foot and sphere collider are removed, the roll starts and its
                // first flip is counted; after 0.5 s the ragdoll takes over.
                SomeUtils.timer(this, 0.1f, () =>
                {
                    foot.gameObject.SetActive(false);
                    playerCollider.enabled = false;
                    rolling();
                    countFlip();
                });
                SomeUtils.timer(this, 0.5f, () =>
                {
                    setPlayerRagdoll(true);
                });
                break;
        }
    }

    private void jumpFeedback(AppConst.JUMP_STATE jumpState, float upForce, float yVelocity)
    {
        // Sums the upward impulse and the current vertical velocity to grade STEP2 and STEP3; for
        // example, 10 + 5 = 15 grades COOL in STEP2 but GOOD in STEP3.
        var result = upForce + yVelocity;

        AppConst.JUMP_SCORE feedback = AppConst.JUMP_SCORE.GOOD;
        switch (jumpState)
        {
            case AppConst.JUMP_STATE.STEP1:
                // STEP1 is graded by distance from the diving start point: between 7.4 and 8 is
                // PERFECT, between 6.7 and 7.4 is COOL, between 6.3 and 6.7 is GOOD, and anything
                // else is BAD; a distance of 7.0 grades COOL.
                float footstepPos = Vector3.Distance(gamemanager.map.activeDivingPoint.startPoint.position, transform.position);
                if (footstepPos < 8f && footstepPos > 7.4f)
                {
                    feedback = AppConst.JUMP_SCORE.PERFECT;
                }
                else if (footstepPos < 7.4f && footstepPos > 6.7f)
                {
                    feedback = AppConst.JUMP_SCORE.COOL;
                }
                else if (footstepPos < 6.7f && footstepPos > 6.3f)
                {
                    feedback = AppConst.JUMP_SCORE.GOOD;
                }
                else
                {
                    feedback = AppConst.JUMP_SCORE.BAD;
                }
                break;
            case AppConst.JUMP_STATE.STEP2:
                if (result > 16f)
                {
                    feedback = AppConst.JUMP_SCORE.PERFECT;
                }
                else if (result > 14f)
                {
                    feedback = AppConst.JUMP_SCORE.COOL;
                }
                else if (result > 11f)
                {
                    feedback = AppConst.JUMP_SCORE.GOOD;
                }
                else if (result > 8)
                {
                    feedback = AppConst.JUMP_SCORE.NOT_GOOD;
                }
                else
                {
                    feedback = AppConst.JUMP_SCORE.BAD;
                }
                break;
            case AppConst.JUMP_STATE.STEP3:
                if (result > 19f)
                {
                    feedback = AppConst.JUMP_SCORE.PERFECT;
                }
                else if (result > 17f)
                {
                    feedback = AppConst.JUMP_SCORE.COOL;
                }
                else if (result > 14f)
                {
                    feedback = AppConst.JUMP_SCORE.GOOD;
                }
                else if (result > 11f)
                {
                    feedback = AppConst.JUMP_SCORE.NOT_GOOD;
                }
                else
                {
                    feedback = AppConst.JUMP_SCORE.BAD;
                }
                break;
        }

        UIManager.instance.inGameJumpFeedback(feedback);
    }

    public void stopForwardMove()
    {
        // Removes only the velocity component along the facing direction, so with a facing of +z a
        // velocity of (0, -1, 3) becomes (0, -1, 0).
        playerRigidbody.velocity = playerRigidbody.velocity - Vector3.Project(playerRigidbody.velocity, transform.forward);
    }

    private void diving()
    {
        // Higher angular drag damps the spin, and the DIVE state keeps firstEnter from failing the
        // entry.
        animator.speed = 1f;
        playerRigidbody.angularDrag = 2.0f;
        animator.SetInteger("DiveState", 0);

        setJumpState(AppConst.JUMP_STATE.DIVE);
    }
    private void rolling()
    {
        // Low angular drag lets the torque impulse keep the body spinning forward for flip
        // counting.
        playerRigidbody.angularDrag = 0.01f;
        playerRigidbody.AddTorque(transform.right * Torque, ForceMode.Impulse);
        animator.SetInteger("DiveState", 1);

        setJumpState(AppConst.JUMP_STATE.ROLL);
    }

    public void OnFingerDown()
    {
        // The first touch while no jump step is active stops the forward run, enters STEP1, marks
        // it pressed and triggers the jump animation.
        if (jumpState == AppConst.JUMP_STATE.NONE)
        {
            stopForwardMove();
            setJumpState(AppConst.JUMP_STATE.STEP1);
            jumpTouchDownMap[AppConst.JUMP_STATE.STEP1] = true;
            animator.SetTrigger("Jump");
            return;
        }

        // Later touches record a press for the current step while JUMPING, and each touch while
        // DIVING calls diving().
        if (playerState == AppConst.PLAYER_STATE.JUMPING)
        {
            jumpTouchDownMap[jumpState] = true;
        }
        if (playerState == AppConst.PLAYER_STATE.DIVING)
        {
            diving();
        }
    }

    public void OnFingerUp()
    {
        switch (playerState)
        {
            case AppConst.PLAYER_STATE.JUMPING:
                // Only the first release in a step fires jump(); the flag set next blocks repeats.
                if (!jumpTouchUpMap[jumpState])
                {
                    jump();
                }
                jumpTouchUpMap[jumpState] = true;

                gamemanager.uiManager.inGameProgress(jumpState);
                break;
        }
    }
}
