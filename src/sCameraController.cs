/*
 * Drives a chase-camera rig for a car in third-person, first-person and fixed-perspective modes.
 * Update reads look input, sets the far clip plane from fog density and parks carTarget two units
 * above the car. LateUpdate then eases the look value, runs DoCameraTracking to place and turn the
 * rig and set its field of view, and finally runs ObjectAvoidance to pull the child camera in
 * front of obstacles. The two methods share cameraObscured, newFov, idealPosition and
 * fixedCameraOffset, so avoidance works on values that tracking set earlier in the same frame.
 * Tracking skips its own camera placement while the previous frame's cast was blocked, and fixed
 * perspective overrides first person throughout.
 */
using UnityEngine;

public class sCameraController : MonoBehaviour
{
    public sCarController car;
    public Transform target;
    public Transform carTarget;

    public float rotationSpeed		= 2f;
    public float verticleDampener 	= 2f;
    public float downwardVerticleLimit  = 2f;
    public float upwardVerticleLimit = 2f;
    public float horizontalSpeed = 4f;
    public float velocityScaleDistance = 0.05f;
    public float velocityScaleFOV = 1f;

    public float fixedCameraOffset = 2.5f; //an offset added when camera is in fixed mode
    private float startingRotationSpeed = 0f;
    private float horizontalSpeedBackup = 0f;

    [HideInInspector]
    public Camera cam;
    private Vector3 camEulerAngles;
    private float camStartingDistance;
    private float fov;
    private float newFov;
    public float camDistance;
    public Vector3 targetFacing;
    private Vector3 facing;

    public bool fixedPerspective;

    private float offset = 0f;
    private float maxFixedCameraOffset = 0f;

    private bool cameraObscured = false;
    private Vector3 camDirection;
    private float targetLookInput = 0f;
    private float lookInput = 0f;

    public bool firstPerson = false;
    public Transform firstPersonPivot;
    [HideInInspector]
    public bool firstPersonMode = false;
    /// <summary>
    /// Counts down in LateUpdate; while above zero, first person is not switched back on even if
    /// firstPersonMode is set.
    /// </summary>
    private float firstPersonCrashTimer;
    /// <summary>
    /// Set by BackToThirdPerson and consumed once in the next LateUpdate, after tracking has run in
    /// the old mode.
    /// </summary>
    private bool undoFirstPerson;

    public bool onePointPerspective = false;

    /// <summary>
    /// Rig position eased toward the full fixed offset height; ObjectAvoidance casts from here
    /// rather than from the rig itself.
    /// </summary>
    private Vector3 idealPosition = Vector3.zero;

    void Awake() {
        cam = GetComponentInChildren<Camera>();
        
    }

    void Start()
    {
        targetFacing = transform.forward;

        // Reattaches the rig to its grandparent, so a parent must exist two levels up; the values
        // captured below are the baselines that later code eases back to.
        transform.parent = transform.parent.parent;
        startingRotationSpeed = rotationSpeed;
        camEulerAngles = cam.transform.localEulerAngles;
        camStartingDistance = camDistance;
        // Unit direction along which the camera slides in and out; its length comes from
        // camDistance or from the avoidance distance.
        camDirection = cam.transform.localPosition.normalized;
        fov = cam.fieldOfView;
        horizontalSpeedBackup = horizontalSpeed;
        maxFixedCameraOffset = fixedCameraOffset;
        firstPersonMode = firstPerson;

        idealPosition = transform.position;
    }

    void Update() {
        //Looking around with right stick
        if (firstPerson && fixedPerspective == false)
        {
           LookInput(sInputManager.players[0].cameraLook.x);
        }
        else
        {
            LookInput(0f);
        }

        //fog distance
        cam.farClipPlane = Mathf.Sqrt(Mathf.Log(500f / 0.95f)) / RenderSettings.fogDensity;

        carTarget.position = car.transform.position + Vector3.up * 2f; 
    }

