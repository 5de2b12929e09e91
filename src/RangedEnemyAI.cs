/*
 * Controls an enemy that throws projectiles at the player. Each physics step reapplies agent
 * settings from the cloned handler and refreshes the health label. It then raycasts from a point 2
 * units up and one unit forward toward a point 0.8 above the player, and from that sets
 * isPlayerInView and isPlayerInRange. Next it turns toward a detected player and, unless isTurret
 * is set, moves toward them, drives the walk animation and footsteps, and starts FireProjectile
 * when both flags hold. FireProjectile raises shot, which FixedUpdate turns into a short
 * isShooting? pulse through shootSet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using TMPro;

// Fmod
using FMODUnity;
using FMOD.Studio;

public class RangedEnemyAI : MonoBehaviour
{
    public GameObject player;
    public GameObject projectile;
    public GameObject startPos;
    public NavMeshAgent agent;
    public LayerMask layerMask;
    /// <summary>
    /// shot is raised by FireProjectile and cleared when shootSet starts. The pulse only fires
    /// while the player is in view and within detectionRadius, so a raised flag can wait several
    /// steps.
    /// </summary>
    public bool damaged, shot;
    public float projectileDistance;

    /// <summary>
    /// When set, detectionRadius on the clone is overwritten with the current distance each step,
    /// so the detection test always passes.
    /// </summary>
    [SerializeField] private bool unlimitedVision;
    [SerializeField] private bool obstructedVision;
    [SerializeField] private bool canAttackWhileMoving;
    [SerializeField] private bool unlimitedRange;
    /// <summary>
    /// A turret turns and shoots but never gets a destination from FixedUpdate or TakeDamage.
    /// </summary>
    [SerializeField] private bool isTurret;
    public BoxCollider colliderB;
    public Animator blackboardAnim;
    
    private Vector3 vectorToPlayer;
    private Vector3 projectileStartPosition;
    /// <summary>
    /// Only updated when the ray hits something; a miss keeps the previous value.
    /// </summary>
    private bool isPlayerInView;
    private bool isPlayerInRange;

    public bool isSniper;

    #region handler stuff
    //call stats from the gameobject this script is attached to
    //this is for one enemy, so each enemy gets their own class
    //need to do _handler then handler seperately to the value is not null
    public EnemyHandler _baseHandler;
    [HideInInspector] public EnemyHandler handler;
    [SerializeField] TMP_Text healthText;

    [SerializeField] private EventReference _chalkThrow;
    [SerializeField] private EventReference _chalkHit;
    [SerializeField] private EventReference _blackboardHit;
    [SerializeField] private EventReference _enemyDeath;
    
    [SerializeField] private GameObject deathPuff;

    [SerializeField] private EventReference _blackboardFootstep;
    private Coroutine walkingCycle;
    [SerializeField] [Range(0,100)] private float _firstStepPercent;
    [SerializeField] [Range(0,100)] private float _secondStepPercent;

    [SerializeField] [Range(0,100)] private float _stepDelayPercent;

    [SerializeField] private GameObject _chalkBreak;
    
    
    private void Awake() {
        //Cloning the handler to prevent modifying handler values from causing them to be saved
        handler = _baseHandler.Clone();

        //Records the specific gameObject for the Monster
        handler.SetGameObject(gameObject);

        if(handler == null){
            throw new System.NullReferenceException("Handler not set for RangedEnemy");
        }
        if(handler.gameObject == null){
            throw new System.NullReferenceException("GameObject not set for Handler");
        }
    }
    #endregion

    private void Start() {
        player = GameObject.FindGameObjectWithTag("Player");
        if(player == null){
            throw new System.NullReferenceException("Player not found");
        }
        agent = GetComponent<NavMeshAgent>();

        UpdateStats();
    }

    /// <summary>
    /// Kept as fields so FireProjectile, which aims 0.4 s after it starts, uses the head position
    /// from the latest physics step.
    /// </summary>
    Vector3 playerHead = Vector3.zero, enemyHead = Vector3.zero;
    private void FixedUpdate() {
        // updates positions of head
        playerHead = new Vector3(player.transform.position.x, player.transform.position.y + 0.8f, player.transform.position.z);
        enemyHead = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);

        // The label reads max minus lost equals current, e.g. 10 - 3 = 7.
        healthText.text = handler.maxHealth.ToString()+" - "+(handler.maxHealth - handler.currentHealth).ToString()+" = "+handler.currentHealth.ToString();

        UpdateStats();
        // Measured from one unit in front of the enemy's head, the same origin as the ray, and
        // used for both the detection and attack-radius tests.
        vectorToPlayer = playerHead - (enemyHead + transform.forward);
        if(unlimitedVision) handler.detectionRadius = vectorToPlayer.magnitude;


        RaycastHit hit;
        if(Physics.Raycast(new Ray(enemyHead + transform.forward, vectorToPlayer), out hit, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore)){
            if(hit.rigidbody != null && hit.rigidbody.gameObject == player)
                isPlayerInView = true;
            else 
                isPlayerInView = false;
        }

        if(!unlimitedRange){
            if(vectorToPlayer.magnitude <= handler.attackRadius){
                isPlayerInRange = true;
            }
            else 
                isPlayerInRange = false;
        }
        else{
            isPlayerInRange = true;
        }

        // When the agent's destination already equals the player's position, this whole block is
        // skipped, including turning and the shootSet pulse.
        if(vectorToPlayer.magnitude <= handler.detectionRadius && agent.destination != player.transform.position){
            if(isPlayerInView) {
                //rotate toward the player
                Vector3 direction2Char = player.transform.position - transform.position;
                direction2Char.y = 0;
                if(direction2Char != Vector3.zero){
                    transform.rotation = Quaternion.LookRotation(direction2Char, Vector3.up);
                }
                if(shot) StartCoroutine(shootSet());
            }

            if(!isTurret){
                if(obstructedVision){
                    if(isPlayerInView) agent.SetDestination(player.transform.position);
                }
                else{
                    agent.SetDestination(player.transform.position);
                }
            }
        }
        

        //Boss Animation Stuff
        if(agent.velocity != Vector3.zero) {
            blackboardAnim.SetBool("isWalking?",true);

            if (walkingCycle == null) {
                walkingCycle = StartCoroutine(Walk(1));
            }
        }
        else {
            if( walkingCycle!=null){
                StopCoroutine(walkingCycle);
                walkingCycle = null;
            }
            blackboardAnim.SetBool("isWalking?",false);

        }

        // fireProjectileActive stays true for a full throw cycle, 0.4s before release and 0.6s
        // after, so at most one projectile leaves each second.
        if(isPlayerInRange && isPlayerInView && !fireProjectileActive) StartCoroutine(FireProjectile());
    }

    /// <summary>
    /// Runs every physics step, so handler changes apply at once. The huge acceleration makes the
    /// agent reach speed and stop almost instantly, and the projectile start point is cached here
    /// for FireProjectile.
    /// </summary>
    private void UpdateStats()
    {
        agent.speed = handler.moveSpeed;
        agent.acceleration = 1000000;
        projectileStartPosition = startPos.transform.position + transform.forward*projectileDistance;
        if(canAttackWhileMoving) agent.stoppingDistance = handler.stopRadius;
        else agent.stoppingDistance = handler.attackRadius;
    }

    private bool fireProjectileActive = false;
    /// <summary>
    /// Waits 0.4 s and spawns the projectile at the cached start point. It then configures the
    /// Projectile_1 on its child named Sphere with direction, speed, range, damage and hit effects
    /// from the clone, and holds the guard another 0.6 s.
    /// </summary>
    private IEnumerator FireProjectile(){
        shot = true;
        fireProjectileActive = true;
        yield return new WaitForSeconds(0.4f);
        GameObject tempProjectile = Instantiate(projectile);
        tempProjectile.transform.position = projectileStartPosition;

        // play chalk throw sound
        RuntimeManager.PlayOneShotAttached(_chalkThrow, tempProjectile);
        Projectile_1 temp = tempProjectile.transform.Find("Sphere").GetComponent<Projectile_1>();
        // Aim uses playerHead at release, not when the throw began, so it follows the player's
        // movement during the wind-up.
        temp.direction = (playerHead - projectileStartPosition).normalized;
        temp.transform.LookAt(playerHead);
        temp.speed = handler.blackboardProjSpeed;
        temp.range = handler.blackboardProjRange;
        temp.damage = handler.blackboardProjDamage;
        temp.ChalkHit = _chalkHit;
        temp.ChalkBreak = _chalkBreak;
        yield return new WaitForSeconds(0.6f);
        fireProjectileActive = false;
    }

    public IEnumerator damageSet(){
        damaged = false;
        blackboardAnim.SetBool("isDamaged?", true);
        yield return new WaitForSeconds(0.2f);
        blackboardAnim.SetBool("isDamaged?", false);
    }

    public IEnumerator shootSet(){
        shot = false;
        blackboardAnim.SetBool("isShooting?", true);
        yield return new WaitForSeconds(0.2f);
        blackboardAnim.SetBool("isShooting?", false);
    }

    /// <summary>
    /// Only counts hits while health is above zero. Each counted hit turns the enemy toward the
    /// player and sends non-turrets after them. The hit that takes health to zero or below also
    /// spawns the death puff.
    /// </summary>
    public void TakeDamage(int damage){
        if(handler.currentHealth > 0) {
            Vector3 temp = player.transform.position;
            if (!isTurret) {
                agent.SetDestination(temp);
            }
            //rotate toward the player
            Vector3 direction2Char = player.transform.position - transform.position;
            direction2Char.y = 0;
            transform.rotation = Quaternion.LookRotation(direction2Char, Vector3.up);

            if(handler.currentHealth - damage <= 0){
                GameObject temp2 = Instantiate(deathPuff, colliderB.gameObject.transform.position, Quaternion.identity);
                // The puff looks at the player's position at height 2, then turns 180 degrees, so
                // it faces away from the player.
                temp2.transform.LookAt(new Vector3(temp.x,2,temp.z));
                temp2.transform.Rotate(new Vector3(0,180,0));
            }
            handler.currentHealth -= damage;
            
            RuntimeManager.PlayOneShotAttached(_blackboardHit, gameObject);
            StartCoroutine(damageSet());
        }
    }
    
    // For Monster death sound
    void OnDestroy()
    {
        RuntimeManager.PlayOneShot(_enemyDeath, gameObject.transform.position);
    }

    
    public void PlayFootStep(){
        RuntimeManager.PlayOneShotAttached(_blackboardFootstep, gameObject);
    }

    /// <summary>
    /// Plays two footsteps at configured fractions of the one-second cycle, then clears
    /// walkingCycle so FixedUpdate starts the next cycle while the enemy is still moving.
    /// </summary>
    private IEnumerator Walk(float time){

        yield return new WaitForSeconds(time*(_firstStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_secondStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_stepDelayPercent/100));

        walkingCycle = null;
    }
}
