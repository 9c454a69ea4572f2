using UnityEngine;
using UnityEngine.InputSystem;

public class MovmentController : MonoBehaviour
{
    public WallData defaultWallBehaviour;

    public InputActionReference movement;
    public InputActionReference look;
    public InputActionReference jump;
    public InputActionReference slide;
    public float walkSpeed; // max walk speed (acceleration)
    public float sprintSpeed; // max sprint speed (acceleration)
    public float acceleration; // max accel
    public float airspeed; // reduces max accel
    public float viewSens; // cam sens
    public float groundDrag; // slows down player
    public float viewRollSpeed; // how fast the view rolls
    public float wallGrip; // how strongly the player floats
    public float wallJump; // how hard you jump off walls
    public int airJumps; // how many jumps
    public float jumpPower; // how high you jump
    public float jumpCooldown; // how long between jumps
    public float airDrag; // like ground drag but air
    public float slideHeight; // height of the slide
    public float playerHeight; // normal play height
    public float jumpPitty; // how long you can jump after you fall
    public float crouchSpeed; // how fast you go from crouch <-> stand
    public float flatThreshold; // value of the dot prod of normal and up before it becomes a wall
    public bool grounded = true; // is the player on the ground (for animations)
    public bool wallrunning;  // is the player wallrunning (for animations)
    public bool isSlidding; // is the player crouching (for animations)
    public Vector3 enviromentVelocity; // used to track moing platforms
    private Vector2 input; 
    private float cameraRoll; // keeps track of the current camera roll
    private float targetRoll; // what the camera roll should be (changes based on the wall)
    public float pittyTimer; // pitty timer for coyote time (how long you can be off the ground before failing to jump)
    private bool sticking; // is the player sticking to a wall (not implemented)
    private Vector3 wallNormal; //normal of the wall the player is on (only last if the player is on a wall)
    private Rigidbody playerRB;
    private GameObject view;  // how the "camera" deals with view rolls
    private float jumpTimer; // used because rails requires an extra FixedUpdate for your OnCollisionExit to be recognised which cancles your jump
    private int jumpCounter; // how many jumps have you done, including while in the air
    private float currentHeight;
    private float targetHeight;
    private CapsuleCollider playerCollider;
    private WallData currentWall;
    private float drag;//air or ground drag

