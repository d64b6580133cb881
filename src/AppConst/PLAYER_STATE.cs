/*
 * Values of a player's playerState, as the host's status prints them.
 */
using UnityEngine;

namespace AppConst {
    public enum PLAYER_STATE {
        READY, JUMPING, DIVING, ENTER, FAIL, SUCCESS
    }
}
