using UnityEngine;

/// <summary>
/// The player's foot: a trigger that measures the board's push while it touches the board's solid
/// collider, and moves the jump on to the next step on each landing.
/// </summary>
public class Foot : MonoBehaviour
{
    [SerializeField]
    private float boardForce = 6f;

    private Player player;
    private Rigidbody playerRigidbody;
    private float force;

    public void initialize()
    {
        player = GetComponentInParent<Player>();
        playerRigidbody = player.GetComponent<Rigidbody>();
        force = 0f;
    }

    public float getForce()
    {
        return force;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isBoard(other))
        {
            return;
        }

        // The harder the landing, the harder the board pushes back.
        float fallSpeed = Mathf.Max(0f, -playerRigidbody.velocity.y);
        force = playerRigidbody.mass * fallSpeed + boardForce;

        if (player.step1MoveBlock)
        {
            player.stopForwardMove();
        }

        // A landing after the current step's release starts the next step.
        if (player.playerState == AppConst.PLAYER_STATE.JUMPING && player.jumpTouchUpMap[player.jumpState])
        {
            if (player.jumpState == AppConst.JUMP_STATE.STEP1)
            {
                player.setJumpState(AppConst.JUMP_STATE.STEP2);
            }
            else if (player.jumpState == AppConst.JUMP_STATE.STEP2)
            {
                player.setJumpState(AppConst.JUMP_STATE.STEP3);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isBoard(other))
        {
            return;
        }

        force = 0f;
    }

    private bool isBoard(Collider other)
    {
        return !other.isTrigger && other.GetComponentInParent<SpringBoard>() != null;
    }
}
