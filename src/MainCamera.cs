/*
 * Moves a camera that trails the active player through a follower transform, easing between lobby,
 * jump and dive framings. LateUpdate watches Gamemanager.gameState and the player's state and
 * starts offset tweens when either changes. FixedUpdate copies the target position into the
 * follower and lerps the camera toward it. setCameraTarget snaps the view when the player
 * respawns, and Gamemanager also sets the skybox through it.
 */
using DG.Tweening;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    [SerializeField]
    private Transform playerFollowerPrefab;
    [SerializeField]
    private Vector3 lobbyCameraOffset;
    [SerializeField]
    private Vector3 lobbyTargetOffset;
    [SerializeField]
    private Vector3 jumpCameraOffset;
    [SerializeField]
    private Vector3 jumpTargetOffset;
    [SerializeField]
    private Vector3 diveCameraOffset;
    [SerializeField]
    private Vector3 diveTargetOffset;

    private Gamemanager gamemanager;
    private Transform target;
    /// <summary>
    /// Copies the target's position every fixed step but gets its yaw only in setCameraTarget, so
    /// later rotation of the target does not turn the camera offsets.
    /// </summary>
    private Transform follower;
    private Skybox skybox;

    private AppConst.GAME_STATE? lastGameState;
    private AppConst.PLAYER_STATE? lastPlayerState;

    private Vector3 targetOffset;
    private Vector3 cameraOffset;
    private Tweener targetTweener;
    private Tweener cameraTweener;

    /// <summary>
    /// While true, FixedUpdate stops following; it is set when the player leaves DIVING and cleared
    /// only by setCameraTarget.
    /// </summary>
    private bool isInTransition;

    private void Awake()
    {
        // Needs Gamemanager.Awake to have run first; if instance is still null, both update
        // methods do nothing.
        gamemanager = Gamemanager.instance;
        follower = Instantiate(playerFollowerPrefab);

        isInTransition = true;
        lastGameState = null;
        lastPlayerState = null;
        skybox = GetComponent<Skybox>();

        DontDestroyOnLoad(this);
    }

    private void FixedUpdate()
    {
        if (gamemanager == null)
        {
            return;
        }

        if (this.target != null)
        {
            this.follower.position = this.target.position;
        }

        if (!isInTransition)
        {
            followTarget();
        }
    }

    private void LateUpdate()
    {
        if (gamemanager == null)
        {
            return;
        }

        if (gamemanager.ActivePlayer == null)
        {
            return;
        }

        if (lastGameState != gamemanager.gameState)
        {
            switch (gamemanager.gameState)
            {
                case AppConst.GAME_STATE.READY:
                case AppConst.GAME_STATE.LOBBY:
                    // RESULT has no case, so the camera keeps its last offsets there.
                    moveOffset(lobbyTargetOffset, lobbyTargetOffset, lobbyCameraOffset, lobbyCameraOffset, 2.0f);
                    break;
                case AppConst.GAME_STATE.INGAME:
                    moveOffset(lobbyTargetOffset, jumpTargetOffset, lobbyCameraOffset, jumpCameraOffset, 0.5f);
                    break;
            }
        }

        if (lastPlayerState != gamemanager.ActivePlayer.playerState)
        {
            // Leaving DIVING freezes the camera until the next setCameraTarget, and leaving
            // JUMPING eases to the dive framing.
            if (lastPlayerState == AppConst.PLAYER_STATE.DIVING)
            {
                isInTransition = true;
            }

            if (lastPlayerState == AppConst.PLAYER_STATE.JUMPING)
            {
                moveOffset(jumpTargetOffset, diveTargetOffset, jumpCameraOffset, diveCameraOffset, 0.5f);
            }
        }

        this.lastGameState = gamemanager.gameState;
        this.lastPlayerState = gamemanager.ActivePlayer.playerState;
    }

    public void setSkybox(Material skybox)
    {
        this.skybox.material = skybox;
    }

    public void setCameraTarget(Transform target)
    {
        this.target = target;
        this.follower.rotation = Quaternion.Euler(0, target.eulerAngles.y, 0);
        this.isInTransition = true;

        this.transform.position = target.position + getDirection(target, lobbyCameraOffset);
        Vector3 lookTo = (target.position - this.transform.position) + getDirection(target, lobbyTargetOffset);

        this.transform.rotation = Quaternion.LookRotation(lookTo, Vector3.up);
        this.isInTransition = false;
    }

    /// <summary>
    /// Tweens target and camera offsets between fixed endpoints, killing earlier tweens first.
    /// targetOffset aims the view and cameraOffset places the camera; duration is in seconds.
    /// </summary>
    private void moveOffset(Vector3 fromTarget, Vector3 toTarget, Vector3 fromCamera, Vector3 toCamera, float duration = 2.0f)
    {
        if (targetTweener != null && targetTweener.IsActive())
        {
            targetTweener.Kill();
        }

        if (cameraTweener != null && cameraTweener.IsActive())
        {
            cameraTweener.Kill();
        }

        targetTweener = DOTween.To(() => fromTarget, (newVal) =>
        {
            this.targetOffset = newVal;
        }, toTarget, duration);

        cameraTweener = DOTween.To(() => fromCamera, (newVal) =>
        {
            this.cameraOffset = newVal;
        }, toCamera, duration);
    }

    private void followTarget()
    {
        if (this.follower == null)
        {
            return;
        }

        Vector3 to = (this.follower.position - this.transform.position) + getDirection(this.follower, targetOffset);
        Quaternion nowRot = Quaternion.LookRotation(to, Vector3.up);
        // With the default 1/60 s fixed step, the factor is 0.3, so rotation closes about 30% of
        // the remaining gap per step.
        this.transform.rotation = Quaternion.Lerp(this.transform.rotation, nowRot, Time.fixedDeltaTime * 18);

        Vector3 nowPos = this.follower.position + getDirection(this.follower, this.cameraOffset);
        // Position eases more slowly than rotation: 2.5/60 closes about 4% of the gap per fixed
        // step.
        this.transform.position = Vector3.Lerp(this.transform.position, nowPos, Time.deltaTime * 2.5f);
    }

    /// <summary>
    /// Maps an offset into the transform's frame: x along forward, z along right, and y straight up
    /// in world space. Offset (-5, 2, 0) gives a point 5 units behind and 2 above.
    /// </summary>
    private Vector3 getDirection(Transform t, Vector3 offset)
    {
        Vector3 res = Vector3.zero;
        res += t.forward * offset.x;
        res += t.right * offset.z;
        res.y += offset.y;

        return res;
    }
}
