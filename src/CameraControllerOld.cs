/*
 * Places a camera behind a target in LateUpdate, using one of three FollowSettings chosen by the
 * current mode. Each frame DoFollow eases the camera's yaw, height, distance and look-at height
 * toward values derived from the target. The yaw follows either the target's heading or, when
 * reversing, the camera's own heading. Drag input from OnMoveCamera adds angle and height offsets
 * on top. OnMovePlayer sets the reversing flag and calls ResetRotation, which eases those offsets
 * back to zero. Start must run before the first follow so that the cached transform and the
 * smoothing state are set.
 */
using UnityEngine;
using dalreno;

public class CameraControllerOld : Singleton<CameraControllerOld> {
	public enum Mode
	{
		FollowPlayer,
		FollowCar,
		Overhead,
		Orbit
	};
	public Mode mode;
	public float returnToOriginal = 1f;
	public float dragCameraSpeed = 5f;
	public Transform target;
	public HeightClamp verticalConstraints = new HeightClamp();

	Transform m_transform;
	float m_smoothTargetAngle;
	float m_distance;
	float m_height;
	float m_offsetAngle;
	float m_offsetHeight;
	Vector3 m_smoothLastPos = Vector3.zero;
	Vector3 m_smoothVelocity = Vector3.zero;
	public bool movingBackwards = false;

	[Space (5)]
	public FollowSettings followPlayerSettings = new FollowSettings();
	public FollowSettings followCarSettings = new FollowSettings();
	public FollowSettings followOverheadSettings = new FollowSettings();
	public OrbitSettings orbitSettings = new OrbitSettings();

    /// <summary>
    /// Seeds the smoothing state from the target's current pose; with no target it leaves
    /// everything untouched. m_height starts at 0, so the look-at point begins at the target and
    /// rises over the first frames.
    /// </summary>
    void InitFollow()
    {
        if (target == null)
            return;
        m_smoothLastPos = target.position;
        m_smoothVelocity = target.forward * 2;
        m_smoothTargetAngle = target.eulerAngles.y;
        m_height = 0f;
    }

	void Start()
    {
		m_transform = transform;
        InitFollow();
    }

	/// <summary>
	/// Runs after the frame's movement so the camera reads the target's final position. Only the
	/// three follow modes move the camera.
	/// </summary>
	void LateUpdate () {
        if (!target)
            return;
        switch(mode)
        {
            case Mode.FollowPlayer:
                DoFollow(followPlayerSettings);
                break;
            case Mode.FollowCar:
                DoFollow(followCarSettings);
                break;
            case Mode.Overhead:
                DoFollow(followOverheadSettings);
                break;
        }
	}

    void DoFollow(FollowSettings settings)
    {

        // Velocity is taken from the position change since the last frame and flattened, so
        // vertical motion never turns the camera.
        Vector3 newVelocity = (target.position - m_smoothLastPos) / Time.deltaTime;
        m_smoothLastPos = target.position;

        newVelocity.y = 0;

        if (newVelocity.magnitude > 1)
        {
            m_smoothVelocity = Vector3.Lerp(m_smoothVelocity, newVelocity, settings.velocityDamping * Time.deltaTime);
            m_smoothTargetAngle = Mathf.Atan2(m_smoothVelocity.x, m_smoothVelocity.z) * Mathf.Rad2Deg + m_offsetAngle;
        }

		// When reversing, the target yaw becomes the camera's own yaw plus the drag offset, so the
		// camera keeps its heading instead of swinging round to face the target's new front.
		if (movingBackwards == true) {
			m_smoothTargetAngle = transform.eulerAngles.y + m_offsetAngle;
		} else {
			m_smoothTargetAngle = target.transform.eulerAngles.y + m_offsetAngle;
		}

        float targetHeight = target.position.y + settings.height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Each damping value times deltaTime is the fraction moved per frame. For example,
        // rotationDamping 5 at 0.02 s closes 10% of the angle gap.
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, m_smoothTargetAngle, settings.rotationDamping * Time.deltaTime);
        currentHeight = Mathf.Lerp(currentHeight, targetHeight + m_offsetHeight, settings.heightDamping * Time.deltaTime);

