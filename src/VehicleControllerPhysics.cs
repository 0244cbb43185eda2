/*
 * A wheel-collider vehicle that steers both front wheels toward a target point and drives them
 * with motor torque while the car touches the ground and the AI is not stopped. FixedUpdate
 * derives a speed from wheel rpm and picks the gear, whose top speed divides the torque, so higher
 * gears push less. Wheel contact is set by OnCollisionStay and cleared at the end of each
 * UpdateWithTargetPosition, so torque is only applied when a contact was reported since the
 * previous update.
 */
using UnityEngine;

/// <summary>
/// Uses unitys rigidbody physics by applying new forces for turning and moving motion.
/// </summary>
public class VehicleControllerPhysics : VehicleControllerBase
{
    public Transform[] Wheels;
    public WheelCollider FLWheel;
    public WheelCollider FRWheel;

    float currentSpeed;
    public float[] gearSpeed;
    int currentGear;

    public float maxTorque = 100f;
    public float maxSpeed = 600f;
    public float maxBackSpeed = 5f;
    public float maxBrake = 4f;
    public float steerMaxAngle = 40f;

    bool hasWheelContact;

    public Transform centerOfMass;

    public override void UpdateController(Vector3 target, float m_velocity)
    {
        UpdateWithTargetPosition(target);
    }

    void UpdateWithTargetPosition(Vector3 target)
    {
        Vector3 relativeVector = transform.InverseTransformPoint(target);
        // Atan2 of the local x and z gives the signed angle to the target, e.g. a point 10 right
        // and 10 ahead gives 45 degrees, which with steerMaxAngle 40 is clamped to 40.
        float newSteer = Mathf.Atan2(relativeVector.x, relativeVector.z);
        newSteer *= Mathf.Rad2Deg;
        newSteer = Mathf.Clamp(newSteer, -steerMaxAngle, steerMaxAngle);
        FLWheel.steerAngle = newSteer;
        FRWheel.steerAngle = newSteer;

        if (hasWheelContact && !ai.IsStopped())
        {
            if (currentSpeed < maxSpeed && currentSpeed > -maxBackSpeed)
            {
                // Torque is maxTorque divided by the current gear's top speed, scaled by
                // steerMaxAngle, e.g. 100 / 20 * 40 gives 200 in a gear topping out at 20.
                FLWheel.motorTorque = (maxTorque / gearSpeed[currentGear]) * steerMaxAngle;
                FRWheel.motorTorque = (maxTorque / gearSpeed[currentGear]) * steerMaxAngle;
            }
            else
            {
                FLWheel.motorTorque = 0;
                FRWheel.motorTorque = 0;
            }
            if (Mathf.Abs(newSteer) > 15 && m_rigidbody.velocity.magnitude > 5)
            {
                FLWheel.brakeTorque = maxBrake;
                FRWheel.brakeTorque = maxBrake;
            }
            else
            {
                FLWheel.brakeTorque = 0;
                FRWheel.brakeTorque = 0;
            }
        }
        else
        {
            FLWheel.motorTorque = 0;
            FRWheel.motorTorque = 0;
        }

        hasWheelContact = false;
    }

    void FixedUpdate()
    {
        // Circumference times rpm times 60 over 1000 gives distance per hour divided by 1000; the
        // next line replaces this value, so the speed comes from the right front wheel and is then
        // rounded.
        currentSpeed = 2 * Mathf.PI * FLWheel.radius * FLWheel.rpm * 60 / 1000;
        currentSpeed = 2 * Mathf.PI * FRWheel.radius * FRWheel.rpm * 60 / 1000;
        currentSpeed = Mathf.Round(currentSpeed);
        GearSound();
        SetCurGear();
    }

    void SetCurGear()
    {
        // Picks the first gear whose top speed exceeds the current speed, e.g. gearSpeed {20, 40,
        // 60} at speed 35 gives gear 1; if none does, the previous gear stays.
        for (int i = 0, l = gearSpeed.Length; i < l; i++)
        {
            if (gearSpeed[i] > currentSpeed)
            {
                currentGear = i;
                break;
            }
        }
    }

    void GearSound()
    {
        float minGearSpeed = 0;
        float maxGearSpeed = 0;
        float pitch = 0;
        switch (currentGear)
        {
            case (0):
                {
                    minGearSpeed = 0;
                    maxGearSpeed = gearSpeed[currentGear];
                }
                break;
            default:
                {
                    minGearSpeed = gearSpeed[currentGear - 1];
                    maxGearSpeed = gearSpeed[currentGear];
                }
                break;
        }
        pitch = (Mathf.Abs(currentSpeed) - minGearSpeed) / (maxGearSpeed - minGearSpeed) + 1;
    }

    void OnCollisionStay(Collision collision)
    {
        //we are not in contact with any ground so we cannot move, 
        //otherwise we have contact and we can start rolling!

        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.thisCollider.transform == Wheels[0])
            {
                hasWheelContact = true;
            }
            if (contact.thisCollider.transform == Wheels[1])
            {
                hasWheelContact = true;
            }
            if (contact.thisCollider.transform == Wheels[2])
            {
                hasWheelContact = true;
            }
            if (contact.thisCollider.transform == Wheels[3])
            {
                hasWheelContact = true;
            }
        }
    }
}
