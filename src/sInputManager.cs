using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class sInputManager : MonoBehaviour
{
    public class Player
    {
        public Vector2 cameraLook;

        // The look action's listener, as the Input System hands it the stick's value.
        public void LookInput(InputAction.CallbackContext context)
        {
            cameraLook = context.ReadValue<Vector2>();
        }
    }

    public static List<Player> players;

    void Awake()
    {
        players = new List<Player> { new Player() };
    }
}
