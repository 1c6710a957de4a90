/*
 * Moves a character with animation root motion, using a NavMeshAgent only to plan paths and supply
 * a steering velocity. Public orders such as WalkToPosition, RunToPosition, SprintToPosition and
 * the TurnTowards methods set speed and rotation rates and state flags, then call
 * NavigateToPosition to give the agent a destination. Each Update checks for arrival or turn
 * completion and feeds the agent velocity into UpdateMovement, which writes local Vertical and
 * Horizontal animator floats. UpdateRotation then yaws the body and sets the aim angles, and the
 * agent's nextPosition is synced back to the transform. OnAnimatorMove copies the animator's root
 * pose into the Rigidbody, so animation rather than the agent moves the body.
 */
using UnityEngine;
using tactical.characters.soldier2;
namespace tactical.characters
{
public class MovementController :
MonoBehaviour
{
    /// <summary>
    /// Chooses how body and aim rotate: MOVEMENT_1 and MOVEMENT_2 yaw toward agent velocity, the
    /// rest toward LookAtPosition; MOVEMENT_4 takes aim angles from the upper-body values, and
    /// MOVEMENT_5 and MOVEMENT_6 have their own fire limits and aim layer switching.
    /// </summary>
    public enum MovementType
    {
        MOVEMENT_1,
        MOVEMENT_2,
        MOVEMENT_3,
        MOVEMENT_4,
        MOVEMENT_5,
        MOVEMENT_6
    }

    /// <summary>
    /// World point the character aims at, already offset by any additive rotation; a near-zero
    /// value counts as no target in CalculateAimRotations while the character is idle.
    /// </summary>
    public Vector3 LookAtPosition
    {
        get
        {
            return  lookAtPosition;
        }
    }

    /// <summary>
    /// Cleared by every NavigateToPosition and set by Update once the character is within
    /// destinationReachedRange (and, while sprinting, also facing the destination).
    /// </summary>
    public bool DestinationReached
    {
        get
        {
            return  destinationReached;
        }
    }

    /// <summary>
    /// Awake sets the agent destination to the spawn position, so this is meaningful before any
    /// order is given.
    /// </summary>
    public Vector3 CurrentDestination
    {
        get
        {
            return  navMeshAgent.destination;
        }
    }

    public MovementController.MovementType CurrentMovementType
    {
        get
        {
            return  movementType;
        }
    }

    /// <summary>
    /// Serialized so a starting type can be picked in the inspector; SprintToPosition overwrites it
    /// with MOVEMENT_1.
    /// </summary>
    [SerializeField]
    private MovementController.MovementType movementType;
    //
    //		Movement information:
    //
    private float forwardAmount;
    /// <summary>
    /// Together with forwardAmount, the local forward and sideways parts of the calibrated movement
    /// vector that UpdateMovement sends to the animator.
    /// </summary>
    private float sidewaysAmount;
    //
    //		Walk
    //
    [SerializeField]
    private float walkMovementSpeed = 1f;
    [SerializeField]
    private float walkRotationSpeed = 5f;
    //
    //		Run
    //
    [SerializeField]
    private float runMovementSpeed = 1f;
    [SerializeField]
    private float runRotationSpeed = 5f;
    //
    //		Turn
    //
    [SerializeField]
    private float turnMovementSpeed = 1f;
    [SerializeField]
    private float turnRotationSpeed = 5f;
    //
    //		Sprint
    //
    [SerializeField]
    private float sprintMovementSpeed = 1f;
    /// <summary>
    /// While sprinting, the rotation speed ramps linearly from min to max over
    /// sprintRotationAccelerationTime seconds; with the defaults, after 1 s progress is 0.5 and the
    /// speed is 2.5 + 12.5 * 0.5 = 8.75.
    /// </summary>
    [SerializeField]
    private float minSprintRotationSpeed = 2.5f;
    [SerializeField]
    private float maxSprintRotationSpeed = 15f;
    [SerializeField]
    private float sprintRotationAccelerationTime = 2f;

    /// <summary>
    /// Set from the agent's world velocity each Update while moving; UpdateMovement converts it to
    /// local space in place.
    /// </summary>
    private Vector3 preferredMovementVector;

    /// <summary>
    /// The four motion flags are cleared together by NavigateToPosition, the turn methods and
    /// StopNavigation, so at most one order drives the character at a time.
    /// </summary>
    private bool isMoving;
    private bool isTurning;
    private bool isTurningStanding;
    private bool isStaticTurning;
    /// <summary>
    /// Holds a flat unit direction, not an angle; Update ends a TurnTowardsDirection once the flat
    /// forward is within 5 degrees of it.
    /// </summary>
    private Vector3 targetRotation;
    private float currentMovementSpeed;
    private float currentRotationSpeed;

    /// <summary>
    /// Stored even when no path is found, so Update's arrival test and IsDestination work against
    /// the requested point.
    /// </summary>
    [SerializeField]
    private Vector3 destinationPosition;
    private bool destinationReached;

    [SerializeField]
    private Transform aimFromTransform;
    private Vector3 lookAtPosition = Vector3.zero;
    private UnityEngine.AI.NavMeshPath navMeshPath;

    private Animator animatorComponent;
    private Rigidbody rigidBodyComponent;
    private tactical.characters.soldier2.Soldier2Controller soldierController;
    private UnityEngine.AI.NavMeshAgent navMeshAgent;

    private Vector3 groundNormal = Vector3.up;

    /// <summary>
    /// Arrival distance in world units, replaced by the maxRange argument of each move order.
    /// </summary>
    private float destinationReachedRange = 1f;

    /// <summary>
    /// Supplied by SetUpperBodyRotation; used as aim angles in MOVEMENT_4 and for the fire limits
    /// in MOVEMENT_6.
    /// </summary>
    private float upperBodyHorizontal;
    private float upperBodyVertical;
    /// <summary>
    /// Read only when SetLookAtPosition runs, so set these before setting the look target.
    /// </summary>
    private float additiveHorizontalRotation;
    private float additiveVerticalRotation;

    /// <summary>
    /// Rewritten each frame by CalculateAimRotations.
    /// </summary>
    public bool FacingPreferredDirection { get; set; }

    /// <summary>
    /// When false, Update skips movement, rotation and agent sync but still draws debug paths.
    /// </summary>
    public bool Enabled { get; set; }

    public bool UseAdditiveRotation { get; set; }

    [SerializeField]
    private bool useMovementCalibration = true;

    private float currentSprintDuration;

    /// <summary>
    /// Stores pitch and yaw offsets in degrees; they have no effect until the next
    /// SetLookAtPosition with UseAdditiveRotation on.
    /// </summary>
    public void SetAdditiveRotation(float additiveHorizontal, float additiveVertical)
    {
        this.additiveHorizontalRotation = additiveHorizontal;
        this.additiveVerticalRotation = additiveVertical;
    }
    /// <summary>
    /// With additive rotation, rotates the direction from the aim origin by the stored yaw and
    /// pitch offsets in the look frame and keeps the original distance, so a target 10 units away
    /// with a 10 degree yaw offset becomes a point 10 units away, 10 degrees to the side.
    /// </summary>
    public void SetLookAtPosition(Vector3 pos)
    {
        if (this.UseAdditiveRotation)
        {
            Vector3 dir = pos - soldierController.AimFromTransform.position;

            Quaternion rot = Quaternion.LookRotation(dir.normalized);
            rot *= Quaternion.Euler(this.additiveVerticalRotation, this.additiveHorizontalRotation, 0);

            Vector3 newDir = rot * Vector3.forward;
            pos = soldierController.AimFromTransform.position + newDir * dir.magnitude;
        }

        this.lookAtPosition = pos;
    }
    public void SetUpperBodyRotation(float horizontal, float vertical)
    {
        this.upperBodyHorizontal = horizontal;
        this.upperBodyVertical = vertical;
    }
    public void SetMovementType(MovementController.MovementType newType)
    {
        this.movementType = newType;
    }

    /// <summary>
    /// True while the base layer is in one of the four static turn states or any transition, or
    /// while HorizontalFacingAngle is at least 60 degrees either way; the isTurningStanding flag is
    /// not consulted.
    /// </summary>
    public bool IsTurningStanding()
    {
        AnimatorStateInfo info = this.animatorComponent.GetCurrentAnimatorStateInfo(0);
        if(info.IsName("Base Layer.Standing.Static Rotation.Turn L 90"))
        {
            return true;
        }
        else if (info.IsName("Base Layer.Standing.Static Rotation.Turn L 180"))
        {
            return true;
        }
        else if (info.IsName("Base Layer.Standing.Static Rotation.Turn R 90"))
        {
            return true;
        }
        else if (info.IsName("Base Layer.Standing.Static Rotation.Turn R 180"))
        {
            return true;
        }
        else if(this.animatorComponent.IsInTransition(0))
        {
            return true;
        }

        float horizontal = this.animatorComponent.GetFloat("HorizontalFacingAngle");
        if (Mathf.Abs(horizontal) >= 60f)
            return true;

        return false;
    }

    /// <summary>
    /// Needs an Animator, Rigidbody, Soldier2Controller and NavMeshAgent on the same GameObject.
    /// </summary>
    private void Awake()
    {
        animatorComponent = GetComponent<Animator>();
        rigidBodyComponent = GetComponent<Rigidbody>();
        soldierController = GetComponent<tactical.characters.soldier2.Soldier2Controller>();
        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();

        navMeshAgent.destination = this.transform.position;
    }

    // Use this for initialization
    private void Start()
    {
        // The path is created here, so the debug drawing and NavigateToPosition depend on Start
        // having run.
        this.navMeshPath = new UnityEngine.AI.NavMeshPath();
        isMoving = false;
        isTurning = false;
        destinationReached = false;
        FacingPreferredDirection = false;
        this.Enabled = true;

        // With both updates off the agent only plans; Update pushes the real position back through
        // nextPosition.
        navMeshAgent.updateRotation = false; // Disable agent rotation via NavMeshAgent
        navMeshAgent.updatePosition = false; // Disable agent moving via NavMeshAgent
    }

    /// <summary>
    /// Reads the damped aim angles UpdateRotation last sent to the animator. In MOVEMENT_5, for
    /// example, a horizontal angle of 40 exceeds 35 and restricts fire; MOVEMENT_6 checks the
    /// upper-body values against 15 and 25; other types are never restricted.
    /// </summary>
    public bool FireRestrictedByMovement()
    {
        float horizontalAngle = this.animatorComponent.GetFloat("HorizontalAimAngle");
        float verticalAngle = this.animatorComponent.GetFloat("VerticalAimAngle");

        if (CurrentMovementType == MovementType.MOVEMENT_5)
        {
            if(Mathf.Abs(horizontalAngle) > 35f || Mathf.Abs(verticalAngle) > 45f)
            {
                return true;
            }
        }
        else if (CurrentMovementType == MovementType.MOVEMENT_6)
        {
            if (Mathf.Abs(upperBodyHorizontal) > 15f || Mathf.Abs(upperBodyVertical) > 25f)
            {
                return true;
            }
        }

        return false;
    }

    public void EnableMovement(bool enable)
    {
        if(enable)
        {
            animatorComponent.SetBool("IsStopLU", false);
            animatorComponent.SetFloat("InputMagnitude", 1f);
        }
        else
        {
            animatorComponent.SetBool("IsStopLU", true);
            animatorComponent.SetFloat("InputMagnitude", 0f);
        }
    }

    /// <summary>
    /// Stops locomotion and flags a standing turn; UpdateRotation then writes HorizontalFacingAngle
    /// each frame until StopNavigation or another order clears the flag. The agent itself is not
    /// stopped.
    /// </summary>
    public void TurnTowardsPosition(Vector3 targetPosition)
    {
        EnableMovement(false);
        isTurningStanding = true;
        isStaticTurning = false;
        isMoving = false;
        isTurning = false;
        SetLookAtPosition(targetPosition);
    }

    /// <summary>
    /// Only the animator parameter is reset; the turn flags stay set, so UpdateRotation writes the
    /// angle again on its next frame.
    /// </summary>
    public void AbortStandingTurn()
    {
        this.animatorComponent.SetFloat("HorizontalFacingAngle", 0);
    }

    public void TurnTowardsPositionStanding(Vector3 targetPosition)
    {
        EnableMovement(false);
        isStaticTurning = true;
        isTurningStanding = false;
        isMoving = false;
        isTurning = false;
        SetLookAtPosition(targetPosition);
    }

    /// <summary>
    /// Turns by walking: a destination 3 units ahead along the flattened direction is navigated
    /// with the turn speeds, and isTurning is set after NavigateToPosition because that call clears
    /// it. A direction whose flat length is 0.001 or less leaves movement enabled but starts
    /// nothing.
    /// </summary>
    public void TurnTowardsDirection(Vector3 targetDir)
    {
        EnableMovement(true);
        isMoving = false;
        isTurning = false;

        this.destinationReachedRange = 1f;

        Vector3 flattenedTargetDir = new Vector3(targetDir.x, 0, targetDir.z);
        if (flattenedTargetDir.magnitude > 0.001f)
        {
            this.currentMovementSpeed = this.turnMovementSpeed;
            this.currentRotationSpeed = this.turnRotationSpeed;

            this.targetRotation = flattenedTargetDir;
            this.targetRotation.Normalize();

            Vector3 targetPosition = this.transform.position + this.targetRotation * 3f;
            NavigateToPosition(targetPosition);
            isTurning = true;
        }
    }

    public bool WalkBackToPosition(Vector3 targetPosition, float maxRange = 1f)
    {
        this.destinationReachedRange = maxRange;
        this.currentMovementSpeed = this.walkMovementSpeed;
        this.currentRotationSpeed = this.walkRotationSpeed;
        return NavigateToPosition(targetPosition);
    }

    /// <summary>
    /// Movement starts even when the return value is false, because NavigateToPosition still sets
    /// the destination.
    /// </summary>
    public bool WalkToPosition(Vector3 targetPosition, float maxRange = 1f)
    {
        this.destinationReachedRange = maxRange;
        this.currentMovementSpeed = this.walkMovementSpeed;
        this.currentRotationSpeed = this.walkRotationSpeed;
        return NavigateToPosition(targetPosition);
    }

    public bool RunToPosition(Vector3 targetPosition, float maxRange = 1f)
    {
        this.destinationReachedRange = maxRange;
        this.currentMovementSpeed = this.runMovementSpeed;
        this.currentRotationSpeed = this.runRotationSpeed;
        return NavigateToPosition(targetPosition);
    }

    /// <summary>
    /// Switches the aim layer, sets the Sprint animator bool, forces MOVEMENT_1 so the body faces
    /// its velocity, and restarts the rotation ramp at its minimum; StopNavigation ends the sprint.
    /// </summary>
    public bool SprintToPosition(Vector3 targetPosition, float maxRange = 1f)
    {
        soldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED, false);
        this.soldierController.AnimatorComponent.SetBool("Sprint", true);
        this.SetMovementType(MovementType.MOVEMENT_1);
        this.soldierController.IsSprinting = true;
        this.currentSprintDuration = 0f;
        this.destinationReachedRange = maxRange;
        this.currentMovementSpeed = this.sprintMovementSpeed;
        this.currentRotationSpeed = this.minSprintRotationSpeed;
        return NavigateToPosition(targetPosition);
    }

