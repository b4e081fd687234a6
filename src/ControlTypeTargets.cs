/*
 * Drives an object toward a target position and target forward and up directions, either by adding
 * acceleration and torque to its Rigidbody or by writing its transform directly. Other scripts set
 * the target fields or call the instant setters, and each FixedUpdate eases toward them using the
 * multiplier and linear easing values. Those values can be restored later to the copies taken in
 * Awake. The physics paths run only when a Rigidbody is present, while the direct paths ignore it,
 * and speed is clamped after the physics forces are added.
 */
using UnityEngine;

public class ControlTypeTargets : MonoBehaviour
{
    [System.NonSerialized]
    public Rigidbody rbody;

    public Vector3 targetPosition;
    [Header("Movement Settings")]
    public bool moveEnabled = true;
    public bool physicsMove = true;
    [Range(0, 40)]
    public float easeMultiplierMove = 3;
    [Range(0, 40)]
    public float easeLinearMove = 1;
    /// <summary>
    /// Inspector easing values copied in Awake, restored by ResetMoveEasing and ResetRotEasing
    /// after other scripts overwrite the live ones.
    /// </summary>
    float originalEaseMultiplierMove;
    float originalEaseLinearMove;

    public Vector3 targetForwardDirection;
    public Vector3 targetUpDirection;
    [Header("Rotation Settings")]
    public bool rotEnabled = true;
    public bool physicsRot = true;
    [Range(0, 40)]
    public float easeMultiplierRot = 3;
    [Range(0, 40)]
    public float easeLinearRot = 1;
    float originalEaseMultiplierRot;
    float originalEaseLinearRot;

    public bool ignoreDampening = false;
    public HQ.MathEasing.types dampeningEaseType = HQ.MathEasing.types.ExpoEaseIn;

    /// <summary>
    /// Upper limit on linear speed, enforced only in the physics path.
    /// </summary>
    float capVelocity = 35;

    public virtual void Awake()
    {
        rbody = GetComponent<Rigidbody>();
        if (rbody != null)
        {
            // Raises Unity's angular velocity limit so the torque from TorqueTowardsTarget can
            // spin the body faster.
            rbody.maxAngularVelocity = 25;
        }
        // Copies must be taken here, before any node changes the easing fields, or a reset would
        // restore already changed values.
        originalEaseMultiplierMove = easeMultiplierMove;
        originalEaseLinearMove = easeLinearMove;
        originalEaseMultiplierRot = easeMultiplierRot;
        originalEaseLinearRot = easeLinearRot;
    }

    public virtual void FixedUpdate()
    {
        if (rbody != null)
        {
            if (physicsMove && moveEnabled)
            {
                Vector3 currentForceOnTarget = (HQ.EaseVector3(transform.position, targetPosition, easeMultiplierMove, easeLinearMove, Time.fixedDeltaTime) - transform.position);
                // The force is the one-step eased displacement scaled by 200 and applied as
                // acceleration, so it grows with distance to the target and falls to zero on
                // arrival.
                currentForceOnTarget *= 200;

                rbody.AddForce(currentForceOnTarget, ForceMode.Acceleration);
            }

            if (physicsRot && rotEnabled)
            {
                // The tiny offset added to the current direction makes an exactly zero cross
                // product inside TorqueTowardsTarget unlikely when the directions are exactly
                // opposite. Each axis passes the other axis as attemptAxis, so a large forward
                // error is corrected by turning about up, and the reverse for up.
                if (transform.forward != targetForwardDirection.normalized)
                {
                    Vector3 torqueAmount = TorqueTowardsTarget(transform.forward + Vector3.one * 0.0001f, targetForwardDirection, transform.up, Time.fixedDeltaTime);
                    rbody.AddTorque(torqueAmount, ForceMode.Acceleration);
                }

                if (transform.up != targetUpDirection.normalized)
                {
                    Vector3 torqueAmount = TorqueTowardsTarget(transform.up + Vector3.one * 0.0001f, targetUpDirection, transform.forward, Time.fixedDeltaTime);
                    rbody.AddTorque(torqueAmount, ForceMode.Acceleration);
                }
            }

            // The clamp keeps direction and only shortens the vector, e.g. a speed of 50 becomes
            // 35 along the same heading.
            if (rbody.velocity.magnitude > capVelocity)
            {
                rbody.velocity = rbody.velocity.normalized * capVelocity;
            }
        }

        // Direct movement works with or without a Rigidbody and moves the transform by one eased
        // step per fixed step.
        if (!physicsMove && moveEnabled)
        {
            transform.position = HQ.EaseVector3(transform.position, targetPosition, easeMultiplierMove, easeLinearMove, Time.fixedDeltaTime);
        }

        if (!physicsRot && rotEnabled)
        {
            // A zero target direction is skipped here. Up is aligned before forward, so the
            // forward correction acts on the rotation that has already been adjusted; each step
            // turns by the eased part of the signed angle about the cross axis.
            if (targetUpDirection != Vector3.zero)
            {
                Vector3 rotCrossOnUp = Vector3.Cross(transform.up, targetUpDirection.normalized);
                float thisAngleToTargetOnUp = HQ.SignedAngleBetween(transform.up, targetUpDirection.normalized, rotCrossOnUp);
                transform.rotation = Quaternion.AngleAxis(HQ.EaseFloat(0, thisAngleToTargetOnUp, easeMultiplierRot, easeLinearRot), rotCrossOnUp) * transform.rotation;
            }
            if (targetForwardDirection != Vector3.zero)
            {
                Vector3 rotCrossOnForward = Vector3.Cross(transform.forward, targetForwardDirection.normalized);
                float thisAngleToTargetOnForward = HQ.SignedAngleBetween(transform.forward, targetForwardDirection.normalized, rotCrossOnForward);
                transform.rotation = Quaternion.AngleAxis(HQ.EaseFloat(0, thisAngleToTargetOnForward, easeMultiplierRot, easeLinearRot), rotCrossOnForward) * transform.rotation;
            }
        }
    }

