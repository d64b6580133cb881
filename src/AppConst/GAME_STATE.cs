/*
 * Defines the screen flow states and the three selectable play modes.
 */
using UnityEngine;

namespace AppConst {
    public enum GAME_STATE {
        LOBBY, READY, INGAME, RESULT
    }

    public enum GAME_MODE {
        TRANING, LEAGUE, HARDCORE
    }
}