    /// <summary>
    /// Plans a separate path without touching navMeshPath or the agent. For corners (0,0,0),
    /// (4,0,0), (4,0,3) the last segment is (0,0,3) and the result is (0,0,1); with one corner the
    /// direction runs from the character to it.
    /// </summary>
    public bool GetArrivalDirectionXZ(Vector3 targetPosition, out Vector3 arrivalDirection)
    {
        UnityEngine.AI.NavMeshPath tempPath = new UnityEngine.AI.NavMeshPath();
        bool pathFound = UnityEngine.AI.NavMesh.CalculatePath(this.transform.position, targetPosition, UnityEngine.AI.NavMesh.AllAreas, tempPath);
        if (!pathFound || tempPath.corners.Length == 0)
        {
            arrivalDirection = Vector3.zero;
            return false;
        }

        if (tempPath.corners.Length == 1)
        {
            arrivalDirection = tempPath.corners[0] - this.transform.position;
            arrivalDirection.y = 0;
            arrivalDirection.Normalize();
            return true;
        }

        Vector3 destination = tempPath.corners[tempPath.corners.Length - 1];
        Vector3 lastPoint = tempPath.corners[tempPath.corners.Length - 2];
        arrivalDirection = destination - lastPoint;
        arrivalDirection.y = 0;
        arrivalDirection.Normalize();
        return true;
    }

