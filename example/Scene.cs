// The host's scene: what the Unity scene and its prefabs would hold, built as Unity loads a scene.
// Everything is made inactive with its inspector values set, then the roots are switched on,
// Gamemanager's first, so each Awake finds what it needs.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Layer numbers given to the objects below: the foot, the ragdoll parts, each water box and
    /// the jump fail box.
    /// </summary>
    public const int FootLayer = 8, RagdollLayer = 9, WaterLayer = 10, FailLayer = 11;
    /// <summary>
    /// Number of diving points built. Two points share each level, so 10 points give levels 0 to 4,
    /// and level 4 is LEAGUE_STAGES - 1.
    /// </summary>
    public const int Stages = 10;
    /// <summary>
    /// Every root by name. find starts here, and Build switches on each entry but the prefab
    /// holder. A second root with the same name replaces the first entry.
    /// </summary>
    static readonly Dictionary<string, GameObject> roots = new Dictionary<string, GameObject>();

    public static void Build()
    {
        Loop.Reset();
        roots.Clear();
        // The fail box never meets the ragdoll parts or the foot, so of the player only its body
        // sphere, on layer 0, can touch it.
        Physics.IgnoreLayerCollision(RagdollLayer, FailLayer);
        Physics.IgnoreLayerCollision(FootLayer, FailLayer);

        var gamemanager = root("Gamemanager").AddComponent<Gamemanager>();
        GameObject sound = root("SoundManager");
        var bgm = new AudioClip("bgm");
        // The first source and SoundManager's bgm field hold the same clip object; the second
        // source gets no clip.
        sound.AddComponent<AudioSource>().clip = bgm;
        sound.AddComponent<AudioSource>();
        set(sound.AddComponent<SoundManager>(), "bgm", bgm, "board_recurve", new AudioClip("board_recurve"),
            "flip", new AudioClip("flip"), "water", new AudioClip("water"), "failOnGround", new AudioClip("failOnGround"));
        var thirdParty = root("ThirdPartyManager").AddComponent<ThirdPartyManager>();
        var uiManager = root("UIManager").AddComponent<UIManager>();

        // The holder stays inactive, since the activation loop skips it, so the player, board and
        // particle built under it stay inactive templates.
        GameObject holder = root("Prefabs");
        GameObject camera = root("Main Camera");
        camera.AddComponent<Skybox>();
        set(camera.AddComponent<MainCamera>(), "playerFollowerPrefab", child(holder, "PlayerFollower").transform,
            "lobbyCameraOffset", new Vector3(4, 1.5f, -2), "lobbyTargetOffset", new Vector3(0, 1, 0),
            "jumpCameraOffset", new Vector3(-5, 3, 2), "jumpTargetOffset", new Vector3(3, 0, 0),
            "diveCameraOffset", new Vector3(-2, 2, 8), "diveTargetOffset", new Vector3(0, -2, 0));

        set(gamemanager, "mainLight", root("Main Light").AddComponent<Light>(), "subLight", root("Sub Light").AddComponent<Light>(),
            "skybox_TR", new Material("training sky"), "skybox_LG", new Material("league sky"), "skybox_HC", new Material("hardcore sky"),
            "playerPrefab", buildPlayer(holder), "mainCamera", camera.GetComponent<MainCamera>(), "map", buildMap(holder),
            "uiManager", uiManager, "thirdPartyManager", thirdParty, "waterParticlePrefab", buildWaterParticle(holder));
        // The UI and the UIManager fields are set while every root is still inactive, like all
        // other inspector values.
        buildUI(uiManager);

        // Switching roots on is the last step, so any Awake sees its fields already set.
        foreach (var go in roots.Values)
        {
            if (go != holder) go.SetActive(true);
        }
    }

    /// <summary>
    /// The player's body has a rigidbody, a sphere raised 0.5 above its origin, an animator with
    /// its states and events, the foot, and the ragdoll.
    /// </summary>
    static Player buildPlayer(GameObject holder)
    {
        GameObject player = child(holder, "Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
        Animator animator = player.AddComponent<Animator>();
        foreach (string state in new[] { "Walk", "DiveState0", "dance_1", "dance_2", "dance_3", "dance_4", "dance_5", "dance_6", "dance_7" })
        {
            animator.addState(state);
        }
        animator.addEvent("Jump", 0.25f, "slowAnim");
        animator.addEvent("DiveState1", 0.05f, "startFlipCount");

        // The foot is a trigger of radius 0.2, centred 0.1 above the player's origin, on
        // FootLayer.
        GameObject foot = child(player, "Foot", FootLayer);
        SphereCollider footCollider = foot.AddComponent<SphereCollider>();
        footCollider.isTrigger = true;
        footCollider.center = new Vector3(0, 0.1f, 0);
        footCollider.radius = 0.2f;
        foot.AddComponent<Foot>();

        GameObject hips = ragdollPart(player, "Hips", new Vector3(0, 0.9f, 0));
        // Only the hips are kinematic; the head and legs get plain rigidbodies from ragdollPart.
        hips.GetComponent<Rigidbody>().isKinematic = true;
        hips.AddComponent<RagDollController>();
        ragdollPart(hips, "Head", new Vector3(0, 0.7f, 0));
        ragdollPart(hips, "LeftLeg", new Vector3(-0.15f, -0.6f, 0));
        ragdollPart(hips, "RightLeg", new Vector3(0.15f, -0.6f, 0));
        // Player is added last, once its foot and ragdoll children exist.
        return player.AddComponent<Player>();
    }

    static GameObject ragdollPart(GameObject parent, string name, Vector3 position)
    {
        // Positions are local to the parent, so the head at 0.7 above the hips sits 1.6 above the
        // player.
        GameObject part = child(parent, name, RagdollLayer);
        part.transform.localPosition = position;
        part.AddComponent<Rigidbody>();
        part.AddComponent<SphereCollider>().radius = 0.2f;
        part.AddComponent<RagDollColliderChecker>();
        return part;
    }

    /// <summary>Points side by side along x, each facing +z, higher with each stage; two of each level.</summary>
    static Map buildMap(GameObject holder)
    {
        GameObject map = root("Map");
        for (int stage = 0; stage < Stages; stage++)
        {
            GameObject point = child(map, "Stage" + stage);
            // Stage 3, for example, stands at x 18 and y 4.5, with level 1.
            point.transform.position = new Vector3(stage * 6, 3 + stage * 0.5f, 0);
            Transform end = null;
            // This is true only for stage / 2 == 4, that is stages 8 and 9, which get a LeagueEnd
            // 2 units toward -z. Every other point keeps a null end.
            if (stage / 2 == AppConst.CONST.LEAGUE_STAGES - 1)
            {
                end = child(point, "LeagueEnd").transform;
                end.localPosition = new Vector3(0, 0, -2);
            }
            // Each point has its pool ahead of the board, so selecting the point re-enables its water.
            GameObject water = child(point, "Water", WaterLayer);
            // Points are not rotated or scaled, so the local y offset cancels the point's height
            // and the box centre is always at world y -4. For example, stage 2 at y 4 gets a local
            // offset of -8. The box spans y -7.7 to -0.3 and z 16 to 34.
            box(water, new Vector3(0, -4 - point.transform.position.y, 25), new Vector3(5, 7.4f, 18), true);
            water.AddComponent<WaterEnterChecker>();
            GameObject preChecker = child(point, "PreChecker");
            // The box has the same footprint as the water but is centred at world y -14 and is 32
            // tall, so it reaches from y -30 up to 2, above the water's top.
            box(preChecker, new Vector3(0, -14 - point.transform.position.y, 25), new Vector3(5, 32, 18), true);
            preChecker.AddComponent<PreChecker>();
            set(point.AddComponent<DivingPoint>(), "stage", stage, "level", stage / 2, "startPoint", child(point, "StartPoint").transform, "leagueEndPosition", end);
        }
        // The floor's top is at y 0 (centre -0.5, height 1), and it spans x -20 to 80 and z -15 to
        // 45.
        box(child(map, "Floor"), new Vector3(30, -0.5f, 15), new Vector3(100, 1, 60), false);
        child(map, "map").AddComponent<MeshCollider>();
        GameObject failChecker = child(map, "JumpFailChecker", FailLayer);
        // The fail box covers x -5 to 65, y 0 to 2 and z -2 to 16. It sits just over the floor and
        // ends where each pool starts, at z 16.
        box(failChecker, new Vector3(30, 1, 7), new Vector3(70, 2, 18), true);
        failChecker.AddComponent<JumpFailChecker>();

        var component = map.AddComponent<Map>();
        set(component, "boardPrefab", buildBoard(holder));
        return component;
    }

    static GameObject buildBoard(GameObject holder)
    {
        GameObject board = child(holder, "SpringBoard");
        var renderer = board.AddComponent<SkinnedMeshRenderer>();
        var originMat = new Material("board");
        // originMat is both the renderer's shared material and SpringBoard's originMat, so both
        // hold the same object.
        renderer.sharedMaterial = originMat;
        // The solid box has its top at local y 0 and runs from z -1 to 11. Foot counts only
        // non-trigger board colliders, so this box is what it lands on.
        box(board, new Vector3(0, -0.25f, 5), new Vector3(2, 0.5f, 12), false);
        set(board.AddComponent<SpringBoard>(), "mesh", renderer, "originMat", originMat, "colorMat", new Material("board colour"),
            "jumpGuide", child(board, "JumpGuide").transform);
        // Three trigger slices at z 6.5, 8 and 9.5, each 1.5 long, cover z 5.75 to 10.25 near the
        // board's far end.
        for (int i = 0; i < 3; i++)
        {
            GameObject part = child(board, "Part" + i);
            box(part, new Vector3(0, 0, 6.5f + i * 1.5f), new Vector3(2, 0.2f, 1.5f), true);
            part.AddComponent<SpringCollideChecker>();
        }
        return board;
    }

    static GameObject buildWaterParticle(GameObject holder)
    {
        GameObject particle = child(holder, "WaterParticle");
        // Eight cubes each get a rigidbody and WaterCube, and WaterParticle then goes on their
        // parent.
        for (int i = 0; i < 8; i++)
        {
            GameObject cube = child(particle, "Cube" + i);
            cube.AddComponent<Rigidbody>();
            cube.AddComponent<WaterCube>();
        }
        particle.AddComponent<WaterParticle>();
        return particle;
    }

    /// <summary>
    /// Child names here are the ones the UI scripts look up with transform.Find, so a rename on one
    /// side must be made on both.
    /// </summary>
    static void buildUI(UIManager uiManager)
    {
        GameObject canvas = root("Canvas");
        GameObject lobby = child(canvas, "Lobby");
        buttons(lobby, "Start", "Training", "League", "Hardcore", "Settings");
        GameObject settings = child(lobby, "SettingsPanel");
        buttons(settings, "BGM", "SFX", "Close");
        // LobbyUI writes the BGM and SFX labels into these Text children, which start empty.
        text(settings.transform.Find("BGM").gameObject, "Text", "");
        text(settings.transform.Find("SFX").gameObject, "Text", "");
        // Inactive panels (this one, the league popup and loading) are skipped by the host's walk
        // and by GameObject.Find until shown.
        settings.SetActive(false);

        GameObject ready = child(canvas, "Ready");
        buttons(ready, "Start");

        GameObject inGame = child(canvas, "InGame");
        text(inGame, "FlipCount", "0");
        text(inGame, "Feedback", "");
        GameObject progress = child(inGame, "Progress");
        for (int i = 1; i <= 3; i++) text(progress, "Step" + i, "STEP " + i);
        child(inGame, "Finger");

        GameObject result = child(canvas, "Result");
        text(result, "SuccessTitle", "SUCCESS");
        text(result, "FailTitle", "FAIL");
        text(result, "EndTitle", "ALL CLEAR");
        GameObject best = child(result, "BestBox");
        text(best, "Text", "");
        text(child(best, "Stage"), "Text", "");
        GameObject scoreBox = child(result, "ScoreBox");
        GameObject scores = child(scoreBox, "Scores");
        foreach (string row in new[] { "Enter", "Finish", "Flip" }) text(child(scores, row), "Score", "");
        GameObject total = child(scoreBox, "TotalScore");
        text(total, "TotalScoreText", "");
        text(total, "StageScoreText", "");
        GameObject newBest = child(total, "NewBest");
        text(newBest, "New", "NEW");
        text(newBest, "Best", "BEST");
        buttons(child(result, "Controller"), "Home", "Retry", "Next", "OneMore");

        GameObject tutorial = child(canvas, "Tutorial");
        foreach (string image in new[] { "HoldImage", "ReleaseImage", "HoldGuideImage", "ReleaseGuideImage", "DivingGuideImage" }) child(tutorial, image);
        text(child(tutorial, "ImageText"), "Text", "");

        GameObject rateUs = child(canvas, "RateUs");
        text(rateUs, "Message", "Enjoying it? Rate us!");
        buttons(rateUs, "Rate", "Later");
        GameObject league = child(canvas, "PlayLeaguePopup");
        text(league, "Message", "League mode is open!");
        buttons(league, "Close");
        league.SetActive(false);
        GameObject loading = child(canvas, "Loading");
        text(loading, "Message", "Loading...");
        loading.SetActive(false);

        set(uiManager, "lobbyUI", lobby.AddComponent<LobbyUI>(), "readyUI", ready.AddComponent<ReadyUI>(),
            "inGameUI", inGame.AddComponent<InGameUI>(), "resultUI", result.AddComponent<ResultUI>(),
            "rateUsUI", rateUs.AddComponent<RateUsUI>(), "playLeaguePopupUI", league.AddComponent<PlayLeaguePopupUI>(),
            "loadingUI", loading.AddComponent<LoadingUI>(), "tutorialUI", tutorial.AddComponent<TutorialUI>());
    }

    /// <summary>
    /// A root starts inactive, so none of its components wake before Build switches it on.
    /// </summary>
    static GameObject root(string name)
    {
        var go = new GameObject(name);
        roots[name] = go;
        go.SetActive(false);
        return go;
    }

    static GameObject child(GameObject parent, string name, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        // With worldPositionStays false, the child sits at local zero under its parent. Children
        // stay active themselves and follow their root.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Any object by its path from a root, inactive ones too.</summary>
    public static GameObject find(string path)
    {
        // Only the first slash splits the path. "Canvas/Lobby/Start" reads root Canvas, then
        // Transform.Find("Lobby/Start"), which also reaches inactive children. An unknown root
        // name throws KeyNotFoundException.
        string[] parts = path.Split('/', 2);
        GameObject go = roots[parts[0]];
        return parts.Length > 1 ? go.transform.Find(parts[1]).gameObject : go;
    }

    static void box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var collider = go.AddComponent<BoxCollider>();
        collider.center = center;
        collider.size = size;
        collider.isTrigger = trigger;
    }

    static void text(GameObject parent, string name, string value) => child(parent, name).AddComponent<Text>().text = value;

    static void buttons(GameObject parent, params string[] names)
    {
        foreach (string name in names) child(parent, name).AddComponent<Button>();
    }

    /// <summary>Sets serialized fields by name, as the inspector would.</summary>
    static void set(object target, params object[] namesAndValues)
    {
        // Arguments alternate name and value, and i steps by 2 over the pairs.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            FieldInfo field = null;
            // GetField does not return private fields declared on a base class, so the search
            // climbs base types. A name on no type reaches a null type and throws.
            for (var t = target.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // The value's type must fit the field, for example an int for stage and a Transform
            // for startPoint.
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }
}
