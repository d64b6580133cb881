/*
 * Names the four screens: lobby, ready, in-game and result.
 */
using UnityEngine;

namespace AppConst {
    public enum UI_STATE {
        LOBBY, READY, INGAME, RESULT
    }
}
