// The start: does the host's part. It builds the objects a scene would hold, runs frames through
// the engine stand-in with input as a player would give it, and prints what each camera does.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the scene's scripts and the wall. Build fills the fields, and Run, Drive, Look and Press
/// move the scene forward one host frame at a time; Main and the tests both rely on this.
/// </summary>
public class ExampleScene
{
    /// <summary>
    /// Seconds per host frame, so 50 frames make one simulated second. Every step of time here
    /// comes in this size.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Exposed so tests can move the wall onto another layer, or make it a trigger, before running
    /// frames.
    /// </summary>
    public BoxCollider wall;
    public sCarController car;
    public sCameraController chase;
    public sCameraRotate orbit;
    public sCarCamera presets;
    public CountingElement element;

    /// <summary>
    /// Objects are added in the order their scripts need them, because AddComponent sends Awake at
    /// once while Start waits for the first Host.RunFrame. Nothing here runs a frame, so every
    /// reference is wired before any Start.
    /// </summary>
    public static ExampleScene Build()
    {
        // The scene list and the input state are static. Without this, a second Build would keep
        // the first scene's colliders and behaviours running alongside the new ones.
        Host.ClearScene();
        var scene = new ExampleScene();

        // A 200 by 1 by 200 box centred half a unit down puts the ground's top face at y = 0,
        // where the car's origin sits. It stays on layer 0, the default.
        Child(null, new Vector3(0, -0.5f, 0)).gameObject.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        // The wall spans x -10 to 10, y 0 to 6 and z -8.25 to -7.75. That is eight units behind
        // the car's start, out of the chase camera's way until the car backs toward it.
        scene.wall = Child(null, new Vector3(0, 3, -8)).gameObject.AddComponent<BoxCollider>();
        scene.wall.size = new Vector3(20, 6, 0.5f);

        // The car's origin is at the base of its wheels, on the ground.
        var carObject = new GameObject { layer = LayerMask.NameToLayer("Car") };
        // The Rigidbody must exist before sCarController is added, because the controller's Awake
        // runs inside AddComponent and fetches the body then.
        carObject.AddComponent<Rigidbody>();
        carObject.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        scene.car = carObject.AddComponent<sCarController>();
        Transform car = carObject.transform;

        // The rig rides on the car 1.5 up. Its camera sits 2 up and 5 back from it, pitched 15
        // degrees down.
        Transform rig = Child(car, new Vector3(0, 1.5f, 0));
        Child(rig, new Vector3(0, 2, -5)).gameObject.AddComponent<Camera>().transform.localEulerAngles = new Vector3(15, 0, 0);
        scene.chase = rig.gameObject.AddComponent<sCameraController>();
        scene.chase.car = scene.car;
        // The target is a separate child of the car at the rig's starting height, so the rig can
        // move apart from it. carTarget starts unparented at the origin.
        scene.chase.target = Child(car, new Vector3(0, 1.5f, 0));
        scene.chase.carTarget = Child(null, Vector3.zero);
        scene.chase.firstPersonPivot = Child(car, new Vector3(0, 0.8f, 0.5f));
        // The camera's resting distance from the rig: the length of (0, 2, -5), the square root of
        // 29, about 5.39.
        scene.chase.camDistance = new Vector3(0, 2, -5).magnitude;

        // A chain of three transforms under the car: one 1.5 up, one at the same place beneath it,
        // and the camera 1 up and 4 back from those.
        Transform orbitCamera = Child(Child(Child(car, new Vector3(0, 1.5f, 0)), Vector3.zero), new Vector3(0, 1, -4));
        orbitCamera.gameObject.AddComponent<Camera>();
        scene.orbit = orbitCamera.gameObject.AddComponent<sCameraRotate>();

        // The preset rig is not parented to the car, and its camera sits 2 up and 6 back.
        Transform presetRig = Child(null, new Vector3(0, 1, 0));
        Child(presetRig, new Vector3(0, 2, -6)).gameObject.AddComponent<Camera>();
        scene.presets = presetRig.gameObject.AddComponent<sCarCamera>();
        // Each preset gets a target of its own, so moving one target leaves the others where they
        // were. Main reads the first one's local z.
        scene.presets.cameraSettings = new()
        {
            new sCarCamera.Settings { name = "chase", target = Child(car, new Vector3(0, 1.5f, 0)) },
            new sCarCamera.Settings { name = "level", target = Child(car, new Vector3(0, 1.5f, 0)), rotationDampening = 0f },
            new sCarCamera.Settings { name = "side", target = Child(car, new Vector3(0, 1.5f, 0)), velocityContribution = 0f, moveTarget = false },
        };

        // sInputManager's Awake fills the static players list at once, so Look works as soon as
        // Build returns.
        new GameObject().AddComponent<sInputManager>();
        new GameObject().AddComponent<PauseSystem>();
        var mini = new GameObject().AddComponent<MiniRenderer>();
        // The element must be under the MiniRenderer before the first frame. The renderer collects
        // its elements in Start, during that frame, and never looks again.
        scene.element = Child(mini.transform, Vector3.zero).gameObject.AddComponent<CountingElement>();
        return scene;
    }

