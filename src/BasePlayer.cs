/*
 * Drives the player's HUD and weapon presentation each frame from the shared PlayerHandler and the
 * ShootingTest selection: reticle sprite and size, weapon icon tints, animator flags, held-weapon
 * models, health bar offset, enemy count and shotgun ammo. Input actions taken from
 * PlayerMovement's controls change ShootingTest's selected weapon. The duck throw switches to
 * Ducky for a moment and a coroutine then restores the earlier weapon. FixedUpdate slides the duck
 * and dash cooldown masks back after DuckCooldown or DashCooldown resets them, and plays the hurt
 * animation when health changes. In hard mode, Start rewrites the stats of enemies already in the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using UnityEngine.InputSystem; // new input system here

public class BasePlayer : MonoBehaviour
{
    public PlayerHandler _handler;

    public Image reticle;
    public Sprite[] reticles;

    public Image HealthBar;

    public TMP_Text EnemyText;

    public TMP_Text ShotgunText;
    /// <summary>
    /// Refreshed every frame in Update, so the enemy counter shows how many objects are tagged
    /// Enemy at that moment.
    /// </summary>
    private GameObject[] enemies;

    public Image PencilsImage;
    public Image ShotgunsImage;

    public GameObject ShotgunUI;
    public GameObject DuckUI;

    /// <summary>
    /// Original icon tints captured in Start; the unselected icon is shown grey and the selected
    /// one gets its captured colour back.
    /// </summary>
    private Color pencilColor;
    private Color shotgunColor;

    public Image duckMask;
    /// <summary>
    /// Rest position of the mask; DuckCooldown snaps it to zero and FixedUpdate slides it back
    /// here.
    /// </summary>
    private Vector2 duckMaskAim = Vector2.zero;
    private bool duckMaskMoving = false;

    public Image dashMask;
    private Vector2 dashMaskAim = Vector2.zero;
    private bool dashMaskMoving = false;

    [SerializeField]
    private EventReference _duckReady;

    /// <summary>
    /// Distance each cooldown mask moves per FixedUpdate, set in Start from the mask's travel
    /// distance and the cooldown length.
    /// </summary>
    float maxDistancePerDelta_duck;
    float maxDistancePerDelta_dash;

    /// <summary>
    /// Set when a bed squish deals damage and cleared only when Squish finishes, so one squish
    /// costs health once.
    /// </summary>
    bool damaged = false;

    [SerializeField]
    private Animator girlAnimator;
    [SerializeField]
    private GameObject pencilObj;
    [SerializeField]
    private GameObject shotgunObj;
    [SerializeField]
    private GameObject billObj;
    /// <summary>
    /// Last health value seen; FixedUpdate compares it to current health to trigger the hurt
    /// animation.
    /// </summary>
    public int prevHealth;

    [SerializeField]
    private EventReference _playerHurt;
    [SerializeField]
    private EventReference _shotgunWeaponSwitch;
    [SerializeField]
    private EventReference _pencilWeaponSwitch;

    public bool allowKillAll;

    //handling new input system
    PlayerControls pc;

    /// <summary>
    /// Latest scroll reading from the swap action, consumed and cleared in Update.
    /// </summary>
    private Vector2 scroll;

    private void Awake()
    {
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
    }

    private void Start()
    {
        // Stops at startup when required references are missing instead of erroring later every
        // frame.
        if (reticle == null)
        {
            throw new System.NullReferenceException("Reticle UI Image Not Set!");
        }
        if (_handler == null)
        {
            throw new System.NullReferenceException("Handler not set for BasePlayer");
        }

        pencilColor = PencilsImage.color;
        shotgunColor = ShotgunsImage.color;

        PencilsImage.color = Color.gray;
        ShotgunsImage.color = Color.grey;

        duckMaskMoving = false;
        // Both masks start at x = 150, their rest position, so no cooldown shows until one is
        // triggered.
        duckMaskAim = new Vector2(150f, 0f);
        duckMask.rectTransform.anchoredPosition = duckMaskAim;

        dashMaskMoving = false;
        dashMaskAim = new Vector2(150f, 0f);
        dashMask.rectTransform.anchoredPosition = dashMaskAim;

        prevHealth = _handler.maxHealth;

        // Example: with fixedDeltaTime 0.02 and a 3 s cooldown, the step is 150 / (0.02 × 2500 ×
        // 3) = 1 unit, so the 150-unit slide takes 150 fixed steps, which is 3 seconds.
        maxDistancePerDelta_duck = duckMaskAim.x / (Time.fixedDeltaTime * 2500f * _handler.duckCooldown);
        maxDistancePerDelta_dash = dashMaskAim.x / (Time.fixedDeltaTime * 2500f * GetComponent<PlayerMovement>().dashCooldown);

        // Uses the input actions owned by PlayerMovement, so both scripts react to the same
        // bindings.
        pc = GetComponent<PlayerMovement>().pc;

        // new input system here
        pc.Player.Weapon1.performed += _ => SetWeapon1();
        pc.Player.Weapon2.performed += _ => SetWeapon2();
        pc.Player.WeaponSwapButton.performed += _ => SwapWeapon(); //swap weapon using a button
        // Only stores the scroll value; Update turns any non-zero vertical scroll into a single
        // swap.
        pc.Player.WeaponSwapValue.performed += ctx => scroll = ctx.ReadValue<Vector2>(); //swap weapon by scrolling
        pc.Player.Grenade.performed += _ => Grenade();

        // Only enemies present when Start runs are collected, so enemies spawned later keep their
        // normal stats.
        RangedEnemyAI[] activeRanged = FindObjectsOfType<RangedEnemyAI>();
        BroccoliniAI[] activeBrocs = FindObjectsOfType<BroccoliniAI>();
        BedMonsterAI[] activeBeds = FindObjectsOfType<BedMonsterAI>();

        // Hard mode turns off propeller mode and overwrites per-enemy handler stats. Non-sniper
        // ranged enemies get 8 health and wider detection and attack radii. Snipers get 4 health.
        // Every ranged enemy gets stronger, faster projectiles.
        if (_handler.hardMode)
        {
            _handler.propellerMode = false;
            foreach (RangedEnemyAI ranged in activeRanged)
            {
                if (ranged != null)
                {
                    if (!ranged.isSniper)
                    {
                        ranged.handler.maxHealth = 8;
                        // Health is refilled to the new maximum so the enemy starts full under the
                        // hard-mode value.
                        ranged.handler.currentHealth = ranged.handler.maxHealth;
                        ranged.handler.detectionRadius = 35f;
                        ranged.handler.attackRadius = 27.5f;
                        ranged.handler.blackboardProjDamage = 3;
                        ranged.handler.blackboardProjSpeed = 50f;
                    }
                    else
                    {
                        ranged.handler.maxHealth = 4;
                        ranged.handler.currentHealth = ranged.handler.maxHealth;
                        ranged.handler.blackboardProjDamage = 3;
                        ranged.handler.blackboardProjSpeed = 60f;
                    }
                }
            }
            foreach (BroccoliniAI broc in activeBrocs)
            {
                if (broc != null)
                {
                    broc.handler.broccoliniHeadbuttDamage = 2;
                    broc.handler.attackRadius = 15f;
                    broc.handler.stopRadius = 17f;
                    broc.handler.moveSpeed = 40f;
                }
            }
            foreach (BedMonsterAI bed in activeBeds)
            {
                if (bed != null)
                {
                    bed.handler.attackRadius = 8.5f;
                    bed.handler.stopRadius = 8.4f;
                    bed.handler.monsterShockwaveDamage = 3;
                    bed.handler.monsterShockwaveRadius = 12f;
                    bed.handler.moveSpeed = 2.5f;
                }
            }
        }
    }

    private void Update()
    {
        // The selected weapon picks the reticle, icon tint, animator flags and which held model is
        // visible.
        switch (GetComponent<ShootingTest>().selectedWeapon)
        {
            case Weapons.Pencil:
                reticle.sprite = reticles[0];
                reticle.rectTransform.sizeDelta = new Vector2(650, 350);
                reticle.rectTransform.anchoredPosition = new Vector3(0, -22.5f, 0);

                PencilsImage.color = pencilColor;
                ShotgunsImage.color = Color.grey;

                girlAnimator.SetBool("PencilSelected", true);
                girlAnimator.SetBool("ShotgunSelected", false);
                girlAnimator.SetBool("DuckSelected", false);
                pencilObj.SetActive(true);
                shotgunObj.SetActive(false);
                billObj.SetActive(false);
                break;
            case Weapons.Shotgun:
                reticle.sprite = reticles[1];
                reticle.rectTransform.sizeDelta = new Vector2(850, 850);
                reticle.rectTransform.anchoredPosition = Vector3.zero;

                PencilsImage.color = Color.gray;
                ShotgunsImage.color = shotgunColor;

                girlAnimator.SetBool("PencilSelected", false);
                girlAnimator.SetBool("ShotgunSelected", true);
                girlAnimator.SetBool("DuckSelected", false);
                pencilObj.SetActive(false);
                shotgunObj.SetActive(true);
                billObj.SetActive(false);
                break;
            // During a duck throw the reticle, icons, bill model and DuckSelected flag are left
            // alone, because the Duck coroutine drives them.
            case Weapons.Ducky:
                girlAnimator.SetBool("PencilSelected", false);
                girlAnimator.SetBool("ShotgunSelected", false);
                pencilObj.SetActive(false);
                shotgunObj.SetActive(false);
                break;
            // Any other weapon uses the third reticle sprite, so reticles needs at least three
            // entries.
            default:
                reticle.sprite = reticles[2];
                reticle.rectTransform.sizeDelta = new Vector2(100,100);
                reticle.rectTransform.anchoredPosition = Vector3.zero;

                girlAnimator.SetBool("PencilSelected", false);
                girlAnimator.SetBool("ShotgunSelected", false);
                girlAnimator.SetBool("DuckSelected", false);
                pencilObj.SetActive(false);
                shotgunObj.SetActive(false);
                billObj.SetActive(false);
                break;
        }
        if (_handler.weapons.Contains(Weapons.Shotgun))
        {
            ShotgunUI.SetActive(true);
        }
        else
        {
            ShotgunUI.SetActive(false);
        }
        if (_handler.weapons.Contains(Weapons.Ducky))
        {
            DuckUI.SetActive(true);
        }
        else
        {
            DuckUI.SetActive(false);
        }

        enemies = GameObject.FindGameObjectsWithTag("Enemy");

        // The health bar slides down 16 units for each tenth of maximum health lost, and
        // InverseLerp clamps the fraction to 0..1. Example: max 10 and current 7 give 3 lost,
        // fraction 0.3 and y = -48; at 0 health y = -160.
        float healthLost = _handler.maxHealth - _handler.currentHealth;

        float healthLostFraction = Mathf.InverseLerp(0, _handler.maxHealth, healthLost);

        HealthBar.rectTransform.anchoredPosition = new Vector2(0, (-16f) * (healthLostFraction * 10));

        EnemyText.text = "- " + enemies.Length.ToString();
        // Ammo is shown against a fixed capacity of 2.
        ShotgunText.text = _handler.shotgunAmmo.ToString() + "/2";

        //new input system here
        if (scroll.y != 0)
        {
            // Scroll direction is ignored: any vertical scroll swaps once, and clearing the value
            // stops the next frame from swapping again.
            SwapWeapon();
            scroll = Vector2.zero;
        }
    }

    // new input system methods here
    void SetWeapon1()
    {
        // Selects the pencil without checking the owned weapon list, unlike SetWeapon2.
        GetComponent<ShootingTest>().selectedWeapon = Weapons.Pencil;
        RuntimeManager.PlayOneShotAttached(_pencilWeaponSwitch, gameObject);
    }
    void SetWeapon2()
    {
        // Does nothing until the shotgun has been picked up.
        if (_handler.weapons.Contains(Weapons.Shotgun))
        {
            GetComponent<ShootingTest>().selectedWeapon = Weapons.Shotgun;
            RuntimeManager.PlayOneShotAttached(_shotgunWeaponSwitch, gameObject);

        }
    }

    void SwapWeapon() // function for swapping weapons with a button defined in Player Controls in the new input system
    {
        // From the pencil this tries the shotgun; from any other weapon, including Ducky, it
        // returns to the pencil.
        if (GetComponent<ShootingTest>().selectedWeapon == Weapons.Pencil)
        {
            SetWeapon2();
        }
        else
        {
            SetWeapon1();
        }
    }

    void Grenade()
    {
        // The throw needs the duck in the owned list and ShootingTest's canGrenade flag.
        if (_handler.weapons.Contains(Weapons.Ducky) && GetComponent<ShootingTest>().canGrenade)
        {
            // Saved so Duck can restore it when the throw ends about a second later.
            Weapons lastWeapon = GetComponent<ShootingTest>().selectedWeapon;

            // The coroutine runs at once up to its first wait, and then selectedWeapon is set to
            // Ducky for the rest of the throw.
            StartCoroutine(Duck(lastWeapon));
            GetComponent<ShootingTest>().selectedWeapon = Weapons.Ducky;
        }

    }

    private void FixedUpdate()
    {

        // Any health change, up or down, plays the hurt flash. prevHealth is only resynced by
        // damageSet after its 0.2 s wait, so this check starts another damageSet on each fixed
        // step until then.
        if(prevHealth != _handler.currentHealth)
        {
            StartCoroutine(damageSet());
        }
        else
        {
            prevHealth = _handler.currentHealth;
        }

        if (duckMaskMoving)
        {
            // Targets 15 units past the rest position and stops once x reaches 150, so the mask
            // may finish up to one step beyond it; the ready sound plays at that moment.
            duckMask.rectTransform.anchoredPosition = Vector2.MoveTowards(duckMask.rectTransform.anchoredPosition, duckMaskAim + new Vector2(15, 0), maxDistancePerDelta_duck);
            if (duckMask.rectTransform.anchoredPosition.x >= duckMaskAim.x)
            {
                duckMaskMoving = false;
                RuntimeManager.PlayOneShotAttached(_duckReady, gameObject);
            }
        }

        if (dashMaskMoving)
        {
            // Same slide as the duck mask, without a sound.
            dashMask.rectTransform.anchoredPosition = Vector2.MoveTowards(dashMask.rectTransform.anchoredPosition, dashMaskAim + new Vector2(15, 0), maxDistancePerDelta_dash);
            if (dashMask.rectTransform.anchoredPosition.x >= dashMaskAim.x)
            {
                dashMaskMoving = false;
            }
        }
    }

    /// <summary>
    /// Holds the damaged animator flag for 0.2 s, then records current health so FixedUpdate stops
    /// retriggering.
    /// </summary>
    public IEnumerator damageSet()
    {

        girlAnimator.SetBool("isDamaged?", true);
        yield return new WaitForSeconds(.2f);
        girlAnimator.SetBool("isDamaged?", false);
        prevHealth = _handler.currentHealth;
    }

    /// <summary>
    /// Shows the bill model and duck animation for 0.5 s, waits another 0.5 s, then restores the
    /// weapon held before the throw.
    /// </summary>
    public IEnumerator Duck(Weapons lastWeapon)
    {
        billObj.SetActive(true);
        girlAnimator.SetBool("DuckSelected", true);
        yield return new WaitForSeconds(.5f);
        billObj.SetActive(false);
        girlAnimator.SetBool("DuckSelected", false);
        yield return new WaitForSeconds(.5f);
        GetComponent<ShootingTest>().selectedWeapon = lastWeapon;
    }

    /// <summary>
    /// Restarts the duck cooldown display by snapping the mask to zero. A call made while a slide
    /// is in progress is ignored and does not restart it.
    /// </summary>
    public void DuckCooldown()
    {
        if (duckMaskMoving)
        {
            return;
        }
        duckMaskMoving = true;
        duckMask.rectTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Dash counterpart of DuckCooldown, with the same rule of ignoring calls while moving.
    /// </summary>
    public void DashCooldown()
    {
        if (dashMaskMoving)
        {
            return;
        }
        dashMaskMoving = true;
        dashMask.rectTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Flattens the mask object to 7.5% height and twice its width, then eases it back to uniform
    /// scale over 2 s on an exponential ease-in-out curve.
    /// </summary>
    IEnumerator Squish()
    {
        float scaleValue = 0.3773195f;
        // Expects the player's first child to have a first child of its own; that object is the
        // one scaled.
        Transform maskObj = gameObject.transform.GetChild(0).GetChild(0);
        maskObj.localScale = new Vector3(2f, 0.075f, 2f) * scaleValue;
        float elapsedTime = 0;
        float duration = 2;

        Vector3 startScale = maskObj.localScale;

        while (elapsedTime < duration)
        {
            float normalized = elapsedTime / duration;
            // Exponential ease-in-out: at t = 0.25 the value is 2^-5 / 2 ≈ 0.016, at 0.5 it is 0.5
            // and at 0.75 it is ≈ 0.984, so most of the change happens near the midpoint.
            normalized = normalized == 0
                ? 0
                : normalized == 1
                    ? 1
                    : normalized < 0.5f
                        ? Mathf.Pow(2, 20 * normalized - 10) / 2
                        : (2 - Mathf.Pow(2, -20 * normalized + 10)) / 2;

            maskObj.localScale = Vector3.Lerp(startScale, Vector3.one * scaleValue, normalized);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the final scale because the loop can end with a fraction below 1, then allows
        // bed damage again.
        maskObj.localScale = Vector3.one * scaleValue;
        damaged = false;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only bed colliders whose parent BedMonsterAI currently allows squishing count.
        if(other.gameObject.tag == "Bed" && other.gameObject.GetComponentInParent<BedMonsterAI>().canSquish)
        {
            // Damage is applied once per squish, but each trigger entry still starts another
            // Squish coroutine.
            if(!damaged)
            {
                _handler.currentHealth -= other.gameObject.GetComponentInParent<BedMonsterAI>().handler.monsterBedDamage;
                damaged = true;
            }
            StartCoroutine(Squish());
        }
    }

    /// <summary>
    /// Damage entry point used by Shockwave; unlike the bed and kill-box paths it also plays the
    /// hurt sound.
    /// </summary>
    public void PlayerHurt(int damage)
    {
        _handler.currentHealth -= damage;
        RuntimeManager.PlayOneShotAttached(_playerHurt, gameObject);
    }
}
