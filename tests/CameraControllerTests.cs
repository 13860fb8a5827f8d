/*
 * Checks the chase camera rig from ExampleScene against fixed numbers. Each test rebuilds the
 * scene, which clears whatever an earlier test left in the static scene. It then drives or moves
 * the car by hand, runs host frames, and asserts on the rig's position and facing, the camera's
 * offset, pitch and field of view, and the far clip plane.
 */
using UnityEngine;
using Xunit;

public class CameraControllerTests
{
    [Fact]
    public void ChaseFollowsTurnsToVelocityAndWidensWithSpeed()
    {
        var s = ExampleScene.Build();
        // 3 seconds at 10 along +x is 150 frames and leaves the car at x 30, long enough for the
        // rig to settle.
        s.Drive(new Vector3(10, 0, 0), 3f);
        Transform rig = s.chase.transform;

        Assert.True(Vector3.Distance(rig.position, s.chase.target.position) < 0.01f);
        Assert.True(Vector3.Angle(rig.forward, Vector3.right) < 1f);
        Assert.Equal(70f, s.chase.cam.fieldOfView, 0.1f);
        // At this speed the camera is expected half a unit past its resting distance: about 5.39 +
        // 0.5 = 5.89.
        Assert.Equal(s.chase.camDistance + 0.5f, s.chase.cam.transform.localPosition.magnitude, 0.01f);
        Assert.True(Vector3.Distance(s.car.transform.position + Vector3.up * 2f, s.chase.carTarget.position) < 0.01f);
        Assert.Equal(250f, s.chase.cam.farClipPlane, 1f);
    }