    /// <summary>
    /// Both the targets and the current pose are set, so FixedUpdate has nothing left to close
    /// until the targets change.
    /// </summary>
    public void SetToTransformInstantly(Transform newTransform)
    {
        SetToPositionInstantly(newTransform.position);
        SetToRotationInstantly(newTransform);
    }

    public void SetToPositionInstantly(Vector3 position)
    {
        targetPosition = position;
        transform.position = position;
    }

    public void SetToRotationInstantly(Transform newTransform)
    {
        targetUpDirection = newTransform.up;
        targetForwardDirection = newTransform.forward;
        transform.rotation = newTransform.rotation;
    }

    /// <summary>
    /// Virtual so subclasses can also reset easing values of their own.
    /// </summary>
    public virtual void ResetAllEasing()
    {
        ResetMoveEasing();
        ResetRotEasing();
    }

    public void ResetMoveEasing()
    {
        easeMultiplierMove = originalEaseMultiplierMove;
        easeLinearMove = originalEaseLinearMove;
    }

    public void ResetRotEasing()
    {
        easeMultiplierRot = originalEaseMultiplierRot;
        easeLinearRot = originalEaseLinearRot;
    }

    /// <summary>
    /// Finds the angular velocity that would close the gap in one step (asin of the cross product's
    /// length divided by deltaTime). It turns this into torque through the inertia tensor in world
    /// space, scales it by easeMultiplierRot times 5, and adds a fixed-size term of easeLinearRot
    /// times 1000 times deltaTime in the same direction. Unless ignoreDampening is set, both terms
    /// are scaled by the angle error taken over 0..180. For example, a 90 degree error gives the
    /// linear term half strength.
    /// </summary>
    Vector3 TorqueTowardsTarget(Vector3 myLookDirection, Vector3 targetLookDirection, Vector3 attemptAxis, float deltaTime)
    {
        float Theta = HQ.SignedAngleBetween(myLookDirection, targetLookDirection, Vector3.Cross(myLookDirection, targetLookDirection));

        Vector3 axis = Vector3.Cross(myLookDirection.normalized, targetLookDirection.normalized);
        float Qs = Mathf.Asin(axis.magnitude);
        Vector3 wf = axis.normalized * Qs / deltaTime;
        var localToWorldMatrix = transform.rotation * rbody.inertiaTensorRotation;
        var torqueAmount = localToWorldMatrix * Vector3.Scale(rbody.inertiaTensor, Quaternion.Inverse(localToWorldMatrix) * wf);

        var capTorque = torqueAmount * easeMultiplierRot * 5;
        if (!ignoreDampening)
        {
            capTorque *= HQ.MathEasing.CalculateEase(dampeningEaseType, 0, 1, Mathf.Clamp(Mathf.Abs(Theta), 0, 180), 180);
        }

        var linearTorque = torqueAmount.normalized * easeLinearRot * 1000 * deltaTime;
        if (!ignoreDampening)
        {
            linearTorque *= HQ.MathEasing.Linear(0, 1, Mathf.Clamp(Mathf.Abs(Theta), 0, 180), 180);
        }

        capTorque += linearTorque;

        // Naive attempt to penalize unwanted angular motion on axis other than desired.
        if (attemptAxis != Vector3.zero)
        {
            // Past 90 degrees only the torque component along attemptAxis is kept.
            if (Mathf.Abs(Theta) > 90)
            {
                capTorque = (attemptAxis.normalized * Vector3.Dot(attemptAxis.normalized, capTorque));
            }
        }

        return capTorque;
    }
}
