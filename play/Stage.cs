// Stage: the player, HUD, enemies, checkpoint route, events, zones and the goal.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public static partial class Scenes
{
    // An enemy body: tag Enemy, box, rigidbody, and the HP bar (child 0) with its Slider.
    private static GameObject EnemyBody(string name, float x, float y, float z, float size, bool gravity)
    {
        // HPBar is the first child created under the enemy, which keeps it at child index 0. Every
        // other child, such as RayPoint, Eye, Shield or ShootPoint, is added by the caller after
        // this returns. The bar sits at a height of size above the enemy's origin, so it scales
        // with the box.
        var go = Obj(name, x, y, z);
        go.tag = "Enemy";
        Box(go, size, size, size);
        Body(go, 1f, gravity);
        Ui("Slider", Obj("HPBar", 0f, size, 0f, go)).AddComponent<Slider>();
        return go;
    }

    private static GameObject Solid(string name, float x, float y, float z, float sx, float sy, float sz)
    {
        var go = Obj(name, x, y, z);
        Box(go, sx, sy, sz);
        return go;
    }

    /// <summary>
    /// Every point gets y = 1 and layer 2, which is Unity's built-in Ignore Raycast layer. Only x
    /// and z vary along the route.
    /// </summary>
    private static GameObject Point(string name, string tag, float x, float z, CheckPoint route)
    {
        var go = Obj(name, x, 1f, z);
        go.tag = tag;
        go.layer = 2;
        Ball(go, 1.5f, true);
        Obj("Marker", parent: go).AddComponent<SpriteRenderer>();
        // Only points tagged exactly "CheckPoint" get DestroyCP. The battle point uses the
        // "CheckPointBattle" tag and gets DestroyBCP from Stage instead.
        if (tag == "CheckPoint")
        {
            Add<DestroyCP>(go, "checkPoints", route);
        }
        return go;
    }

    private static void Stage()
    {
        // GameObject.Find("Canvas") further down returns null unless an active object named Canvas
        // exists by then, so whatever builds it must run first.
        Common();
        Music(1);
        // The solids are consistent with centred boxes. Ground at y -0.5 with height 1 has its top
        // at 0, and the 2.5-high Ledge at y 1.25 rests on it.
        Solid("Ground", 0f, -0.5f, 0f, 200f, 1f, 200f);
        Solid("Ledge", 0f, 1.25f, 14f, 8f, 2.5f, 4f);
        Solid("Wall", 0f, 10f, 40f, 20f, 20f, 2f);
        var player = Player(0f, 0f, 0f);
        // One explosion prefab is shared as explosionEffect by four of the enemies; only
        // ClassTestEnemy is built without one.
        var explosion = ExplosionPrefab();

        // The test enemies are spread along x = 60 at z 0, 30, -30 and 60, with the ShieldEnemy
        // set apart on a raised platform at x = 80.
        var classTest = EnemyBody("ClassTestEnemy", 60f, 1f, 0f, 2f, true);
        Add<EnemyClassTest>(classTest, "maxhp", 3, "attackPower", 1, "moveSpeed", 2f, "defaultDamageCoolTime", 0.5f);

        // This one enemy also appears in both the DestroyBCP and EventTriggerMgr enemy lists
        // below.
        var dummy = EnemyBody("DummyEnemy", 60f, 1.5f, 30f, 1.5f, false);
        dummy.AddComponent<Animator>();
        Add<DummyEnemy>(dummy, "maxhp", 2, "attackPower", 1, "moveSpeed", 3f, "defaultDamageCoolTime", 0.5f, "detectionDist", 15f, "explosionEffect", explosion);

        Solid("Platform", 80f, 29.5f, 0f, 8f, 1f, 8f);
        // The platform's top is at 29.5 + 0.5 = 30, so this 1-unit box centred at 30.5 has its
        // bottom exactly on it.
        var patrol = EnemyBody("ShieldEnemy", 80f, 30.5f, 0f, 1f, true);
        // The two ray points sit at x = ±1 on the enemy, along the same x axis as enemyMoveVector
        // (1, 0, 0).
        Add<ShieldEnemy>(patrol, "maxhp", 3, "attackPower", 1, "moveSpeed", 2f, "defaultDamageCoolTime", 0.5f, "rotSpeed", 90f, "rotationDistance", 10f,
            "explosionEffect", explosion, "enemyMoveSecond", 2f, "enemyMoveVector", new Vector3(1f, 0f, 0f),
            "rayPointR", Obj("RayPointR", 1f, 0f, 0f, patrol).transform, "rayPointL", Obj("RayPointL", -1f, 0f, 0f, patrol).transform);

        // This is a different object and class from ShieldEnemy above; the names differ only by
        // the underscore.
        var guard = EnemyBody("Shield_Enemy", 60f, 1f, -30f, 2f, true);
        guard.AddComponent<MeshRenderer>();
        var eyes = new EnemyEye[2];
        var eyeEffects = new ParticleSystem[2];
        for (int i = 0; i < 2; i++)
        {
            var eye = Obj(i == 0 ? "EyeR" : "EyeL", i == 0 ? 0.4f : -0.4f, 1.5f, 1f, guard);
            eye.AddComponent<SkinnedMeshRenderer>();
            eyes[i] = eye.AddComponent<EnemyEye>();
            eyeEffects[i] = Obj("EyeEffect", parent: eye).AddComponent<ParticleSystem>();
        }
        // The events are listed in time order within the 2-second clip: eye light at 0.2, state
        // Attack at 0.8, AttackAffter at 1.2, and FalseEndAttack at 1.8. The lambda reads the
        // Animator's "attack" bool.
        var attack = Clip("Attack", 2f, a => a.GetBool("attack"), (0.2f, "OnEyeLight", null), (0.3f, "OnEyeLightEffect", null), (0.5f, "MatColor1", null),
            (0.8f, "SwitchState", Enemy.EnemyState.Attack), (1.2f, "SwitchState", Enemy.EnemyState.AttackAffter), (1.4f, "OffEyeLightEffect", null),
            (1.5f, "MatColor2", null), (1.8f, "FalseEndAttack", null));
        guard.AddComponent<Animator>().clips.Add(attack);
        var enemy = Add<Shield_Enemy>(guard, "maxhp", 3, "attackPower", 1, "moveSpeed", 2f, "defaultDamageCoolTime", 0.5f, "attackDistance", 5f,
            "rotationDistance", 15f, "defAttackTime", 2f, "explosionEffect", explosion, "rotSpeed", 90f, "eyeLight_R", eyes[0], "eyeLight_L", eyes[1],
            "eyeLightEffect_R", eyeEffects[0], "eyeLightEffect_L", eyeEffects[1], "befAttack", new Color(0.2f, 0.6f, 1f), "inAttack", new Color(1f, 0.2f, 0.1f));
        // The shield is a child placed 1.3 units in front of the guard, and its box is wider and
        // taller than the 2-unit guard.
        var shield = Obj("Shield", 0f, 0f, 1.3f, guard);
        shield.tag = "Sheild";
        Box(shield, 2.5f, 2.5f, 0.4f);
        Body(shield, 1f, false, true);
        Add<ShieldScript>(shield, "breakTime", 3, "defCoolTime", 0.5f, "_enemy", enemy);

        var sniper = EnemyBody("SniperEnemy", 60f, 3f, 60f, 2f, false);
        // The bullet is built as a plain object and handed to the sniper only through
        // Engine.MakePrefab.
        var bullet = Obj("Bullet");
        Body(bullet, 1f, false);
        Ball(bullet, 0.2f, true);
        var shootPoint = Obj("ShootPoint", 0f, 0f, 1.5f, sniper);
        // The shoot point's LineRenderer starts disabled.
        Add<LineRenderer>(shootPoint, "enabled", false);
        Add<SniperEnemy>(sniper, "maxhp", 2, "attackPower", 1, "defaultDamageCoolTime", 0.5f, "bullet", Engine.MakePrefab(bullet), "bulletSpeed", 20f,
            "shootPoint", shootPoint, "attackDistance", 30f, "defAttackTime", 3f, "explosionEffect", explosion, "rotSpeed", 90f);

        // The missile starts at z = -200, far from every other stage object.
        var missile = Obj("GuidedMissile", 0f, 10f, -200f);
        Ball(missile, 0.5f, true);
        Body(missile, 1f, false, true);
        Add<GuidedMissile>(missile, "maxAcceleration", 10f, "period", 5f);

        // The checkpoint route north along x = -20; the goal entry is held back by GoalTargetUI.
        var route = Obj("CheckPoint").AddComponent<CheckPoint>();
        // The battle point is made before the list so it can get DestroyBCP and its enemy list
        // first. It then takes slot 2 of cubeArray.
        var battle = Point("BattleCP", "CheckPointBattle", -20f, 50f, route);
        Add<DestroyBCP>(battle, "checkPoints", route, "enemys", new List<GameObject> { dummy });
        // cubeArray runs north in steps of 20: CP1 at z 10, CP2 at 30, BattleCP at 50, CP3 at 70
        // and GoalPoint at 90. The GoalArea sits beyond them at z 96.
        route.cubeArray = new List<GameObject> { Point("CP1", "CheckPoint", -20f, 10f, route), Point("CP2", "CheckPoint", -20f, 30f, route), battle,
            Point("CP3", "CheckPoint", -20f, 70f, route), Point("GoalPoint", "CheckPoint", -20f, 90f, route) };
        Add<GoalTargetUI>(Obj("GoalTargetUI"), "checkPoint", route, "Enemy", new List<GameObject> { sniper });
        var canvas = GameObject.Find("Canvas");
        var marker = Ui("TargetMarker", canvas);
        marker.tag = "Target";
        ((RectTransform)marker.transform).sizeDelta = new Vector2(64f, 64f);
        Add<NewTarget>(marker, "arrow", Ui("Arrow", marker).AddComponent<Image>(), "checkPoints", route);

        // These zones line up at x = 15 and z = 0, 10, 20 and 30.
        Zone("RespornPoint", "RespornPoint", 15f, 1f, 0f, 3f).AddComponent<RespornPoint>();
        Zone("PassLeaf", "PassLeaf", 15f, 1f, 10f, 3f);
        Add<FogTest>(Zone("FogZone", "Untagged", 15f, 1f, 20f, 3f), "fogFlag", false);
        var mission = Ui("Mission", canvas);
        Add<MissionText>(Zone("MissionArea", "Untagged", 15f, 1f, 30f, 3f), "mission", mission, "mission2", Ui("Mission2", canvas), "check", Ui("Check", canvas));

        // Stage events: three trigger zones and one enemy-count condition.
        var animZone = Zone("AnimationEventZone", "Untagged", 30f, 1f, 0f, 3f);
        animZone.AddComponent<Animator>();
        Add<AnimationEvent>(animZone, "animationBoolName", "Open", "StartAnimationBool", false, "isAgainActive", true);
        var bridge = Obj("Bridge", 30f, 0f, 12f);
        var appearZone = Zone("AppearanceEventZone", "Untagged", 30f, 1f, 10f, 3f);
        Add<AppearanceEvent>(appearZone, "appearenceObj", new[] { bridge }, "isSceneStartAppearence", false, "isEventStartAppearence", true, "startTime", 2f);
        // A Priority of 50 outranks the default of 10, so this camera takes over whenever it is
        // enabled. The goal camera's 1 ranks below the default.
        var eventCamera = Add<CinemachineVirtualCamera>(Obj("EventCamera", 30f, 10f, 0f), "Priority", 50);
        var camZone = Zone("CameraEventZone", "Untagged", 30f, 1f, 20f, 3f);
        Add<CameraChangeEvent>(camZone, "appearenceObj", new[] { eventCamera.gameObject }, "camHideTime", 3f, "isStartAppearence", false);
        var goalCamera = Add<CinemachineVirtualCamera>(Obj("GoalCamera", -20f, 10f, 80f), "Priority", 1);
        var growTree = Obj("GrowTree", -20f, 0f, 85f);
        growTree.AddComponent<GrowTreeSoundPlayer>();
        Add<GrowTree2SoundPlayer>(growTree, "goalCamera", goalCamera.gameObject);
        var clearEvent = Obj("ClearEvent");
        // The clear event makes the grow tree appear after 10 seconds, compared with the bridge's
        // 2.
        Add<AppearanceEvent>(clearEvent, "appearenceObj", new[] { growTree }, "isSceneStartAppearence", false, "isEventStartAppearence", true, "startTime", 10f);
        var triggerMgr = Add<EventTriggerMgr>(Obj("EventTriggerManager"), "enemyList", new List<GameObject> { dummy }, "triggerObjList", new[] { animZone, appearZone, camZone });
        var activater = Add<EventActivater>(Obj("EventActivater"), "eventObjList", new[] { animZone, appearZone, camZone, clearEvent });
        // The numbers match list positions: 0 to 2 are the three zones in both triggerObjList and
        // eventObjList, and 3 is clearEvent in eventObjList. Reordering either list changes which
        // entry a pair refers to.
        Add<EventConditionMgr>(Obj("EventConditionMgr"), "triggerMgr", triggerMgr, "eventActivater", activater,
            "enemyNum", new[] { new Vector2Int(0, 3) }, "ObjNum", new[] { new Vector2Int(0, 0), new Vector2Int(1, 1), new Vector2Int(2, 2) });

        Add<GimmickActivation>(Obj("GimmickActivation"), "Gimmick", new[] { Obj("GimmickA", 35f, 1f, 30f), Obj("GimmickB", 35f, 1f, 34f) }, "isStartActive", false);
        var induction = Obj("InductionMark", 5f, 2f, 5f);
        Add<InductionEffect>(induction, "mark", Obj("Mark", parent: induction), "markMoveVal", 1f, "markMoveTime", 1f, "easeMode", DG.Tweening.Ease.InOutSine);
        Obj("ENVSoundPlayer").AddComponent<ENVSoundPlayer>();

        Add<GoalArea>(Zone("GoalArea", "Untagged", -20f, 1f, 96f, 4f), "pinos", player, "nextSceneNum", 2, "isGoNext", true);
        var time = Add<TimeManager>(Obj("TimeManager"), "stageName", "Stage");
        GoalMovie(player, time, 2);
    }

    // The goal movie: inactive until the goal; a timeline, then the Title and Next buttons. Its
    // trigger stands clear of the start and of where the goal is reached.
    private static GameObject GoalMovie(GameObject player, TimeManager time, int next)
    {
        var canvas = GameObject.Find("Canvas");
        var movie = Inactive(Zone("ProtoGoalMovie", "Untagged", 0f, 1f, -10f, 3f));
        // The movie zone, its Title button and its Next button are all created inactive. The
        // timeline runs for 6 seconds.
        Add<ProtoGoalMovie>(movie, "isGoNext", true, "nextSceneNum", next, "pinos", player, "playableDirector", movie.AddComponent<PlayableDirector>(),
            "timeMgr", time, "time", 6f, "titleButton", Inactive(Ui("TitleButton", canvas)), "nextButton", Inactive(Ui("NextButton", canvas)));
        return movie;
    }
}