    /// <summary>
    /// Logs when no path exists but still records the destination and resumes the agent;
    /// navMeshPath is kept only for RenderLastPathGenerated.
    /// </summary>
    private bool NavigateToPosition(Vector3 targetPosition)
    {
        this.EnableMovement(true);
        this.isMoving = false;
        this.isTurning = false;

        // To be Move to postion
        // Check if there path between
        bool pathFound = UnityEngine.AI.NavMesh.CalculatePath(this.transform.position, targetPosition, UnityEngine.AI.NavMesh.AllAreas, this.navMeshPath);
        if (!pathFound)
        {
            Debug.LogWarning("MovementController: Path not found");
        }

        this.destinationReached = false;
        this.destinationPosition = targetPosition;

        this.isMoving = true;

        this.navMeshAgent.destination = this.destinationPosition;
        this.navMeshAgent.Resume();

        return pathFound;
    }


    /// <summary>
    /// A squared distance of 0.0001 means the points lie within 0.01 units of each other.
    /// </summary>
    public bool IsDestination(Vector3 pos)
    {
        return ( this.destinationPosition - pos ).sqrMagnitude <= 0.0001f;
    }

    public void StopNavigation()
    {
        this.EnableMovement(false);
        if(soldierController.IsSprinting)
        {
            this.soldierController.IsSprinting = false;
            this.soldierController.AnimatorComponent.SetBool("Sprint", false);
        }
        this.preferredMovementVector = Vector3.zero;
        this.isTurning = false;
        this.isMoving = false;
        this.isTurningStanding = false;
        this.isStaticTurning = false;

        // Unity reports an error when Stop is called on an agent that is not placed on a NavMesh,
        // hence the guard.
        if (navMeshAgent.isOnNavMesh || navMeshAgent.isOnOffMeshLink)
        {
            navMeshAgent.Stop();
        }
    }

