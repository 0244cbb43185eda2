/*
 * Turns the AI's target point and desired speed into steering, throttle and brake inputs and hands
 * them to whichever third-party car controller is assigned. Awake picks the controller type once,
 * UpdateController computes the inputs and keeps them in fields, and SendData forwards them in
 * that controller's own form.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Wrapper class for transfering inputs from the VehicleAI to vehicle controller packages.
/// Supports: UnityStandardAssets.Vehicles.Car.CarController 
///           EVP.VehicleController
///           TSSimpleCar
/// </summary>
public class VehicleControllerWrapper : VehicleControllerBase
{
    enum ControllerType
    {
        STANDARD,
        EDYS,
        TS
    }

    public CarController cc;
    public EVP.VehicleController evp;
    public TSSimpleCar ts;

    private float footBrake;
    private float steerAngle;
    private float accel;
    private float handBrake;
    private float velocity;
    private Vector3 speed = Vector3.zero;

    private ControllerType type;

    void Awake()
    {
        if (cc)
        {
            type = ControllerType.STANDARD;
        }
        else if (evp)
        {
            type = ControllerType.EDYS;
        }
        else if(ts)
        {
            type = ControllerType.TS;
        }
    }

    void OnEnable()
    {
        // Restores the velocity saved during the last UpdateController, so a vehicle that is
        // disabled and re-enabled keeps moving as before.
        m_rigidbody.velocity = speed;
    }

    public override void UpdateController(Vector3 target, float m_velocity)
    {
        Vector3 relativeVector = transform.InverseTransformPoint(target);
        // The sine of the bearing gives steering in -1..1, e.g. a target 45 degrees to the right
        // gives about 0.71, while one straight behind gives 0.
        steerAngle = Mathf.Sin(Mathf.Atan2(relativeVector.x, relativeVector.z));

        velocity = m_rigidbody.velocity.magnitude;
        speed = m_rigidbody.velocity;

        // When the AI is not accelerating, the inputs from the previous update carry over.
        if (ai.Accelerate)
        {
            accel = 1;
            handBrake = 0;
            footBrake = 0;
        }

        // Brakes gradually for a sharp turn (sine above 0.3, about 17.5 degrees) when the next
        // node is within 20 units and speed is over 10; otherwise speed above m_velocity is
        // clamped directly on the rigidbody.
        if (Mathf.Abs(steerAngle) > 0.3f &&
          UT.SqrDistance(ai.m_nextNode.transform.position, transform.position) < 400 &&
          velocity > 10)
        {
            footBrake = Mathf.Lerp(footBrake, 1, Time.deltaTime * ai.m_decelerationPercentage * 10);
            accel = 0;
        }
        else if (velocity > m_velocity)
        {
            m_rigidbody.velocity = Vector3.ClampMagnitude(m_rigidbody.velocity, m_velocity);
            accel = 0;
        }

        if (ai.StopMoving)
        {
            handBrake = 1;
            footBrake = 1;
            accel = 0;
        }

        //control vehicle with wrapper
        SendData();
    }

    void SendData()
    {
        switch (type)
        {
            case ControllerType.STANDARD:
                cc.Move(steerAngle, accel, footBrake, handBrake);
                break;
            case ControllerType.EDYS:
                evp.steerInput = steerAngle;
                evp.throttleInput = accel;
                evp.brakeInput = footBrake;
                evp.handbrakeInput = handBrake;
                break;
            case ControllerType.TS:
                // TSSimpleCar takes the brake before the throttle.
                ts.OnAIUpdate(steerAngle, footBrake, accel, false);
                break;
        }
    }

    public override void Stop()
    {
        base.Stop();

        footBrake = 1;
        handBrake = 1;
        accel = 0;

        SendData();
    }
}