    [Fact]
    public void ReversingStaysBehindOnlyOnTheGroundAndCrawlingKeepsTheFacing()
    {
        var s = ExampleScene.Build();
        Transform rig = s.chase.transform;
        s.Drive(new Vector3(0, 0, -10), 1f);
        Assert.True(rig.forward.z > 0.99f);

        // Five units up, the car is clear of the ground. The test expects reversing there to turn
        // the rig around, and the slow sideways crawl afterward to leave it turned.
        s.car.transform.position += Vector3.up * 5f;
        s.Drive(new Vector3(0, 0, -10), 3f);
        Assert.True(rig.forward.z < -0.99f);

        s.Drive(new Vector3(0.3f, 0, 0), 1f);
        Assert.True(rig.forward.z < -0.99f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void VerticalLagIsCappedOutsideFixedView(bool fixedView)
    {
        var s = ExampleScene.Build();
        s.chase.fixedPerspective = fixedView;
        ExampleScene.Run(3f);
        float before = s.chase.transform.position.y - s.chase.target.position.y;

        s.car.transform.position += Vector3.up * 5f;
        ExampleScene.Run(ExampleScene.FrameTime);
        // lag is how far short of its settled height above the target the rig is, one frame after
        // a 5 unit jump; a lag of 5 means the rig did not move at all. Fixed view must trail by
        // more than 4; otherwise the lag is at most upwardVerticleLimit.
        float lag = s.chase.target.position.y + before - s.chase.transform.position.y;
        Assert.True(fixedView ? lag > 4f : lag <= s.chase.upwardVerticleLimit + 0.01f);
    }

    [Fact]
    public void FixedViewHoldsItsFacingPitchAndHeight()
    {
        var s = ExampleScene.Build();
        Transform rig = s.chase.transform, cam = s.chase.cam.transform;
        s.chase.fixedPerspective = true;
        // Fixed view overrides first person, stick included.
        s.chase.firstPerson = true;
        // The stick is also pushed hard right, and the checks below expect no trace of it.
        s.Look(1, 0);
        s.Drive(new Vector3(0, 0, 5), 4f);

        // (0.25, 0, -1) points back and about 14 degrees to the right, the angle whose tangent is
        // 0.25.
        Assert.True(Vector3.Angle(rig.forward, -Vector3.forward + Vector3.right * 0.25f) < 0.5f);
        Assert.Equal(35f, cam.localEulerAngles.x, 0.1f);
        Assert.Equal(0f, cam.localEulerAngles.y, 0.1f);
        Assert.Equal(55f, s.chase.cam.fieldOfView, 0.1f);
        Assert.Equal(s.chase.fixedCameraOffset, rig.position.y - s.chase.target.position.y, 0.05f);

        // One-point perspective drops that side offset, leaving the rig facing straight back.
        s.chase.onePointPerspective = true;
        ExampleScene.Run(3f);
        Assert.True(Vector3.Angle(rig.forward, -Vector3.forward) < 0.5f);
    }

    [Fact]
    public void FirstPersonSitsAtThePivotAndTheStickTurnsUpTo45Degrees()
    {
        var s = ExampleScene.Build();
        Transform rig = s.chase.transform, pivot = s.chase.firstPersonPivot;
        s.chase.firstPerson = true;
        s.Look(1, 0);
        ExampleScene.Run(3f);

        Assert.True(Vector3.Distance(rig.position, pivot.position) < 0.01f);
        Assert.True(s.chase.cam.transform.localPosition.magnitude < 0.01f);
        Assert.Equal(90f, s.chase.cam.fieldOfView, 0.1f);
        // Euler angles come back in [0, 360), so the 45 degree stick limit is checked as a narrow
        // range around 45.
        Assert.InRange(s.chase.cam.transform.localEulerAngles.y, 44.9f, 45.01f);

        // The car snaps 90 degrees, then one frame runs; the rig is expected to lag, 29 to 30
        // degrees off the pivot's facing.
        s.car.transform.localEulerAngles = new Vector3(0, 90, 0);
        ExampleScene.Run(ExampleScene.FrameTime);
        Assert.InRange(Vector3.Angle(rig.forward, pivot.forward), 29f, 30.01f);
    }

    [Theory]
    [InlineData("Default", false, true)]
    [InlineData("Car", false, false)]
    [InlineData("Default", true, false)]
    public void WallPullsTheCameraInUnlessOnTheCarLayerOrATrigger(string layer, bool trigger, bool pulled)
    {
        var s = ExampleScene.Build();
        s.wall.gameObject.layer = LayerMask.NameToLayer(layer);
        s.wall.isTrigger = trigger;
        // With the car at z -3, the camera's resting spot, 2 up and 5 back from the rig, is about
        // (0, 3.5, -8). That lies inside the wall's z -8.25 to -7.75 and y 0 to 6.
        s.car.transform.position = new Vector3(0, 0, -3);
        ExampleScene.Run(3f);

        // Each row expects all three together (the camera pulled in by more than half a unit, a
        // lower fixed offset and a wider view) or none of them.
        Assert.Equal(pulled, s.chase.cam.transform.localPosition.magnitude < s.chase.camDistance - 0.5f);
        Assert.Equal(pulled, s.chase.fixedCameraOffset < 2.4f);
        Assert.Equal(pulled, s.chase.cam.fieldOfView > 61f);
    }

    [Fact]
    public void ClampRotationAndResetFacing()
    {
        var s = ExampleScene.Build();
        Transform rig = s.chase.transform;
        // One frame first, so every Start has run before the rig is set by hand.
        ExampleScene.Run(ExampleScene.FrameTime);

        rig.localEulerAngles = new Vector3(30, 100, 340);
        s.chase.ClampRotation();
        // Expected: pitch 30 cut to 10, yaw 100 to 45, and roll 340 (that is -20) to 350 (that is
        // -10).
        Assert.True(Vector3.Distance(new Vector3(10, 45, 350), rig.localEulerAngles) < 0.01f);

        s.car.transform.localEulerAngles = new Vector3(0, 90, 0);
        s.chase.ResetFacing();
        // After one more frame, the rig must face along the car's new forward.
        ExampleScene.Run(ExampleScene.FrameTime);
        Assert.True(Vector3.Angle(rig.forward, s.car.transform.forward) < 0.01f);
    }
}
