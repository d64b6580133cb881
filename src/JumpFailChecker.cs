/*
 * A trigger that ragdolls the active player and marks the jump failed whenever something enters
 * it, unless the player is diving.
 */
using UnityEngine;

public class JumpFailChecker : MonoBehaviour
{
	private Gamemanager gamemanager;

	private void OnEnable()
	{
		if (gamemanager == null) {
			gamemanager = Gamemanager.instance;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (gamemanager.ActivePlayer.playerState != AppConst.PLAYER_STATE.DIVING) {
			gamemanager.ActivePlayer.setPlayerRagdoll(true);
			gamemanager.ActivePlayer.setFail();
		}
	}
}
