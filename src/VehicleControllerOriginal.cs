/*
 * A vehicle controller that moves the car by setting its transform directly rather than through
 * physics forces: each UpdateLegacy call clears the brake lights, spins the wheel meshes, steps
 * the position by the given speed and eases the heading toward the given direction. Stop zeroes
 * the AI velocity and any rigidbody motion and lights the brake lights, which the next
 * UpdateLegacy turns off again. Lights and blinkers are shown or hidden by activating their
 * GameObjects.
 */
using UnityEngine;

public class VehicleControllerOriginal : VehicleControllerBase
{
    public Transform[] m_lightsFront;
    public Transform[] m_lightsRear;
    public Transform[] m_lightsBlinkerRight;
    public Transform[] m_lightsBlinkerLeft;
    public Transform[] m_wheelsFront;
    public Transform[] m_wheelsRear;
    public enum AxisType
    {
        X,
        Y,
        Z,
        NONE
    }
    public AxisType m_wheelAxis;
    public float m_turnSpeed = 2f;
    public float m_wheelRotMultiplier = 1f;

    public override void Awake()
    {
        base.Awake();

        // Front lights are only switched on here; when the flag is off they keep whatever state
        // the scene gave them.
        if (m_frontLightsEnabled)
        {
            FrontLights(m_frontLightsEnabled);
        }
    }

    /// <summary>
    /// All movement happens in UpdateLegacy, so calls here change nothing.
    /// </summary>
    public override void UpdateController(Vector3 target, float m_velocity)
    {
    }

    public override void UpdateLegacy(Vector3 dir, Vector3 speed, float m_velocity)
    {
        //turn off brake lights
        for (int i = 0; i < m_lightsRear.Length; i++)
        {
            if (m_lightsRear[i].gameObject.activeSelf)
            {
                m_lightsRear[i].gameObject.SetActive(false);
            }
        }

        //rotate the wheels
        Vector3 axisVector = Vector3.zero;

        if (m_wheelAxis == AxisType.X)
        {
            axisVector = new Vector3(1, 0, 0);
        }
        else if (m_wheelAxis == AxisType.Y)
        {
            axisVector = new Vector3(0, 1, 0);
        }
        else if (m_wheelAxis == AxisType.Z)
        {
            axisVector = new Vector3(0, 0, 1);
        }

        // The angle is in degrees per call and is not scaled by frame time, e.g. m_velocity 10
        // with multiplier 1 turns each wheel 10 degrees every update; NONE leaves the axis at
        // zero.
        for (int i = 0; i < m_wheelsFront.Length; i++)
        {
            m_wheelsFront[i].transform.Rotate(axisVector, m_velocity * m_wheelRotMultiplier);
        }
        for (int i = 0; i < m_wheelsRear.Length; i++)
        {
            m_wheelsRear[i].transform.Rotate(axisVector, m_velocity * m_wheelRotMultiplier);
        }

        //move forward by original controller.
        transform.position += (speed * Time.deltaTime);

        //set steeting angle to moving direction.
        transform.forward = Vector3.Lerp(transform.forward, dir.normalized, m_turnSpeed * Time.deltaTime);
    }

    public override void Stop()
    {
        ai.m_velocity = 0;

        if (m_rigidbody)
        {
            // Vector3.one times the just-zeroed velocity is a zero vector, so both linear and
            // angular motion stop.
            m_rigidbody.velocity = Vector3.one * ai.m_velocity;
            m_rigidbody.angularVelocity = Vector3.one * ai.m_velocity;
        }

        //turn on brake lights
        for (int i = 0; i < m_lightsRear.Length; i++)
        {
            m_lightsRear[i].gameObject.SetActive(true);
        }
    }

    public override void FrontLights(bool a_enabled, bool a_recordInput = true)
    {
        for (int i = 0; i < m_lightsFront.Length; i++)
        {
            m_lightsFront[i].gameObject.SetActive(a_enabled);
        }
    }

    public override void LeftBlinker(bool isOn)
    {
        for(int i=0; i<m_lightsBlinkerLeft.Length; i ++)
        {
            if(isOn)
            {
                // While on, each call flips every light, so the blink rate equals the rate at
                // which the caller calls this; passing false forces them all off.
                m_lightsBlinkerLeft[i].gameObject.SetActive(!m_lightsBlinkerLeft[i].gameObject.activeSelf);
            }
            else
            {
                m_lightsBlinkerLeft[i].gameObject.SetActive(isOn);
            }
        }
    }

    public override void RightBlinker(bool isOn)
    {
        for (int i = 0; i < m_lightsBlinkerRight.Length; i++)
        {
            if (isOn)
            {
                m_lightsBlinkerRight[i].gameObject.SetActive(!m_lightsBlinkerRight[i].gameObject.activeSelf);
            }
            else
            {
                m_lightsBlinkerRight[i].gameObject.SetActive(isOn);
            }
        }
    }

    public override void UseGravity(bool useGravity)
    {
        if(m_rigidbody)
        {
            m_rigidbody.useGravity = useGravity;
        }

        base.UseGravity(useGravity);
    }
}
