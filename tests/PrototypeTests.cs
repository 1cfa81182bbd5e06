/*
 * Drives the Prototype scene, where a single Pinos component holds the player's walking, jumps,
 * ledge climb, grapple, swing, power-up, strikes, life and respawn. Each of these is checked
 * through that component's fields, the HUD and logged cues. Steps within a test run in order on
 * the same scene state.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The prototype player Pinos, all in one class.
public class PrototypeTests
{
    private static Pinos Pinos()
    {
        // Looks the component up through World.Get on each call, rather than caching it.
        return World.Get<Pinos>("Pinos");
    }

    [Fact]
    public void PinosWalksJumpsLandsAndClimbsTheLedge()
    {
        // Forty steps forward pass z 3 with at least two footsteps. Three jumps give two jump cues
        // and end grounded. A grapple reaches the ledge top at y of about 2.5.
        World.Load("Prototype", "40 Vertical=1");
        Assert.True(World.Position("Pinos").z > 3f);
        Assert.True(World.Count("SFX/Footstep (cue 4)") >= 2);
        World.Run("1 Space\n10\n1 Space\n10\n1 Space\n100");
        Assert.Equal(2, World.Count("SFX/Jump (cue 5)"));
        Assert.True(Pinos().isGrounded);
        World.Run("3 Mouse0\n40");
        Assert.True(World.Get<Animator>("Pinos").GetBool("ForwardRoling") || World.Position("Pinos").y > 1f);
        World.Run("100");
        Assert.Equal(2.5f, World.Position("Pinos").y, 1);
    }

    [Fact]
    public void PinosGrappleZoomsOutAndBackIn()
    {
        // West of the wall, looking north at nothing; the mouse turns the view east onto the wall.
        World.Load("Prototype", "place Pinos -30 0 40\n40");
        Assert.NotEqual(Color.red, World.Get<Text>("Reticle").color);
        World.Run("15 MouseX=4.8\n20");
        Assert.Equal(Color.red, World.Get<Text>("Reticle").color);
        // During the grapple the player moves east past x -25, the model hides and the field of
        // view widens past 75, returning to 60 within 60 steps. When the grapple ends, the model
        // shows again and the rope is gone.
        World.Run("3 Mouse0\n20");
        var freeLook = World.Get<CinemachineFreeLook>("FreeLookCamera");
        Assert.True(Pinos().isDuringGrapple);
        Assert.True(World.Position("Pinos").x > -25f);
        Assert.False(World.Find("Pinos/Model").activeSelf);
        Assert.True(freeLook.m_Lens.FieldOfView > 75f);
        World.Run("60");
        Assert.Equal(60f, freeLook.m_Lens.FieldOfView);
        World.Run("100");
        Assert.False(Pinos().isDuringGrapple);
        Assert.True(World.Find("Pinos/Model").activeSelf);
        Assert.Equal(0, World.Objects("IvyRope(Clone)"));
    }

    [Fact]
    public void PinosSwingsOnTheAnchorAndJumpsOff()
    {
        // Mouse1 in the air attaches the swing: gravity is off, eight rope segments appear, and
        // the distance to (-30, 20.5, 19) stays between 17 and 21. Space releases it with gravity
        // back on, an upward speed above 10 and no rope left.
        World.Load("Prototype", "place Pinos -30 20 0\n5\n3 Mouse1\n60");
        Assert.False(World.Get<Rigidbody>("Pinos").useGravity);
        Assert.Equal(8, World.Objects("IvyRope(Clone)"));
        Assert.InRange(Vector3.Distance(World.Position("Pinos"), new Vector3(-30f, 20.5f, 19f)), 17f, 21f);
        Assert.True(World.Position("Pinos").z > 3f);
        World.Run("1 Space\n2");
        Assert.True(World.Get<Rigidbody>("Pinos").useGravity);
        Assert.True(World.Get<Rigidbody>("Pinos").velocity.y > 10f);
        Assert.Equal(0, World.Objects("IvyRope(Clone)"));
    }

    [Fact]
    public void PinosPowersUpStrikesTakesDamageAndRespawns()
    {
        // LeftShift sets attack to 2 and shows the effect.
        World.Load("Prototype", "5\n1 LeftShift\n2");
        Assert.Equal(2, Pinos().attackPower);
        Assert.True(World.Find("Pinos/PowerUpEffect").activeSelf);
        // After power-down, two strike hits count a multi-strike of 2 and lift nowSunPower above
        // 105. The count resets to 0 within 130 steps.
        World.Run("1 LeftShift\n2\nplace Pinos 20 0 0\n5\n100 Mouse0 Vertical=-1");
        Assert.Equal(2, World.Count("SFX/AttackHit (cue 12)"));
        Assert.Equal(2, Pinos().multiStrikeCount);
        Assert.True(World.Field<float>(Pinos(), "nowSunPower") > 105f);
        World.Run("130");
        Assert.Equal(0, Pinos().multiStrikeCount);
        // A touch takes life to 9 and the gauge to 0.9. Death turns the fade fully opaque, then
        // life and gauge return to full, and a fall below the stage makes a second "] 3" entry.
        World.Run("place Pinos 20 0 5\n5\n60 Vertical=1");
        Assert.Equal(9f, Pinos().life);
        Assert.Equal(0.9f, World.Get<Image>("HPGage/GreenGage").fillAmount, 3);
        World.Run("2 D I\n60");
        Assert.Equal(1f, World.Get<Image>("FadePanel").color.a);
        World.Run("60");
        Assert.Equal(10f, Pinos().life);
        Assert.Equal(1f, World.Get<Image>("HPGage/GreenGage").fillAmount);
        World.Run("place Pinos 0 -20 -70\n80");
        Assert.Equal(2, World.Count("] 3"));
    }
}
