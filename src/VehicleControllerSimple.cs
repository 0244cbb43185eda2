using UnityEngine;

/// <summary>
/// Uses unitys rigidbody physics by applying new forces for turning and moving motion.
/// </summary>
public class VehicleControllerSimple : MonoBehaviour {

    public Transform[] frontWheels;
    public Transform[] rearWheels;

    [HideInInspector]
    public bool crashed;

    public bool upSideDown;

    public Transform CoM;

    private Vector3 velo = Vector3.zero;
    private Vector3 engineForce = Vector3.zero;
    private Vector3 impulse = Vector3.zero;

    Rigidbody body;
    Transform myTransform;
    float mySpeed;
    Vector3 tempVec;
    Vector3 flatVelo;
    Vector3 flatDir;

    float slideSpeed;

    float actualGrip;

    Vector3 dir;

    float brake;

    float lastSpeed;
    float speed;

    float myAccel;

    public float turnSpeed = 3;

    public float carGrip = 70;
    public float maxSpeed = 50;
    public float maxSpeedToTurn = 0.2f;
    public float EngineTorque = 600;
    public float maxAcceleration = 5;
    public float brakeTorque = 400;

    private AudioSource audioSource;

    float steering;
    float throttle;

    void Awake()
    {
        myTransform = transform;
        body = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();

        if (CoM != null)
        {
            body.centerOfMass = CoM.localPosition;
        }
    }

    void Start() { }

    void Update() 
    {
        throttle = Input.GetAxis("Vertical");
        steering = Input.GetAxis("Horizontal");

        RotateVisualWheels(steering);

        SuperSimplePhysicsUpdate(throttle, steering);
    }

    float rotation;
    Vector3 rotationAmount;

    void RotateVisualWheels(float steering)
    {
        // The speed along the heading (negative in reverse) from the previous physics update, so
        // the wheels lag one frame.
        float amount = Vector3.Dot(flatVelo, flatDir) * 1.6f * Time.deltaTime;			//rotate forwards/backwards
        rotation += amount;
        // 57.2957795 converts radians to degrees.
        rotationAmount = Vector3.right * amount * 57.2957795f;

        for (int i = 0; i < frontWheels.Length; i++)
        {
            // Front wheels take an absolute angle so steering can be set on Y; the steering input
            // (-1 to 1) is used as degrees directly.
            frontWheels[i].localEulerAngles = new Vector3((rotation * 57.2957795f), steering, 0);
        }

        for (int i = 0; i < rearWheels.Length; i++)
        {
            rearWheels[i].Rotate(rotationAmount);
        }
    }

    void SuperSimplePhysicsUpdate(float throttle, float steering)
    {
        velo = body.velocity;

        tempVec = new Vector3(velo.x, 0, velo.z);
        flatVelo = tempVec;													//flatten velocity to know Which Speed We Go

        dir = myTransform.TransformDirection(Vector3.forward);				//world forward
        tempVec = new Vector3(dir.x, 0, dir.z);
        flatDir = Vector3.Normalize (tempVec);								//flatten and normalize

        // Sideways velocity component; the grip impulse below pushes against it.
        slideSpeed = Vector3.Dot(myTransform.right, flatVelo);			        //how fast do we strife or slide?
        mySpeed = flatVelo.magnitude;											//just to track the game speed

        engineForce = flatDir * (EngineTorque * 10f * throttle) * body.mass;	//This is how the car move forwards

        // Grip falls from 100 at standstill to carGrip at speed 50, e.g. speed 25 with carGrip 70
        // gives 85; beyond 50 the lerp clamps.
        actualGrip = Mathf.Lerp(100f, carGrip, mySpeed * 0.02f);				//Lower grip at higher Speeds

        impulse = myTransform.right                                             //the racing line impulse 
            * (- slideSpeed                                                     //that is based on how emuch the car is flung sideways
            * body.mass                                                         //times the mass of the car to give the forces more umpf
            * Mathf.Abs(Physics.gravity.y)                                      //multiplying by gravity for real
            * actualGrip);                                                      //ajdusted for grip characteristics
    }
    void FixedUpdate()
    {
        if (!crashed && !upSideDown)
        {
            // At the default 0.02 fixed step th is 1; a 0.01 step gives 2.
            float th = 0.02f / Time.fixedDeltaTime;								//forces forces and constantly changing update makes it hard to tweak values, so normalized (more or less stable) values are needed. 

            if (mySpeed < maxSpeed)												//if game speed is less than the car could go, add more power!
            {
                if (frontWheels != null &&
                   frontWheels.Length > 0)
                {
                    // The force acts at the car's centre in x and z but at the front wheel height,
                    // lowering the point of push.
                    body.AddForceAtPosition(																//the forces that move the car forward, need to be applied to the wheels pefrorming the "work" - hmmm
                        (engineForce * Time.deltaTime * th),  
                        new Vector3(myTransform.position.x, frontWheels[0].transform.position.y, myTransform.position.z)
                        );
                }
                else
                {
                    body.AddForce(engineForce * Time.deltaTime * th);
                }
            }

            if (mySpeed > maxSpeedToTurn)										//only turn the frontWheels if the car (game representation, not the visual mesh of the car) is actually travelling some kind of speed. Game feel feature / Stable behaviour
            {
                Quaternion newRot = Quaternion.Euler(new Vector3(0f, turnSpeed * steering, 0f));
                body.MoveRotation(body.rotation * newRot);
            }

            // brake is never assigned, so this branch stays inactive.
            if (brake > 0)
            {
                if (body.velocity.sqrMagnitude > 0 &&
                   frontWheels != null && frontWheels.Length > 0)
                {
                    body.AddForceAtPosition(                                                        //because it is also quite unstable, we add the slowing down force/"brake" at the frontwheels, Unity suffers from lack ofc angular drag, so any tipping may instantly flip the car over.
                        - body.velocity.normalized * brakeTorque * brake * Time.deltaTime * th,
                         new Vector3(myTransform.position.x, frontWheels[0].transform.position.y, myTransform.position.z)
                    );
                }
            }

            body.AddForce(impulse * Time.deltaTime * th);						//apply the impulse - again stabilized by th to make it as stable as possible.

        }

        // Acceleration from this step's speed against the last step's.
        speed = body.velocity.magnitude;
        myAccel = (speed - lastSpeed) / Time.deltaTime;						//Max Acceleration is unrealistic, but again game play is key.

        // Drag rises by 0.1 per step while accelerating too hard and falls back toward a floor of
        // 0.1 otherwise.
        if (myAccel > maxAcceleration)
        {
            body.drag += 0.1f;
        }
        else if (body.drag > 0.1f)
        {
            body.drag -= 0.1f;
        }

        if (body.drag < speed / 125f)
        {
            body.drag = speed / 125f; 
        }

        lastSpeed = speed;

        // Down force grows with speed, pressing the car to the ground.
        body.AddForce(-myTransform.up * body.velocity.magnitude);				//Because of the unstable nature of the unity physics, some weird angles can dampen / counter the accumulation of forces that are acting upon the car. So to help it stick to the ground a little bit, a constant downward force is applied.
    }

}
