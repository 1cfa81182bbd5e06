// FinalStage: the boss over a sea of clouds, its trees, the cut-in and chance events, and the goal movie.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // A boss tree: the zone the player stands in (tag BossTree), the trunk the charge hits (top at
    // y 0), the tackle area effect, and a branch platform beside the trunk.
    private static GameObject BossTreeZone(string name, float x, float z, GameObject boss)
    {
        var tree = Zone(name, "BossTree", x, 0f, z, 30f);
        var trunk = Obj("Trunk", 0f, -20f, 0f, tree);
        trunk.tag = "BossTree";
        Box(trunk, 6f, 40f, 6f);
        var area = Obj("TackleAreaEffect", 0f, 1f, 0f, tree);
        area.AddComponent<ParticleSystem>();
        Add<BossTree>(tree, "boss", boss, "bossTreeAnim", tree.AddComponent<Animator>(), "bossTackleArea", area);
        Solid(name + "Branch", x + 10f, -0.5f, z, 10f, 1f, 10f);
        return tree;
    }

    private static void FinalStage()
    {
        Common();
        Music(2);
        var explosion = ExplosionPrefab();

        // The boss hovers 60 ahead of the first tree, facing it; mass 2 makes the charge impulse
        // of 300 a speed of 150.
        var boss = EnemyBody("Boss", 0f, 20f, 60f, 6f, false);
        boss.tag = "Boss";
        boss.GetComponent<Rigidbody>().mass = 2f;
        var enemy = boss.AddComponent<Boss_Enemy>();
        var player = Player(10f, 0f, 0f, enemy);
        var canvas = GameObject.Find("Canvas");
        BossTreeZone("BossTree", 0f, 0f, boss);
        BossTreeZone("BossTree2", -60f, 0f, boss);
        Solid("Cloud", 0f, -41f, 0f, 400f, 2f, 400f).tag = "Cloud";

        // Body on top and weak point below, each with its own kinematic body, clear of the hull.
        var body = Obj("BossBody", 0f, 5f, 0f, boss);
        body.tag = "BossBody";
        Box(body, 5f, 2f, 5f);
        Body(body, 1f, false, true);
        Add<Boss_Body>(body, "boss", enemy);
        var weak = Obj("WeakPoint", 0f, -5.5f, 0f, boss);
        weak.tag = "WeakPoint";
        Box(weak, 2f, 2f, 2f);
        Body(weak, 1f, false, true);
        Add<Boss_WeekPoint>(weak, "boss", enemy);
        // The tackle shock around the boss, on from the tree hit until 0.2 s into the stun.
        var tackle = Obj("TackleDamage", parent: boss);
        Ball(tackle, 10f, true);
        Add<Boss_TackleDamage>(tackle, "boss", enemy);
        var animator = boss.AddComponent<Animator>();
        animator.clips.Add(Clip("Flight", 1f, a => a.GetBool("Encount"), (0.5f, "PlayWingSound", null)));

        var missile = Obj("BossMissile");
        Body(missile, 1f, false);
        Ball(missile, 1.5f, true);
        Add<Boss_Missile>(missile, "explosionEffect", explosion);
        // The bomb lands on the trunk top (small solid ball); the large trigger is the blast.
        var bomb = Obj("Bomb");
        bomb.tag = "Bomb";
        Body(bomb);
        Ball(bomb, 12f, true);
        Ball(bomb, 1f);
        var blasts = new[] { Obj("Blast0", 0f, 0f, 0f, bomb), Obj("Blast1", 4f, 0f, 0f, bomb), Obj("Blast2", -4f, 0f, 0f, bomb) };
        Add<Boss_Bomb>(bomb, "fallPower", 40f, "explosionEffect", explosion, "flareCircle", Obj("FlareCircle", parent: bomb), "bombs", blasts, "bombingInterval", 0.2f);

        var target = Ui("BossWeakPointTarget", canvas);
        var weakTarget = Add<BossWeakPointTarget>(target, "arrow", Ui("Arrow", target).AddComponent<Image>());
        var time = Add<TimeManager>(Obj("TimeManager"), "stageName", "FinalStage");
        var movie = GoalMovie(player, time, 0);
        Set(enemy, "maxhp", 10, "attackPower", 2, "moveSpeed", 20f, "defaultDamageCoolTime", 0.5f, "attackDistance", 40f, "rotationDistance", 80f,
            "defAttackTime", 2f, "explosionEffect", explosion, "rotSpeed", 2f, "maxDamage", 3, "maxStanTime", 5f, "tackleDamageArea", tackle,
            "missile", Engine.MakePrefab(missile), "bomb", Engine.MakePrefab(bomb), "missilePod1", Obj("MissilePod1", 4.5f, 0f, 1f, boss),
            "missilePod2", Obj("MissilePod2", -4.5f, 0f, 1f, boss), "bossBody", body, "weakPoint", weak, "animator", animator,
            "goalmovie", movie, "tackleArea", Engine.MakePrefab(Obj("TackleArea")), "bossWeakPointTarget", weakTarget,
            "pointImage", Ui("PointImage", canvas), "bossEffect", Obj("BossEffect", parent: boss).AddComponent<ParticleSystem>(),
            "bossEffectStart", Obj("BossEffectStart", parent: boss).AddComponent<ParticleSystem>(), "bossEffectFin", Obj("BossEffectFin", parent: boss).AddComponent<ParticleSystem>());
        boss.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

        // The chance prompt: a trigger on the charge path just before the first trunk.
        var chanceCamera = Add<CinemachineVirtualCamera>(Obj("ChanceCamera", 12f, 0f, 24f), "Priority", 1, "LookAt", boss.transform);
        Add<ChanceExplation>(Zone("ChanceExplation", "Untagged", 0f, -2f, 16f, 8f), "ExplationTime", 3f, "Explation_Chance", Ui("Explation_Chance", canvas),
            "Explation_EX", Ui("Explation_EX", canvas), "ChangeTime", 2f, "vCamera", chanceCamera);

        // The boss cut-in: the player's start zone fires it through the event managers.
        var cutIn = Add<CinemachineVirtualCamera>(Obj("BossCutInCamera", 0f, 25f, 35f), "Priority", 50, "LookAt", boss.transform);
        var cutZone = Zone("BossCutInZone", "Untagged", 10f, 1f, 0f, 3f);
        Add<CameraChangeEvent_suto>(cutZone, "appearenceObj", new[] { cutIn.gameObject }, "camHideTime", 3f, "isStartAppearence", false,
            "ExplationTime", 2f, "BOSS_explation", Ui("BOSS_explation", canvas));
        var triggerMgr = Add<EventTriggerMgr>(Obj("EventTriggerManager"), "enemyList", new List<GameObject>(), "triggerObjList", new[] { cutZone });
        var activater = Add<EventActivater>(Obj("EventActivater"), "eventObjList", new[] { cutZone });
        Add<EventConditionMgr>(Obj("EventConditionMgr"), "triggerMgr", triggerMgr, "eventActivater", activater,
            "enemyNum", new Vector2Int[0], "ObjNum", new[] { new Vector2Int(0, 0) });
    }
}
