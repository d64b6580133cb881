/*
 * Names the two diving goal difficulty levels, easy and hard.
 */
using UnityEngine;

namespace AppConst {
    public enum DIVING_GOAL_TYPE {
        EASY, HARD
    }
}