    /// <summary>
    /// While moving, yaw is interpolated by Time.deltaTime * currentRotationSpeed; at speed 5 and
    /// 0.02 s that factor is 0.1, so a 90 degree gap closes by 9 degrees this frame. Pitch and roll
    /// are reset to zero.
    /// </summary>
    private void UpdateRotation()
    {
        if (isMoving)
        {
            float currentYRotation = this.transform.rotation.eulerAngles.y;

            float targetYRotation = currentYRotation;
            if (this.movementType == MovementType.MOVEMENT_1 || this.movementType == MovementType.MOVEMENT_2)
            {
                // Below this squared speed the velocity heading is not used, and the body keeps
                // its current yaw.
                if (navMeshAgent.velocity.sqrMagnitude > 0.1f)
                {
                    targetYRotation = Quaternion.LookRotation(navMeshAgent.velocity).eulerAngles.y;
                }
            }
            else
            {
                targetYRotation = Quaternion.LookRotation((this.LookAtPosition - this.transform.position).normalized).eulerAngles.y;
            }

            float newRotationY = Mathf.LerpAngle(currentYRotation, targetYRotation, Time.deltaTime * currentRotationSpeed);
            transform.eulerAngles = new Vector3(0f, newRotationY, 0f);
        }

        // The flat angle to the look target is signed positive when the target lies to the right,
        // negative to the left, and written to HorizontalFacingAngle. The AimOffset layer fades
        // toward 0 beyond 90 degrees and toward 1 otherwise; a target 120 degrees to the left
        // gives -120 and a fading layer.
        if (this.isTurningStanding || this.isStaticTurning)
        {
            Vector3 soldierPosition = this.transform.position;
            soldierPosition.y += 1.5f;
            Vector3 soldierForward = this.transform.forward;
            soldierForward.y = 0;
            Vector3 soldierToTarget = (this.LookAtPosition - this.transform.position).normalized;
            soldierToTarget.y = 0;
            float angleToTurn = Vector3.Angle(soldierToTarget, soldierForward);

            if (this.transform.InverseTransformPoint(this.LookAtPosition).x > 0)
            {
                float turningAngle = this.animatorComponent.GetFloat("HorizontalFacingAngle");
                turningAngle = angleToTurn;
                this.animatorComponent.SetFloat("HorizontalFacingAngle", turningAngle);

                if (Mathf.Abs(turningAngle) > 90f)
                {
                    float currentWeight = this.animatorComponent.GetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"));
                    float newWeight = Mathf.Lerp(currentWeight, 0f, Time.deltaTime * 10f);
                    this.animatorComponent.SetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"), newWeight);
                }
                else
                {
                    float currentWeight = this.animatorComponent.GetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"));
                    float newWeight = Mathf.Lerp(currentWeight, 1f, Time.deltaTime * 10f);
                    this.animatorComponent.SetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"), newWeight);
                }
            }
            else
            {
                float turningAngle = this.animatorComponent.GetFloat("HorizontalFacingAngle");
                turningAngle = -angleToTurn;
                this.animatorComponent.SetFloat("HorizontalFacingAngle", turningAngle);

                if (Mathf.Abs(turningAngle) > 90f)
                {
                    float currentWeight = this.animatorComponent.GetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"));
                    float newWeight = Mathf.Lerp(currentWeight, 0f, Time.deltaTime * 10f);
                    this.animatorComponent.SetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"), newWeight);
                }
                else
                {
                    float currentWeight = this.animatorComponent.GetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"));
                    float newWeight = Mathf.Lerp(currentWeight, 1f, Time.deltaTime * 10f);
                    this.animatorComponent.SetLayerWeight(this.animatorComponent.GetLayerIndex("AimOffset"), newWeight);
                }
            }
        }

        float horizontalRotation = 0;
        float verticalRotation = 0;
        this.CalculateAimRotations(out horizontalRotation, out verticalRotation);

        // Sent with a 0.1 s damp time, so FireRestrictedByMovement sees smoothed rather than
        // instant angles.
        animatorComponent.SetFloat("HorizontalAimAngle", horizontalRotation, 0.1f, Time.deltaTime);
        animatorComponent.SetFloat("VerticalAimAngle", verticalRotation, 0.1f, Time.deltaTime);
    }