    static Transform Child(Transform parent, Vector3 localPosition)
    {
        Transform t = new GameObject().transform;
        // Parent first, then position. The parent setter keeps the world pose, which for a new
        // object is the origin, so the localPosition written afterwards is always relative to the
        // parent, however the parent is placed or turned.
        t.parent = parent;
        t.localPosition = localPosition;
        return t;
    }

    public static void Run(float seconds)
    {
        // The frame count is seconds / FrameTime, rounded, which absorbs float error: 0.1 gives 5
        // frames and 4.3 gives 215. Math.Round rounds halves to even, so 0.01 gives 0.5, rounds to
        // 0, and runs no frame.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
        {
            Host.RunFrame(FrameTime);
        }
    }

    public void Drive(Vector3 velocity, float seconds)
    {
        // The host moves every Rigidbody by linearVelocity × dt each frame, and the velocity stays
        // set after Drive returns, so a later Run keeps the car going. For example, Drive((0, 0,
        // 10), 2) is 100 frames of 0.2 units, 20 units in all.
        car.rb.linearVelocity = velocity;
        Run(seconds);
    }

    // The Input System's look action, handed to both of its listeners.
    public void Look(float x, float y)
    {
        // The player gets the whole stick as a Vector2, while the chase controller gets only its
        // x, boxed as a float. ReadValue unboxes, so that second context gives a value only when
        // read as float.
        sInputManager.players[0].LookInput(new InputAction.CallbackContext(new Vector2(x, y)));
        chase.LookInput(new InputAction.CallbackContext(x));
    }

    public static void Press(KeyCode key)
    {
        // The host clears keysDown at the end of every frame, so GetKeyDown sees the press in
        // exactly the one frame run here.
        Input.keysDown.Add(key);
        Host.RunFrame(FrameTime);
    }

    /// <summary>
    /// Local yaw in degrees, in [0, 360), so a small turn to the left reads near 360.
    /// </summary>
    static float Yaw(Transform t) => t.localEulerAngles.y;

