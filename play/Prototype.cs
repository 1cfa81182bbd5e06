// Prototype: the all-in-one player Pinos with its own HUD, a ledge and a wall ahead, a swing anchor,
// an enemy, a cloud layer and the leaf and respawn zones.
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void Prototype()
    {
        Common();
        Music(0);
        Solid("Ground", 0f, -0.5f, 20f, 100f, 1f, 100f);
        // Straight ahead of the start: a ledge lower than 3 to climb, the grapple wall behind it.
        Solid("Ledge", 0f, 1.25f, 14f, 8f, 2.5f, 4f);
        Solid("Wall", 0f, 10f, 40f, 20f, 20f, 2f);
        // Level with the aim of a player placed at (-30, 20, 0); the rope swings clear of the ground.
        Solid("SwingAnchor", -30f, 21.5f, 20f, 4f, 2f, 2f);
        // Clouds below the ground's south edge, more than 20 under the respawn point.
        Solid("Cloud", 0f, -31f, -70f, 60f, 2f, 40f).tag = "Cloud";

        var player = HeroBody(0f, 0f, 0f);
        var free = CameraRig(player, 0.08f);
        var start = Obj("StartPoint");
        player.AddComponent<Animator>();
        var ivyRoot = Obj("IvyRoot", 0f, 0.9f, 0f, player);
        var ivyHead = Obj("IvyHead", parent: player);
        ivyHead.AddComponent<MeshRenderer>();
        var rope = Obj("IvyRope");
        rope.AddComponent<MeshRenderer>();
        var ball = Obj("TestBall");
        Ball(ball, 0.2f);
        var particle = Obj("AccelerationParticle", parent: player).AddComponent<ParticleSystem>();
        var moreParticle = Obj("MoreAccelerationParticle", parent: player).AddComponent<ParticleSystem>();
        var powerUp = Obj("PowerUpEffect", parent: player);
        powerUp.AddComponent<ParticleSystem>();
        var range = Obj("EnhancedAttackRange", parent: player);
        range.AddComponent<ParticleSystem>();

        // Pinos' HUD: HP gauge, sun power, combo count, reticle and the fade panel.
        var canvas = Ui("Canvas", null);
        var hp = Ui("HPGage", canvas);
        Add<HPGage>(hp, "GreenGage", Add<Image>(Ui("GreenGage", hp), "color", Color.green), "RedGage", Add<Image>(Ui("RedGage", hp), "color", Color.red));
        var sun = Ui("SunGauge", canvas).AddComponent<Slider>();
        var combo = Ui("MultiStrike", canvas).AddComponent<TextMeshProUGUI>();
        var reticle = Add<Text>(Ui("Reticle", canvas), "text", "+");
        var fade = FadeUi(canvas);
        MouseLook(canvas, canvas, free);

        // grappleEndDistance 0.5: the pull reaches a target's surface (an enemy hit counts only while
        // grappling); upForce 12: the climb kick outlasts the friction of the pull into the ledge face.
        Add<Pinos>(player, "canGrapple", true, "canSwing", true, "maxLife", 10f, "maxJumpTimes", 2, "attackPower", 1, "walkSpeed", 6f,
            "grapplingCoolTime", 0.5f, "grapplingSpeed", 20f, "grappleDistance", 60f, "acceleratingDist", 5f, "defaultDamageCoolTime", 1f,
            "enhancedAttackPower", 2, "enhancedWalkSpeed", 9f, "enhancedGrapplingSpeed", 30f, "powerUpParticle", powerUp, "enhancedAttackRange", range,
            "multiStrikeUI", combo, "Gage", sun, "maxGage", 100f, "gageDownRate", 10f, "upForce", 12f, "flontForce", 1200f,
            "KnockBackPower", 8f, "upKnockBackForce", 0.25f, "backKnockBackForce", 4f, "vCam1", Object.FindObjectOfType<CinemachineVirtualCamera>(),
            "freeLookCam", free, "ropePrefab", Engine.MakePrefab(rope), "acceralationParticle", particle, "moreAcceralationParticle", moreParticle,
            "ivyRoot", ivyRoot.transform, "ivyHead", ivyHead, "grappleEndDistance", 0.5f, "target", reticle, "testBallPrefab", Engine.MakePrefab(ball),
            "ivyDivision", 8, "canvas", fade, "startFadeTime", 0.5f, "startPoint", start.transform, "defFOV", 60f, "grapplingFOV", 80f,
            "FOVZoomInSpeed", 30f, "FOVZoomOutSpeed", 60f);

        // A big dummy off to the right (reach it with `place Pinos 20 0 0`), kinematic so grapple hits
        // do not push it away; re-aims from a knocked-back player still find it.
        var dummy = EnemyBody("DummyEnemy", 20f, 2f, 10f, 3f, false);
        dummy.GetComponent<Rigidbody>().isKinematic = true;
        dummy.AddComponent<Animator>();
        Add<DummyEnemy>(dummy, "maxhp", 2, "attackPower", 1, "moveSpeed", 3f, "defaultDamageCoolTime", 0.5f, "detectionDist", 15f, "explosionEffect", ExplosionPrefab());

        // Off to the left: walking north from (-15, 0, -5) crosses both.
        Zone("RespornPoint", "RespornPoint", -15f, 1f, 0f, 3f).AddComponent<RespornPoint>();
        Zone("PassLeaf", "PassLeaf", -15f, 1f, 10f, 3f);
    }
}
