/*
 * Switches the child ragdoll bodies between animated and physical, and judges the dive result from
 * their contacts. A solid collision by any part fails the attempt. Trigger hits from distinct
 * parts are tallied, so the first hit calls firstEnter and success is called when the tally equals
 * the number of rigidbodies found. Both reports are ignored once the player is in SUCCESS or FAIL.
 */
using System.Collections.Generic;
using UnityEngine;

// 레그돌 제어를 위한 스크립트.
public class RagDollController : MonoBehaviour
{
    private Player player;
    private Rigidbody self;

    private List<Rigidbody> ragdollRbs = new List<Rigidbody>();
    private Dictionary<int, bool> ragdollTriggerMap = new Dictionary<int, bool>();

    private void Awake()
    {
        player = GetComponentInParent<Player>();
        ragdollRbs = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
        self = GetComponent<Rigidbody>();
        setColliderState(false);
        setKinematic(true);
    }
    
    public void setKinematic(bool isKinematic)
    {
        // The rigidbody on this object itself is skipped, so only child parts change kinematic
        // state.
        ragdollRbs.ForEach(rb =>
        {
            if (self == rb)
            {
                return;
            }
            rb.isKinematic = isKinematic;
        });
    }

    public void setColliderState(bool enabled)
    {
        ragdollRbs.ForEach(rb =>
        {
            // Each rigidbody's object must also carry a Collider for this call to work.
            rb.transform.GetComponent<Collider>().enabled = enabled;
        });
    }

    public void childColliderEnter()
    {
        if (player.playerState == AppConst.PLAYER_STATE.FAIL || player.playerState == AppConst.PLAYER_STATE.SUCCESS)
        {
            return;
        }
        SoundManager.instance.play_fail_onGround();
        player.setFail();
    }

    public void childTriggerEnter(int hashCode)
    {
        if (player.playerState == AppConst.PLAYER_STATE.SUCCESS || player.playerState == AppConst.PLAYER_STATE.FAIL)
        {
            return;
        }

        // The first part to enter, before any is recorded, fixes the entry angle.
        if (ragdollTriggerMap.Count == 0)
        {
            player.firstEnter();
        }

        // The map is keyed by transform hash, so a part that enters again does not add to the
        // count.
        ragdollTriggerMap[hashCode] = true;

        if (ragdollTriggerMap.Count == ragdollRbs.Count)
        {
            player.setSuccess();
        }
    }

}
