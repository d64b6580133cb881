using UnityEngine;

namespace AppConst {
    /// <summary>
    /// Steps of one dive in order, so a later step compares greater than an earlier one.
    /// </summary>
    public enum JUMP_STATE {
        NONE, STEP1, STEP2, STEP3, ROLL, DIVE
    }

    public enum JUMP_SCORE {
        PERFECT, COOL, GOOD, NOT_GOOD, BAD
    }
}
