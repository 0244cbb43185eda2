/*
 * Drives a car toward a target by mixing a NavMeshAgent's desired velocity with obstacle-avoidance
 * raycasts, then hands steer, brake and motor values to the car's UniCar on each physics step.
 * FixedUpdate runs Navigation, then FixedRaycasts, then Resetting. Navigation therefore uses the
 * newInputSteer and ignoreWaypointNow left by the previous step's raycasts, and the reversing flag
 * set by Resetting. The agent sits on a child object that is put back at the car's origin every
 * frame, so its desired velocity always starts from the car.
 */
using UnityEngine;
using dalreno;

public class ChaseAI : MonoBehaviour
{
    Rigidbody rigid;

    public LayerMask obstacleLayers;
    public int wideRayLength = 20; // the length of the 30 degree turn rays.
    public int tightRayLength = 20; // the length of the 7 degree turn rays.
    public int sideRayLength = 3; // the length of the 90 degree (side identifying) rays.

    /// <summary>
    /// Sum of the six ray corrections, from -2.5 to 2.5. Navigation clamps it into the steer range.
    /// </summary>
    float newInputSteer;
    bool raycasting;
    /// <summary>
    /// Seconds spent slow or stalled. Resetting uses it to switch reversing on and off.
    /// </summary>
    float resetTime;
    bool reversing;
    float steerInput;
    float motorInput;
    float brakeInput;

    NavMeshAgent navigator;
    GameObject navigatorObject;
    float horizontalLean;
    float verticalLean;
    public bool info = false;
    float speed;
    bool ignoreWaypointNow;
    Transform target;
    UniCar unc;

    void Awake() {
        // If unc is null, FixedUpdate computes inputs but sends them nowhere.
        unc = GetComponent<AwesomeController>().unc;
    }

