/*
 * Flips the shared static paused flag whenever Escape is pressed in a frame.
 */
using UnityEngine;

public class PauseSystem : MonoBehaviour
{
    public static bool paused;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            paused = !paused;
        }
    }
}