    void LateUpdate()
    {
        // Eases toward the latest look input at a rate of 4 per second; DoCameraTracking
        // multiplies the result by 45, so full input yaws the camera 45 degrees.
        lookInput = Mathf.Lerp(lookInput, targetLookInput, Time.deltaTime * 4f);

        DoCameraTracking();

        // Clearing first person only after tracking means the frame that made the request still
        // tracks from the first-person pivot.
        if (undoFirstPerson)
        {
            undoFirstPerson = false;
            firstPerson = false;
        }

        if (firstPerson == false || fixedPerspective == true)
        {
            ObjectAvoidance();
        }

        firstPersonCrashTimer = Mathf.Max(0, firstPersonCrashTimer - Time.deltaTime);

        // Switches first person back on whenever the crash timer has run out and firstPersonMode
        // is set.
        if (firstPersonCrashTimer <= 0 && firstPersonMode == true)
        {
            firstPerson = true;
        }
        
    }

    /// <summary>
    /// Casts a 0.1-radius sphere horizontally from idealPosition toward the camera over
    /// camDistance, ignoring the Car and Players layers and trigger colliders.
    /// </summary>
    private void ObjectAvoidance()
    {
        Vector3 startPos = idealPosition;
        Vector3 endPos = cam.transform.position;
        endPos.y = idealPosition.y;
        Vector3 direction = (endPos - idealPosition).normalized * camDistance;

        Debug.DrawRay(startPos, direction);

        RaycastHit hit;

        cameraObscured = Physics.SphereCast(startPos, 0.1f, direction, out hit, direction.magnitude, ~LayerMask.GetMask("Car", "Players"), queryTriggerInteraction: QueryTriggerInteraction.Ignore);

        if (cameraObscured == true)
        {
            Debug.DrawLine(startPos, hit.point, Color.blue);

            // Keeps half a unit clear of the hit, clamped between 1 and camDistance; for
            // camDistance 10 and a hit 5.5 away, dist is 5 and n is 0.5, so a maxFixedCameraOffset
            // of 2.5 gives an offset of 1.75 and a field of view heading halfway between 100 and
            // newFov.
            float dist = Mathf.Clamp(Vector3.Distance(startPos, hit.point) - 0.5f, 1f, camDistance);

            float n = Mathf.Clamp01(dist / camDistance);

            fixedCameraOffset = Mathf.Lerp(1.0f, maxFixedCameraOffset, n);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, Mathf.Lerp(100, newFov, n), Time.deltaTime * 4f);
                

            // While the view is blocked, DoCameraTracking returns before placing the camera, so
            // only this line moves it.
            cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, camDirection * dist, Time.deltaTime * 4f);
        }
        else
        {
            // With a clear view, the fixed offset eases back to its starting value.
            fixedCameraOffset = Mathf.Lerp(fixedCameraOffset, maxFixedCameraOffset, Time.deltaTime * 4f);
            
        }
    }

    /// <summary>
    /// Ignored while firstPersonMode is set, because LateUpdate would switch first person straight
    /// back on.
    /// </summary>
    void BackToThirdPerson()
    {
        if (firstPersonMode == true)
        {
            return;
        }

        undoFirstPerson = true;
    }

    private void DoCameraTracking()
    {
        // The follow point is the target, or the pivot in first person, raised by offset; offset
        // is fixedCameraOffset in fixed perspective and eases toward zero otherwise.
        var goToPosition = target.position + offset * Vector3.up;

        if (firstPerson && fixedPerspective == false)
        {
            goToPosition = firstPersonPivot.position + offset * Vector3.up;
        }


        Vector3 pos = goToPosition;

        //adjust verticle position
        pos.y = Mathf.Lerp(transform.position.y, goToPosition.y, Time.deltaTime * verticleDampener);

        // Height still to cover after damping. With the target at 10, the rig at 5,
        // verticleDampener 2 and a 0.02 s frame, pos.y is 5.2 and yDist is 4.8. That exceeds an
        // upward limit of 2, so pos.y snaps to 8 and the rig never trails by more than the limit.
        float yDist = goToPosition.y - pos.y;

        //カメラが車を追いかけられない値
        float limit = yDist < 0 ? downwardVerticleLimit : upwardVerticleLimit;

        if (firstPerson && fixedPerspective == false)
        {
            // A zero limit pins the rig to the pivot's height in first person.
            limit = 0f;
        }

        if (fixedPerspective == false && Mathf.Abs(yDist) > limit)
        {
            pos.y = goToPosition.y - limit * Mathf.Sign(yDist);
        }

        // Height is applied at once while horizontal movement eases at horizontalSpeed; Lerp
        // clamps its factor, so at 1000 the rig lands on the follow point every frame.
        transform.position = Vector3.Lerp(new Vector3(transform.position.x, pos.y, transform.position.z), pos, Time.deltaTime * horizontalSpeed);


        var idealGoPosition = target.position + maxFixedCameraOffset * Vector3.up;

        if (firstPerson && fixedPerspective == false)
        {
            idealGoPosition = firstPersonPivot.position + maxFixedCameraOffset * Vector3.up;
        }

        // Keeps the rig's horizontal position but eases the height toward the full fixed offset
        // above the follow point.
        idealPosition = Vector3.Lerp(new Vector3(transform.position.x, idealPosition.y, transform.position.z), new Vector3(transform.position.x, idealGoPosition.y, transform.position.z), Time.deltaTime * 4f);


        //find velocity towards cam's forward vector.
        Vector3 vel = car.rb.linearVelocity;
        vel.y = 0;

        Vector3 forward = car.transform.forward;
        forward.y = 0;
        
        // When the car is grounded and rolling backwards, reflects the flat velocity across the
        // plane at right angles to the car's forward. For example, (0,0,-5) with forward (0,0,1)
        // becomes (0,0,5), so the camera keeps facing ahead while reversing.
        if (car.Airbourne() == false && Vector3.Dot(vel, forward) < 0)
        {
            //subtract twice the velocity projected onto the forward vector subtract the velocity.
            vel -= Vector3.Project(vel, forward.normalized) * 2;
        }

        Quaternion baseRot = cam.transform.rotation;


        newFov = fov;

        // Facing only follows velocity above 0.5, so a stopped car keeps its last heading.
        if (vel.magnitude > 0.5f)
        {
            targetFacing = vel.normalized;
        }

        // Fixed perspective uses a set world direction, a 35-degree pitch and a 50-degree field of
        // view, and raises the rig by fixedCameraOffset.
        if (fixedPerspective)
        {
            targetFacing = (-Vector3.forward + Vector3.right * 0.25f).normalized;

            if (onePointPerspective == true)
            {
                targetFacing = -Vector3.forward;
            }


            horizontalSpeed = horizontalSpeedBackup;

            newFov = 50;
            cam.transform.localEulerAngles = new Vector3(35f, 0, 0) + Vector3.up * lookInput * 45f;

            offset = fixedCameraOffset;

            
        }
        else
        {
            // Outside fixed mode, the horizontal follow speed creeps up from its restored value
            // and snaps to 1000 once it passes 30.
            horizontalSpeed = Mathf.Lerp(horizontalSpeed, 1000f, Time.deltaTime * 0.1f);

            if (horizontalSpeed > 30f)
            {
                horizontalSpeed = 1000f;
            }


            cam.transform.localEulerAngles = camEulerAngles + Vector3.up * lookInput * 45f;

            offset = Mathf.Lerp(offset, 0, Time.deltaTime * 8f);
        }


        // Blends from the rotation held before the Euler angles were set, which softens the
        // change.
        cam.transform.rotation = Quaternion.Lerp(baseRot, cam.transform.rotation, Time.deltaTime * 4f);

        // Turn rate scales with car speed up to 5 units per second; at 2.5 it aims for half the
        // starting rate.
        rotationSpeed = Mathf.Lerp(rotationSpeed, Mathf.Clamp01(car.rb.linearVelocity.magnitude / 5f) * startingRotationSpeed, Time.deltaTime * 10f);

        if (fixedPerspective)
        {
            rotationSpeed = startingRotationSpeed;
        }

        car.Airbourne(0.2f);

        // While the crash timer runs and the view is more than 30 degrees off the pivot's forward,
        // the timer is held at 0.1 or more, so first person stays off.
        if (firstPersonCrashTimer > 0f && Vector3.Angle(facing, firstPersonPivot.forward) > 30f)
        {
            firstPersonCrashTimer = Mathf.Max(firstPersonCrashTimer, 0.1f);
        }

        if (firstPerson && fixedPerspective == false)
        {
            targetFacing = firstPersonPivot.forward;
        }

        if (firstPerson && fixedPerspective == false)
        {
            facing = Vector3.Slerp(facing, targetFacing, Time.deltaTime * 8f);

            // Keeps the first-person view within 30 degrees of the pivot's forward and its up
            // vector within 10 degrees of world up.
            facing = GetDirectionWithinLimit(firstPersonPivot.forward, facing, 30f);

            Vector3 up = GetDirectionWithinLimit(firstPersonPivot.up, Vector3.up, 10f);

            transform.LookAt(transform.position + facing, up);

            newFov = 90f;
        }
        else
        {
            facing = Vector3.Slerp(facing, targetFacing, Time.deltaTime * rotationSpeed);

            transform.LookAt(transform.position + facing);
        }
        

        // Each unit of flat speed widens the field of view by velocityScaleFOV.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, newFov + vel.magnitude * velocityScaleFOV, Time.deltaTime * 4f);

        // Leaves camera placement to ObjectAvoidance while the last cast was blocked.
        if (cameraObscured == true && (firstPerson == false || fixedPerspective == true))
        {
            return;
        }
        

        //move camera out depending on fast you're going
        Vector3 camPosition = camDirection * (camDistance + vel.magnitude * velocityScaleDistance);

        // First person puts the camera on the rig itself.
        if (firstPerson && fixedPerspective == false)
        {
            camPosition = Vector3.zero;
        }
        cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, camPosition, Time.deltaTime * 4);
    }

    /// <summary>
    /// Wraps each local angle into -180..180 before clamping, so an x of 350 becomes -10 and
    /// passes, while 340 becomes -20 and is clamped to -10. Pitch and roll stay within 10 degrees
    /// and yaw within 45.
    /// </summary>
    public void ClampRotation()
    {
        Vector3 r = transform.localEulerAngles;
        r.x = (r.x + 180) % 360 - 180;
        r.x = ClampEuler(r.x, -10, 10);
        r.z = ClampEuler(r.z, -10, 10);
        r.y = ClampEuler(r.y, -45, 45);
        transform.localEulerAngles = r;
    }

    /// <summary>
    /// Snaps both the current and target facing to the car's forward, skipping the usual slerp.
    /// </summary>
    public void ResetFacing()
    {
        facing = car.transform.forward;
        targetFacing = car.transform.forward;
        transform.LookAt(transform.position + facing);
    }

    /// <summary>
    /// Vector3.Slerp clamps its factor, so a target direction within maxAngle of the start comes
    /// back unchanged. At 60 degrees with a 30-degree limit, the factor is 0.5, giving a direction
    /// 30 degrees from the start.
    /// </summary>
    private Vector3 GetDirectionWithinLimit(Vector3 initialDirection, Vector3 targetDirection, float maxAngle)
    {
        float angle =  Vector3.Angle(initialDirection, targetDirection);

        float lerpTime = maxAngle / angle;

        return Vector3.Slerp(initialDirection, targetDirection, lerpTime);
    }

    float ClampEuler(float a, float min, float max)
    {
        return Mathf.Clamp((a + 180) % 360 - 180, min, max);
    }

    /// <summary>
    /// Input System callback that forwards a float axis to the float overload.
    /// </summary>
    public void LookInput(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        LookInput(context.ReadValue<float>());
    }

    public void LookInput(float input)
    {
        targetLookInput = input;
    }
}
