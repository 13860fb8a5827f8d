// Stand-in for the Unity engine's input, cursor and settings, and for the Input System package's
// callback context. The device's part is the state that the example and the tests set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha1,
        Alpha2,
        Alpha3,
        Escape
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Keys pressed this frame; the host clears them after each frame.
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class RenderSettings
    {
        public static float fogDensity = 0.01f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color blue => new Color { b = 1f, a = 1f };
    }

    // No renderer: nothing is drawn.
    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public class HideInInspector : System.Attribute
    {
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        // What an action hands its listeners: the control's value.
        public struct CallbackContext
        {
            private readonly object value;

            public CallbackContext(object value)
            {
                this.value = value;
            }

            public T ReadValue<T>() where T : struct => (T)value;
        }
    }
}
