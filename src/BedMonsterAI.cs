/*
 * Drives a monster that stays in its bed until it sees the player. Each physics step sets the walk
 * animation and footstep cycle from the NavMeshAgent's velocity. Then, if the player is within
 * detectionRadius, visible by raycast and the monster is not stunned, the monster pops out of the
 * bed once and afterwards turns toward the player and either chases or slams. Attack, MoveBed and
 * OutOfBed are coroutines that share the attacked, stunned and bedState flags. Attack and MoveBed
 * switch the agent off, so FixedUpdate returns early until they end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using FMODUnity;
using FMOD.Studio;

public class BedMonsterAI : MonoBehaviour {
    //call stats from the gameobject this script is attached to
    private GameObject player;
    //need to do _handler then handler seperately to the value is not null
    public EnemyHandler _baseHandler;
    /// <summary>
    /// Per-instance clone made in Awake. TakeDamage lowers currentHealth on it, and Start,
    /// FixedUpdate and Attack read their radii and shockwave stats from it.
    /// </summary>
    [HideInInspector] public EnemyHandler handler;

    private NavMeshAgent agent;
    [SerializeField] private Animator bedMonsterAnimator;
    [SerializeField] private GameObject bed;
    [SerializeField] private CapsuleCollider monsterCollider;
    [SerializeField] private GameObject shockwavePoint;
    [SerializeField] private GameObject shockwavePrefab;
    [SerializeField] private LayerMask layerMask;
    private bool bedState = true;

    /// <summary>
    /// Set for the whole Attack coroutine, from wind-up to recovery, so FixedUpdate starts no
    /// second attack and MoveBed does nothing while it is set.
    /// </summary>
    [HideInInspector] public bool attacked;
    /// <summary>
    /// True only during the 0.4 s fall inside Attack, from the bed becoming a trigger until the
    /// shockwave spawns.
    /// </summary>
    [HideInInspector] public bool canSquish;
    private bool stunned;

    [SerializeField] private EventReference _bedMonAttack;
    [SerializeField] private EventReference _bedMonHit;
    [SerializeField] private EventReference _bedMonHurt;
    [SerializeField] private EventReference _bedMonShieldHurt;
    [SerializeField] private EventReference _enemyDeath;
    
    [SerializeField] private GameObject _slamEffect;
    [SerializeField] private GameObject deathPuff;

    [SerializeField] private EventReference _bedFootstep;
    private Coroutine walkingCycle;
    private Coroutine outOfBed;
    /// <summary>
    /// Walk waits these percentages of its one-second cycle; e.g. 25, 25 and 50 put footsteps at
    /// 0.25 s and 0.5 s and end the cycle at 1 s.
    /// </summary>
    [SerializeField] [Range(0,100)] private float _firstStepPercent;
    [SerializeField] [Range(0,100)] private float _secondStepPercent;

    [SerializeField] [Range(0,100)] private float _stepDelayPercent;

    private void Awake() {
        //Cloning the handler to prevent modifying handler values from causing them to be saved
        handler = _baseHandler.Clone();

        //Records the specific gameObject for the Monster
        handler.SetGameObject(gameObject);

        if(handler == null){
            throw new System.NullReferenceException("Handler not set for Bed Monster");
        }
        if(handler.gameObject == null){
            throw new System.NullReferenceException("GameObject not set for Handler");
        }
    }

    private void Start(){
        // CapsuleCollider can only be enabled after implementing Rigidbody
        monsterCollider.enabled = false;
        
        player = GameObject.FindGameObjectWithTag("Player");
        if(player == null){
            throw new System.NullReferenceException("Player not found");
        }
        agent = GetComponent<NavMeshAgent>();
        agent.speed = handler.moveSpeed;
        agent.stoppingDistance = handler.stopRadius;
    }
    
    void FixedUpdate(){
        // if the agent is disabled, no point in running any of the following code
        if(!agent.enabled) return;

        //Boss Animation Stuff
        if(agent.velocity != Vector3.zero) {
            bedMonsterAnimator.SetBool("isWalking?",true);

            if (walkingCycle == null) {
                walkingCycle = StartCoroutine(Walk(1));
            }
        }
        else {
            if( walkingCycle!=null){
                StopCoroutine(walkingCycle);
                walkingCycle = null;
            }
            bedMonsterAnimator.SetBool("isWalking?",false);

        }
        //___________________________________________________________________________________
        //BehaviourTree Backend
        float distanceToChar = (player.transform.position - transform.position).magnitude; //too far? move towards

        if (distanceToChar <= handler.detectionRadius && !stunned && CanSeePlayer()){
            // OutOfBed runs once, on the first sighting; bedState turns false a second later.
            if (outOfBed == null) outOfBed = StartCoroutine(OutOfBed());

            if (!bedState) {
                Vector3 direction2Char = player.transform.position - transform.position;
                // Ignoring height keeps the monster upright when the player is above or below it;
                // the zero check avoids calling LookRotation on a zero vector.
                direction2Char.y = 0;

                if(direction2Char != Vector3.zero){
                    transform.rotation = Quaternion.LookRotation(direction2Char, Vector3.up);
                }
            
                // Inside attackRadius it stops issuing new destinations and slams instead; the
                // attacked flag and the disabled agent keep the slam from restarting until Attack
                // ends.
                if(distanceToChar <= handler.attackRadius){
                    if (!attacked) {
                        StartCoroutine(Attack());
                    }
                }
                else{
                    agent.SetDestination(player.transform.position);
                }
            }
        }
        
        //____________________________________________________________________________________
    }

    /// <summary>
    /// Only counts hits while health is above zero. The hit that brings health to zero or below
    /// spawns the death puff, e.g. health 3 and damage 5 leaves -2 with one puff, and any later hit
    /// is ignored.
    /// </summary>
    public void TakeDamage(int damage){
        if(handler.currentHealth > 0) {
            if(handler.currentHealth - damage <= 0){
                Instantiate(deathPuff, monsterCollider.gameObject.transform.position, Quaternion.identity);

            }
            handler.currentHealth -= damage;

            RuntimeManager.PlayOneShotAttached(_bedMonHurt, gameObject);
            StartCoroutine(damageSet());

            if (agent.enabled) {
                agent.SetDestination(player.transform.position);
            }
        }
    }

    public IEnumerator damageSet(){
        bedMonsterAnimator.SetBool("isDamaged?", true);
        yield return new WaitForSeconds(0.2f);
        bedMonsterAnimator.SetBool("isDamaged?", false);
    }

    /// <summary>
    /// Public knockback stun that is skipped while attacking or already stunned. Otherwise it plays
    /// the knocked-away animation and keeps the agent off, and with it FixedUpdate, for about 1.47
    /// s.
    /// </summary>
    public IEnumerator MoveBed() {
        if(!attacked && !stunned){

            bedMonsterAnimator.SetBool("isKnockedAway?",true);
            RuntimeManager.PlayOneShotAttached(_bedMonShieldHurt, bed);
            stunned=true;

            agent.enabled = false;

            yield return new WaitForSeconds(1.4666667f);
        
            stunned = false;
            agent.enabled = true;
            bedMonsterAnimator.SetBool("isKnockedAway?",false);
        }
    }
    
    /// <summary>
    /// Slam sequence of about 2.9 s with the agent off: a 0.2 s wind-up, a 1.33 s rise, a 0.4 s
    /// fall with canSquish set, the shockwave, then 0.6 s and 0.4 s of recovery.
    /// </summary>
    public IEnumerator Attack() {

        attacked=true;

        //this is the wind up
        agent.enabled = false;
        yield return new WaitForSeconds(0.2f);
        bedMonsterAnimator.SetBool("isAttacking?", true);

        yield return new WaitForSeconds(1.3333334f);
        //this is the recover down in air

        canSquish = true;

        bed.GetComponent<Collider>().isTrigger = true;


        yield return new WaitForSeconds(0.4f);
        
        RuntimeManager.PlayOneShotAttached(_bedMonHit, bed);

        GameObject shockwave = Instantiate(shockwavePrefab, shockwavePoint.transform.position, Quaternion.identity);
        
        shockwave.GetComponent<Shockwave>().radius = handler.monsterShockwaveRadius;
        shockwave.GetComponent<Shockwave>().duration = handler.monsterShockwaveDuration;
        shockwave.GetComponent<Shockwave>().damage = handler.monsterShockwaveDamage;
        // This scales child 1 of the referenced _slamEffect object before it is instantiated, so
        // the spawned copy carries the scale; radius 8 gives X and Z scale 1, and radius 16 gives
        // 2.
        _slamEffect.transform.GetChild(1).gameObject.transform.localScale = new Vector3(handler.monsterShockwaveRadius/8,1,handler.monsterShockwaveRadius/8);
        Instantiate(_slamEffect, shockwavePoint.transform.position, Quaternion.identity);
        canSquish = false;


     // This time is for the downtime after slamming
        yield return new WaitForSeconds(0.6f);

        bedMonsterAnimator.SetBool("isAttacking?", false);

        yield return new WaitForSeconds(0.4f);

        attacked=false;
        agent.enabled = true;

        bed.GetComponent<Collider>().isTrigger = false;
    }

    /// <summary>
    /// Plays the pop-out for one second, then enables the body collider that Start turned off and
    /// clears bedState so turning and chasing can begin.
    /// </summary>
    private IEnumerator OutOfBed(){
        bedMonsterAnimator.SetBool("isPopping?", true);
        yield return new WaitForSeconds(1);
        bedMonsterAnimator.SetBool("isPopping?", false);
        
        monsterCollider.enabled = true;
        bedState = false;
    }

    private bool CanSeePlayer(){
        // if raycast between center of body and player collides with player first, then it means there isn't anything in the way
        RaycastHit hit;
        // The ray is unlimited in length and ignores triggers; layerMask picks what can block it,
        // and only a hit on the player's own rigidbody counts as sight.
        if(Physics.Raycast(new Ray(transform.position, player.transform.position - transform.position), out hit, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore)){
            // if ray collides with rigidbody of player (the main rigidbody, hand rigidbody isn't used)
            if(hit.rigidbody != null && hit.rigidbody.gameObject == player){
                return true;
            }
            else return false;
        }
        else return false;
    }

    
    // For Monster death sound
    void OnDestroy()
    {
        RuntimeManager.PlayOneShot(_enemyDeath, gameObject.transform.position);
    }

    
    public void PlayFootStep(){
        RuntimeManager.PlayOneShotAttached(_bedFootstep, gameObject);
    }

    private IEnumerator Walk(float time){

        yield return new WaitForSeconds(time*(_firstStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_secondStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_stepDelayPercent/100));

        walkingCycle = null;
    }
}
