/*
 * Tests check the orbit camera and the camera presets. Mouse or stick input turns the orbit within
 * yaw and pitch limits, and speed pulls it back to centre. Number keys select a preset that the
 * rig follows and the camera looks at. The preset target leads ahead on the ground and returns in
 * the air. A wall pulls the camera in, down to a floor of 3.
 */
using UnityEngine;
using Xunit;

public class OrbitAndPresetTests
{
    /// <summary>
    /// Euler angles come back in the range 0 to 360, so 350 maps to -10. This lets turns in the
    /// negative direction be compared.
    /// </summary>
    static float Signed(float angle) => angle > 180f ? angle - 360f : angle;

    [Fact]
    public void MouseTurnsTheOrbitTheStickReplacesItAndSpeedDriftsItBack()
    {
        var s = ExampleScene.Build();
        Input.axes["Mouse X"] = 1f;
        Input.axes["Mouse Y"] = 1f;
        ExampleScene.Run(2f);
        float yaw = Signed(s.orbit.pivot.localEulerAngles.y);
        Assert.True(yaw > 40f);
        Assert.True(Signed(s.orbit.target.localEulerAngles.x) < -5f);

        // Mouse X is still 1 here, yet stick input to the left lowers the yaw by more than 10 in
        // half a second, so the stick replaces the mouse.
        s.Look(-1, 0);
        ExampleScene.Run(0.5f);
        Assert.True(Signed(s.orbit.pivot.localEulerAngles.y) < yaw - 10f);

        // At rest it holds; at speed it drifts back to centre.
        s.Look(0, 0);
        // With no input and no speed the yaw holds above 20. Driving at 10 units per second for 4
        // seconds brings it under a tenth of that.
        Input.axes.Clear();
        ExampleScene.Run(2f);
        yaw = Signed(s.orbit.pivot.localEulerAngles.y);
        Assert.True(yaw > 20f);
        s.Drive(new Vector3(0, 0, 10), 4f);
        Assert.True(Signed(s.orbit.pivot.localEulerAngles.y) < yaw * 0.1f);
    }

    /// <summary>
    /// Three seconds of input saturates both axes. The car uses limits of yaw 50 and pitch 25 down
    /// or 20 up. With GuyActive set, the limits narrow to yaw 10 and pitch 5.
    /// </summary>
    [Theory]
    [InlineData(false, -1f, 50f, 25f)]
    [InlineData(false, 1f, 50f, -20f)]
    [InlineData(true, -1f, 10f, 5f)]
    public void OrbitStaysWithinItsLimits(bool guyActive, float mouseY, float yaw, float pitch)
    {
        var s = ExampleScene.Build();
        s.car.GuyActive = guyActive;
        Input.axes["Mouse X"] = 1f;
        Input.axes["Mouse Y"] = mouseY;
        ExampleScene.Run(3f);

        Assert.Equal(yaw, Signed(s.orbit.pivot.localEulerAngles.y), 0.15f);
        Assert.Equal(pitch, Signed(s.orbit.target.localEulerAngles.x), 0.15f);
    }

    [Fact]
    public void KeysPickThePresetThatTheRigFollowsAndTheCameraLooksAt()
    {
        var s = ExampleScene.Build();
        // Keys Alpha1 to Alpha3 select presets 0 to 2.
        ExampleScene.Press(KeyCode.Alpha2);
        Assert.Equal(1, s.presets.settingsIndex);
        ExampleScene.Press(KeyCode.Alpha3);
        Assert.Equal(2, s.presets.settingsIndex);
        ExampleScene.Press(KeyCode.Alpha1);
        Assert.Equal(0, s.presets.settingsIndex);

        s.Drive(new Vector3(0, 0, 10), 3f);
        Transform target = s.presets.cameraSettings[0].target, cam = s.presets.GetComponentInChildren<Camera>().transform;
        Assert.True(Vector3.Distance(s.presets.transform.position, target.position) < 1f);
        Assert.True(Vector3.Angle(cam.forward, target.position - cam.position) < 3f);
        // After driving, the camera sits the length of (0, 2, -6) plus 3 from the rig, about 9.32.
        Assert.Equal(new Vector3(0, 2, -6).magnitude + 3f, cam.localPosition.magnitude, 0.01f);
    }

    [Fact]
    public void TargetLeadsAheadWithSpeedOnTheGroundAndReturnsInTheAir()
    {
        var s = ExampleScene.Build();
        Transform target = s.presets.cameraSettings[0].target;
        // At 24 units per second the target leads 2 units forward. Lifting the car 5 units makes
        // it airborne, and within a second the target is back at its origin.
        s.Drive(new Vector3(0, 0, 24), 3f);
        Assert.Equal(2f, target.localPosition.z, 0.02f);

        s.car.transform.position += Vector3.up * 5f;
        ExampleScene.Run(1f);
        Assert.True(target.localPosition.magnitude < 0.01f);
    }

    [Fact]
    public void EachPresetsTargetLeadsAheadOfItsOwnStart()
    {
        var s = ExampleScene.Build();
        Transform target = s.presets.cameraSettings[1].target;
        // The lead is added to this target's own start, so (1, 1.5, 0) becomes (1, 1.5, 2).
        target.localPosition = new Vector3(1, 1.5f, 0);
        ExampleScene.Press(KeyCode.Alpha2);
        s.Drive(new Vector3(0, 0, 24), 3f);
        Assert.True(Vector3.Distance(new Vector3(1, 1.5f, 2), target.localPosition) < 0.02f);
    }

    [Fact]
    public void WallPullsThePresetCameraInNoCloserThan3()
    {
        var s = ExampleScene.Build();
        // With the car placed close to the wall, the camera distance settles at the minimum of 3
        // rather than going closer.
        s.car.transform.position = new Vector3(0, 0, -6);
        ExampleScene.Run(3f);
        Assert.Equal(3f, s.presets.GetComponentInChildren<Camera>().transform.localPosition.magnitude, 0.01f);
    }
}
