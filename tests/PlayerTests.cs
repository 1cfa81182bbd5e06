/*
 * Drives the Stage scene to check the player Pinos through its PStatus and PState components. This
 * covers walking, jumps, grapples and ledge vaults, the power-up, combo buffs, damage with its
 * cooldown and grapple immunity, the HUD gauges and leaves, death and fall respawns, and the
 * music's AISAC values. Most tests script input and placements, then read fields, UI colors and
 * logged cues. A few call PStatus.Damage or BGMManager.ChangeAisac directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player in Stage.
public class PlayerTests
{
    [Fact]
    public void WalkMovesAlongTheCameraRelativeInputWithFootsteps()
    {
        // Vertical input moves the player along +z past 2.5. Horizontal input turns it to a yaw of
        // 90 and moves it along +x, with the walking float above 0 and at least three footstep
        // cues.
        World.Load("Stage", "30 Vertical=1");
        Assert.True(World.Position("Pinos").z > 2.5f);
        World.Run("30 Horizontal=1");
        Assert.Equal(90f, World.Find("Pinos").transform.eulerAngles.y, 1);
        Assert.True(World.Position("Pinos").x > 2.5f);
        Assert.True(World.Get<Animator>("Pinos").GetFloat("walking") > 0f);
        Assert.True(World.Count("SFX/Footstep (cue 4)") >= 3);
    }

    [Fact]
    public void JumpUpToTheMaximumThenLandingResetsTheCount()
    {
        // Three Space presses ten steps apart give only two jumps and two jump cues. After
        // landing, _jumpTimes returns to 0, isGrounded is true and two landing cues are logged.
        World.Load("Stage", "10\n1 Space\n10\n1 Space\n10\n1 Space");
        var status = World.Get<PStatus>("Pinos");
        Assert.Equal(2, status._jumpTimes);
        Assert.Equal(2, World.Count("SFX/Jump (cue 5)"));
        World.Run("150");
        Assert.Equal(0, status._jumpTimes);
        Assert.True(World.Get<PState>("Pinos").isGrounded);
        Assert.Equal(2, World.Count("SFX/Landing (cue 6)"));
    }

    [Fact]
    public void GrappleAimsPullsAndVaultsTheLedge()
    {
        World.Load("Stage", "10");
        // At load the reticle is red, with a target in view. Mouse0 starts a grapple with eight
        // rope segments and the fly loop cue, whose source carries a WindNoise AISAC.
        Assert.Equal(Color.red, World.Get<Text>("Reticle").color);
        World.Run("3 Mouse0\n10 Vertical=1");
        Assert.True(World.Get<PState>("Pinos").isDuringGrapple);
        Assert.Equal(8, World.Objects("IvyRope(Clone)"));
        Assert.Equal(1, World.Count("SFX/GrappleFlyLoop (cue 8)"));
        Assert.True(World.Sound("GrappleFlyLoop").aisac.ContainsKey("WindNoise"));
        // After 60 more steps of forward input, the grapple has ended, the rope is gone and the
        // player stands above y 2.4.
        World.Run("60 Vertical=1");
        Assert.False(World.Get<PState>("Pinos").isDuringGrapple);
        Assert.Equal(0, World.Objects("IvyRope(Clone)"));
        Assert.True(World.Position("Pinos").y > 2.4f);
    }

    [Fact]
    public void PowerUpEnhancesValuesEffectVignetteAndFieldOfView()
    {
        // LeftShift sets attack to 2, walk speed to 9 and grapple speed to 30. It also turns on
        // the effect and vignette, sets the field of view to 75, and sun power is below 95 after
        // 60 steps.
        World.Load("Stage", "10\n1 LeftShift\n60");
        var status = World.Get<PStatus>("Pinos");
        var vignette = World.Get<UnityEngine.Rendering.Volume>("PostProcess").profile.components[0];
        var freeLook = World.Get<Cinemachine.CinemachineFreeLook>("FreeLookCamera");
        Assert.Equal((2, 9f, 30f), (status._attackPower, status._walkSpeed, status._grapplingSpeed));
        Assert.True(World.Find("PowerUpEffect").activeSelf);
        Assert.True(vignette.active);
        Assert.Equal(75f, freeLook.m_Lens.FieldOfView);
        Assert.True(status._sunPower < 95f);
        // A second press restores 1, 6 and 20, turns off the effect and vignette and returns the
        // field of view to 60.
        World.Run("1 LeftShift\n60");
        Assert.Equal((1, 6f, 20f), (status._attackPower, status._walkSpeed, status._grapplingSpeed));
        Assert.False(World.Find("PowerUpEffect").activeSelf);
        Assert.False(vignette.active);
        Assert.Equal(60f, freeLook.m_Lens.FieldOfView);
        // A power-up started with sun power at 0.1 ends within 5 steps, and attack returns to 1.
        World.Run("1 LeftShift\nset Pinos PStatus._sunPower 0.1\n5");
        Assert.False(World.Get<PState>("Pinos").isDuringPowerUp);
        Assert.Equal(1, status._attackPower);
    }

    [Fact]
    public void GrappleIntoAnEnemyDamagesItAndCountsTheCombo()
    {
        // A grapple into the dummy from z 15 gives one hit cue, combo 1 and dummy hp 1. It also
        // shows the combo text, sets BackRoling and pushes the dummy past z 30.5.
        World.Load("Stage", "place Pinos 60 0 15\n10\n3 Mouse0\n45");
        Assert.Equal(1, World.Count("SFX/AttackHit (cue 12)"));
        Assert.Equal(1, World.Get<PStatus>("Pinos").comboCount);
        Assert.Equal(1, World.Field<int>(World.Get<DummyEnemy>("DummyEnemy"), "hp"));
        Assert.True(World.Find("ComboText").activeSelf);
        Assert.True(World.Get<Animator>("Pinos").GetBool("BackRoling"));
        Assert.True(World.Position("DummyEnemy").z > 30.5f);
    }

    [Fact]
    public void ComboBuffsAddSunPowerUpToTheMaximumAndRaiseAttack()
    {
        // Combo 2 with sun power at 95 tops it up to exactly 100 with one PowerComplete cue. Combo
        // 3 raises attack to 2 without a second cue, and combo 0 drops attack to 1 and hides the
        // combo text.
        World.Load("Stage", "10\nset Pinos PStatus._sunPower 95\nset Pinos PStatus.comboCount 2\n1");
        var status = World.Get<PStatus>("Pinos");
        Assert.Equal(100f, status._sunPower);
        Assert.Equal(1, World.Count("SFX/PowerComplete"));
        Assert.Equal(1, status._attackPower);
        World.Run("set Pinos PStatus.comboCount 3\n1");
        Assert.Equal(2, status._attackPower);
        Assert.Equal(1, World.Count("SFX/PowerComplete"));
        World.Run("set Pinos PStatus.comboCount 0\n1");
        Assert.Equal(1, status._attackPower);
        Assert.False(World.Find("ComboText").activeSelf);
    }

    [Fact]
    public void EnemyTouchHurtsThePlayerAndTheHud()
    {
        // Touching the enemy costs one life point and plays the damaged cue. It logs one impulse
        // and knocks the player upward faster than 2. The green gauge falls to 0.9 at once, while
        // the red gauge stays above it.
        World.Load("Stage", "70\nplace Pinos 61.4 0 -30\n5");
        Assert.Equal(9f, World.Get<PStatus>("Pinos")._life);
        Assert.Equal(1, World.Count("SFX/Damaged (cue 15)"));
        Assert.Equal(1, World.Count("impulse Pinos"));
        Assert.Equal(0.9f, World.Get<Image>("GreenGage").fillAmount, 3);
        Assert.True(World.Get<Image>("RedGage").fillAmount > 0.9f);
        Assert.True(World.Get<Image>("DamagePanel").color.a > 0.4f);
        Assert.True(World.Get<Rigidbody>("Pinos").velocity.y > 2f);
        // Within 60 steps the red gauge catches up to 0.9, leaf 9 turns gray while leaf 8 stays
        // green, and the damage panel fades to alpha 0.
        World.Run("60");
        Assert.Equal(0.9f, World.Get<Image>("RedGage").fillAmount, 3);
        Assert.Equal(Color.gray, World.Get<Image>("Leaf9").color);
        Assert.Equal(Color.green, World.Get<Image>("Leaf8").color);
        Assert.Equal(0f, World.Get<Image>("DamagePanel").color.a);
    }

    [Fact]
    public void DeathRespawnsAtTheLastRespawnPointBehindTheFade()
    {
        // Passing the point at (15, 0, 0) disables its collider.
        World.Load("Stage", "10\nplace Pinos 15 0 0\n70");
        Assert.False(World.Get<BoxCollider>("RespornPoint").enabled);
        // On death the respawn cue plays and the fade panel is fully opaque while the player is
        // still at z 5. Ten steps later the player is at (15, 0) with full life and gauge, and the
        // panel hides after 60 more steps.
        World.Run("place Pinos 0 0 5\n10\n2 E I\n62");
        Assert.Equal(1, World.Count("SFX/Respawn (cue 30)"));
        Assert.Equal(1f, World.Get<Image>("FadePanel").color.a);
        Assert.Equal(5f, World.Position("Pinos").z, 1);
        World.Run("10");
        Assert.Equal((15f, 0f), (World.Position("Pinos").x, World.Position("Pinos").z));
        Assert.Equal(10f, World.Get<PStatus>("Pinos")._life);
        Assert.Equal(1f, World.Get<Image>("GreenGage").fillAmount);
        World.Run("60");
        Assert.False(World.Find("FadePanel").activeSelf);
    }

    [Fact]
    public void StageMusicFollowsBattleFlightAndFadesOut()
    {
        World.Load("Stage", "10");
        var bgm = World.Get<CriWare.CriAtomSource>("BGMManager");
        Assert.Equal(1, World.Count("BGM/Stage2Music (cue 1)"));
        // Battle rises between 0.2 and 0.7 near the enemy, reaches 1, and returns to 0 away from
        // it.
        World.Run("place Pinos 45 0 0\n60");
        Assert.InRange(bgm.aisac["Battle"], 0.2f, 0.7f);
        World.Run("150");
        Assert.Equal(1f, bgm.aisac["Battle"]);
        World.Run("place Pinos 0 0 0\n210");
        Assert.Equal(0f, bgm.aisac["Battle"]);
        // Fly rises during the grapple and is back at 0 after 300 steps. BGMFadeOutStart takes the
        // volume to 0 and stops the stage music.
        World.Run("3 Mouse0\n30");
        Assert.True(bgm.aisac["Fly"] > 0f);
        World.Run("300");
        Assert.Equal(0f, bgm.aisac["Fly"]);
        World.Run("click BGMManager BGMManager.BGMFadeOutStart\n110");
        Assert.True(bgm.volume <= 0f);
        Assert.Equal(1, World.Count("sound Stop BGM/Stage2Music"));
    }

    [Fact]
    public void LeafPassagePlaysThePassSoundAndTheLoopWhileInside()
    {
        // Entering the passage plays the pass cue and starts the loop. Leaving plays the cue a
        // second time and stops the loop.
        World.Load("Stage", "10\nplace Pinos 15 0 10\n10");
        Assert.Equal(1, World.Count("SFX/PassLeaf (cue 18)"));
        Assert.True(World.Sound("PassLeafLoop").isPlaying);
        World.Run("place Pinos 15 0 20\n10");
        Assert.Equal(2, World.Count("SFX/PassLeaf (cue 18)"));
        Assert.False(World.Sound("PassLeafLoop").isPlaying);
    }

    [Fact]
    public void DamageIsIgnoredDuringTheCooldownAndWhileGrappling()
    {
        // The second Damage call falls in the cooldown, so life only goes from 10 to 8. After 70
        // more steps, damage is ignored while isDuringGrapple is set and applies once it is
        // cleared, taking life from 8 to 6.
        World.Load("Stage", "70");
        var status = World.Get<PStatus>("Pinos");
        status.Damage(2);
        status.Damage(2);
        Assert.Equal(8f, status._life);
        World.Run("70");
        World.Get<PState>("Pinos").isDuringGrapple = true;
        status.Damage(2);
        Assert.Equal(8f, status._life);
        World.Get<PState>("Pinos").isDuringGrapple = false;
        status.Damage(2);
        Assert.Equal(6f, status._life);
    }

    [Fact]
    public void LeavesTurnGrayDownToTheLifeAndGreenOnlyAtTen()
    {
        // Leaf i is green only when life is at least i + 1. At life 1, leaf 0 is green and leaf 1
        // gray; at 9.5, leaf 9 is gray; at 10, leaf 9 is green.
        World.Load("Stage", "10\nset Pinos PStatus._life 1\n1");
        Assert.Equal(Color.green, World.Get<Image>("Leaf0").color);
        Assert.Equal(Color.gray, World.Get<Image>("Leaf1").color);
        World.Run("set Pinos PStatus._life 0\n1");
        Assert.Equal(Color.gray, World.Get<Image>("Leaf0").color);
        World.Run("set Pinos PStatus._life 9.5\n1");
        Assert.Equal(Color.gray, World.Get<Image>("Leaf9").color);
        World.Run("set Pinos PStatus._life 10\n1");
        Assert.Equal(Color.green, World.Get<Image>("Leaf9").color);
        // Below 0, as a 2-damage hit at life 1 leaves it, every leaf is gray and nothing throws.
        World.Run("set Pinos PStatus._life -1\n1");
        Assert.Equal(Color.gray, World.Get<Image>("Leaf0").color);
        Assert.Equal(0, World.Count("Exception"));
    }

    [Fact]
    public void FallingUnderTheStageRespawnsThePlayerOnce()
    {
        // Falling from y -49 below the stage respawns the player within 40 steps. The 120 steps
        // after that add no second respawn cue and leave the player at x 0.
        World.Load("Stage", "10\nplace Pinos 150 -49 50\n40");
        Assert.Equal(1, World.Count("SFX/Respawn (cue 30)"));
        World.Run("120");
        Assert.Equal(1, World.Count("SFX/Respawn (cue 30)"));
        Assert.Equal(0f, World.Position("Pinos").x, 1);
    }

    [Fact]
    public void AisacChangesStepFromTheCurrentValueAndReplaceTheRunningChange()
    {
        // The first change from 0 to 1 reaches between 0.1 and 0.2 in 30 steps.
        World.Load("Stage", "40\nclick BGMManager BGMManager.ChangeAisac Fly 0 1\n30");
        var bgm = World.Get<CriWare.CriAtomSource>("BGMManager");
        float reached = bgm.aisac["Fly"];
        Assert.InRange(reached, 0.1f, 0.2f);
        // The change from 1 to 0 starts from the current value instead of jumping to 1, so Fly
        // drops below the reached value within 4 steps and ends at 0. The unknown key Wind throws
        // KeyNotFoundException.
        World.Run("click BGMManager BGMManager.ChangeAisac Fly 1 0\n4");
        Assert.True(bgm.aisac["Fly"] < reached);
        World.Run("60");
        Assert.Equal(0f, bgm.aisac["Fly"]);
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => World.Get<BGMManager>("BGMManager").ChangeAisac("Wind", 0f, 1f));
    }

    [Fact]
    public void DestroyedEnemiesCountAsOutOfBattleRange()
    {
        // A destroyed dummy reads as 1000 in PState.dist index 1, and no exception is logged.
        World.Load("Stage", "10\nset DummyEnemy DummyEnemy.hp 0\n5");
        Assert.Equal(1000f, World.Get<PState>("Pinos").dist[1]);
        Assert.Equal(0, World.Count("Exception"));
    }
}