    /// <summary>
    /// Yields yaw and pitch of the aim target relative to the body, in degrees. They stay zero when
    /// there is no target and no motion flag is set; MOVEMENT_4 passes the upper-body values
    /// through unchanged.
    /// </summary>
    private void CalculateAimRotations(out float horizontalRotation, out float verticalRotation)
    {
        horizontalRotation = 0;
        verticalRotation = 0;

        if (this.LookAtPosition.sqrMagnitude < 0.01f && !isMoving && !isStaticTurning && !isTurning && !isTurningStanding)
        {
            return;
        }

        if (this.movementType == MovementType.MOVEMENT_4)
        {
            horizontalRotation = this.upperBodyHorizontal;
            verticalRotation = this.upperBodyVertical;
            return;
        }


        Vector3 aimStartPosition = this.aimFromTransform.position;

        Vector3 toTarget;
        if (this.movementType == MovementType.MOVEMENT_2 || this.movementType == MovementType.MOVEMENT_3 || this.movementType == MovementType.MOVEMENT_5 || this.movementType == MovementType.MOVEMENT_6)
        {
            toTarget = (this.LookAtPosition - aimStartPosition).normalized;
        }
        else
        {
            toTarget = this.transform.forward;
        }

        Vector3 localDirection = Quaternion.Inverse(this.transform.rotation) * toTarget;
        Quaternion lookAtRotation = Quaternion.LookRotation(localDirection);

        // Get the horizontal rotation of the lookAtRotation Quaternion
        horizontalRotation = lookAtRotation.eulerAngles.y;

        // Get the vertical rotation of the lookAtRotation Quaternion
        // Inversed the value as the animation rotation is inverted
        verticalRotation = 360f - lookAtRotation.eulerAngles.x;

        // We want to move to the monint when we can't fire
        bool locked = false;
        // Euler yaw comes in 0 to 360; values from 270 become negative, so 300 becomes -60 while
        // 200 stays 200 and, outside MOVEMENT_5 and MOVEMENT_6, counts as locked.
        if (horizontalRotation >= 270f)
            horizontalRotation = horizontalRotation - 360f;

        if (this.movementType != MovementType.MOVEMENT_5 && this.movementType != MovementType.MOVEMENT_6)
        {
            if (Mathf.Abs(horizontalRotation) > 90f)
                locked = true;
        }

        // Pitch was flipped from euler x, so 10 degrees up (x = 350) gives 10 and 10 degrees down
        // (x = 10) gives 350, which becomes -10 here.
        if (verticalRotation > 270f)
            verticalRotation = verticalRotation - 360f;

        if (Mathf.Abs(verticalRotation) > 90f)
            locked = true;

        // Standing turns use a -180 to 180 yaw clamped to 55 either way, so 120 becomes 55, and
        // they never lock.
        if (this.isTurningStanding || this.isStaticTurning)
        {
            horizontalRotation = lookAtRotation.eulerAngles.y;
            if (horizontalRotation >= 180f)
                horizontalRotation = horizontalRotation - 360f;

            horizontalRotation = Mathf.Clamp(horizontalRotation, -55, 55);

            locked = false;
        }

        // The aim layer is chosen each frame from the horizontal angle, with 25 degrees as the
        // limit in MOVEMENT_5 and 35 in MOVEMENT_6.
        if (movementType == MovementType.MOVEMENT_5)
        {
            if (horizontalRotation > 180f)
                horizontalRotation = horizontalRotation - 360f;
            else if (horizontalRotation < -180f)
                horizontalRotation = horizontalRotation + 360f;

            if (Mathf.Abs(horizontalRotation) > 25f)
            {
                soldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED, false);
            }
            else
            {
                soldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
            }
        }

