/*
 * Drives a traffic car along linked TrafficSystemNode waypoints, deciding each frame whether to
 * stop, follow, slow down or reverse. CarInfo is a serializable record that pairs a CarDamage with
 * a preview object and a spawn probability from 0 to 1. Update reads state that other members set:
 * TrafficLight comes from AssignTrafficLight, CrashDetected and Reverse come from the collision
 * callbacks through Crashed, and the not-moved flag comes from the TrackPosition coroutine that
 * Init starts. While moving, Update scales speed by the distance to a same-side car found by two
 * forward raycasts, passes the offset node position and speed to AwesomeController, and calls
 * SetNextNode once the car is close to the node. Light handling is done in CrossIntersection and
 * DriveThroughLights; when reversing is enabled, BackItUp replaces the rest of Update until its
 * timer or its clear-path test ends it. Init must run before Update, because the CarDamage and
 * controller references are fetched there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CarInfo
{
	public CarDamage		carInfo;
	public GameObject		carPreview;
	/// <summary>
	/// The Range attribute only limits the inspector slider; values assigned from code are not
	/// clamped.
	/// </summary>
	[Range(0f,1f)] public	float		spawnProbability;
}

public class AwesomeTrafficAI : MonoBehaviour
{
	/// <summary>
	/// Fetched with GetComponent in Init when left empty in the inspector.
	/// </summary>
	public AwesomeController 	controller;
	public LayerMask			vehicleLayer;
	public LayerMask			obstacleLayers;
	
	/// <summary>
	/// Current target node; SetNextNode replaces it and resets both speed caps from its speed
	/// limit.
	/// </summary>
	public TrafficSystemNode	m_nextNode;
    private TrafficSystemNode	m_lastNode;
    public bool 				m_useRoadSpeedLimits = false;
    public float 				m_velocityMin = 0f;
    /// <summary>
    /// Base cap that m_velocityMax returns to after being lowered to copy a car ahead; it always
    /// includes this car's m_speedVariation.
    /// </summary>
    [HideInInspector] public float              m_velocityMaxOriginal;
    public float 				m_velocity = 0f;
    public Rigidbody			m_rigidbody;
	
    /// <summary>
    /// Distance below which Update treats the node as reached and asks it for the next one.
    /// </summary>
    public float				m_nextNodeThreshold = 1f;
    /// <summary>
    /// Added to the car position before the distance to the node is measured, so it moves the point
    /// that has to reach the node; the gizmo cube marks it.
    /// </summary>
    public Vector3 				m_offsetPosVal = Vector3.zero;
	public float 				m_velocityMax = 5f;
	public float				m_maxTurnVelocity = 5f;
	public float				m_accelerationRate = 10f;
    /// <summary>
    /// Braking rate as a fraction of m_accelerationRate, so the defaults of 10 and 0.4 give 4 units
    /// per second squared.
    /// </summary>
    [Range(0.0f, 1.0f)] public float m_decelerationPercentage = 0.4f;
    [Range(0.0f, 1.0f)] public float m_randomLaneChange = 0.2f;
    [Range(0.0f, 1.0f)] public float m_randomChanceToOvertake = 0.5f;
    [Range(0.0f, 1.0f)] public float m_chanceOfUsingOfframp = 0.2f;
    [Range(0.0f, 1.0f)] public float m_chanceOfDirChange = 0.2f;

    public float 				m_obstacleCheckDistance = 2f;
    public float 				m_obstacleCheckRadius = 1f;
    /// <summary>
    /// Update runs its movement logic only once m_waitTimer reaches m_waitTime and then resets the
    /// timer; with m_waitTime at its default 0, every frame passes.
    /// </summary>
    protected float 			m_waitTime;
    protected float 			m_waitTimer;
    /// <summary>
    /// Also the divisor for speed scaling behind another car, so it sets the distance at which
    /// following begins to slow this car.
    /// </summary>
    [Range(0f, 100f)] public 	float m_vehicleCheckDistRay = 14f;
    [Range(0f, 20f)] public float m_vehicleCheckDistLeftRayOffset = 1f; 
    [Range(0f, 20f)] public float m_vehicleCheckDistRightRayOffset = 1f;
    /// <summary>
    /// Fraction of m_vehicleCheckDistRay below which this car copies the speed cap of the car
    /// ahead; the defaults give 0.4 * 14 = 5.6 units.
    /// </summary>
    [Range(0f, 1f)] public float m_vehicleCheckDistRayMimicSpeedThreshold = 0.4f;
    public float 				m_intersectionCheckDistRay = 14f;
    public float 				m_vehicleCheckRadiusAtLightsCapsule = 1.15f;
    public float 				m_vehicleCheckDistAtLightsCapsule = 6f;
    public Vector3 				m_vehicleCheckOffset = Vector3.zero;
    public float 				m_waitTimeMin = 0.05f;
    public float 				m_waitTimeMax = 0.25f;
    
    /// <summary>
    /// True makes crash detection use trigger and collision stay; false makes it use collision
    /// enter and exit.
    /// </summary>
    public bool					m_strictCrashCheck = false;
    public bool 				m_playHornOnCrash = true;
    /// <summary>
    /// Seconds CrashDetected stays set, counted from the last call to Crashed.
    /// </summary>
    public float				m_timetoWaitAfterCrash = 4f;
    protected float				m_timetoWaitAfterCrashTimer = 0f;

    private int                 m_crashes = 0;
    protected float				m_returnToOriginalVelocityTimer = 0f;
    /// <summary>
    /// Seconds a lowered m_velocityMax is kept before Update restores m_velocityMaxOriginal.
    /// </summary>
    protected float				m_returnToOriginalVelocityTimerMax = 10f;
    protected float				m_trafficLightCoolDown = 0f;
    /// <summary>
    /// AssignTrafficLight accepts a new light only when the cooldown is above this value.
    /// </summary>
    public float				m_trafficLightCoolDownMax = 3f;
    /// <summary>
    /// Rolled in Init from 0.1 to 0.5 s; it is how long this car may still enter on yellow.
    /// </summary>
    private float				m_trafficLightYellowEnterDuration = 0f;
    private float				m_trafficLightYellowEnterDurationTimer = 0f;
    /// <summary>
    /// Counts seconds of standing still with no light and no same-side car ahead; at
    /// m_stuckReverseTimerMax Update sets Reverse.
    /// </summary>
    protected float				m_stuckReverseTimer = 0f;
    public float				m_stuckReverseTimerMax = 5f;
    public bool 				m_killOnEmptyPath = false;
    private Vector3 			m_previousPos = Vector3.zero;
    private bool 				m_hasNotMovedSinceLastCheck = false;

    /// <summary>
    /// Init sets this to true; Update adds acceleration only while it is true.
    /// </summary>
    public bool Accelerate { get; set; }
    /// <summary>
    /// Cleared at the start of every Update and set again by the waiting, obstacle and light
    /// checks, so a stop lasts only while its cause holds.
    /// </summary>
    public bool StopMoving { get; set; }
    public AwesomeTrafficAI VehicleInSights { get; set; }
    /// <summary>
    /// Copied from the car ahead whenever that car is in sight and not mutually in sight.
    /// </summary>
    public bool Jammed { get; set; }
    public bool	CrashDetected { get; set; }
    public TrafficSystemTrafficLight TrafficLight { get; set; }
    public bool	WaitingForTraffic { get; set; }

    //reversing
    public bool m_enableReverse = false;
    /// <summary>
    /// Set by the stuck timer and by Crashed; Update acts on it only while m_enableReverse is true.
    /// </summary>
    public bool Reverse = false;
    public float m_reverseMinTime = 3f;
    public float m_reverseMaxTime = 5f;
    /// <summary>
    /// Seconds spent in the current reverse; BackItUp resets it whenever reversing ends.
    /// </summary>
    private float reverseTimer = 0f;
    /// <summary>
    /// Forward ray length that BackItUp uses to decide whether the way ahead is still blocked.
    /// </summary>
    public float m_reverseRayLength = 5f;
    public float m_reverseRayLengthBack = 5f;
    private Vector3 reversePosition = Vector3.zero;
    //player
    public bool playerControlled = false;
    /// <summary>
    /// Cached in Awake so that every position and direction read uses the same transform reference.
    /// </summary>
    [HideInInspector] public Transform carTrans;
    /// <summary>
    /// Rolled once per Init; the value is added to every speed cap the car takes from a node.
    /// </summary>
    protected float m_speedVariation;
    protected float m_lanePosVariation;
    CarDamage car;
    /// <summary>
    /// Runs before Init, so carTrans is already set when Init starts TrackPosition.
    /// </summary>
    void Awake()
    {
	    carTrans = transform;
    }
    // Initialize and register vehicle
    public void Init(Color carColor)
    {
	    // Re-enables the component; the car and controller references are fetched only here, so
	    // Update depends on Init having run.
	    enabled = true;
	    if (car == null) car = GetComponent<CarDamage>();
	    
	    car.SetColor(carColor);
	    
	    // Register vehicle on traffic system
		if (TrafficSystem.Instance) TrafficSystem.Instance.RegisterVehicle(this);

		// Reset traffic light
		TrafficLight = null;
		StopMoving = false;
		Accelerate = true;
		CrashDetected = false;
		WaitingForTraffic = false;
		// Starting one second above the maximum makes sure the first AssignTrafficLight call is
		// accepted.
		m_trafficLightCoolDown = m_trafficLightCoolDownMax + 1f;
		m_trafficLightYellowEnterDuration = Random.Range(0.1f, 0.5f);
		// Until the first SetNextNode call, the last node and the next node are the same.
		m_lastNode = m_nextNode;

		if (controller == null) controller = GetComponent<AwesomeController>();

		if (TrafficSystem.Instance)
		{
			// Example: a global speed variation of 2 gives a per-car bonus between 0 and 2, and a
			// lane variation of 0.5 gives an offset between -0.5 and 0.5.
			m_speedVariation = Random.Range(0f, TrafficSystem.Instance.m_globalSpeedVariation);
			m_lanePosVariation = Random.Range(-TrafficSystem.Instance.m_globalLanePosVariation, TrafficSystem.Instance.m_globalLanePosVariation);
		}
		
		// Only the base cap is set here; m_velocityMax keeps its inspector value until SetNextNode
		// or the restore timer replaces it.
		m_velocityMaxOriginal = m_velocityMax + m_speedVariation;
		StartCoroutine(TrackPosition());
	}

	/// <summary>
	/// Per frame the order is: reverse takeover, light cooldown, crash timer, stuck timer, speed
	/// restore, wait throttle, obstacle and light checks, then driving or stopping.
	/// </summary>
	public virtual void Update()
	{
		if (playerControlled) return;
		
		StopMoving = false;

		// Reversing skips everything else, including the crash timer, so a crash cannot clear
		// while the car backs up.
		if (m_enableReverse && Reverse)
		{
			BackItUp();
			return;
		}
		
		// The cooldown grows only while no light is held, and AssignTrafficLight resets it.
		if (!TrafficLight) m_trafficLightCoolDown += Time.deltaTime;

		// Check if vehicle is waiting for behind even if it has next path,
		// it's used for node that starts/switch road where need to wait for vehicles on that road to pass by.
		if (WaitingForTraffic) StopMoving = true;
		
		// Crash check
		if (CrashDetected)
		{
			// CrashOverCheck clears CrashDetected once this timer reaches m_timetoWaitAfterCrash.
			m_timetoWaitAfterCrashTimer += Time.deltaTime;
			CrashOverCheck();		
		}

		// Setting Reverse has no effect unless m_enableReverse is true.
		if (m_stuckReverseTimer >= m_stuckReverseTimerMax)
		{
			Reverse = true;
		}

		// If hasn't moved since last check and there is no traffic light to wait on/at and no vehicle on same side in sight, start timer.
		if (m_hasNotMovedSinceLastCheck && !TrafficLight &&
		    (!VehicleInSights || !VehicleIsOnSameSide(VehicleInSights)))
		{
			// The flag comes from TrackPosition, which checks once per second, so with the default
			// maximum of 5 the car starts reversing after about 5 to 6 seconds of standing still.
			m_stuckReverseTimer += Time.deltaTime;
		}
        else m_stuckReverseTimer = 0f;

		// Reset velocity to original
		if (!m_useRoadSpeedLimits && m_velocityMaxOriginal != m_velocityMax)
		{
			// Example: copying a slower car lowers the cap from 6 to 3, and 10 seconds later the
			// cap is back to 6 even if the car is still behind it.
			m_returnToOriginalVelocityTimer += Time.deltaTime;

			if (m_returnToOriginalVelocityTimer >= m_returnToOriginalVelocityTimerMax)
			{
				m_velocityMax = m_velocityMaxOriginal;
				m_returnToOriginalVelocityTimer = 0f;
			}
		}

		m_waitTimer += Time.deltaTime;
		if (m_waitTimer < m_waitTime) return;
		m_waitTimer = 0f;

		// Stop if an obstacle is right ahead
		if (m_nextNode && IsAboutToCrash()) StopMoving = true;

		// May set StopMoving while a traffic light is held; the next condition depends on it.
		CrossIntersection();
		
		if (!StopMoving && m_nextNode && !CrashDetected)
		{
			// Queried again each time the logic runs; null when neither forward ray hits a
			// same-side car.
			VehicleInSights = GetVehicleInFront();
			
			float _speedDecrease = 1f;

			// Skips slowing down when the car ahead has this car as its own VehicleInSights, so
			// two cars that each see the other do not both slow down.
			if (VehicleInSights != null && !(VehicleInSights.VehicleInSights != null && VehicleInSights.VehicleInSights == this))
			{
				var _dist = (carTrans.position - VehicleInSights.carTrans.position);
				// Example: a car 7 units ahead with the default ray of 14 gives 0.5, which halves
				// both the acceleration and the target cap below.
				_speedDecrease = Mathf.Clamp(_dist.magnitude/m_vehicleCheckDistRay, 0f, 1f);

				// Copying the cap ahead lowers m_velocityMax, and the restore timer in Update or
				// the next SetNextNode raises it again.
				if (_speedDecrease < m_vehicleCheckDistRayMimicSpeedThreshold)
				{
					// Mimic vehicle infront speed if close enough
					m_velocityMax = VehicleInSights.m_velocityMax;
				}

				Jammed = VehicleInSights.Jammed;
			}
				
			if (Accelerate)	
			{
				// On a node that is not primary, acceleration stops once the speed reaches
				// m_maxTurnVelocity.
				if (m_nextNode.m_isPrimary || m_velocity < m_maxTurnVelocity) m_velocity += m_accelerationRate * _speedDecrease * Time.deltaTime;
			}
			
			float _mim = m_velocityMax * _speedDecrease;

            if (_mim > m_velocity || (!m_nextNode.m_isPrimary && m_velocity >= m_maxTurnVelocity))
            {
                m_velocity -= m_accelerationRate * m_decelerationPercentage * Time.deltaTime;
            }
            else
            {
                m_velocity = _mim;
            }
            // The final clamp keeps speed between m_velocityMin and the current m_velocityMax,
            // whatever the branches above did.
            m_velocity = Mathf.Clamp(m_velocity, m_velocityMin, m_velocityMax);

            Vector3    _nodePos = m_nextNode.transform.position;
            // The same offset goes into both x and z, so the shift is diagonal in world space and
            // does not follow the road direction.
            _nodePos.x += m_lanePosVariation;
            _nodePos.z += m_lanePosVariation;

            // Move vehicle with controller (advanced)
            if (!StopMoving) controller.UpdateController(_nodePos, m_velocity);
            
			//Check if we've gotten close enough to target node to start processing next node
			_nodePos -= carTrans.position + m_offsetPosVal;
			// The vector from the offset car point to the node gives both the legacy velocity
			// direction and the arrival distance.
			Vector3 _velLegacy = _nodePos.normalized * m_velocity;

			controller.UpdateLegacy(_nodePos, _velLegacy, m_velocity);
			
			// Example: the car is 0.8 units from the node with a threshold of 1, so the node hands
			// over its successor for this car.
			if (_nodePos.magnitude < m_nextNodeThreshold)
			{
				SetNextNode(m_nextNode.GetNextNode(this, true));
			}
		}
		else if (CrashDetected)
		{
			controller.Stop();
		}
		else if (StopMoving)
		{
			controller.Stop();
		}
	}
    
	
	/// <summary>
	/// The checks run in order and the first match wins: red light, car ahead, blocked exit, yellow
	/// window, then green. TrafficLight stays set until DriveThroughLights clears it, so the car
	/// checks again every time the logic runs.
	/// </summary>
	private void CrossIntersection()
	{
		// Make sure car should not be crossing intersection
		if (!StopMoving && TrafficLight && !CrashDetected)
		{
			if (TrafficLight.m_status == TrafficSystemTrafficLight.Status.RED)
			{
				// Stop at the light
				StopMoving = true;
			}
			else if (GetVehicleInFront() != null && !TrafficLight.IgnoreCanFitAcrossIntersectionCheck())
			{
				// Stop we have vehicle in sight
				StopMoving = true;
			}
			else if (!CanFitAcrossIntersection() && !TrafficLight.IgnoreCanFitAcrossIntersectionCheck())
			{
				// Stop if we have vehicles crossing on next road
				StopMoving = true;
			}
			else if (TrafficLight.m_status == TrafficSystemTrafficLight.Status.YELLOW)
			{
				// Counted only while the car is held at yellow; example: with a window of 0.3 s, a
				// car still waiting 0.4 s after yellow stops.
				m_trafficLightYellowEnterDurationTimer += Time.deltaTime;

				if (m_trafficLightYellowEnterDurationTimer <= m_trafficLightYellowEnterDuration) DriveThroughLights();
				else StopMoving = true;
			}
			else if(TrafficLight.m_status == TrafficSystemTrafficLight.Status.GREEN)
			{
                DriveThroughLights();
			}
        }
	}


    /// <summary>
    /// Clearing TrafficLight releases the car from CrossIntersection and lets the cooldown for the
    /// next AssignTrafficLight run.
    /// </summary>
    private void DriveThroughLights()
    {
        if (TrafficLight.m_intersection)
        {
            if (TrafficLight.m_intersection.m_intersectionSystem == TrafficSystemIntersection.IntersectionSystem.SINGLE)
            {
                TrafficLight = null;
                StopMoving = false;
				m_trafficLightYellowEnterDurationTimer = 0f;
            }
			else if (TrafficLight.m_intersection.m_intersectionSystem == TrafficSystemIntersection.IntersectionSystem.DUAL)
            {
                // On DUAL intersections a left turn waits at the light unless the light allows
                // turning left at any time.
                if (IsTurningIntoIncomingTraffic()) StopMoving = true;
				else
				{
					TrafficLight = null;
                	StopMoving = false;
					m_trafficLightYellowEnterDurationTimer = 0f;
				}
            }
        }
        else
        {
            Debug.LogWarning("Traffic System Traffic Light is missing a parent intersection! See the example traffic system intersection and the structure setup as this is what you need to mimic");
        }

        // The yellow timer restarts on every call, including when a DUAL left turn is still held.
        m_trafficLightYellowEnterDurationTimer = 0f;
    }

    /// <summary>
    /// Every 30 s, if m_nextNode has not changed, the car jumps to the first other node under the
    /// same parent.
    /// </summary>
    private IEnumerator PreventJam()
	{
		TrafficSystemNode _n = m_nextNode;
		
		while (true)
		{
			yield return new WaitForSeconds(30f);

			// Are we still on same node since 30 seconds back, then we're jammed and we need to move away..
			if (_n == m_nextNode)
			{
				// Lets just find any free node and set our next node
				TrafficSystemNode[] _nodes = m_nextNode.transform.parent.GetComponentsInChildren<TrafficSystemNode>();
				
				// Hierarchy order decides which node is taken, not distance or direction.
				for (int i = 0; i < _nodes.Length; i++)
				{
					if (_nodes[i] != m_nextNode)
					{
						SetNextNode(_nodes[i]);
						break;
					}
				}
			}

			_n = m_nextNode;
		}
	}

	/// <summary>
	/// Runs once per second until playerControlled is set and writes the flag that the stuck timer
	/// and IsStuck read.
	/// </summary>
	private IEnumerator TrackPosition()
	{
		while (!playerControlled)
		{
			Vector3 _dist = (carTrans.position - m_previousPos);
            // m_previousPos moves only when the car has gone more than 1 unit, so slow creeping
            // adds up: at 0.6 units per second the flag is true after 1 s and cleared after 2 s.
            if (_dist.magnitude <= 1f)
			{
				m_hasNotMovedSinceLastCheck = true;
			}
			else
			{
				m_hasNotMovedSinceLastCheck = false;
				m_previousPos = carTrans.position;
			}

			yield return new WaitForSeconds(1f);
		}
	}

	// Assign traffic light to vehicle
	public void AssignTrafficLight(TrafficSystemTrafficLight _trafficLight)
	{
		// Every call resets the cooldown, accepted or not, so a new light is taken only after more
		// than m_trafficLightCoolDownMax seconds with no calls and no light held.
		if (m_trafficLightCoolDown > m_trafficLightCoolDownMax)
		{
			TrafficLight = _trafficLight;
		}

		m_trafficLightCoolDown = 0f;
	}
	
	/// <summary>
	/// Keeps the node being left so the null-path warning can name it and its road piece.
	/// </summary>
	public void SetNextNode(TrafficSystemNode _node)
	{
		m_lastNode = m_nextNode;

		m_nextNode = _node;
		
		if (m_nextNode == null)
		{
			Debug.LogWarning("Vehicle node invalid, check all nodes on this road piece have correct links as this is probably the issue!: \"" + m_lastNode.Parent.name + "\" -> Previous Node was: \"" + m_lastNode.name + "\"\nTIP: In \"Editor Mode\" try clicking on the road piece then clicking off it as this should remove any null links.");
			if (m_killOnEmptyPath) Debug.Log("Vehicle set to kill on empty path so we will destroy vehicle " + gameObject.name);
		}
		else
		{
			// The new limit replaces any copied cap and becomes the new base for the restore
			// timer.
			m_velocityMaxOriginal = m_nextNode.GetSpeedLimit() + m_speedVariation;
			m_velocityMax = m_velocityMaxOriginal;
		}
	}

	public bool CanFitAcrossIntersection()
	{
		// With gravity disabled on the rigidbody, the exit is reported as free without casting.
		if (!m_rigidbody.useGravity) return true;

		RaycastHit[] _hits = Physics.RaycastAll(carTrans.position + m_vehicleCheckOffset, carTrans.forward, m_intersectionCheckDistRay, vehicleLayer);

		for (int i = 0; i < _hits.Length; i++)
		{
			AwesomeTrafficAI _v = _hits[i].transform.GetComponent<AwesomeTrafficAI>();

			// Only a same-side car that is stopped blocks the exit; a moving car or a car on the
			// other side is ignored, whatever its position along the ray.
			if (_v && _v != this && VehicleIsOnSameSide(_v) && _v.m_velocity <= 0f) return false;
		}

		return true;
	}

	public bool VehicleIsOnSameSide(AwesomeTrafficAI _vehicle)
	{
		// Compares against this car's own next node; without one (the path ended) no car is on its side.
		if (_vehicle && _vehicle.m_nextNode && m_nextNode && _vehicle.m_nextNode.m_driveSide == m_nextNode.m_driveSide) return true;
		return false;
	}

	/// <summary>
	/// Casts two parallel rays offset left and right; the right ray is tried only if the left one
	/// found no valid car. Rays are drawn white each call and red on a hit.
	/// </summary>
	public AwesomeTrafficAI GetVehicleInFront()
	{
		Debug.DrawLine(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset) + (carTrans.forward * m_vehicleCheckDistRay), Color.white);
		Debug.DrawLine(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset), carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset) + (carTrans.forward * m_vehicleCheckDistRay), Color.white);
		
		RaycastHit _hit;
		AwesomeTrafficAI _returnVeh = null;
		
		// Using left offset instead of center, due to the car is spawned from left side of road, so it always tries to overtake vehicle based on center
		if (Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward, out _hit, m_vehicleCheckDistRay, vehicleLayer))
		{
			AwesomeTrafficAI _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();

			if (_veh && _veh != this && VehicleIsOnSameSide(_veh))
			{
				// Vehicle is in sight, store and show debug
				_returnVeh = _veh;
	        	Debug.DrawLine(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset) + (carTrans.forward * m_vehicleCheckDistRay), Color.red);
	        }
        }
        if (_returnVeh == null && Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset), carTrans.forward, out _hit, m_vehicleCheckDistRay, vehicleLayer))
        {
        	AwesomeTrafficAI _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();

			if (_veh && _veh != this && VehicleIsOnSameSide(_veh))
			{
				// Vehicle is in sight, store and show debug
				_returnVeh = _veh;
	        	Debug.DrawLine(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset), carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset) + (carTrans.forward * m_vehicleCheckDistRay), Color.red);
	        }
        }
        
        return _returnVeh;
	}

	public bool IsAboutToCrash()
	{
        // The sphere center is m_obstacleCheckDistance ahead of the car's pivot along its forward
        // direction.
        return Physics.CheckSphere(carTrans.position + (carTrans.forward * m_obstacleCheckDistance), m_obstacleCheckRadius, obstacleLayers);
    }

    public bool IsTrafficJamOnUpcomingNodes()
    {
    	if (!m_nextNode) return false;

    	AwesomeTrafficAI _veh = null;
    	TrafficSystemNode _cur = m_nextNode;
    	bool _exit = false;
    	
    	return _exit;
    }
    
    public AwesomeTrafficAI VehicleExistsOnNode(TrafficSystemNode _node)
    {
    	if (!_node) return null;
    	
        // A zero-length sphere cast with radius 2 at the node, on all layers, finds cars around
        // it.
        RaycastHit[] _hits = Physics.SphereCastAll(_node.transform.position, 2f, carTrans.forward, 0f);

        for (int i = 0; i < _hits.Length; i++)
        {
        	AwesomeTrafficAI _v = _hits[i].transform.GetComponent<AwesomeTrafficAI>();

        	if (_v && _v != this)
        	{
        		// Returns the first stopped car found; moving cars on the node are ignored, and
        		// null means none was found.
        		if (_v.m_velocity <= 0f) return _v;
        	}
        }

        return null;
    }

    public bool IsStopped()
    {
    	if (m_velocity <= 0f) return true;
    	return false;
    }

    public bool IsStuck()
    {
    	// True only when the car is at or above its cap yet moved 1 unit or less at the last
    	// position check.
    	if (m_velocity >= m_velocityMax && m_hasNotMovedSinceLastCheck) return true;
    	return false;
    }

    // What to do if vehicle is to despawn from traffic system
    void OnDespawn()
    {
    	// Un-register vehicle on traffic system
    	if (TrafficSystem.Instance && this) TrafficSystem.Instance.UnRegisterVehicle(this);
	}

	/// <summary>
	/// A left turn wins over a right turn; each blinker call is followed by a wait of
	/// m_blinkerSpeed seconds, and both blinkers are switched off only when the next node is not
	/// CHANGE_LANE.
	/// </summary>
	private IEnumerator ProcessBlinkers()
	{
		while (true)
		{
			if (IsTurningLeft())
			{
				controller.LeftBlinker(true);
				yield return new WaitForSeconds(controller.m_blinkerSpeed);
			}
			else if (IsTurningRight())
			{
				controller.RightBlinker(true);
				yield return new WaitForSeconds(controller.m_blinkerSpeed);
			}
			else if (!IsTurning())
			{
				controller.LeftBlinker(false);
				controller.RightBlinker(false);
			}
			
			yield return null;
		}
	}

	public bool IsTurningRight()
	{
		if (!m_nextNode) return false;
		// A CHANGE_LANE node whose drive side is RIGHT counts as a right turn; any other road type
		// is not a turn.
		if (m_nextNode.m_roadType == TrafficSystem.RoadType.CHANGE_LANE && m_nextNode.m_driveSide == TrafficSystem.DriveSide.RIGHT) return true;
		return false;
	}

	public bool IsTurningIntoIncomingTraffic()
	{
		// Reads TrafficLight without a null check; its only caller here runs while a light is
		// held.
		return (IsTurningLeft() && !TrafficLight.m_turnLeftAnytime);
	}

	public bool IsTurningLeft()
	{
		if (!m_nextNode) return false;
		if (m_nextNode.m_roadType == TrafficSystem.RoadType.CHANGE_LANE && m_nextNode.m_driveSide == TrafficSystem.DriveSide.LEFT) return true;
		return false;
	}

	public bool IsTurning()
	{
		if (!m_nextNode) return false;
		if (m_nextNode.m_roadType == TrafficSystem.RoadType.CHANGE_LANE) return true;
		return false;
	}

	public void FrontLights(bool _enabled, bool _recordInput = true)
	{
		controller.FrontLights(_enabled, _recordInput);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// The cube marks the offset point that must reach the node, and the sphere marks the
		// obstacle check.
		Gizmos.DrawCube(transform.position + m_offsetPosVal, Vector3.one * 0.25f);
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position + m_vehicleCheckOffset + transform.forward * m_obstacleCheckDistance, m_obstacleCheckRadius);
	}
	
	void OnTriggerStay(Collider _obj)
	{
		// Fires on every physics step of overlap, and each Crashed call restarts the crash timer,
		// so recovery starts only after the contact ends.
		if (!m_strictCrashCheck) return;
		
		AwesomeTrafficAI _veh = _obj.GetComponent<AwesomeTrafficAI>();
		
		if (_veh && _veh != this)
		{
			Crashed(_obj.transform);
		}
		else
		{
			// NPCs count as a crash only in strict mode and only when not flagged invisible.
			NPC npc = _obj.GetComponent<NPC>();
			if(npc != null && !npc.settings.invisible)
			{
				Crashed(_obj.transform);
			}
		}
	}
    
	void OnCollisionStay(Collision _obj)
	{
		// Only other traffic cars keep a solid contact registered as a crash.
		if (!m_strictCrashCheck) return;
		
		AwesomeTrafficAI _veh = _obj.gameObject.GetComponent<AwesomeTrafficAI>();
		
		if (_veh && _veh != this)
		{
			Crashed(_obj.transform);
		}
	}

    void OnCollisionEnter(Collision _obj)
    {
	    // Collisions while reversing do not count as new crashes, so reversing is not cut short by
	    // what the car backs into. Without reversing enabled the flag never clears, so it is not read.
	    if (m_strictCrashCheck || (m_enableReverse && Reverse)) return;
	    
        // Only the first contact with another traffic car sounds the horn and registers a crash.
        AwesomeTrafficAI _veh = _obj.gameObject.GetComponent<AwesomeTrafficAI>();

        if (_veh && _veh != this)
        {
            if(m_playHornOnCrash) controller.PlaySoundHorn();
            Crashed(_obj.transform);
        }
    }

    /// <summary>
    /// Each call adds frame time to reverseTimer; after m_reverseMaxTime, reversing ends whatever
    /// the rays show.
    /// </summary>
    private void BackItUp()
    {
        // The hard cap; together with the clear-path exit below, this is what ends reversing.
        if (reverseTimer > m_reverseMaxTime)
        {
            Reverse = false;
            reverseTimer = 0f;
            return;
        }
        reverseTimer += Time.deltaTime;
        RaycastHit _hit;
        AwesomeTrafficAI _veh = null;
        bool isCrashBack = false;
        float _steering = 0;
        // Steering and throttle start at 0 and -1. A hit by the left rear ray gives 1 and -0.5, a
        // hit by the right rear ray gives -1 and -0.5, and no hit leaves 0 and -1.
        float _accel = -1f;
        // The forward rays use the same lateral offsets as GetVehicleInFront but the shorter
        // m_reverseRayLength.
        if (Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward, out _hit, m_reverseRayLength, vehicleLayer))
        {
            _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();
            Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward * m_reverseRayLength, Color.red);
        }
        else
        {
            Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward * m_reverseRayLength, Color.white);
		}
        if (_veh == null)
        {
            if (Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset), carTrans.forward, out _hit, m_reverseRayLength, vehicleLayer))
            {
                _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();
                Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward * m_reverseRayLength, Color.red);
            }
			else
			{
				Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistLeftRayOffset), carTrans.forward * m_reverseRayLength, Color.white);
			}
        }
        if (_veh == null)
        {
            // With no car ahead, the obstacle sphere decides whether the front is still blocked.
            if (IsAboutToCrash())
            {
                isCrashBack = true;
            }
        }
        
        // The front counts as clear when nothing is ahead, or when the car ahead is on the same
        // side, waiting at a light and m_reverseMinTime has passed.
        if ((!isCrashBack && _veh == null) || (_veh && VehicleIsOnSameSide(_veh) && _veh.TrafficLight != null && reverseTimer > m_reverseMinTime))
        {
            controller.UpdateDirect(0f, 0f, 1f);
			// Reversing ends once the velocity along the car's heading is no longer negative.
			if (carTrans.InverseTransformDirection(m_rigidbody.velocity).z >= 0f)
			{
				Reverse = false;
				reverseTimer = 0f;
                return;
			}
        }
        // Rear rays start at the same side offsets; the right rear ray is cast only when the left
        // one misses.
        if (Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), -carTrans.forward, out _hit, m_reverseRayLengthBack, vehicleLayer))
        {
            Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), -carTrans.forward * m_reverseRayLengthBack, Color.red);
            _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();
            _steering++;
            _accel+=0.5f;
        }
        else
        {
            Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (-carTrans.right * m_vehicleCheckDistLeftRayOffset), -carTrans.forward * m_reverseRayLengthBack, Color.white);
            if (Physics.Raycast(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistRightRayOffset), -carTrans.forward, out _hit, m_reverseRayLengthBack, vehicleLayer))
            {
                Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistLeftRayOffset), -carTrans.forward * m_reverseRayLengthBack, Color.red);
                _veh = _hit.transform.GetComponent<AwesomeTrafficAI>();
                _steering--;
            _accel+=0.5f;
            }
			else
			{
				Debug.DrawRay(carTrans.position + m_vehicleCheckOffset + (carTrans.right * m_vehicleCheckDistLeftRayOffset), -carTrans.forward * m_reverseRayLengthBack, Color.white);
			}
        }
        
        // The steering and throttle from the rear checks go to the controller with the third
        // argument at 0.
        controller.UpdateDirect(_steering, _accel, 0f);
        
    }

    void OnCollisionExit(Collision _obj)
    {
	    // In non-strict mode, ending contact with a car or an NPC can end a crash early, but only
	    // if the crash timer has already expired.
	    if (m_strictCrashCheck) return;
	    
        AwesomeTrafficAI _veh = _obj.gameObject.GetComponent<AwesomeTrafficAI>();
	    NPC _npc = _obj.gameObject.GetComponent<NPC>();
        if (_veh || _npc)
        {
	        CrashOverCheck();
        }
    }

    // Registers crash
    private void Crashed(Transform obstacle)
    {
        // Each call restarts the crash wait, so repeated contacts extend it.
        CrashDetected = true;
        m_timetoWaitAfterCrashTimer = 0f;
        
        Vector3 _dir = (obstacle.position - carTrans.position).normalized;

        // A positive dot means the obstacle is in front of the car: straight ahead gives 1 and
        // reversing starts, while straight behind gives -1 and directly beside gives 0, so neither
        // starts reversing.
        if (Vector3.Dot(_dir, carTrans.forward) > 0f)
		{
			Reverse = true;
		}
    }
	
	// Check crash status and smoothly recover from a crash
	protected void CrashOverCheck()
	{
		// Only clears once the wait has passed; a call before that, for example from
		// OnCollisionExit, changes nothing.
		if (m_timetoWaitAfterCrashTimer >= m_timetoWaitAfterCrash)
        {
            if (m_strictCrashCheck)
            {
				m_timetoWaitAfterCrashTimer = 0f;
	            CrashDetected = false;
			}
			else
			{
				m_timetoWaitAfterCrashTimer = 0f;
	            CrashDetected = false;
				// Only the non-strict path calls UseGravity(false) on the controller when recovery
				// ends.
				controller.UseGravity(false);
			}
        }
	}
}
