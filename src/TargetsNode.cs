/*
 * Marks a pose that a ControlTypeTargets controller should reach, and can change or reset the
 * controller's easing. Activate either sets the controller's targets so it eases there over its
 * FixedUpdate steps or, when instantly is true, snaps both targets and transform. Each easing
 * group is then kept, overwritten with this node's values, or reset to the values the controller
 * copied in Awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TargetsNode : MonoBehaviour
{
    public enum ChangeEasing { Keep_Same, Change_To, Reset_To_Original }

    [Header("Targets Controller")]
    public ControlTypeTargets targetsController;
    [Header("Movement Settings")]
    public ChangeEasing changeMoveEasing;
    [Header("Rotation Settings")]
    public ChangeEasing changeRotEasing;

    public float easeMultiplierMove = 5;
    public float easeLinearMove = 2;
    public bool doActualMove = true;

    public float easeMultiplierRot = 5;
    public float easeLinearRot = 2;
    public bool doActualRot = true;

    public virtual void Activate()
    {
        Activate(false);
    }

    /// <summary>
    /// targetsController must be assigned; doActualMove and doActualRot pick which parts of the
    /// pose are sent.
    /// </summary>
    public virtual void Activate(bool instantly)
    {
        if (!instantly)
        {
            if (doActualMove)
            {
                targetsController.targetPosition = transform.position;
            }
            if (doActualRot)
            {
                targetsController.targetUpDirection = transform.up;
                targetsController.targetForwardDirection = transform.forward;
            }
        }
        else
        {
            if (doActualMove)
            {
                targetsController.SetToPositionInstantly(transform.position);
            }
            if (doActualRot)
            {
                targetsController.SetToRotationInstantly(transform);
            }
        }

        // Keep_Same leaves the controller's current move easing untouched, including values set by
        // earlier nodes.
        if (changeMoveEasing == ChangeEasing.Change_To)
        {
            targetsController.easeMultiplierMove = easeMultiplierMove;
            targetsController.easeLinearMove = easeLinearMove;
        }
        else if (changeMoveEasing == ChangeEasing.Reset_To_Original)
        {
            targetsController.ResetMoveEasing();
        }

        if (changeRotEasing == ChangeEasing.Change_To)
        {
            targetsController.easeMultiplierRot = easeMultiplierRot;
            targetsController.easeLinearRot = easeLinearRot;
        }
        else if (changeRotEasing == ChangeEasing.Reset_To_Original)
        {
            targetsController.ResetRotEasing();
        }
    }
}
