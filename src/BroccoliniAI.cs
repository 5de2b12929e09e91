using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

using FMODUnity;
using FMOD.Studio;

public class BroccoliniAI : MonoBehaviour
{
    //call stats from the gameobject this script is attached to
    //this is for one enemy, so each enemy gets their own class
    private GameObject player;
    //need to do _handler then handler seperately to the value is not null
    public EnemyHandler _baseHandler;
    
    [SerializeField] private Animator broccoliniAnimator;
    [SerializeField] private Collider hitbox;
    [SerializeField] private LayerMask layerMask;

    [HideInInspector] public EnemyHandler handler;
    private NavMeshAgent agent;
    private Rigidbody rb;
    private bool attacked;
    private bool didHit;
    [SerializeField] private EventReference _brocHit;
    [SerializeField] private EventReference _brocHurt;
    [SerializeField] private EventReference _brocAttack;
    [SerializeField] private EventReference _enemyDeath;
    
    [SerializeField] private GameObject deathPuff;

    [SerializeField] private EventReference _broccFootstep;
    private Coroutine walkingCycle;
    [SerializeField] [Range(0,100)] private float _firstStepPercent;
    [SerializeField] [Range(0,100)] private float _secondStepPercent;
    [SerializeField] [Range(0,100)] private float _thirdStepPercent;
    [SerializeField] [Range(0,100)] private float _forthStepPercent;

    [SerializeField] [Range(0,100)] private float _stepDelayPercent;
    // for the hit vfx
    [SerializeField] private GameObject _broccHit;

    [SerializeField] private GameObject _headPoint;

    private void Awake() {
        //Cloning the handler to prevent modifying handler values from causing them to be saved
        handler = _baseHandler.Clone();

        //Records the specific gameObject for the Monster
        handler.SetGameObject(gameObject);

        if(handler == null){
            throw new System.NullReferenceException("Handler not set for Broccolini :(");
        }
        if(handler.gameObject == null){
            throw new System.NullReferenceException("GameObject not set for Handler");
        }
    }

    private void Start(){
        player = GameObject.FindGameObjectWithTag("Player");
        if(player == null){
            throw new System.NullReferenceException("Player not found");
        }
        rb = GetComponent<Rigidbody>();
        agent = GetComponent<NavMeshAgent>();
        agent.speed = handler.moveSpeed;
        agent.stoppingDistance = handler.stopRadius;
    }

    private void FixedUpdate() {
        // if the agent is disabled, no point in running any of the following code
        if(!agent.enabled) return;

        // follow and rotate towards player if in detection radius
        float distanceToChar = (player.transform.position - transform.position).magnitude; //too far? move towards

        // Unlike the bed monster there is no stun check; disabling the agent during a jump is what
        // pauses this logic.
        if (distanceToChar <= handler.detectionRadius && CanSeePlayer()){
            Vector3 direction2Char = player.transform.position - transform.position;
            direction2Char.y = 0;
            // The three bands rely on attackRadius being below stopRadius: closer than
            // attackRadius backs away, between the two attacks, beyond stopRadius chases.
            if(distanceToChar <= handler.stopRadius){
                // if it's close enough to player to the point of TOO close, it runs away
                if(distanceToChar < handler.attackRadius){
                    // Backs away to a point attackRadius times the flat offset away from the
                    // player; e.g. offset 2 and attackRadius 3 sets a target 6 units away.
                    agent.SetDestination(transform.position - direction2Char * handler.attackRadius);
                }
                // if it's in the attack range, it attacks
                else{
                    if(direction2Char != Vector3.zero){
                        transform.rotation = Quaternion.LookRotation(direction2Char, Vector3.up);
                    }
                    // JumpAttack disables the agent at once, so FixedUpdate returns early on later
                    // steps and the jump is not started twice.
                    StartCoroutine(JumpAttack());
                }
            }
            else{
                //rotate toward the player
                if(direction2Char != Vector3.zero){
                    transform.rotation = Quaternion.LookRotation(direction2Char, Vector3.up);
                }
                agent.SetDestination(player.transform.position);
            }
        }

        if(agent.velocity != Vector3.zero) {
            broccoliniAnimator.SetBool("isWalking?",true);

            if (walkingCycle == null) {
                walkingCycle = StartCoroutine(Walk(1));
            }
        }
        else {
            if( walkingCycle!=null){
                StopCoroutine(walkingCycle);
                walkingCycle = null;
            }
            broccoliniAnimator.SetBool("isWalking?",false);
        }
    }

