/*
 * Lists named event identifiers; nothing in this file sends them.
 */
using UnityEngine;

namespace AppConst {
    public enum FB_EVENTS {
        RV_Onemore,
        RV_Instant,
        IS_Show,
        Game_Try,
        Traning_Clear,
        League_First_Clear
    }
}