        if (movementType == MovementType.MOVEMENT_6)
        {
            if (horizontalRotation > 180f)
                horizontalRotation = horizontalRotation - 360f;
            else if (horizontalRotation < -180f)
                horizontalRotation = horizontalRotation + 360f;

            if (Mathf.Abs(horizontalRotation) > 35f)
            {
                soldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED, false);
            }
            else
            {
                soldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
            }
        }

        // A locked aim zeroes both angles and reports not facing; a standing turn reports facing
        // only within 15 degrees.
        if (locked)
        {
            this.FacingPreferredDirection = false;

            horizontalRotation = 0f;
            verticalRotation = 0f;
        }
        else if (this.isTurningStanding || this.isStaticTurning)
        {
            this.FacingPreferredDirection = Mathf.Abs(horizontalRotation) < 15;
        }
        else
        {
            this.FacingPreferredDirection = true;
        }
    }

    /// <summary>
    /// Defining this method stops the Animator from applying root motion itself; the root pose goes
    /// to the Rigidbody instead.
    /// </summary>
    public void OnAnimatorMove()
    {
        rigidBodyComponent.position = animatorComponent.rootPosition;
        rigidBodyComponent.rotation = animatorComponent.rootRotation;
    }

    /// <summary>
    /// Vectors with squared length below 0.1 (about 0.32 in length) count as idle, and the animator
    /// floats are damped toward zero.
    /// </summary>
    private void UpdateMovement()
    {
        if(soldierController.IsSprinting)
        {
            this.currentSprintDuration = Mathf.Min(this.currentSprintDuration + Time.deltaTime, this.sprintRotationAccelerationTime);
            float sprintProgress = this.currentSprintDuration / this.sprintRotationAccelerationTime;
            this.currentRotationSpeed = this.minSprintRotationSpeed + (this.maxSprintRotationSpeed - this.minSprintRotationSpeed) * sprintProgress;
        }

        if (preferredMovementVector.sqrMagnitude < 0.1f)
        {
            forwardAmount = 0.0f;
            sidewaysAmount = 0.0f;
            animatorComponent.SetFloat("Vertical", forwardAmount * 0.1f, 0.1f, Time.deltaTime);
            animatorComponent.SetFloat("Horizontal", sidewaysAmount * 0.1f, 0.1f, Time.deltaTime);
            return;
        }

        if (preferredMovementVector.magnitude > 1f)
            preferredMovementVector.Normalize();

        // The vector must be in the body's local space before the heading index and the forward
        // and sideways parts are taken.
        preferredMovementVector = transform.InverseTransformDirection(preferredMovementVector);
        preferredMovementVector = Vector3.ProjectOnPlane(preferredMovementVector, groundNormal);

        float movementVectorAngleBetweenUp = Mathf.Atan2(preferredMovementVector.x, preferredMovementVector.z);

        // Local heading rounded to whole degrees, used as the calibration table index.
        int intAngle = Mathf.RoundToInt(Quaternion.LookRotation(preferredMovementVector).eulerAngles.y);
        float calibrationAngle = 0.0f;

        // Apply Calibration
        if (useMovementCalibration && soldierController.IsAlerted)
        {
            // Calibration applies only while alerted; currentMovementSpeed picks the walk or run
            // table.
            if(this.currentMovementSpeed <= 0.75f)
            {
                calibrationAngle = MovementCalibrationData.WalkCalibrationData[intAngle];
            }
            else
            {
                calibrationAngle = MovementCalibrationData.RunCalibrationData[intAngle];
            }
        }

        Vector3 calibratedMovementVector = Quaternion.Euler(0.0f, calibrationAngle, 0.0f) * preferredMovementVector;

        forwardAmount = calibratedMovementVector.z * 1f;
        sidewaysAmount = calibratedMovementVector.x * 1f;

        // For a straight-ahead unit vector with no calibration, Vertical is damped toward
        // currentMovementSpeed and Horizontal toward 0.
        animatorComponent.SetFloat("Vertical", forwardAmount * this.currentMovementSpeed, 0.1f, Time.deltaTime);
        animatorComponent.SetFloat("Horizontal", sidewaysAmount * this.currentMovementSpeed, 0.1f, Time.deltaTime);
    }

    /// <summary>
    /// Marks the path start red and end green, joins the corners in yellow and draws cyan to the
    /// agent destination; Debug lines last one frame.
    /// </summary>
    private void RenderLastPathGenerated()
    {
        if (navMeshPath.corners.Length > 0)
        {
            Debug.DrawRay(this.navMeshPath.corners[0], Vector3.up, Color.red);
            Debug.DrawRay(this.navMeshPath.corners[this.navMeshPath.corners.Length-1], Vector3.up, Color.green);
        }

        for (int i = 1; i < this.navMeshPath.corners.Length; i++)
    {
            Debug.DrawLine(this.navMeshPath.corners[i - 1], this.navMeshPath.corners[i], Color.yellow);
        }

        Debug.DrawLine(this.soldierController.transform.position, this.navMeshAgent.destination, Color.cyan);
        Debug.DrawRay(this.navMeshAgent.destination, Vector3.up, Color.cyan);
    }

    // Update is called once per frame
    private void Update()
    {
        if (soldierController.OutputDebugInformation)
        {
            this.RenderLastPathGenerated();
        }

        if (!this.Enabled)
        {
            return;
        }

        if (isMoving)
        {
            // While sprinting, arrival also needs the flat facing within 5 degrees of the
            // destination, so a sprinter in range keeps moving until aligned.
            if (Vector3.Distance(this.transform.position, this.destinationPosition) < this.destinationReachedRange)
            {
                if(soldierController.IsSprinting)
                {
                    Vector3 forwardDir = this.transform.forward;
                    forwardDir.y = 0f;
                    Vector3 toDestination = (this.destinationPosition - this.transform.position).normalized;
                    toDestination.y = 0f;
                    float angleToDest = Vector3.Angle(forwardDir, toDestination);

                    if (Mathf.Abs(angleToDest) < 5f)
                    {
                        destinationReached = true;
                        StopNavigation();
                    }
                }
                else
                {
                    destinationReached = true;
                    StopNavigation();
                }
            }

            // A zero vector lets UpdateMovement damp the animator floats down to idle.
            if (destinationReached)
            {
                preferredMovementVector = Vector3.zero;
            }
            else
            {
                this.preferredMovementVector = navMeshAgent.velocity;
            }
        }

        if (isTurning)
        {
            Vector3 forward = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
            forward.Normalize();

            if (Vector3.Angle(forward, this.targetRotation) < 5f)
            {
                preferredMovementVector = Vector3.zero;
                StopNavigation();
            }
        }

        // Movement runs before rotation, and both run after the arrival and turn checks, so a stop
        // takes effect this frame.
        UpdateMovement();
        UpdateRotation();

        // Because updatePosition is off, this keeps the agent's simulated position on the animated
        // body; without it the agent would plan from a stale position.
        navMeshAgent.nextPosition = this.transform.position;
    }

    /// <summary>
    /// Blue shows the agent velocity heading and red the facing, each 2 units long and raised 0.25;
    /// the null checks cover the editor, where Awake may not have run.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (soldierController != null && soldierController.OutputDebugInformation &&
            navMeshAgent != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawRay(
                this.transform.position + Vector3.up * 0.25f,
                navMeshAgent.velocity.normalized * 2.0f
            );

            Gizmos.color = Color.red;
            Gizmos.DrawRay(
                this.transform.position + Vector3.up * 0.25f,
                this.transform.forward * 2.0f
            );
        }
    }
}

};
