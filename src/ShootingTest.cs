/*
 * Fires the player's weapons from the PlayerControls instance that PlayerMovement creates in
 * Awake, so Start depends on that Awake having run. Update polls the held ranged-attack button and
 * dispatches on selectedWeapon, while the Grenade action calls OnGrenade directly. The pencil and
 * shotgun raycast from the camera and send TakeDamage by message to the NavMeshAgent object above
 * any layer 3 collider they hit, and the duck spawns a prefab. Each weapon has a can flag that its
 * coroutine clears and later restores, and ownership, ammo, damage and timings live in the shared
 * PlayerHandler.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ShootingTest : MonoBehaviour
{
    private PlayerHandler handler;
    public List<Weapons> collectedWeapons = new List<Weapons>();

    public Camera mainCamera;
    [SerializeField] private GameObject duckGrenade;
    [SerializeField] private Animator girlAnimator;
    [SerializeField] private Transform pencilTransform;
    [SerializeField] private Transform shotgunTransform;
    [SerializeField] private Transform duckTransform;
    [SerializeField] private Material defaultLine;
    [HideInInspector] public bool canPencil = true;
    [HideInInspector] public bool canShotgun = true;
    [HideInInspector] public bool canGrenade = true;
    public Weapons selectedWeapon;
    public LayerMask layerMask;
    [SerializeField] private EventReference _shotgunShot;
    [SerializeField] private EventReference _shotgunHit;
    [SerializeField] private EventReference _pencilThrow;
    [SerializeField] private EventReference _pencilHit;
    [SerializeField] private EventReference _duckThrow;
    [SerializeField] private EventReference _pencilHitBed;
    [SerializeField] private GameObject _shotgunBlastObject;
    [SerializeField] private GameObject _BlastVFX;
    [SerializeField] private GameObject _pencilVFX;
    PlayerControls pc;
    Coroutine shotgunCoroutine;
    private void Start()
    {
        handler = GetComponent<BasePlayer>()._handler;
        if(handler == null)
        {
            throw new System.NullReferenceException("Handler not set for PlayerAttacks");
        }
        handler.shotgunAmmo = 2;
        // This assigns the handler's list itself, not a copy, so weapons later added to or cleared
        // from handler.weapons are seen here at once.
        collectedWeapons = handler.weapons;
        mainCamera = Camera.main;
        pc = GetComponent<PlayerMovement>().pc;
        // This adds to the Grenade action that PlayerMovement also listens on, so one grenade
        // press both turns the player and throws.
        pc.Player.Grenade.performed += _ => OnGrenade();
        // The mask set here replaces any inspector value, so rays hit only the Default, Entity and
        // Bed layers.
        layerMask = LayerMask.GetMask("Default", "Entity", "Bed");
    }

    private void Update()
    {
        // IsPressed is true on every frame the button is held, so holding it keeps firing as fast
        // as the can flags allow.
        if (pc.Player.RangedAttack.IsPressed())
        {
            OnShoot();
        }
    }

    private void OnShoot()
    {
        switch (selectedWeapon)
        {
            case Weapons.Pencil:
                if (canPencil)
                {
                    canPencil = false;
                    StartCoroutine(Pencil());
                    RuntimeManager.PlayOneShotAttached(_pencilThrow, gameObject);
                }
                break;
            case Weapons.Shotgun:
                if (canShotgun && collectedWeapons.Contains(Weapons.Shotgun))
                {
                    canShotgun = false;
                    StartCoroutine(Shotgun());
                }
                break;
        }
    }

    private void OnGrenade()
    {
        if (canGrenade && collectedWeapons.Contains(Weapons.Ducky))
        {
            StartCoroutine(Grenade());
        }
    }

    private IEnumerator Pencil()
    {
        GameObject temp = Instantiate(_pencilVFX, pencilTransform.position + mainCamera.transform.forward * 2, Quaternion.identity);
        // The camera ray finds what the crosshair points at. The second ray runs from the pencil
        // origin toward that point and can stop on anything in between. That second hit is what
        // takes damage and picks the sound.
        if (Physics.Raycast(mainCamera.transform.position, mainCamera.transform.forward, out RaycastHit hit, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore))
        {
            if (Physics.Raycast(pencilTransform.position, hit.point - pencilTransform.position, out RaycastHit hit2, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore))
            {
                temp.transform.LookAt(hit.point);

                if (hit2.collider.gameObject.layer == 3)
                {
                    // Damage goes to the object holding the nearest NavMeshAgent up the hierarchy,
                    // and the message reaches that object and its children.
                    hit2.collider.gameObject.transform.GetComponentInParent<NavMeshAgent>().gameObject.BroadcastMessage("TakeDamage", handler.pencilDamage, SendMessageOptions.DontRequireReceiver);
                }
                if (hit2.collider.gameObject.name == "Bed")
                {
                    RuntimeManager.PlayOneShot(_pencilHitBed, hit2.point);
                }
                else
                {
                    RuntimeManager.PlayOneShot(_pencilHit, hit2.point);
                }
            }
            else
            {
                temp.transform.LookAt(hit.point);
            }
        }
        else
        {
            temp.transform.LookAt(pencilTransform.position + mainCamera.transform.forward * 10000);
        }
        girlAnimator.SetBool("isFiring?", true);
        // The wait is the inverse of the fire rate, so 4 shots per second gives 0.25 s.
        yield return new WaitForSeconds(1 / handler.pencilFireRate);
        canPencil = true;
        girlAnimator.SetBool("isFiring?", false);
    }

    private IEnumerator Shotgun()
    {
        RuntimeManager.PlayOneShotAttached(_shotgunShot, gameObject);
        int rows = 3;
        int columns = 3;
        // Projecting the camera-to-player offset onto the camera's forward puts the ray origin on
        // the view axis, level with the player. With a camera 5 m behind the player along its
        // view, the origin is 5 m ahead of the camera, so pellets do not start behind the player.
        Vector3 startPos = mainCamera.transform.position + Vector3.Project(transform.position - mainCamera.transform.position, mainCamera.transform.forward);
        Vector3 mainDirection = new Vector3();
        List<LineRenderer> lineRenderers = new List<LineRenderer>();
        // With no ammo the coroutine ends at once, and canShotgun stays false until ShotgunReload
        // sets it.
        if (handler.shotgunAmmo > 0)
        {
            girlAnimator.SetBool("isFiring?", true);
            handler.shotgunAmmo -= 1;

            // Each shot restarts the reload timer, so ammo refills shotgunAmmoCooldown seconds
            // after the last shot, not the first.
            if (shotgunCoroutine != null)
            {
                StopCoroutine(shotgunCoroutine);
            }
            shotgunCoroutine = StartCoroutine(ShotgunReload());

            // Integer division makes both ranges -1..1, a 3 by 3 grid of nine pellets.
            for (int row = -rows / 2; row <= rows / 2; row++)
            {
                for (int col = -columns / 2; col <= columns / 2; col++)
                {
                    // Each pellet aims along forward plus row/9 of camera right and col/9 of
                    // camera up, so the edge pellets sit about 6.3 degrees off center. The rays
                    // stop at shotgunRange.
                    if (Physics.Raycast(startPos, mainCamera.transform.forward + (row * mainCamera.transform.right / rows / 3) + (col * mainCamera.transform.up / columns / 3), out RaycastHit hit, handler.shotgunRange, layerMask, QueryTriggerInteraction.Ignore))
                    {
                        LineRenderer lineRenderer = new GameObject("ShotgunLine").AddComponent<LineRenderer>();
                        lineRenderer.material = defaultLine;
                        lineRenderer.startColor = Color.red;
                        lineRenderer.endColor = Color.red;
                        lineRenderer.startWidth = 0f;
                        lineRenderer.endWidth = 0.1f;
                        lineRenderer.enabled = false;
                        lineRenderers.Add(lineRenderer);
                        lineRenderer.SetPosition(0, shotgunTransform.position + mainCamera.transform.forward);
                        lineRenderer.SetPosition(1, hit.point);
                        lineRenderer.enabled = true;
                        RuntimeManager.PlayOneShot(_shotgunHit, hit.point);
                        if (hit.collider.gameObject.layer == 3)
                        {
                            hit.collider.gameObject.transform.GetComponentInParent<NavMeshAgent>().gameObject.BroadcastMessage("TakeDamage", handler.shotgunPelletDamage, SendMessageOptions.DontRequireReceiver);
                        }
                        else if (hit.transform.gameObject.tag == "Bed")
                        {
                            hit.collider.gameObject.transform.GetComponentInParent<NavMeshAgent>().gameObject.BroadcastMessage("MoveBed", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else
                    {
                        LineRenderer lineRenderer = new GameObject("ShotgunLine").AddComponent<LineRenderer>();
                        lineRenderer.material = defaultLine;
                        lineRenderer.startColor = Color.red;
                        lineRenderer.endColor = Color.red;
                        lineRenderer.startWidth = 0f;
                        lineRenderer.endWidth = 0.1f;
                        lineRenderer.enabled = false;
                        lineRenderers.Add(lineRenderer);
                        lineRenderer.SetPosition(0, shotgunTransform.position + mainCamera.transform.forward);
                        // A miss still draws its line, ending at full range along the unnormalized
                        // pellet direction.
                        lineRenderer.SetPosition(1, startPos + ((mainCamera.transform.forward + (row * mainCamera.transform.right / rows / 3) + (col * mainCamera.transform.up / columns / 3)) * handler.shotgunRange));
                        lineRenderer.enabled = true;
                    }
                    if (row == 0 && col == 1) // Direction used to aim the blast VFX
                    {
                        mainDirection = ((mainCamera.transform.forward + (row * mainCamera.transform.right / rows / 3) + (col * mainCamera.transform.up / columns / 3)) * handler.shotgunRange);
                    }
                }
            }

            // The blast effect aims along the row 0, col 1 pellet's direction, range long,
            // measured from the player's position rather than from the ray origin.
            mainDirection += transform.position;
            GameObject _tempBlast = Instantiate(_BlastVFX, _shotgunBlastObject.transform.position, Quaternion.identity);
            _tempBlast.transform.LookAt(mainDirection);

            foreach (LineRenderer line in lineRenderers)
            {
                Destroy(line.gameObject);
            }
            // canShotgun returns after 1/shotgunFireRate seconds, and ShotgunReload also sets it
            // when it refills.
            yield return new WaitForSeconds(1 / handler.shotgunFireRate);
            girlAnimator.SetBool("isFiring?", false);
            canShotgun = true;
        }
    }

    private IEnumerator ShotgunReload()
    {
        yield return new WaitForSeconds(handler.shotgunAmmoCooldown);
        handler.shotgunAmmo = 2;
        canShotgun = true;
    }

    /// <summary>
    /// The sequence runs as follows: 0.1 s before canGrenade is cleared, another 0.1 s before the
    /// DuckCooldown message, then the firing pose, 0.05 s, the duck spawned with the player's
    /// rotation, 0.05 s and the throw sound. Throwing is allowed again duckCooldown seconds later.
    /// </summary>
    private IEnumerator Grenade()
    {
        yield return new WaitForSeconds(0.1f);
        canGrenade = false;
        yield return new WaitForSeconds(0.1f);
        gameObject.BroadcastMessage("DuckCooldown", SendMessageOptions.DontRequireReceiver);

        Vector3 startPos = duckTransform.position + mainCamera.transform.forward;
        girlAnimator.SetBool("isFiring?", true);
        yield return new WaitForSeconds(0.05f);
        GameObject temp = Instantiate(duckGrenade, startPos, transform.rotation);
        yield return new WaitForSeconds(0.05f);
        girlAnimator.SetBool("isFiring?", false);
        // The throw sound is attached to the spawned duck and follows it.
        RuntimeManager.PlayOneShotAttached(_duckThrow, temp);
        yield return new WaitForSeconds(handler.duckCooldown);
        canGrenade = true;
    }
}
