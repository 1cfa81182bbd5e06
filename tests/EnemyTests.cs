/*
 * Drives the Stage scene to check each enemy type. These are the class-test enemy's move patterns,
 * the dummy's hold, return and explosion, the shield enemy's patrol and grapple kills, the guard's
 * defence and counter cycle, the sniper's aim and shot, and the guided missile. Tests read state
 * through components, private fields through World.Field and logged events through World.Count.
 * Later steps in a test rely on the positions and timers earlier steps left. StandNorthOf sets up
 * each grapple from the north.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The enemies of Stage.
public class EnemyTests
{
    [Fact]
    public void EnemyBarFacesTheCameraAndAttackingTouchCostsAttackPower()
    {
        // With the camera turned to 90 and the player placed by the enemy, the enemy's first
        // child, its bar, must share the main camera's rotation, and the bar's slider starts at 3.
        World.Load("Stage", "10\nset FreeLookCamera CinemachineFreeLook.m_XAxis.Value 90\nplace Pinos 45 0 0\n70");
        var bar = World.Find("ClassTestEnemy").transform.GetChild(0);
        Assert.Equal(World.Find("MainCamera").transform.rotation, bar.rotation);
        Assert.Equal(3f, bar.GetChild(0).GetComponent<Slider>().value);
        // One grapple attack lowers the slider from 3 to 2 and counts one combo.
        World.Run("3 Mouse0\n60");
        Assert.Equal(2f, bar.GetChild(0).GetComponent<Slider>().value);
        Assert.Equal(1, World.Get<PStatus>("Pinos").comboCount);
    }

    [Fact]
    public void ClassTestPatternsMoveAndTurnTheEnemy()
    {
        // Setting movePattern and then raising moveReload starts a move. Pattern 0 drives velocity
        // x to about -2, and the flag is cleared once the move is taken.
        World.Load("Stage", "10\nset ClassTestEnemy EnemyClassTest.movePattern 0\nset ClassTestEnemy EnemyClassTest.moveReload true\n30");
        Assert.InRange(World.Get<Rigidbody>("ClassTestEnemy").velocity.x, -2f, -1.8f);
        Assert.False(World.Field<bool>(World.Get<EnemyClassTest>("ClassTestEnemy"), "moveReload"));
        // Pattern 3 stops horizontal motion within 5 steps.
        World.Run("set ClassTestEnemy EnemyClassTest.movePattern 3\nset ClassTestEnemy EnemyClassTest.moveReload true\n5");
        Assert.Equal(0f, World.Get<Rigidbody>("ClassTestEnemy").velocity.x, 2);
        // Pattern 6 turns the enemy to a yaw of 45 to 55 degrees. Pattern 7 then changes that yaw
        // by no more than 1.1 degrees.
        World.Run("set ClassTestEnemy EnemyClassTest.movePattern 6\nset ClassTestEnemy EnemyClassTest.moveReload true\n60");
        float turned = World.Find("ClassTestEnemy").transform.eulerAngles.y;
        Assert.InRange(turned, 45f, 55f);
        World.Run("set ClassTestEnemy EnemyClassTest.movePattern 7\nset ClassTestEnemy EnemyClassTest.moveReload true\n60");
        Assert.InRange(World.Find("ClassTestEnemy").transform.eulerAngles.y, turned, turned + 1.1f);
    }

    [Fact]
    public void DummyEnemyHoldsNearThePlayerDriftsHomeAndExplodes()
    {
        // While the player is near, the dummy holds at x 62. Once the player leaves, it drifts
        // back to between 60.5 and 61.5.
        World.Load("Stage", "10\nplace Pinos 64 0 40\nplace DummyEnemy 62 1.5 30\n60");
        Assert.Equal(62f, World.Position("DummyEnemy").x, 1);
        World.Run("place Pinos 0 0 0\n60");
        Assert.InRange(World.Position("DummyEnemy").x, 60.5f, 61.5f);
        // The player back in range while it returns: it holds instead of drifting past its start.
        World.Run("place Pinos 64 0 40\n120");
        Assert.InRange(World.Position("DummyEnemy").x, 60.5f, 61.5f);
        // Given 300 more steps alone, it settles between x 60 and 60.55 without overshooting.
        World.Run("place Pinos 0 0 0\n300");
        Assert.InRange(World.Position("DummyEnemy").x, 60f, 60.55f);
        // The hover sound plays, is paused by the Escape pause and resumes after BTG.
        var hover = World.Find("DummyEnemy").GetComponentInChildren<CriWare.CriAtomSource>();
        Assert.True(hover.isPlaying);
        World.Run("1 Escape\n2");
        Assert.True(hover.paused);
        World.Run("click PauseCtrl PauseCtrl.BTG\n2");
        Assert.False(hover.paused);
        // Setting hp to 0 removes the dummy and leaves one explosion effect and one explosion cue.
        World.Run("set DummyEnemy DummyEnemy.hp 0\n5");
        Assert.Equal(0, World.Objects("DummyEnemy"));
        Assert.Equal(1, World.Objects("ExplosionEffect(Clone)"));
        Assert.Equal(1, World.Count("SFX/EnemyExplosion (cue 19)"));
    }

    [Fact]
    public void ShieldEnemyPatrolsStopsAtTheEdgeAndOnL()
    {
        // After 90 steps the patrol has carried the enemy past x 81.5. At the platform edge it
        // logs one Stop.
        World.Load("Stage", "90");
        Assert.True(World.Position("ShieldEnemy").x > 81.5f);
        World.Run("60");
        Assert.Equal(1, World.Count("] Stop"));
        // One patrol loop after the recovery: the step pending at the edge was dropped.
        World.Run("360");
        Assert.Equal(2, World.Count("] move"));
        // With the player placed above and near it, the enemy turns to face the player on the
        // horizontal plane. A dot product above 0.99 means within about 8 degrees, and the yaw
        // must differ from 0.
        World.Run("place Pinos 80 30 3\n30");
        var patrol = World.Find("ShieldEnemy").transform;
        Vector3 toPlayer = World.Position("Pinos") - patrol.position;
        Assert.True(Vector3.Dot(new Vector3(patrol.forward.x, 0f, patrol.forward.z).normalized, new Vector3(toPlayer.x, 0f, toPlayer.z).normalized) > 0.99f);
        Assert.NotEqual(0f, patrol.eulerAngles.y);
        // Pressing L stops it again, giving a second Stop entry and a speed under 0.01.
        World.Run("4\n1 L\n10");
        Assert.Equal(2, World.Count("] Stop"));
        Assert.True(World.Get<Rigidbody>("ShieldEnemy").velocity.magnitude < 0.01f);
        // The first grapple hit knocks it off its platform to the ground, where two more kill it.
        World.Run("set FreeLookCamera CinemachineFreeLook.m_XAxis.Value 180\nplace Pinos 81 30 3.5\n5\n3 Mouse0\n600");
        // After the first hit it rests at y of about 0.5 with hp 2. It therefore starts at 3, and
        // the two later hits remove it.
        Assert.Equal(0.5f, World.Position("ShieldEnemy").y, 1);
        Assert.Equal(2, World.Field<int>(World.Get<ShieldEnemy>("ShieldEnemy"), "hp"));
        StandNorthOf("ShieldEnemy", 5f);
        World.Run("2\n3 Mouse0\n60");
        StandNorthOf("ShieldEnemy", 5f);
        World.Run("2\n3 Mouse0\n60");
        Assert.Equal(0, World.Objects("ShieldEnemy"));
        Assert.Equal(1, World.Count("SFX/EnemyExplosion (cue 19)"));
        Assert.Equal(1, World.Objects("ExplosionEffect(Clone)"));
    }

    // Stands the player on the ground north of an enemy, the view turned south to it.
    private static void StandNorthOf(string enemy, float distance)
    {
        Vector3 at = World.Position(enemy);
        World.Run(FormattableString.Invariant($"set FreeLookCamera CinemachineFreeLook.m_XAxis.Value 180\nplace Pinos {at.x} 0 {at.z + distance}"));
    }

    [Fact]
    public void ShieldGuardDefendsAttacksAndLosesItsShield()
    {
        // Beside the player it turns about 50 degrees, and its shield does not push it away.
        World.Load("Stage", "place Pinos 72 0 -24\n120");
        Assert.True(Vector3.Distance(World.Position("Shield_Enemy"), new Vector3(60f, 1f, -30f)) < 8f);
        // The guard is moved back to its start after the player leaves. It is then grappled from
        // 20 units north, enters Defence, and after the shield hit cue switches to AttackBefore.
        World.Run("place Pinos 0 0 0\n720\nplace Shield_Enemy 60 1 -30");
        StandNorthOf("Shield_Enemy", 20f);
        World.Run("10\n3 Mouse0\n25");
        var guard = World.Get<Shield_Enemy>("Shield_Enemy");
        Assert.Equal(Enemy.EnemyState.Defence, guard.enemyState);
        World.Run("35");
        Assert.Equal(1, World.Count("SFX/ShieldHit (cue 23)"));
        Assert.Equal(Enemy.EnemyState.AttackBefore, guard.enemyState);
        // Bringing the player within 4 units triggers Attack and one counter! entry. The player is
        // then put 0.6 units in front of the shield and one unit down, and the hit drops life from
        // 10 to 8.
        World.Run("place Pinos 60 0 -26\n45");
        Assert.Equal(Enemy.EnemyState.Attack, guard.enemyState);
        Assert.Equal(1, World.Count("counter!"));
        var shield = World.Find("Shield").transform;
        World.Find("Pinos").transform.position = shield.position + shield.forward * 0.6f + Vector3.down;
        World.Run("2");
        Assert.Equal(8f, World.Get<PStatus>("Pinos")._life);
        // Attack gives way to AttackAffter and then to another state, with emission enabled on the
        // EyeR material.
        World.Run("25");
        Assert.Equal(Enemy.EnemyState.AttackAffter, guard.enemyState);
        World.Run("40");
        Assert.NotEqual(Enemy.EnemyState.AttackAffter, guard.enemyState);
        Assert.True(World.Get<SkinnedMeshRenderer>("EyeR").material.IsKeywordEnabled("_EMISSION"));
        // Hits two and three each add a counter! entry. The shield is still active after hit two
        // and gone after hit three, with a single break cue. Only two shield hit cues are logged
        // across the three hits.
        for (int hit = 2; hit <= 3; hit++)
        {
            // Step back in front of the guard, let it turn, and grapple its shield again.
            StandNorthOf("Shield_Enemy", 10f);
            World.Run("62");
            StandNorthOf("Shield_Enemy", 10f);
            World.Run("2\n3 Mouse0\n120");
            Assert.Equal(hit, World.Count("counter!"));
            Assert.Equal(hit < 3, World.Find("Shield").activeSelf);
        }
        Assert.Equal(2, World.Count("SFX/ShieldHit (cue 23)"));
        Assert.False(World.Find("Shield").activeSelf);
        Assert.Equal(1, World.Count("SFX/ShieldBreak (cue 28)"));
    }

    [Fact]
    public void SniperAimsThenFiresAtThePlayer()
    {
        // With the player in range, the aim line is on and its second point lies on the player.
        // Sixty steps later the line is off, the sniper is in AttackAffter, and a bullet flies
        // toward the player with a dot product above 0.9.
        World.Load("Stage", "place Pinos 60 0 40\n200");
        var line = World.Get<LineRenderer>("ShootPoint");
        Assert.True(line.enabled);
        Assert.True(Vector3.Distance(World.Position("Pinos"), line.positions[1]) < 0.01f);
        World.Run("60");
        Assert.False(line.enabled);
        Assert.Equal(Enemy.EnemyState.AttackAffter, World.Get<SniperEnemy>("SniperEnemy").enemyState);
        var bullet = World.Find("Bullet(Clone)");
        Assert.True(Vector3.Dot(bullet.GetComponent<Rigidbody>().velocity.normalized, (World.Position("Pinos") - World.Position("ShootPoint")).normalized) > 0.9f);
        // After 120 more steps, exactly one bullet exists.
        World.Run("120");
        Assert.Equal(1, World.Objects("Bullet(Clone)"));
        // With no interval it still fires, once after each 1 s aim.
        World.Load("Stage", "set SniperEnemy SniperEnemy.defAttackTime 0\nplace Pinos 60 0 40\n130");
        Assert.Equal(2, World.Objects("Bullet(Clone)"));
    }

    [Fact]
    public void GuidedMissileHomesAndBreaksOnContact()
    {
        // The missile, placed at (0, 5, -20), comes within 7 units of the origin in 240 steps and
        // is gone within 60 more.
        World.Load("Stage", "place GuidedMissile 0 5 -20\n240");
        Assert.True(World.Position("GuidedMissile").magnitude < 7f);
        World.Run("60");
        Assert.Equal(0, World.Objects("GuidedMissile"));
    }

    [Fact]
    public void TimedMovesRunOutAndDoNotOverrideARunningMove()
    {
        // Pattern 2 moves at an x velocity of about +2 and comes to rest on its own within 270
        // more steps.
        World.Load("Stage", "10\nset ClassTestEnemy EnemyClassTest.movePattern 2\nset ClassTestEnemy EnemyClassTest.moveReload true\n60");
        Assert.InRange(World.Get<Rigidbody>("ClassTestEnemy").velocity.x, 1.8f, 2f);
        World.Run("270");
        Assert.True(World.Get<Rigidbody>("ClassTestEnemy").velocity.magnitude < 0.01f);
        // Pattern 2 raised while pattern 0 runs does not replace it: velocity x stays below -1.8.
        World.Run("set ClassTestEnemy EnemyClassTest.movePattern 0\nset ClassTestEnemy EnemyClassTest.moveReload true\n5");
        World.Run("set ClassTestEnemy EnemyClassTest.movePattern 2\nset ClassTestEnemy EnemyClassTest.moveReload true\n30");
        Assert.True(World.Get<Rigidbody>("ClassTestEnemy").velocity.x < -1.8f);
    }

    [Fact]
    public void EnemyDamageWaitsOutItsCooldown()
    {
        // Two Damage calls in the same step take only one hp, because the second falls in the
        // cooldown, so hp starts at 2. After 35 steps a third call takes the last point.
        World.Load("Stage", "10");
        var enemy = World.Get<DummyEnemy>("DummyEnemy");
        enemy.Damage(1);
        enemy.Damage(1);
        Assert.Equal(1, World.Field<int>(enemy, "hp"));
        World.Run("35");
        enemy.Damage(1);
        Assert.Equal(0, World.Field<int>(enemy, "hp"));
    }
}
