/*
 * Drives the player's rigidbody from input actions. Awake builds the PlayerControls map, whose
 * callbacks store the stick and mouse values or start jumps, turns and dashes. FixedUpdate then
 * turns the stored stick vector into camera-relative velocity, extra fall speed and rotation of
 * the model toward the camera. Grounding is a flag that OnTriggerStay sets and the end of each
 * FixedUpdate clears, and the movement, animator, footstep and propeller-hat logic all read it.
 * The Dash coroutine takes over horizontal motion while isDashing is set, Walk runs one footstep
 * cycle at a time, and tuning values come from the shared PlayerHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using Unity.Profiling;
using FMODUnity;
public class PlayerMovement : MonoBehaviour
{
    public PlayerControls pc;
    Vector2 movement;
    Vector2 mouseMovement;
    Rigidbody rb;
    [HideInInspector] public bool isGrounded;
    bool canDash;
    bool isDashing;
    [SerializeField] private Camera _cam;
    [SerializeField] private GameObject _cameraPoint;
    public float dashCooldown;
    [SerializeField] float dashDistance; // How many metres player will travel when dashing
    [SerializeField] float dashSpeed; // How long in seconds it should take to dash
    [SerializeField, Range(1, 30)] float dashSteps; // How many steps the dash is broken down into for more precision.
    private PlayerHandler handler;
    [SerializeField] private Animator girlAnimator;
    [SerializeField] private EventReference _playerFootstep;
    public GameObject leftFoot;
    public GameObject rightFoot;
    [SerializeField] private GameObject _footPuff;
    Coroutine walkingCycle;
    bool isRotating;
    [SerializeField, Range(0,100)] private float _firstStepPercent;
    [SerializeField, Range(0, 100)] private float _secondStepPercent;
    [SerializeField, Range(0, 100)] private float _stepDelayPercent;

    [SerializeField] private GameObject bow; // Holds bow model to be hidden/shown
    [SerializeField] private GameObject propellerHat; // Holds propeller hat model to be disabled/enabled
    private void Awake()
    {
        // pc must exist before ShootingTest's Start, which reads this same instance and adds a
        // second Grenade handler to it.
        pc = new PlayerControls();
        pc.Player.Movement.performed += ctx => movement = ctx.ReadValue<Vector2>();
        pc.Player.Jump.performed += _ => Jump();
        pc.Player.RangedAttack.performed += _ => RotatePlayer();
        pc.Player.Grenade.performed += _ => RotatePlayer();
        pc.Player.Dash.performed += _ => DashPressed();
        pc.Player.MouseMovement.performed += ctx => mouseMovement = ctx.ReadValue<Vector2>();
        Cursor.lockState = CursorLockMode.Locked;
        rb = GetComponentInChildren<Rigidbody>();
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        handler = GetComponent<BasePlayer>()._handler;
        if (handler == null)
        {
            throw new System.NullReferenceException("Handler not set for PlayerMovement");
        }
        canDash = true;
        // Keeping at least one step stops the divisions by dashSteps in Dash from dividing by
        // zero.
        if (dashSteps < 1) dashSteps = 1;
        _cam = Camera.main;
        _cameraPoint = GameObject.Find("AimingPoint");
    }

    private void OnEnable()
    {
        pc.Enable();
    }
    private void OnDisable()
    {
        pc.Disable();
    }
    private void OnTriggerStay(Collider other)
    {
        // Any trigger overlap with another object counts as ground, walls included, and the flag
        // lasts only until the end of the next FixedUpdate.
        if (other.gameObject != this.gameObject)
        {
            isGrounded = true;
        }
    }

    private void Jump()
    {
        if (isGrounded)
        {
            rb.velocity += Vector3.up * handler.jumpPower;
            isRotating = true;
        }
    }

    private void RotatePlayer()
    {
        isRotating = true;
    }

    private void DashPressed()
    {
        // A dash needs stick input past deadZone, since that input supplies its direction. No dash
        // may be running and the cooldown must be over.
        if (movement.magnitude > handler.deadZone && !isDashing && canDash)
        {
            StartCoroutine(Dash());
            gameObject.BroadcastMessage("DashCooldown", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Dash sets velocity once and waits dashSteps intervals of dashSpeed / dashSteps seconds; e.g.
    /// 6 m, 0.3 s, 6 steps gives 20 m/s velocity for six 0.05 s waits.
    /// </summary>
    private IEnumerator Dash()
    {
        canDash = false;
        isDashing = true;
        // Cross(down, right) gives the camera's flat forward, so right (1,0,0) yields (0,0,1). The
        // vector is not normalized, so a stick magnitude of 0.5 halves the dash velocity.
        Vector3 dashDirection = movement.x * _cam.transform.right + movement.y * Vector3.Cross(Vector3.down, _cam.transform.right);
        float dashStepDistance = dashDistance / dashSteps;
        rb.velocity = dashDirection * (dashDistance / dashSpeed);
        transform.GetChild(0).forward = dashDirection;
        //SetBool to Is Dashing in Animator Here
        girlAnimator.SetBool("isDashing?", isDashing);
        float distanceTravelled = 0;
        // Distance is counted per wait, not measured from the rigidbody, so the loop waits about
        // dashSteps intervals whatever distance the body actually covers.
        while (distanceTravelled < dashDistance)
        {
            yield return new WaitForSeconds(dashSpeed / dashSteps);
            distanceTravelled += dashStepDistance;
        }
        isDashing = false;
        yield return new WaitForSeconds(0.1f);
        //SetBool to false
        girlAnimator.SetBool("isDashing?", isDashing);
        // Together with the 0.1 s wait above, canDash returns dashCooldown seconds after isDashing
        // clears.
        yield return new WaitForSeconds(dashCooldown - 0.1f);
        
        canDash = true;
    }

    private void FixedUpdate()
    {
        girlAnimator.SetBool("isJumping?", !isGrounded);

        // Horizontal velocity is scaled by drag every fixed step before any force is added, and
        // vertical velocity is left alone.
        rb.velocity = new Vector3(rb.velocity.x * handler.drag, rb.velocity.y, rb.velocity.z * handler.drag);

        if (movement.magnitude > handler.deadZone && !isDashing)
        {
            isRotating = true;
            girlAnimator.SetBool("isWalking?", true);
            // Lerp clamps t to 0..1, so this is topSpeed times fixedDeltaTime/accelerationTime,
            // capped at topSpeed. With topSpeed 10, a 0.02 s step and accelerationTime 0.5, it
            // adds 0.4 m/s per step. With drag 0.96, speed levels off where v = 0.96v + 0.4, which
            // is 10 m/s.
            Vector2 force = movement.normalized * Mathf.Lerp(0, handler.topSpeed, Time.fixedDeltaTime / handler.accelerationTime);
            if (isGrounded)
            {
                if (walkingCycle == null)
                {
                    // Walk clears walkingCycle when it ends, so the next fixed step with input
                    // starts another cycle. With percents 30, 30 and 40, each cycle lasts 0.24 +
                    // 0.24 + 0.32 = 0.8 s.
                    walkingCycle = StartCoroutine(Walk(0.8f));
                }
                // Rotating camera right by 90 degrees about down gives the same flat forward as in
                // Dash.
                rb.velocity += force.x * _cam.transform.right + force.y * (Quaternion.AngleAxis(90, Vector3.down) * _cam.transform.right);
            }
            else
            {
                rb.velocity += force.x * _cam.transform.right + force.y * (Quaternion.AngleAxis(90, Vector3.down) * _cam.transform.right) + Vector3.down * handler.gravity;
            }
        }
        else
        {
            if (!isDashing)
            {
                girlAnimator.SetBool("isWalking?", false);

                if (walkingCycle != null)
                {
                    StopCoroutine(walkingCycle);
                    walkingCycle = null;
                }

                if (!isGrounded)
                {
                    rb.velocity += Vector3.down * handler.gravity;
                }
            }
        }

        if (isRotating && !isDashing)
        {
            if (transform.GetChild(0).forward != new Vector3(_cam.transform.forward.x, 0f, _cam.transform.forward.z).normalized)
            {
                // In FixedUpdate, Time.deltaTime is the fixed step, so at 0.02 s each step closes
                // 10 % of the remaining turn toward the flattened camera forward.
                transform.GetChild(0).forward = Vector3.Slerp(transform.GetChild(0).forward, new Vector3(_cam.transform.forward.x, 0f, _cam.transform.forward.z), Time.deltaTime * 5f);
                // Slerp only approaches its target, so the model snaps into place once it is
                // within about 5.7 degrees. isRotating then stays false until input sets it again.
                if (Vector3.Dot(transform.GetChild(0).forward, new Vector3(_cam.transform.forward.x, 0f, _cam.transform.forward.z).normalized) > 0.995f)
                {
                    transform.GetChild(0).forward = new Vector3(_cam.transform.forward.x, 0f, _cam.transform.forward.z).normalized;
                    isRotating = false;
                }
            }
        }
        // Clearing the flag means the trigger callbacks after this physics step must report
        // contact again.
        isGrounded = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject.FindAnyObjectByType<PauseMenu>().Pause();
        }

        #region Propeller Hat Logic
        //Propeller Hat Logic
        if (handler.propellerMode)
        {
            if (!isGrounded)
            {
                // Lerp clamps t at 1, so after the first second of play the spin speed is simply
                // 8.
                propellerHat.transform.GetChild(0).GetComponent<RotateObject>().speed = Mathf.Lerp(0.25f, 8f, Time.time);
            }
            else
            {
                propellerHat.transform.GetChild(0).GetComponent<RotateObject>().speed = 0.25f;
            }
            propellerHat.SetActive(true);
            bow.transform.localScale = Vector3.zero;
        }
        else
        {
            propellerHat.SetActive(false);
            bow.transform.localScale = Vector3.one;
        }
        #endregion
    }


    private void OnDrawGizmos()
    {
        if (isGrounded) 
        {
            Gizmos.DrawCube(transform.position + Vector3.down * 0.5f, new Vector3(1.1f, 1.1f, 1.1f));
        }
    }
    private IEnumerator Walk(float time)
    {
        yield return new WaitForSeconds(time * (_firstStepPercent / 100));
        PlayFootStep();
        RightFootPlay();
        yield return new WaitForSeconds(time * (_secondStepPercent / 100));
        PlayFootStep();
        yield return new WaitForSeconds(time * (_stepDelayPercent / 100));
        walkingCycle = null;
    }

    public void PlayFootStep()
    {
        RuntimeManager.PlayOneShotAttached(_playerFootstep, leftFoot);
    }

    public void LeftFootPlay()
    {
        GameObject temp = Instantiate(_footPuff, leftFoot.transform.position, Quaternion.identity);
        temp.transform.LookAt(transform.position);
        PlayFootStep();
    }

    public void RightFootPlay()
    {
        GameObject temp = Instantiate(_footPuff, rightFoot.transform.position, Quaternion.identity);
        temp.transform.LookAt(transform.position);
        PlayFootStep();
    }
}