    void Update(){
        // ignore collision between the child capsule collider (with enemy layer mask) and the parent (player capsule collider)
        // since setting the capsule collider's layermask explicitly changed model's appearance, we don't do it there
        Physics.IgnoreCollision(hitbox, player.GetComponentInChildren<CapsuleCollider>());
        
        
        float distanceToChar = (player.transform.position - hitbox.transform.position).magnitude;
        // The hit counts only while the jump is airborne (attacked) and once per jump (didHit);
        // 2.75 is measured from the hitbox, not the body.
        if(distanceToChar <= 2.75 && attacked && !didHit) {
            
            player.GetComponent<BasePlayer>().PlayerHurt(handler.broccoliniHeadbuttDamage);
            didHit = true;
            RuntimeManager.PlayOneShot(_brocHit, gameObject.transform.position);
            Instantiate(_broccHit, hitbox.transform.position, Quaternion.identity);
            // After a hit the horizontal jump speed is replaced by a small downward speed, so the
            // jump stops where it landed the hit.
            rb.velocity = Vector3.down;
        }

        // fix broccolini slipping when falling, set and unset constraints depending on distance
        RigidbodyConstraints temp = distanceToChar <= 2.5 ? RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation : RigidbodyConstraints.FreezeRotation;
        if(rb.constraints != temp){
            rb.constraints = temp;
        }
    }

    // Behavior coroutines

   // JumpAttack
    // 1. brief windup | wait for player to move actually
    // 2. jump horizontally to player, arcing into the sky
    // 3. damage player if possible
    // 4. linger on ground for few seconds
    // 5. get back up again
    IEnumerator JumpAttack(){
        // setup
        agent.enabled = false;
        didHit = false;

        // brief windup
        broccoliniAnimator.SetBool("isAttacking?",true);
        RuntimeManager.PlayOneShotAttached(_brocAttack, gameObject);

        yield return new WaitForSeconds(0.5f);
        attacked = true;
        Vector3 direction2Char = player.transform.position - transform.position;
        Vector3 horiDirection2Char = new Vector3(direction2Char.x, 0, direction2Char.z);

        // Horizontal speed grows with distance, so the jump covers about distance times
        // broccoliniJumpForceX per second; e.g. distance 4 and a factor of 1 gives 4 units per
        // second.
        float jumpSpeed = horiDirection2Char.magnitude*handler.broccoliniJumpForceX;
        rb.velocity = horiDirection2Char.normalized * jumpSpeed;

        float localTime = 0;
        // JumpAir: ~1 second
        while(localTime <= 1){
            if(VertMove(localTime)){
                break;
            }
            localTime += Time.deltaTime;
            // Steps once per rendered frame, so localTime adds frame deltaTime.
            yield return new WaitForEndOfFrame();
        }

        // postLand: few seconds
        broccoliniAnimator.SetBool("isDown?",true);

        // Resets the visual child's height after the arc so it does not stay lifted.
        transform.GetChild(0).localPosition = Vector3.zero;

        // Clearing attacked here stops headbutt damage after landing.
        attacked = false;

        yield return new WaitForSeconds(handler.broccoliniFallCooldown);
        broccoliniAnimator.SetBool("isAttacking?",false);
        broccoliniAnimator.SetBool("isDown?",false);
        //Broccolini sleep delay to show when he can attack again
        yield return new WaitForSeconds(1.5f);

        agent.enabled = true;
        rb.velocity = Vector3.zero;

    }

    //Helper step of JumpAttack
    private bool VertMove(float time){
        // Arc height is (t - t²) times broccoliniJumpForceY: zero at t = 0 and t = 1 with a peak
        // of a quarter of the force at t = 0.5; e.g. a force of 8 peaks at 2 units.
        transform.GetChild(0).localPosition = Vector3.up*(- time*time + time)* handler.broccoliniJumpForceY;
        return false;
    }


    public void TakeDamage(int damage){
        if(handler.currentHealth>0) {
            // The puff is spawned only on the hit that takes health to zero or below.
            if(handler.currentHealth - damage <= 0){
                Instantiate(deathPuff, hitbox.gameObject.transform.position, Quaternion.identity);

            }
            handler.currentHealth -= damage;
            RuntimeManager.PlayOneShotAttached(_brocHurt, gameObject);
            if (agent.enabled) {
                agent.SetDestination(player.transform.position);
            }
        }
    }

    // Check if using rigidbody collider if line of sight hits player first
    private bool CanSeePlayer(){
        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position+transform.forward*0.1f, player.transform.position - transform.position), out hit, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore))
        {
            if (hit.rigidbody != null && hit.rigidbody.gameObject == player){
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
        RuntimeManager.PlayOneShotAttached(_broccFootstep, gameObject);
    }

    private IEnumerator Walk(float time){

        yield return new WaitForSeconds(time*(_firstStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_secondStepPercent/100));

        PlayFootStep();

        yield return new WaitForSeconds(time*(_thirdStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_forthStepPercent/100));

        PlayFootStep();
        yield return new WaitForSeconds(time*(_stepDelayPercent/100));

        walkingCycle = null;
    }
}
