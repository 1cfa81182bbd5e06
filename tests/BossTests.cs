/*
 * Drives the FinalStage scene through World: each test loads it with a script, may run more
 * script, then checks the counts World.Count returns for logged sounds and events, component
 * fields, which objects are active, and positions. Scripts mix bare numbers with commands such as
 * place and set that move the player or overwrite a field between steps. Expected counts hold only
 * for the exact scripts given, so changing a number in one can shift which cues and boss states
 * have happened by each assertion.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

// The boss stage.
public class BossTests
{
    /// <summary>
    /// Used by the stun test, which compares bossState and reads hp through World.Field.
    /// </summary>
    private static Boss_Enemy Boss()
    {
        return World.Get<Boss_Enemy>("Boss");
    }

    [Fact]
    public void EncounterStartsTheMusicAndTheAttackCycle()
    {
        World.Load("FinalStage", "120");
        Assert.Equal(1, World.Count("sound Stop BGM/Stage3Music"));
        World.Run("215");
        Assert.Equal(1, World.Count("SFX/BossEncounter (cue 36)"));
        Assert.True(World.Get<Animator>("Boss").GetBool("Encount"));
        Assert.Equal(1, World.Count("BGM/BossBattleMusic (cue 3)"));
        Assert.Equal(1, World.Count("SFX/BossAuraLoop (cue 37)"));
        // Only a lower bound is checked for the wing flap cue, unlike the cues counted exactly
        // above.
        Assert.True(World.Count("SFX/BossWingFlap (cue 39)") >= 2);
        World.Run("2800");
        // Each entry is matched against the end of an output line, and Substring(2) drops the
        // leading "] ", so a line ending in "] Tackle" records "Tackle".
        string[] states = { "] Idle", "] Tackle", "] Stan", "] Missile", "] Bombing" };
        var order = new System.Collections.Generic.List<string>();
        // Output is scanned in its own order, and no state string is a suffix of another, so each
        // line adds at most one entry.
        foreach (var line in Engine.output)
        {
            foreach (var state in states)
            {
                if (line.EndsWith(state))
                {
                    order.Add(state.Substring(2));
                }
            }
        }
        // Idle is expected between every attack, and the cycle wraps back to Tackle after Bombing.
        Assert.Equal(new[] { "Idle", "Tackle", "Stan", "Idle", "Missile", "Idle", "Bombing", "Idle", "Tackle" }, order.ToArray());
    }

    [Fact]
    public void TreeHitStunsTheBossAndOpensTheWeakPoint()
    {
        World.Load("FinalStage", "729");
        var boss = Boss();
        Assert.Equal(Boss_Enemy.BossState.Stan, boss.bossState);
        Assert.True(World.Get<Rigidbody>("Boss").isKinematic);
        Assert.True(boss.canIvy);
        Assert.True(World.Find("BossWeakPointTarget/Arrow").activeSelf && World.Find("PointImage").activeSelf);
        World.Run("place Pinos 0 -10 13\n1");
        Assert.Equal(8f, World.Get<PStatus>("Pinos")._life);
        World.Run("30\nplace Pinos -1.4 -19.45 8.43\nset Pinos Rigidbody.velocity 0,0,0\n3");
        Assert.Equal(1, World.Count("SFX/BossWeakPointDamage (cue 63)"));
        Assert.Equal(9, World.Field<int>(boss, "hp"));
        // The player is set 0.95 above BossBody and its velocity is zeroed by the next script, so
        // the following steps start from rest at that point.
        World.Find("Pinos").transform.position = World.Position("BossBody") + Vector3.up * 0.95f;
        World.Run("set Pinos Rigidbody.velocity 0,0,0\n2");
        Assert.Equal(1, World.Count("SFX/AttackHit (cue 12)"));
        World.Run("300");
        Assert.Equal(Boss_Enemy.BossState.Idle, boss.bossState);
        Assert.False(World.Get<Rigidbody>("Boss").isKinematic || boss.canIvy);
        Assert.False(World.Find("BossWeakPointTarget/Arrow").activeSelf);
    }

    [Fact]
    public void MissilesFlyAtThePlayerAndHurt()
    {
        World.Load("FinalStage", "1506");
        Assert.Equal(1, World.Objects("BossMissile(Clone)"));
        // A positive dot product means the missile's velocity has a component pointing toward the
        // player.
        Assert.True(Vector3.Dot(World.Get<Rigidbody>("BossMissile(Clone)").velocity, World.Position("Pinos") - World.Position("BossMissile(Clone)")) > 0f);
        World.Run("150");
        Assert.Equal(6, World.Count("SFX/MissileLaunch (cue 43)"));
        Assert.True(World.Count("SFX/MissileExplosion (cue 45)") >= 1);
        Assert.True(World.Get<PStatus>("Pinos")._life <= 8f);
    }

    [Fact]
    public void BombFallsBeepsExplodesAndFellsTheTree()
    {
        World.Load("FinalStage", "2480");
        // Life is read after loading so that the later check can require exactly 3 less, alongside
        // three explosion cues.
        float life = World.Get<PStatus>("Pinos")._life;
        Assert.True(World.Get<Rigidbody>("Bomb(Clone)").isKinematic);
        Assert.Equal(1, World.Count("SFX/BombWarning (cue 48)"));
        World.Run("285");
        Assert.Equal(11, World.Count("SFX/BombBeep (cue 49)"));
        Assert.Equal(3, World.Count("SFX/BombExplosion (cue 50)"));
        Assert.Equal(life - 3f, World.Get<PStatus>("Pinos")._life);
        World.Run("20");
        Assert.Equal(1, World.Count("SFX/BossTreeFall (cue 42)"));
        Assert.True(World.Get<Animator>("BossTree").GetBool("DownTree"));
    }

    [Fact]
    public void DefeatedBossExplodesAndStartsTheGoalMovie()
    {
        // Setting hp to 0 partway through the script brings on the defeat without a fight.
        World.Load("FinalStage", "400\nset Boss Boss_Enemy.hp 0\n10");
        Assert.True(World.Get<Animator>("Boss").GetBool("Lose"));
        World.Run("190");
        Assert.Equal(3, World.Count("SFX/BombExplosion (cue 50)"));
        Assert.Equal(0, World.Objects("Boss"));
        Assert.True(World.Find("ProtoGoalMovie").activeSelf);
        Assert.Equal(1, World.Count("timeline Play ProtoGoalMovie"));
    }

    [Fact]
    public void ChanceExplationTakesTheCameraThenShowsTheHint()
    {
        World.Load("FinalStage", "725");
        var camera = World.Get<CinemachineVirtualCamera>("ChanceCamera");
        Assert.True(World.Find("Explation_Chance").activeSelf);
        Assert.Equal(100, camera.Priority);
        Assert.True(World.Position("MainCamera") == World.Position("ChanceCamera"));
        World.Run("130");
        Assert.Equal(1, camera.Priority);
        Assert.True(World.Find("Explation_EX").activeSelf);
        World.Run("1 LeftShift");
        Assert.False(World.Find("Explation_EX").activeSelf);
    }

    [Fact]
    public void BossCutInSwitchesCamerasThenShowsTheLine()
    {
        World.Load("FinalStage", "60");
        Assert.True(World.Find("BossCutInCamera").activeSelf);
        Assert.True(World.Position("MainCamera") == World.Position("BossCutInCamera"));
        World.Run("130");
        Assert.False(World.Find("BossCutInCamera").activeSelf);
        Assert.True(World.Find("BOSS_explation").activeSelf);
        World.Run("120");
        Assert.False(World.Find("BOSS_explation").activeSelf);
    }

    [Fact]
    public void CloudTouchInTheBossStagePushesThePlayerBackUp()
    {
        World.Load("FinalStage", "10\nplace Pinos 100 -38 100\n60");
        Assert.Equal(1, World.Count("SFX/CloudTouched (cue 2)"));
        Assert.True(World.Get<PState>("Pinos").isDuringCloudReturn);
        World.Run("300");
        // Only the height is checked after the return, not an exact spot.
        Assert.True(World.Position("Pinos").y >= 0f);
        Assert.False(World.Get<PState>("Pinos").isDuringCloudReturn);
    }
}