        m_distance = Mathf.Lerp(m_distance, settings.distance, settings.heightDamping * Time.deltaTime);
        m_height = Mathf.Lerp(m_height, settings.viewHeightRatio * settings.height, settings.heightDamping * Time.deltaTime);

        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // The camera is set on the target, pushed back m_distance along the smoothed yaw, and then
        // given the smoothed height. Because m_distance starts at 0, the camera starts on the
        // target and backs away.
        m_transform.position = target.position;
        m_transform.position -= currentRotation * Vector3.forward * m_distance;

        Vector3 pos = transform.position;
        pos.y = currentHeight;
        transform.position = pos;
        transform.LookAt(target.position + Vector3.up * m_height);


    }

    void DoOrbit()
    {



    }

    /// <summary>
    /// Steps FollowPlayer to FollowCar to Overhead, and Overhead wraps back to FollowPlayer.
    /// </summary>
    public void SwitchCamera()
    {
		if (mode == Mode.Overhead) {
			mode = Mode.FollowPlayer;
		} else {
			mode += 1;
		}
    }

    /// <summary>
    /// For example, distance.x 10 at 0.02 s with dragCameraSpeed 5 adds 1 degree. The height step
    /// is scaled by 0.1 and kept within verticalConstraints.
    /// </summary>
    public void OnMoveCamera(Vector2 distance)
    {
		m_offsetAngle += distance.x * Time.deltaTime * dragCameraSpeed;
        m_offsetHeight += distance.y * Time.deltaTime * dragCameraSpeed * 0.1f;
		m_offsetHeight = Mathf.Clamp (m_offsetHeight, verticalConstraints.min, verticalConstraints.max);
    }

    public void OnMovePlayer(Vector2 direction)
    {

        // A zero y leaves the flag unchanged, so the camera keeps its last direction until the
        // stick is pushed the other way.
        if (direction.y < -0.0F && movingBackwards == false)
        {
            movingBackwards = true;
        }
        else if (direction.y > 0.0F && movingBackwards == true)
        {
            movingBackwards = false;
        }

        ResetRotation();
    }

    /// <summary>
    /// Each block moves an offset toward zero and stops at zero without crossing it. Each offset
    /// passes through two such blocks, so one call moves it up to twice the step. With
    /// returnToOriginal 1, deltaTime 0.02 and dragCameraSpeed 5, the angle moves 0.2 degrees and
    /// the height 0.02.
    /// </summary>
    public void ResetRotation()
    {
        if (m_offsetAngle > 0)
        {
			m_offsetAngle -= returnToOriginal * Time.deltaTime * dragCameraSpeed;
            if (m_offsetAngle < 0)
                m_offsetAngle = 0;
        }
        else if (m_offsetAngle < 0)
        {
			m_offsetAngle += returnToOriginal * Time.deltaTime * dragCameraSpeed;
            if (m_offsetAngle > 0)
                m_offsetAngle = 0;
        }

        if (m_offsetAngle > 0)
        {
			m_offsetAngle -= returnToOriginal * Time.deltaTime * dragCameraSpeed;
            if (m_offsetAngle < 0)
                m_offsetAngle = 0;
        }
        else if (m_offsetAngle < 0)
        {
			m_offsetAngle += returnToOriginal * Time.deltaTime * dragCameraSpeed;
            if (m_offsetAngle > 0)
                m_offsetAngle = 0;
        }

        if (m_offsetHeight > 0)
        {
			m_offsetHeight -= returnToOriginal * Time.deltaTime * dragCameraSpeed * 0.1f;
            if (m_offsetHeight < 0)
                m_offsetHeight = 0;
        }
        else if (m_offsetHeight < 0)
        {
			m_offsetHeight += returnToOriginal * Time.deltaTime * dragCameraSpeed * 0.1f;
            if (m_offsetHeight > 0)
                m_offsetHeight = 0;
        }

        if (m_offsetHeight > 0)
        {
			m_offsetHeight -= returnToOriginal * Time.deltaTime * dragCameraSpeed * 0.1f;
            if (m_offsetHeight < 0)
                m_offsetHeight = 0;
        }
        else if (m_offsetHeight < 0)
        {
			m_offsetHeight += returnToOriginal * Time.deltaTime * dragCameraSpeed * 0.1f;
            if (m_offsetHeight > 0)
                m_offsetHeight = 0;
        }
    }
}