    // Use this for initialization
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
        // The agent is created at runtime on a child object named "Navigator" and is cached in
        // navigator.
        navigatorObject = new GameObject("Navigator");
        navigatorObject.transform.parent = transform;
        navigatorObject.transform.localPosition = Vector3.zero;
        navigatorObject.AddComponent<NavMeshAgent>();
        navigatorObject.GetComponent<NavMeshAgent>().radius = 2.5f;
        navigatorObject.GetComponent<NavMeshAgent>().speed = 1;
        navigatorObject.GetComponent<NavMeshAgent>().height = 1;
        navigatorObject.GetComponent<NavMeshAgent>().avoidancePriority = 99;
        navigator = navigatorObject.GetComponent<NavMeshAgent>();
    }

    void Update()
    {
        // The agent moves its own transform, so it is pinned back to the car's center each frame.
        navigator.transform.localPosition = Vector3.zero;
    }

    void FixedUpdate() {
        Navigation();
        FixedRaycasts();
        Resetting();
        if (unc != null)unc.OnAIUpdate(steerInput, brakeInput, motorInput);
    }

    public void SetTarget(Transform chaseTarget) {
        target = chaseTarget;
    }

    private void Navigation() {
        // Speed is the velocity magnitude times 3. The thresholds 15, 25 and 5 below use this
        // scaled value, so 5 m/s reads as 15.
        speed = rigid.velocity.magnitude * 3.0f;
        // With no target, the last steer, brake and motor values stay and are still sent each
        // step.
        if (target == null)
            return;

        // this is the navigation system, its based off of navigation meshes, which is the new style of navigation in unity
        navigator.SetDestination(target.position);

        if (!reversing) {
            // When avoidance asks for more than 0.5 of steer, the navmesh direction is dropped and
            // only avoidance steers.
            if (!ignoreWaypointNow)
                steerInput = Mathf.Clamp(transform.InverseTransformDirection(navigator.desiredVelocity).x + newInputSteer, -1.0f, 1.0f);
            else
                steerInput = Mathf.Clamp(newInputSteer, -1.0f, 1.0f);
        }
        else{
            // While reversing, the sign of the navmesh sideways component is flipped because the
            // car moves backward. The avoidance steer is still added unflipped.
            steerInput = Mathf.Clamp(-transform.InverseTransformDirection(navigator.desiredVelocity).x + newInputSteer, -1.0f, 1.0f);
        }
        // Above scaled speed 15, brake equals the steer amount. For example, steer 0.6 gives brake
        // 0.6.
        if (speed >= 15.0f)
            brakeInput = Mathf.Lerp(0.0f, 1.0f, Mathf.Abs(steerInput));
        else
            brakeInput = 0.0f;

        // Motor is the forward part of the desired direction minus its sideways part, clamped to
        // 0.5..1, minus half the avoidance steer. With z 0.8, x 0.6 and newInputSteer 0.4, this
        // gives 0.5 - 0.2 = 0.3. An avoidance sum above 1 can push it below zero.
        motorInput = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).z) - Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).x), 0.5f, 1.0f) - Mathf.Abs(newInputSteer) / 2.0f;
        if (reversing == true)
            motorInput = -motorInput;
    }

    /// <summary>
    /// The timer only grows while scaled speed is at most 25 and forward local velocity is under 1.
    /// After 2 s the car reverses. At 3 s, or once speed reaches 25, the timer clears and driving
    /// resumes, so a reverse lasts about one second.
    /// </summary>
    private void Resetting() {
        // This system deals with vehicle resetting, if the AI finds itself upside down or wedged, it gets reset, or reverses.
        if (speed <= 25)
            if (transform.InverseTransformDirection(rigid.velocity).z < 1.0f)
                resetTime += Time.deltaTime;

        if (resetTime >= 2)
            reversing = true;

        if (resetTime >= 3 || speed >= 25) {
            reversing = false;
            resetTime = 0;
        }

        Vector3 rot = transform.localEulerAngles;

        // A roll between 60 and 300 degrees means the car is tipped more than 60 degrees either
        // way. If it is also nearly still, the roll is zeroed.
        if (rot.z < 300 && rot.z > 60 && speed <= 5) {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y,
                                                     0);
        }
    }

    private void FixedRaycasts() {
        // there are raycasts deitermining how the vehicle reacts to obstacles.

        Vector3 forward = transform.TransformDirection(new Vector3(0, 0, 1));
        // The ray origin is the local position raised by 0.5.
        Vector3 position = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.5f, transform.localPosition.z);

        RaycastHit hit;

        bool aWide = false;
        bool aTight = false;
        bool aSide = false;

        bool bWide = false;
        bool bTight = false;
        bool bSide = false;

        float leftWide = 0;
        float leftTight = 0;
        float leftSide = 0;
        float rightWide = 0;
        float rightTight = 0;
        float rightSide = 0;

        // All six rays are drawn white each step, and any ray that hits is redrawn red below.
        Debug.DrawRay(position, (Quaternion.AngleAxis(30, transform.up) * forward) * wideRayLength, Color.white);
        Debug.DrawRay(position, (Quaternion.AngleAxis(-30, transform.up) * forward) * wideRayLength, Color.white);
        Debug.DrawRay(position, (Quaternion.AngleAxis(7, transform.up) * forward) * tightRayLength, Color.white);
        Debug.DrawRay(position, (Quaternion.AngleAxis(-7, transform.up) * forward) * tightRayLength, Color.white);
        Debug.DrawRay(position, (Quaternion.AngleAxis(90, transform.up) * forward) * sideRayLength, Color.white);
        Debug.DrawRay(position, (Quaternion.AngleAxis(-90, transform.up) * forward) * sideRayLength, Color.white);

        // A hit counts only if its collider is not a trigger and its root is not this car. Turning
        // +30 degrees about up points the ray right-front, so a hit gives a negative steer, away
        // from the obstacle.
        if (Physics.Raycast(position, (Quaternion.AngleAxis(30, transform.up) * forward), out hit, wideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(30, transform.up) * forward) * wideRayLength, Color.red);
            // Closer hits steer harder. A hit at 5 of 20 units gives Lerp(-0.5, 0, 0.25) = -0.375.
            leftWide = Mathf.Lerp(-0.5f, 0, hit.distance / wideRayLength);
            aWide = true;
        }
        else {
            leftWide = 0;
            aWide = false;
        }

        if (Physics.Raycast(position, (Quaternion.AngleAxis(-30, transform.up) * forward), out hit, wideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(-30, transform.up) * forward) * wideRayLength, Color.red);
            rightWide = Mathf.Lerp(0.5f, 0, hit.distance / wideRayLength);
            bWide = true;
        }
        else {
            rightWide = 0;
            bWide = false;
        }

        if (Physics.Raycast(position, (Quaternion.AngleAxis(7, transform.up) * forward), out hit, tightRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(7, transform.up) * forward) * tightRayLength, Color.red);
            // The 7 degree rays look nearly straight ahead and push up to ±1. A hit at 10 of 20
            // units gives -0.5.
            leftTight = Mathf.Lerp(-1.0f, 0, hit.distance / tightRayLength);
            aTight = true;
        }
        else {
            leftTight = 0;
            aTight = false;
        }

        if (Physics.Raycast(position, (Quaternion.AngleAxis(-7, transform.up) * forward), out hit, tightRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(-7, transform.up) * forward) * tightRayLength, Color.red);
            rightTight = Mathf.Lerp(1.0f, 0, hit.distance / tightRayLength);
            bTight = true;
        }
        else {
            rightTight = 0;
            bTight = false;
        }

        // The side rays are short (3 units by default) but push up to ±1 when something is right
        // beside the car.
        if (Physics.Raycast(position, (Quaternion.AngleAxis(90, transform.up) * forward), out hit, sideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(90, transform.up) * forward) * sideRayLength, Color.red);
            leftSide = Mathf.Lerp(-1.0f, 0, hit.distance / sideRayLength);
            aSide = true;
        }
        else {
            leftSide = 0;
            aSide = false;
        }

        if (Physics.Raycast(position, (Quaternion.AngleAxis(-90, transform.up) * forward), out hit, sideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform) {
            Debug.DrawRay(position, (Quaternion.AngleAxis(-90, transform.up) * forward) * sideRayLength, Color.red);
            rightSide = Mathf.Lerp(1.0f, 0, hit.distance / sideRayLength);
            bSide = true;
        }
        else {
            rightSide = 0;
            bSide = false;
        }

        if (aWide || bWide || aTight || bTight || aSide || bSide)
            raycasting = true;
        else
            raycasting = false;

        // Opposite rays cancel, so an obstacle seen equally on both sides adds no steer.
        if (raycasting)
            newInputSteer = leftWide + rightWide + leftTight + rightTight + leftSide + rightSide;
        else
            newInputSteer = 0;

        // Navigation reads this flag on the next step to ignore the navmesh direction.
        if (raycasting && Mathf.Abs(newInputSteer) > 0.5f)
            ignoreWaypointNow = true;
        else
            ignoreWaypointNow = false;
    }
}
