/*
 * Tests build a fresh example scene each time and check three things: the car's ground detection,
 * pausing with Escape, and MiniRenderer's calls into its element. They drive the scene through
 * ExampleScene's frame stepping and key presses.
 */
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameClassTests
{
    [Fact]
    public void AirbourneWithNoSolidGroundWithinTheDistanceBelow()
    {
        var s = ExampleScene.Build();
        Assert.False(s.car.Airbourne());

        // Raised 0.3 above the ground, the car counts as airborne when it only probes 0.2 down,
        // but not with the default distance.
        s.car.transform.position = new Vector3(0, 0.3f, 0);
        Assert.True(s.car.Airbourne(0.2f));
        Assert.False(s.car.Airbourne());

        // Resting on the wall's top: a trigger or a box on the car's layer is not ground.
        s.car.transform.position = new Vector3(0, 6.1f, -8);
        Assert.False(s.car.Airbourne());
        // A trigger collider is ignored, so the same wall top stops counting as ground.
        s.wall.isTrigger = true;
        Assert.True(s.car.Airbourne());
        s.wall.isTrigger = false;
        // Moving the wall onto the "Car" layer also makes it ignored.
        s.wall.gameObject.layer = LayerMask.NameToLayer("Car");
        Assert.True(s.car.Airbourne());
    }

    [Fact]
    public void EscapePausesReleasingTheCursorAndFreezingTheOrbit()
    {
        var s = ExampleScene.Build();
        // A single frame is enough to lock the cursor.
        ExampleScene.Run(ExampleScene.FrameTime);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        ExampleScene.Press(KeyCode.Escape);
        Assert.True(PauseSystem.paused);
        // Mouse input given while paused must not turn the orbit, so the yaw stays at 0.
        Input.axes["Mouse X"] = 1f;
        ExampleScene.Run(0.5f);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(0f, s.orbit.pivot.localEulerAngles.y);

        ExampleScene.Press(KeyCode.Escape);
        Assert.False(PauseSystem.paused);
    }

    [Fact]
    public void MiniRendererInitsEachElementOnceThenUpdatesItEachFrame()
    {
        var s = ExampleScene.Build();
        ExampleScene.Run(3 * ExampleScene.FrameTime);
        // After three frames the element has had one init call and three frame updates.
        Assert.Equal(1, s.element.inits);
        Assert.Same(Object.FindFirstObjectByType<MiniRenderer>(), s.element.renderer);
        Assert.Equal(3, s.element.frames);
    }
}