    static void Main()
    {
        var s = Build();
        // Transforms are references, so these names follow the same objects through the whole run.
        Transform rig = s.chase.transform, cam = s.chase.cam.transform, car = s.car.transform;
        // Five frames. The first sends Start to every behaviour, so the cameras and the
        // MiniRenderer set themselves up before the car moves.
        Run(0.1f);

        // The car goes from z 0 to z 20.
        s.Drive(new Vector3(0, 0, 10), 2f);
        Console.WriteLine($"chase: car {car.position} rig {rig.position} facing {rig.forward} fov {s.chase.cam.fieldOfView:F1} camera distance {cam.localPosition.magnitude:F2} carTarget {s.chase.carTarget.position} far clip {s.chase.cam.farClipPlane:F0}");
        // Back to z 15. The facing while reversing is kept so it can be printed after a sideways
        // crawl at 0.3, which moves the car 0.15 along x.
        s.Drive(new Vector3(0, 0, -10), 0.5f);
        Vector3 reversing = rig.forward;
        s.Drive(new Vector3(0.3f, 0, 0), 0.5f);
        Console.WriteLine($"chase: reversing facing {reversing}, crawling sideways at 0.3 facing {rig.forward}");

        s.chase.fixedPerspective = true;
        // Three seconds at 5 take the car to z 30.
        s.Drive(new Vector3(0, 0, 5), 3f);
        Console.WriteLine($"fixed: facing {rig.forward} camera pitch {cam.localEulerAngles.x:F1} fov {s.chase.cam.fieldOfView:F1} height over target {rig.position.y - s.chase.target.position.y:F2}");
        s.chase.onePointPerspective = true;
        // No Drive here: the car keeps its speed of 5 and reaches z 40.
        Run(2f);
        Console.WriteLine($"one-point: facing {rig.forward}");

        s.chase.fixedPerspective = false;
        s.chase.onePointPerspective = false;
        s.chase.firstPerson = true;
        // The stick is held full right for the next 2 seconds, while the car keeps going at 5, to
        // z 50.
        s.Look(1f, 0f);
        Run(2f);
        Console.WriteLine($"first person: rig {rig.position} pivot {s.chase.firstPersonPivot.position} off pivot facing {Vector3.Angle(rig.forward, s.chase.firstPersonPivot.forward):F1}° fov {s.chase.cam.fieldOfView:F1} camera {cam.localPosition} look yaw {Yaw(cam):F1}°");
        // The stick is released so it does not carry into the sections below.
        s.Look(0f, 0f);

        s.chase.firstPerson = false;
        // Reversing to z 40 first gives distances to compare against. The next drive lasts 40 / 10
        // + 0.3 = 4.3 seconds, 215 frames of 0.2 units, which stops the car at about z -3, where
        // the wall test also puts it.
        s.Drive(new Vector3(0, 0, -10), 1f);
        float open = cam.localPosition.magnitude, presetOpen = s.presets.GetComponentInChildren<Camera>().transform.localPosition.magnitude;
        s.Drive(new Vector3(0, 0, -10), car.position.z / 10f + 0.3f);
        // A second standing still lets both cameras settle against the wall before their distances
        // are printed.
        s.Drive(Vector3.zero, 1f);
        Console.WriteLine($"wall: car {car.position} chase camera distance {open:F2} -> {cam.localPosition.magnitude:F2} fixed offset {s.chase.fixedCameraOffset:F2} fov {s.chase.cam.fieldOfView:F1}; preset camera distance {presetOpen:F2} -> {s.presets.GetComponentInChildren<Camera>().transform.localPosition.magnitude:F2}");

        // The car is turned a quarter turn and driven along its new forward, +x, before the clamp
        // and the reset are tried on the rig.
        car.localEulerAngles = new Vector3(0, 90, 0);
        s.Drive(new Vector3(10, 0, 0), 1f);
        float turned = Yaw(rig);
        s.chase.ClampRotation();
        float clamped = Yaw(rig);
        s.chase.ResetFacing();
        Console.WriteLine($"clamp and reset: rig yaw {turned:F1}°, ClampRotation {clamped:F1}°, ResetFacing {Yaw(rig):F1}°");

        Transform pitch = s.orbit.target, yaw = s.orbit.pivot;
        // Both mouse axes are held at 1 for 25 frames; after that, the stick pushes the other way.
        Input.axes["Mouse X"] = 1f;
        Input.axes["Mouse Y"] = 1f;
        Run(0.5f);
        string mouse = $"yaw {Yaw(yaw):F1}° pitch {pitch.localEulerAngles.x:F1}°";
        s.Look(-1f, 0f);
        Run(0.5f);
        string stick = $"yaw {Yaw(yaw):F1}°";
        s.Look(0f, 0f);
        // Escape toggles PauseSystem.paused during this frame's Updates. Behaviours created before
        // the PauseSystem object, the orbit camera among them, update earlier in each frame and
        // see the change only on the next frame.
        Press(KeyCode.Escape);
        bool paused = PauseSystem.paused;
        float before = Yaw(yaw);
        Run(0.5f);
        Console.WriteLine($"orbit: mouse {mouse}; stick {stick}; paused cursor {Cursor.lockState} yaw {before:F1}° -> {Yaw(yaw):F1}°");
        // The axes are cleared before unpausing, so the orbit does not pick up the mouse again.
        Input.axes.Clear();
        Press(KeyCode.Escape);
        // One extra frame lets the behaviours updated before PauseSystem see the unpaused state
        // before the cursor is read.
        Run(FrameTime);
        string unpaused = $"Escape -> paused {paused}, Escape -> paused {PauseSystem.paused}, cursor {Cursor.lockState}";

        Transform lead = s.presets.cameraSettings[0].target;
        // Forward at 24 for 2 seconds, then lifted 5 units and left to run. The ground's top is at
        // y = 0, so the car now has 5 units of air below it while still moving at 24.
        s.Drive(car.forward * 24f, 2f);
        float ground = lead.localPosition.z;
        car.position += Vector3.up * 5f;
        Run(0.5f);
        string air = $"{lead.localPosition.z:F2}";
        // Each Press is a single frame, so keys 2 and 3 reach the presets in separate frames, and
        // settingsIndex is read between them.
        Press(KeyCode.Alpha2);
        int second = s.presets.settingsIndex;
        Press(KeyCode.Alpha3);
        Console.WriteLine($"presets: lead at speed 24 {ground:F2}, in the air {air}; key 2 -> preset {second}, key 3 -> preset {s.presets.settingsIndex}");

        // Init runs once, in the first frame's Start. FrameUpdate runs once per frame, 1075 frames
        // over Main.
        Console.WriteLine($"mini renderer: Init {s.element.inits} time(s) with its renderer {s.element.renderer != null}, FrameUpdate {s.element.frames} times");
        Console.WriteLine($"pause: {unpaused}");
    }
}

// One mini-rendered element that counts the calls it gets.
public class CountingElement : MonoBehaviour, IMiniRenderable
{
    /// <summary>
    /// Set by Init; Main prints whether it was set.
    /// </summary>
    public MiniRenderer renderer;
    public int inits;
    public int frames;

    public void Init(MiniRenderer renderer)
    {
        this.renderer = renderer;
        inits++;
    }

    public void FrameUpdate()
    {
        frames++;
    }
}
