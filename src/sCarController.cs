using UnityEngine;

public class sCarController : MonoBehaviour
{
    [HideInInspector]
    public Rigidbody rb;

    // Set by the game while the driver is out of the car.
    public bool GuyActive;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    public bool Airbourne(float distance = 0.5f)
    {
        RaycastHit hit;

        // The car's origin is at the base of its wheels. The cast starts half a unit above it so it
        // never starts inside the ground, and ignores the car itself and triggers.
        return Physics.SphereCast(transform.position + Vector3.up * 0.5f, 0.1f, Vector3.down, out hit, 0.4f + distance, ~LayerMask.GetMask("Car"), QueryTriggerInteraction.Ignore) == false;
    }
}
