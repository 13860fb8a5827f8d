/*
 * Chase camera that follows one of several serialized presets, chosen with the 1 to 3 keys, each
 * naming a target transform and its damping values. Every LateUpdate, UpdateCamera moves the
 * detached rig toward the preset target or the car. It then works out an extra zoom distance from
 * the car's heading, speed and air state, and pulls the child camera in front of obstacles.
 * Finally it leads the target ahead with speed, turns the rig, and aims the camera at the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class sCarCamera : MonoBehaviour
{
    /// <summary>
    /// One camera preset. A positive rotationDampening makes the rig follow and turn with the
    /// target; otherwise the rig follows the car and turns back to its start rotation.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        public string name;

        public Transform target;
        public float rotationDampening = 10f;

        public float positionDampening = 10f;
        public float cameraLookSpeed = 2;

        public float velocityContribution = 20.0f / 240.0f;
        public float cameraZoomOut = 3f;

        public bool moveTarget = true;
    }

    public List<Settings> cameraSettings;

    private Vector3[] targetStartLocation;

    private Transform carCamera;
    private float cameraDistance;

    private sCarController car;
    private float groundedTimer;

    public int settingsIndex;
    private Settings currentSettings;

    private Quaternion startRotation;
    void Start()
    {
        currentSettings = cameraSettings[settingsIndex];
        // Unparenting lets the rig lag behind the car. The car is found from the starting preset's
        // target, and cameraDistance keeps the camera's starting offset length as the base zoom.
        transform.parent = null;
        car = currentSettings.target.GetComponentInParent<sCarController>();
        // Each preset's target leads ahead of its own start, not the starting preset's.
        targetStartLocation = new Vector3[cameraSettings.Count];
        for (int i = 0; i < cameraSettings.Count; i++)
        {
            targetStartLocation[i] = cameraSettings[i].target.localPosition;
        }
        carCamera = GetComponentInChildren<Camera>().transform;
        cameraDistance = carCamera.localPosition.magnitude;
        startRotation = transform.rotation;
    }


    void LateUpdate()
    {
        // These keys expect the list to hold at least three presets.
        if ( Input.GetKeyDown(KeyCode.Alpha1))
        {
            settingsIndex = 0;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            settingsIndex = 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            settingsIndex = 2;
        }

        currentSettings = cameraSettings[settingsIndex];


        UpdateCamera();
    }

    private void UpdateCamera()
    {
        bool inAir = car.Airbourne();

        // groundedTimer falls to zero within half a second in the air and climbs back over one
        // second after landing; it scales rotation following below.
        if (car.Airbourne())
        {
            groundedTimer = Mathf.Max(0, groundedTimer - Time.deltaTime * 2.0f);
        }
        else
        {
            groundedTimer = Mathf.Min(1, groundedTimer + Time.deltaTime);
        }

        if (currentSettings.rotationDampening > 0f)
        {
            transform.position = Vector3.Lerp(transform.position, currentSettings.target.position, Time.deltaTime * currentSettings.positionDampening);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, car.transform.position, Time.deltaTime * currentSettings.positionDampening);
        }

        // Gives full zoom when the rig looks along or against the car and none when the car is
        // side-on; presets with a velocityContribution of 0 use the opposite rule.
        float dist = Mathf.Abs(Vector3.Dot(transform.forward, car.transform.forward)) * currentSettings.cameraZoomOut;

        if (currentSettings.velocityContribution == 0f)
        {
            dist = Mathf.Abs(Vector3.Dot(transform.right, car.transform.forward)) * currentSettings.cameraZoomOut;
        }

        float distanceReturnSpeed = 2f;

        if (currentSettings.rotationDampening > 0f)
        {
            dist = currentSettings.cameraZoomOut;
            distanceReturnSpeed = 10f;
        }

        if (inAir == true)
        {
            dist = currentSettings.cameraZoomOut;
            distanceReturnSpeed = 0.5f;
        }
        else
        {
            // On the ground, a side-on car subtracts a share of its speed, for example 0.5 at 32
            // units per second.
            dist -= Mathf.Abs(Vector3.Dot(transform.right, car.transform.forward)) * car.rb.linearVelocity.magnitude / 64.0f;
        }


        //camera's maximum distance from target so it can't wind up lagging far.
        Vector3 direction = carCamera.transform.position - transform.position;

        RaycastHit hit;

        bool cameraObscured = Physics.SphereCast(transform.position, 1f, (carCamera.transform.position - transform.position), out hit, direction.magnitude, ~LayerMask.GetMask("Car"));
        
        if (cameraObscured)
        {
            // A hit pulls the camera in to 2 units short of it, never nearer than 3, and only ever
            // inward.
            float d = Mathf.Max((hit.point - transform.position).magnitude - 2f, 3f);

            if (d <= carCamera.localPosition.magnitude)
            {
                carCamera.localPosition = Vector3.Lerp(carCamera.localPosition, carCamera.localPosition.normalized * d, Time.deltaTime * 4f);
            }
        }
        else
        {
            carCamera.localPosition = Vector3.Lerp(carCamera.localPosition, carCamera.localPosition.normalized * (cameraDistance + dist), Time.deltaTime * distanceReturnSpeed);
        }

        

        if (currentSettings.moveTarget)
        {
            if (inAir)
            {
                currentSettings.target.localPosition = Vector3.Lerp(currentSettings.target.localPosition, Vector3.zero, Time.deltaTime * 10f);
            }
            else
            {
                // A grounded target leads ahead of its start by speed times velocityContribution,
                // for example 2 units at 24 with the default of 20/240.
                currentSettings.target.localPosition = Vector3.Lerp(currentSettings.target.localPosition, targetStartLocation[settingsIndex] + Vector3.forward * car.rb.linearVelocity.magnitude * currentSettings.velocityContribution, Time.deltaTime * 2f);
            }
            
        }

        if (currentSettings.rotationDampening > 0f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, currentSettings.target.rotation, Time.deltaTime * currentSettings.rotationDampening * groundedTimer);
        }
        else
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, startRotation, Time.deltaTime * 2f);
        }

        CameraLook();
    }

    private void CameraLook()
    {
        // Aims with LookAt, then blends from the old rotation, so the camera turns at
        // cameraLookSpeed.
        Quaternion prevRot = carCamera.transform.rotation;
        carCamera.transform.LookAt(currentSettings.target);
        Quaternion newRot = carCamera.transform.rotation;

        carCamera.transform.rotation = Quaternion.Slerp(prevRot, newRot, Time.deltaTime * currentSettings.cameraLookSpeed);
    }
}
