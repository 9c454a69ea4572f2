/*
 * Checks the player controller, the moving platform and the animation controller only through what
 * they leave on the scene: the body's position and velocity, the capsule's height, the camera's
 * local rotation, the platform's position and the controller's public flags. Inputs go in through
 * the scene's actions: SetValue holds a stick value across later steps until changed, while Press
 * and Release fire their event at once. Time advances only through Engine.Step at 0.02 s a step,
 * so step counts below convert directly to seconds. Place and WallRun put the player at a known
 * spot with no speed before a check.
 */
using System;
using UnityEngine;
using Xunit;

// Each test builds the example's scene and lets the player settle. The scene is static, so the
// tests stay in this one class, which runs them one at a time.
public class JobTests
{
    private readonly MovmentController player;
    private readonly MovingPlatform platform;
    private readonly Rigidbody body;

    public JobTests()
    {
        // Reset because lockState is static and the look test asserts it becomes Locked; without
        // this an earlier test would already have locked it.
        Cursor.lockState = CursorLockMode.None;
        (player, platform) = Example.Build();
        body = player.GetComponent<Rigidbody>();
        // 25 steps is half a second: Start runs on every script and the player rests on the
        // ground, so the first assertions find it grounded.
        Run(25);
    }

    private static void Run(int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            Engine.Step();
        }
    }

    private void Place(float x, float y, float z)
    {
        player.transform.position = new Vector3(x, y, z);
        // Cleared so speed from earlier steps does not carry into the new spot.
        body.velocity = Vector3.zero;
    }

    // Runs until the platform has arrived at a stop and is bound for the next.
    private void RunUntilBound(int stop)
    {
        // The cap of 500 steps, ten seconds, ends the loop if the index never matches.
        for (int i = 0; i < 500 && platform.currentStopIndex != stop; i++)
        {
            Engine.Step();
        }
    }

    // Against the right wall, which has no Wall component, in the air.
    private void WallRun()
    {
        // x = 0.98 puts the capsule's surface 0.02 from the right wall's inner face at x = 1.5,
        // and y = 2 keeps its feet 1 above the ground.
        Place(0.98f, 2, 5);
        Run(10);
    }

    [Fact]
    public void LookTurnsTheBodyAndTheCameraAndMovementFollows()
    {
        // With viewSens 1, (3, 2) held for 10 steps should give 30 degrees of yaw and 20 of pitch,
        // 3 and 2 a step.
        player.look.action.SetValue(new Vector2(3, 2));
        Run(10);
        player.look.action.SetValue(new Vector2(0, 0));
        player.movement.action.SetValue(new Vector2(0, 1));
        Run(10);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(30, player.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(20, Camera.main.transform.localRotation.eulerAngles.x, 1);
        // The heading atan2(x, z), from +z toward +x, must match the 30-degree yaw, so forward
        // input follows the body's facing.
        Assert.Equal(30, MathF.Atan2(body.velocity.x, body.velocity.z) * 180 / MathF.PI, 1);
        // 10 more steps at 10 would take pitch from 20 to 120, so the expected 90 is a clamp.
        player.look.action.SetValue(new Vector2(0, 10));
        Run(10);
        Assert.Equal(90, Camera.main.transform.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void WalkSprintsForwardWalksSidewaysAndStops()
    {
        Assert.True(player.grounded);
        player.movement.action.SetValue(new Vector2(1, 1));
        Run(12);
        // Diagonal input should sprint forward, between 5 and 7.6, while the sideways part stays
        // between 3.2 and walkSpeed 4.
        Assert.InRange(body.velocity.z, player.walkSpeed + 1, player.sprintSpeed * 0.95f);
        Assert.InRange(body.velocity.x, player.walkSpeed * 0.8f, player.walkSpeed);
        player.movement.action.SetValue(new Vector2(0, 0));
        Run(50);
        Assert.InRange(body.velocity.magnitude, 0, 0.01f);
    }

    [Fact]
    public void JumpThenAirJumpsThenNothingUntilLanding()
    {
        float standing = body.position.y;
        player.jump.action.Press();
        Run(5);
        Assert.False(player.grounded);
        Run(25);
        Assert.True(body.position.y > standing + 1);
        player.jump.action.Press();
        Run(1);
        // jumpPower is 6, so the air jump must give over 5.4 upward.
        Assert.True(body.velocity.y > player.jumpPower * 0.9f);
        Run(15);
        float falling = body.velocity.y;
        // The single air jump is spent, so this press must leave the body falling faster than
        // before.
        player.jump.action.Press();
        Run(1);
        Assert.True(body.velocity.y < falling);
        // Two seconds to land; landing must give back the ground jump.
        Run(100);
        Assert.True(player.grounded);
        player.jump.action.Press();
        Run(1);
        Assert.True(body.velocity.y > player.jumpPower * 0.9f);
    }

    [Fact]
    public void WallRunsOnTheRightWallButNotOnTheLeft()
    {
        WallRun();
        Assert.True(player.wallrunning);
        // Gravity alone for 10 steps would reach about -1.96, so staying within 1 of zero shows
        // the wall holding the player; the left wall leaves it below -1.5.
        Assert.InRange(body.velocity.y, -1, 1);
        Assert.InRange(Camera.main.transform.localRotation.eulerAngles.z, 5, 10);
        Place(-0.98f, 2, 5);
        Run(10);
        Assert.False(player.wallrunning);
        Assert.True(body.velocity.y < -1.5f);
    }

    [Fact]
    public void WallJumpPushesAwayFromTheWall()
    {
        WallRun();
        player.jump.action.Press();
        Run(1);
        // Away from the right wall is toward -x, here over 2 m/s.
        Assert.True(body.velocity.x < -2);
    }

    [Fact]
    public void SlideLowersTheCapsuleAndStandRaisesIt()
    {
        CapsuleCollider capsule = player.GetComponent<CapsuleCollider>();
        Assert.Equal(player.playerHeight, capsule.height);
        player.movement.action.SetValue(new Vector2(0, 1));
        // Speed is built first, since the slide must keep the body above walkSpeed.
        Run(50);
        player.slide.action.Press();
        Run(25);
        Assert.True(player.isSlidding);
        Assert.Equal(player.slideHeight, capsule.height);
        Assert.True(body.velocity.z > player.walkSpeed);
        player.slide.action.Release();
        Run(25);
        Assert.False(player.isSlidding);
        Assert.Equal(player.playerHeight, capsule.height);
    }

    [Fact]
    public void PlatformGoesStopToStopWaitsAndLoops()
    {
        // first is at z -3, where the platform starts; last is at z -9.
        Vector3 first = platform.stops[0].transform.position, last = platform.stops[1].transform.position;
        RunUntilBound(0);
        Assert.True(platform.transform.position == last);
        // 45 steps is 0.9 s, inside the stop's stopTime of 1, so it must still wait; 10 more, at
        // 1.1 s, must see it leave.
        Run(45);
        Assert.True(platform.transform.position == last);
        Run(10);
        Assert.False(platform.transform.position == last);
        RunUntilBound(1);
        Assert.True(platform.transform.position == first);
    }

    [Fact]
    public void PlayerStandingOnThePlatformRidesWithIt()
    {
        // The platform's top is at 0.2 + 0.2 = 0.4, so 1.41 puts the capsule's feet 0.01 above it.
        Place(0, 1.41f, -3);
        Run(150);
        // Three seconds should carry the platform past z -6, with the player still within 0.8 of
        // its centre, inside its half-width of 1.
        Assert.True(platform.transform.position.z < -6);
        Assert.InRange(body.position.z - platform.transform.position.z, -0.8f, 0.8f);
        Assert.True(player.grounded);
    }

    [Fact]
    public void AnimationControllerFindsTheMovmentController()
    {
        Assert.Same(player, player.GetComponent<AnimationController>().movmentController);
    }

    [Fact]
    public void JumpWithinJumpPittyAfterLeavingAWallIsAWallJump()
    {
        WallRun();
        // One step after leaving the wall, a jump must still push away from it.
        Place(0, 2, 5);
        Run(1);
        player.jump.action.Press();
        Run(1);
        Assert.True(body.velocity.x < -2);
        WallRun();
        Place(0, 2, 5);
        // jumpPitty 0.3 over 0.02 gives about 15 steps after truncation, plus 2, past the window,
        // so the jump must be a plain one: no sideways push, full upward power.
        Run((int)(player.jumpPitty / Time.deltaTime) + 2);
        player.jump.action.Press();
        Run(1);
        Assert.InRange(body.velocity.x, -0.1f, 0.1f);
        Assert.True(body.velocity.y > player.jumpPower * 0.9f);
    }

    [Fact]
    public void JumpCooldownBlocksASecondJumpAtOnce()
    {
        // Two air jumps are allowed so that only the cooldown can block the second press.
        player.airJumps = 2;
        Run(1);
        player.jump.action.Press();
        player.jump.action.Press();
        Run(1);
        // Two stacked jumps would reach about 12; 9 or less means the second press was held back.
        Assert.InRange(body.velocity.y, 0, player.jumpPower * 1.5f);
    }

    [Fact]
    public void SurfaceSteeperThanFlatThresholdIsNotGround()
    {
        GameObject ramp = new GameObject("Ramp");
        ramp.AddComponent<BoxCollider>();
        // Tilted 60 degrees about x, its up vector has a y of 0.5: not ground at flatThreshold
        // 0.7, ground once it is 0.4.
        ramp.transform.rotation = Quaternion.Euler(-60, 0, 0);
        ramp.transform.position = new Vector3(10, 3, 10);
        Vector3 above = ramp.transform.position + ramp.transform.up * 1.1f;
        Place(above.x, above.y, above.z);
        Run(1);
        Assert.False(player.grounded);
        player.flatThreshold = 0.4f;
        // Placed again so the second check starts from the same spot and speed as the first.
        Place(above.x, above.y, above.z);
        Run(1);
        Assert.True(player.grounded);
    }
}
