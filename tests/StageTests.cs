/*
 * Loads Stage and moves Pinos to fixed spots to check the checkpoint route and its marker, the
 * stage events and their reset, the gimmicks and mission text, the fog zone, the bobbing mark,
 * positioned sounds and the explosion effect. The route is read back from CheckPoint.cubeArray.
 * Its first entry is the current target. Clearing a checkpoint, finishing a battle or killing the
 * sniper changes what remains.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The checkpoint route, the target marker, events, gimmicks and effects of Stage.
public class StageTests
{
    /// <summary>
    /// Returns the names of the remaining route in order, so a whole route can be compared as one
    /// string array.
    /// </summary>
    private static string[] Route()
    {
        return World.Get<CheckPoint>("CheckPoint").cubeArray.Select(o => o.name).ToArray();
    }

    [Fact]
    public void CheckpointRouteClearsInOrderAndWaitsForBattles()
    {
        World.Load("Stage", "10");
        Assert.Equal(new[] { "CP1", "CP2", "BattleCP", "CP3" }, Route());
        // Only the head of the route has its trigger enabled; CP2 is switched on once CP1 is
        // cleared.
        Assert.False(World.Get<SphereCollider>("CP2").enabled);
        Assert.False(World.Get<SpriteRenderer>("GoalPoint/Marker").enabled);
        World.Run("place Pinos -20 0 10\n10");
        Assert.Equal(new[] { "CP2", "BattleCP", "CP3" }, Route());
        // A cleared checkpoint is destroyed as well as taken off the route.
        Assert.Equal(0, World.Objects("CP1"));
        Assert.True(World.Get<SphereCollider>("CP2").enabled);
        World.Run("place Pinos -20 0 30\n10\nplace Pinos -20 0 50\n10");
        Assert.Equal(new[] { "BattleCP", "CP3" }, Route());
        // During the battle at BattleCP the target marker is hidden; it comes back when the dummy
        // enemy's hp reaches 0 and the route moves on.
        Assert.False(World.Find("TargetMarker").activeSelf);
        World.Run("set DummyEnemy DummyEnemy.hp 0\n10");
        Assert.Equal(new[] { "CP3" }, Route());
        Assert.True(World.Find("TargetMarker").activeSelf);
        World.Run("set SniperEnemy SniperEnemy.hp 0\n10");
        // GoalPoint joins the end of the route only after the sniper is dead as well.
        Assert.Equal(new[] { "CP3", "GoalPoint" }, Route());
    }

    [Fact]
    public void DeleteListDropsTheEntryAndAllBeforeItButNothingElse()
    {
        World.Load("Stage", "10");
        var route = World.Get<CheckPoint>("CheckPoint");
        // GoalTargetUI is not on the route, so nothing is removed and all 4 entries stay.
        route.DeleteList(World.Find("GoalTargetUI"));
        Assert.Equal(4, route.cubeArray.Count);
        route.DeleteList(World.Find("BattleCP"));
        // BattleCP is third, so it is removed together with CP1 and CP2 before it, leaving CP3.
        Assert.Equal(new[] { "CP3" }, Route());
    }

    [Fact]
    public void TargetMarkerSitsOverTheCheckpointOrClampsToTheEdge()
    {
        World.Load("Stage", "10");
        var marker = (RectTransform)World.Find("TargetMarker").transform;
        Assert.True(World.Get<Image>("TargetMarker/Arrow").enabled);
        // At the start CP1 is off screen: the marker is clamped to x -928 and the arrow is rotated
        // about 180 degrees.
        Assert.Equal(-928f, marker.anchoredPosition.x, 1);
        Assert.InRange(World.Find("TargetMarker/Arrow").transform.eulerAngles.z, 175f, 185f);
        // Turning the free-look camera to -57 brings the checkpoint into view: the arrow hides and
        // the marker sits within 100 units of the centre.
        World.Run("set FreeLookCamera CinemachineFreeLook.m_XAxis.Value -57\n5");
        Assert.False(World.Get<Image>("TargetMarker/Arrow").enabled);
        Assert.InRange(marker.anchoredPosition.x, -100f, 100f);
        Assert.Equal(0, World.Count("SFX/CheckpointChanged"));
        World.Run("place Pinos -20 0 10\n10");
        // The change sound plays only when the target changes, here once for clearing CP1.
        Assert.Equal(1, World.Count("SFX/CheckpointChanged (cue 11)"));
    }

    [Fact]
    public void StageEventsFireOnceFromTriggersAndTheEnemyCount()
    {
        // The trigger spots lie at x 30 and z 0, 10 and 20: the first opens the zone's animator,
        // the second shows the bridge and the third hands the view to the event camera.
        World.Load("Stage", "10\nplace Pinos 30 0 0\n5");
        Assert.True(World.Get<Animator>("AnimationEventZone").GetBool("Open"));
        World.Run("place Pinos 30 0 10\n5");
        Assert.True(World.Find("Bridge").activeSelf);
        World.Run("130");
        // The bridge hides again within 130 steps; the event camera ends within 190, and the main
        // camera returns to the free-look position.
        Assert.False(World.Find("Bridge").activeSelf);
        World.Run("place Pinos 30 0 20\n5");
        Assert.Equal(World.Position("EventCamera"), World.Position("MainCamera"));
        World.Run("190");
        Assert.False(World.Find("EventCamera").activeSelf);
        Assert.Equal(World.Position("FreeLookCamera"), World.Position("MainCamera"));
        World.Run("set DummyEnemy DummyEnemy.hp 0\n5");
        // Killing the dummy enemy takes the enemy count to 0, which shows GrowTree.
        Assert.Equal(0, World.Get<EventTriggerMgr>("EventTriggerManager").enemyNum);
        Assert.True(World.Find("GrowTree").activeSelf);
    }

    [Fact]
    public void EventInitRestoresAndRearmsAnEventThatMayFireAgain()
    {
        World.Load("Stage", "10\nplace Pinos 30 0 0\n5\nplace Pinos 0 0 0\n5");
        // Setting initNum to 0 and isEventInit resets the first event: its animator flag and its
        // trigger flag clear, so entering the spot again fires it once more.
        World.Run("set EventActivater EventActivater.initNum 0\nset EventActivater EventActivater.isEventInit true\n2");
        Assert.False(World.Get<Animator>("AnimationEventZone").GetBool("Open"));
        Assert.False(World.Get<EventTriggerMgr>("EventTriggerManager").triggerObjActive[0]);
        World.Run("place Pinos 30 0 0\n5");
        Assert.True(World.Get<Animator>("AnimationEventZone").GetBool("Open"));
    }

    [Fact]
    public void GimmicksAppearOnActivationAndTheMissionTextAdvances()
    {
        World.Load("Stage", "10");
        Assert.False(World.Find("GimmickA").activeSelf || World.Find("GimmickB").activeSelf);
        // Activation shows both gimmicks at once; the mission text stays unchanged until Pinos
        // reaches the check spot.
        World.Run("click GimmickActivation GimmickActivation.Activation");
        Assert.True(World.Find("GimmickA").activeSelf && World.Find("GimmickB").activeSelf);
        Assert.False(World.Find("Mission2").activeSelf || World.Find("Check").activeSelf);
        World.Run("place Pinos 15 0 30\n5");
        Assert.True(World.Find("Check").activeSelf);
        // Within 185 steps the first mission and its check mark hide and Mission2 shows.
        World.Run("185");
        Assert.False(World.Find("Mission").activeSelf || World.Find("Check").activeSelf);
        Assert.True(World.Find("Mission2").activeSelf);
    }

    [Fact]
    public void FogZoneRaisesTheDensityThenLowersItAgain()
    {
        World.Load("Stage", "10");
        Assert.True(RenderSettings.fog);
        World.Run("place Pinos 15 0 20\n122\ndump RenderSettings");
        // After 122 steps inside the zone, the dump reports fog still on with a density of 0.02.
        Assert.Equal(1, World.Count("dump RenderSettings: fog True, fogDensity 0.02"));
        // Stepping out, back in and out again, then waiting 185 steps, brings the density down to
        // 0 or below.
        World.Run("place Pinos 15 0 26\n5\nplace Pinos 15 0 20\n5\nplace Pinos 15 0 26\n185");
        Assert.True(RenderSettings.fogDensity <= 0f);
    }

    [Fact]
    public void InductionMarkBobsAndSpins()
    {
        World.Load("Stage", "30");
        // At step 30 the mark is between heights 2.5 and 2.9 and turned 80 to 100 degrees about y;
        // 30 steps later its height reads 3, and 60 steps after that 2, to two decimals.
        Assert.InRange(World.Position("InductionMark").y, 2.5f, 2.9f);
        Assert.InRange(World.Find("InductionMark").transform.eulerAngles.y, 80f, 100f);
        World.Run("30");
        Assert.Equal(3f, World.Position("InductionMark").y, 2);
        World.Run("60");
        Assert.Equal(2f, World.Position("InductionMark").y, 2);
    }

    [Fact]
    public void SoundPlayersPlayAmbienceAndTheGrowingTrees()
    {
        World.Load("Stage", "10");
        // The ambience loop follows the player because it is parented under Pinos.
        Assert.Same(World.Find("Pinos").transform, World.Sound("EnvironmentLoop").transform.parent);
        World.Run("set GrowTree GameObject.active true\n45");
        // TreeGrow does not play in the first 45 steps after GrowTree appears; it plays once by
        // step 55.
        Assert.Equal(0, World.Count("SFX/TreeGrow"));
        World.Run("10");
        Assert.Equal(1, World.Count("SFX/TreeGrow (cue 14)"));
        // The tree sound plays at the player's position and the goal tree sound at GoalCamera's
        // position.
        Assert.True(World.Position("Pinos") == World.Sound("TreeGrow").transform.position);
        Assert.True(World.Position("GoalCamera") == World.Sound("GoalTreeGrow").transform.position);
    }

    [Fact]
    public void ExplosionEffectPlaysThenGoes()
    {
        World.Load("Stage", "10\nset SniperEnemy SniperEnemy.hp 0\nset ShieldEnemy ShieldEnemy.hp 0\n2");
        var effect = World.Find("ExplosionEffect(Clone)");
        // Killing two enemies spawns the effect, which is already playing two steps later.
        Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);
        World.Run("175");
        // The effect is still present after 175 more steps and gone 10 steps after that.
        Assert.Equal(1, World.Objects("ExplosionEffect(Clone)"));
        World.Run("10");
        Assert.Equal(0, World.Objects("ExplosionEffect(Clone)"));
    }
}
