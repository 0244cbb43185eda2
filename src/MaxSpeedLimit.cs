using UnityEngine;

/// <summary>
/// Raises drag as speed climbs past dragStartVelocity and hard-clamps speed at maxVelocity. It
/// reads the parent's Rigidbody.
/// </summary>
public class MaxSpeedLimit : MonoBehaviour {
    private float dragMaxVelocity;
    private float originalDrag;
    private Rigidbody rb;
    private float sqrDragStartVelocity;
    private float sqrDragVelocityRange;
    private float sqrMaxVelocity;
    [Tooltip("Velocity at which drag will begin being applied.")]
    public float dragStartVelocity = 30f;
    [Tooltip("The maximum allowed velocity.")]
    public float maxVelocity = 35f;
    [Tooltip("The maximum drag you wish to apply.")]
    public float maxDrag = 1f;

    private void Awake() {
        rb = transform.parent.GetComponent<Rigidbody>();
        originalDrag = rb.drag;
        // The drag ramp ends 5 below maxVelocity; it is set before Init builds the range from it.
        dragMaxVelocity = maxVelocity - 5;
        Init(dragStartVelocity, dragMaxVelocity, maxVelocity, maxDrag);
    }

    private void Init(float dragStartVelocity, float dragMaxVelocity, float maxVelocity, float maxDrag) {
        this.dragStartVelocity = dragStartVelocity;
        this.dragMaxVelocity = dragMaxVelocity;
        this.maxVelocity = maxVelocity;
        this.maxDrag = maxDrag;
        sqrDragStartVelocity = dragStartVelocity*dragStartVelocity;
        // Squared speeds let FixedUpdate skip square roots. The drag ramp runs from dragStart² to
        // dragMax².
        sqrDragVelocityRange = (dragMaxVelocity*dragMaxVelocity) - sqrDragStartVelocity;
        sqrMaxVelocity = maxVelocity*maxVelocity;
    }

    private void FixedUpdate() {
        Vector3 velocity = rb.velocity;
        float sqrMagnitude = velocity.sqrMagnitude;
        if(sqrMagnitude > sqrDragStartVelocity) {
            // For example, with a start of 30, a maxVelocity of 40 (a range from 30 to 35) and a
            // speed of 32.5, the fraction is (1056 - 900) / 325 ≈ 0.48 of the way to maxDrag.
            rb.drag = Mathf.Lerp(originalDrag, maxDrag, Mathf.Clamp01((sqrMagnitude - sqrDragStartVelocity)/sqrDragVelocityRange));
            if(sqrMagnitude > sqrMaxVelocity) {
                // The direction is kept and only the magnitude is capped.
                rb.velocity = velocity.normalized*maxVelocity;
            }
        } else {
            rb.drag = originalDrag;
        }
    }
}