    private void Crouch(InputAction.CallbackContext context)
    {
        if (context.started)
        {
            targetHeight = slideHeight; // slide (down)
            isSlidding = true;
        }
        if (context.canceled)
        {
            targetHeight = playerHeight; // stop slide (up)
            isSlidding = false;
        }
    }
    private void Jump(InputAction.CallbackContext context)
    {
        if (jumpCounter > 0 && jumpTimer < 0)
        {
            jumpCounter--;
            jumpTimer = jumpCooldown;
            // A wall jump also happens within the coyote window after leaving a wall, using the
            // last stored wallNormal.
            if ((wallrunning && currentWall.canRun) || (pittyTimer > 0 && !grounded))
            {
                // wall jump
                Vector3 hugDir = Vector3.Cross(transform.up, wallNormal); // this returns the direction along the wall that the player should push
                // The wall's speed along its own normal is added back, so a wall moving away still
                // launches the player. Facing straight into the wall scales the push towards zero.
                playerRB.AddForce(wallNormal * Mathf.Max(Vector3.Dot(wallNormal, enviromentVelocity), 0) + // we want to push in the normal direction (hug up the wall)
                    (transform.up                                 // straight up (weaker)
                    + wallNormal * 2                              // to the wall (stronger)
                    + hugDir * Mathf.Sign(Vector3.Dot(hugDir, transform.forward))) // in the direction the player is facing (much stronger)
                    .normalized * (1 - Mathf.Abs(Vector3.Dot(wallNormal, transform.forward))) // no need to wall jump if they are straight on to the wall
                    * wallJump * jumpPower, ForceMode.VelocityChange);
            }
            else
            {
                // In the air the jump leans towards the movement input, but the doubled up term
                // keeps it mostly vertical.
                Vector3 jumpDir = transform.up * 2 + (grounded? transform.up : (Vector3)(transform.localToWorldMatrix * new Vector4(input.x, 0, input.y))); // bias upwards to avoid being glued to the wall while doing a double jump
                // Cancelling any downward speed makes every jump reach the same height however
                // fast the player is falling.
                playerRB.AddForce(jumpDir.normalized * jumpPower
                    - Mathf.Min(playerRB.velocity.y, 0) * Vector3.up // gravity correction (else the double jump won't be quite as strong as the first jump)
                    , ForceMode.VelocityChange);
            }
        }
    }
    void Start()
    {
        playerRB = GetComponent<Rigidbody>();
        playerCollider = playerRB.GetComponent<CapsuleCollider>();
        view = Camera.main.gameObject;
        // currentHeight starts at 0, so the collider grows towards its target at crouchSpeed per
        // second.
        targetHeight = playerHeight;
        movement.action.Enable(); // data from the InputActions
        look.action.Enable();
        jump.action.Enable();
        slide.action.Enable();
        // Jump runs only on started, so holding the button fires once.
        jump.action.started += Jump;
        slide.action.started += Crouch;
        slide.action.canceled += Crouch;
        Cursor.lockState = CursorLockMode.Locked; // lock the mouse to this window
    }
    private void OnDestroy()
    {
        jump.action.started -= Jump;
        slide.action.started -= Crouch;
        slide.action.canceled -= Crouch;
    }
    /// <summary>
    /// Sweeps a 0.49 sphere 0.1 units sideways and, on a hit, stores the wall normal, its WallData
    /// and its velocity.
    /// </summary>
    private bool checkWall(Vector3 castDirection)
    {
        // similar to a shape cast
        if (Physics.SphereCast(transform.position, 0.49f, castDirection, out RaycastHit hit, 0.1f))
        {
            // A normal that faces downward at all is refused, so the underside of a ramp never
            // counts as a wall.
            if (Vector3.Dot(hit.normal, Vector3.up) < 0.0f) { return false; } // used to stop some edgecases where a wall from a ramp could be thought of as a wall
            wallNormal = hit.normal;

            Wall wallComponent = hit.transform.GetComponent<Wall>();
            if (wallComponent)
            {
                currentWall = wallComponent.data;
            }
            else
            {
                // A wall without a Wall component falls back to defaultWallBehaviour, which must
                // be assigned or currentWall.canRun will throw.
                currentWall = defaultWallBehaviour;
            }

            Rigidbody hitRB = hit.transform.GetComponent<Rigidbody>();
            if (hitRB)
            {
                enviromentVelocity = hitRB.velocity;
            }
            else
            {
                enviromentVelocity = Vector3.zero;
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// The order is right, left, then back, so the first wall found decides wallNormal and
    /// currentWall.
    /// </summary>
    private bool checkWalls()
    {
        // check the right, left and back directions (no diagonals so that corners aren't classed as runnable walls)
            if (checkWall(transform.right))
            {
                return true;
            }
            if (checkWall(-transform.right))
            {
                return true;
            }
            if (checkWall(-transform.forward))
            {
                return true;
            }
        return false;
    }
    /// <summary>
    /// A ground hit always overwrites enviromentVelocity, even when the surface is too steep to
    /// count as ground.
    /// </summary>
    private bool checkGround()
    {
        // very similar to check wall, but normal must be close to Vector3.up, and uses the bottom of the capsule.
        if (Physics.SphereCast(transform.position, 0.5f, -transform.up, out RaycastHit hit, 0.75f))
        {
            Rigidbody hitRB = hit.transform.GetComponent<Rigidbody>();
            if (hitRB)
            {
                enviromentVelocity = hitRB.velocity;
            }
            else
            {
                enviromentVelocity = Vector3.zero;
            }
            // With flatThreshold 0.7, surfaces tilted less than about 45 degrees count as ground.
            return (Vector3.Dot(hit.normal, Vector3.up) > flatThreshold);
        }
        return false;
    }
    void FixedUpdate()
    {
        // check the walls and the ground
        wallrunning = checkWalls() && currentWall.canRun;
        // A runnable wall counts as ground, so wall contact resets jumpCounter as well.
        grounded = (checkGround() || wallrunning);

        // jump for a FixedUpdate
        jumpTimer -= Time.deltaTime;

        // crouch from 1->targetHeight-1
        currentHeight += Mathf.Min(crouchSpeed*Time.deltaTime, Mathf.Abs(targetHeight - currentHeight)) * Mathf.Sign(targetHeight - currentHeight);

        // update the different physics values
        if (grounded)
        {
            // if you reach the ground without starting a wall run, we still reset this
            jumpCounter = airJumps;

            // additional values based on if the player is against a wall, then the ground. kind of messy
            if (wallrunning)
            {
                // moving on a vertical surface
                drag = isSlidding ? 10 : airDrag;
                // Only wall contact refills the coyote timer. Standing on the ground alone does
                // not.
                pittyTimer = jumpPitty;//when you touch a wall, we reset the pitty timer
            }
            else
            {
                drag = isSlidding? groundDrag*0.25f : groundDrag;
                playerCollider.height = currentHeight;

                // account for controller height
                view.transform.localPosition = new Vector3(view.transform.localPosition.x, (currentHeight / 2) - 0.5f, view.transform.localPosition.z);
            }
        }
        else
        {
            // In the air there is no carrying surface, so drag slows the player towards world
            // zero.
            enviromentVelocity = Vector3.zero;
            pittyTimer -= Time.deltaTime; // if not on a normal ground, or a wall, we deplete the pitty timer
            drag = airDrag;
            // Airborne the collider uses the short slide height at once, which can cause a pop on
            // landing.
            playerCollider.height = slideHeight;
        }
        if (wallrunning)
        {
            // make the player icky on the wall
           targetRoll = -10 * (Vector3.Dot(Camera.main.transform.right, wallNormal)); // roll to neg or pos, depending what side the wall is on
            // wallGrip 1 cancels gravity completely, and smaller values let the player slide down
            // slowly.
            playerRB.AddForce(-Physics.gravity * wallGrip, ForceMode.Acceleration); // gravity correct when on the wall
            playerRB.AddForce(-wallNormal * 15, ForceMode.Acceleration); // pull against the wall
        }
        else
        {
            // correct your view roll
            targetRoll = 0;
        }


        // read the look direction. apply y axis rotation directly on the body
        Vector2 lookDir = viewSens * look.action.ReadValue<Vector2>();
        // Yaw is set on the body so that movement is relative to it. Pitch and roll go only on the
        // view.
        playerRB.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + lookDir.x, 0);

        // Steps the roll towards targetRoll by no more than viewRollSpeed per second, so it never
        // overshoots.
        cameraRoll -= Mathf.Min(Time.deltaTime * viewRollSpeed, Mathf.Abs(cameraRoll - targetRoll)) * Mathf.Sign(cameraRoll-targetRoll);//roll the camera slowly towards the target
        view.transform.localRotation = Quaternion.Euler(Mathf.Clamp(Mathf.DeltaAngle(0, view.transform.rotation.eulerAngles.x) + lookDir.y, -90, 90), 0, cameraRoll);//new camera roll

        // movement code. first we get the inputs relative to the players rotation
        input = movement.action.ReadValue<Vector2>();
        // While sliding the input force is off, so the player only coasts and slows through
        // drag.
        Vector3 inputDirection = new Vector3(input.x*walkSpeed, 0, input.y > 0 ? input.y*sprintSpeed : input.y*walkSpeed);
        // The velocity is turned into the player's local space so it can be compared with the
        // local input target.
        Vector3 difference = inputDirection - Quaternion.Inverse(playerRB.rotation) * (playerRB.velocity - enviromentVelocity); // we want to pull the velocity towards the target
        if(inputDirection.z > 0)
        {
            // Moving forward, a negative z difference is dropped, so turning never brakes forward
            // speed.
            difference.z = Mathf.Max(difference.z, 0); // when running, and you change direction quickly, this would be the difference in velocity if you had come to a stop (sprint penalty if not)
        }
        // applies the force to the (x,z) axis of the players new rotation. 
        playerRB.AddRelativeForce(Vector3.Scale(difference,Vector3.one-Vector3.up) * acceleration * (grounded?1:airspeed) * (isSlidding?0:1), ForceMode.Acceleration);

        // for air or ground drag respectivly
        playerRB.velocity = enviromentVelocity + (playerRB.velocity - enviromentVelocity) * (1f - Time.deltaTime * drag);
    }
}
