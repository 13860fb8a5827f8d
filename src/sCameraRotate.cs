/*
 * Adds a mouse or gamepad look offset on top of a camera rig, pitching this object's parent and
 * yawing its grandparent, and unlocks the cursor while paused. Stick input replaces mouse input
 * whenever it is non-zero.
 */
using UnityEngine;

public class sCameraRotate : MonoBehaviour
{
    private Vector3 rotation;
    private Vector3 targetRotation;

    public Transform target;
    public Transform pivot;

    private sCarController car;

    private void Start()
    {
        target = transform.parent;
        pivot = target.parent;

        car = FindFirstObjectByType<sCarController>();
    }

    void Update()
    {
        if (PauseSystem.paused)
        {
            Cursor.lockState = CursorLockMode.None;
            return;
        }

        Cursor.lockState = CursorLockMode.Locked;

        float speed = 2f;
        if (PauseSystem.paused)
        {
            speed = 0;
        }

        float deltaX = Input.GetAxis("Mouse X") * speed;
        float deltaY = Input.GetAxis("Mouse Y") * speed;

        Vector2 axis = sInputManager.players[0].cameraLook;

        if (axis.magnitude > 0)
        {
            deltaX = axis.x;
            deltaY = axis.y;
        }


        float maxRotation = 50;

        if (car.GuyActive)
        {
            maxRotation = 10;
        }

        float returnSpeed = car.rb.linearVelocity.magnitude / 10f;

        if (car.GuyActive)
        {
            returnSpeed = 0.5f;
        }

        // Offsets ease back to zero faster at higher car speed. With maxRotation 50, yaw is held
        // within ±50 and pitch within -20..25; when GuyActive, these shrink to ±10 and ±5.
        targetRotation += new Vector3(deltaX, -deltaY);
        targetRotation.y = Mathf.Clamp(targetRotation.y, -Mathf.Min(maxRotation / 2f, 20), Mathf.Min(maxRotation / 2f, 30));
        targetRotation.x = Mathf.Clamp(targetRotation.x, -maxRotation, maxRotation);

        targetRotation = Vector3.Lerp(targetRotation, Vector3.zero, Time.deltaTime * returnSpeed);

        rotation = Vector3.Lerp(rotation, targetRotation, Time.deltaTime * 4f);

        target.localEulerAngles = Vector3.right * rotation.y;
        pivot.localEulerAngles = Vector3.up * rotation.x;
    }
}
