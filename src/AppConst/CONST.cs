/*
 * Fixed values the game shares: the accuracy angle, the hardcore bonus factor, the run length, the
 * ad interval, the two save file paths, and each mode's light angles and colours. The lighting
 * classes hold readonly statics rather than constants, because Quaternion and Color values can't
 * be const.
 */
using UnityEngine;

namespace AppConst {
    public static class CONST {
        /// <summary>
        /// Degrees off the entry pose at which an accuracy falls to 0.
        /// </summary>
        public const float ANGLE_CHECKER = 30f;
        public const float HARDCORE_BONUS = 1.5f;
        /// <summary>
        /// Stages in one league or hardcore run, one of each level on the map.
        /// </summary>
        public const int LEAGUE_STAGES = 5;
        /// <summary>
        /// ThirdPartyManager counts results and shows an interstitial on each result whose count is
        /// a multiple of 3, such as the 3rd and the 6th.
        /// </summary>
        public const int INTERSTITIAL_COUNT = 3;

        /// <summary>
        /// Both save paths are rebuilt on each read, under the platform's persistent data folder.
        /// </summary>
        public static string SAVE_PATH { get { return Application.persistentDataPath + "/saveData.json"; } }
        public static string SAVE_PATH_MAP { get { return Application.persistentDataPath + "/mapData.json"; } }

        /// <summary>
        /// Main and sub light rotation and colour for each play mode.
        /// </summary>
        public static class LIGHT {
            public static class TRANING {
                public static readonly Quaternion mainLightAngle = Quaternion.Euler(50, -30, 0);
                public static readonly Quaternion subLightAngle = Quaternion.Euler(30, 150, 0);
                public static readonly Color mainLightColor = new Color(1f, 0.96f, 0.84f);
                public static readonly Color subLightColor = new Color(0.55f, 0.75f, 1f);
            }

            public static class LEAGUE {
                public static readonly Quaternion mainLightAngle = Quaternion.Euler(20, 60, 0);
                public static readonly Quaternion subLightAngle = Quaternion.Euler(40, -120, 0);
                public static readonly Color mainLightColor = new Color(1f, 0.7f, 0.45f);
                public static readonly Color subLightColor = new Color(0.6f, 0.5f, 0.9f);
            }

            public static class HARDCORE {
                public static readonly Quaternion mainLightAngle = Quaternion.Euler(70, 0, 0);
                public static readonly Quaternion subLightAngle = Quaternion.Euler(10, 180, 0);
                public static readonly Color mainLightColor = new Color(0.9f, 0.3f, 0.3f);
                public static readonly Color subLightColor = new Color(0.3f, 0.2f, 0.5f);
            }
        }
    }
}
