/*
 * Chases the player with a NavMeshAgent whose speed, acceleration and stopping distance are
 * reapplied from the public fields every physics step. Each step raycasts for line of sight and
 * faces a visible player within perceptionRange. It sets the destination every time or, with
 * obstructedVision, only when the player is visible. Inside attackRange it holds its own position.
 * TakeDamage only marks damagedRecently for invulnerabilityTimer seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class MeleeEnemyAI : MonoBehaviour
{
    public GameObject player;
    public NavMeshAgent agent;
    public LayerMask layerMask;
    public float perceptionRange, attackRange, moveSpeed, invulnerabilityTimer;
    public bool damagedRecently;

    [SerializeField] private bool unlimitedVision;
    [SerializeField] private bool obstructedVision;

    private Vector3 vectorToPlayer;
    private bool isPlayerInView;

    private void Start() {
        player = GameObject.FindGameObjectsWithTag("Player")[0];
        agent = GetComponent<NavMeshAgent>();
        damagedRecently = false;

        UpdateStats();
    }
    private void FixedUpdate() {
        UpdateStats();
        vectorToPlayer = player.transform.position - transform.position;
        // unlimitedVision stretches perceptionRange to the current distance, so the range test
        // below always passes.
        if(unlimitedVision) perceptionRange = vectorToPlayer.magnitude;

        RaycastHit hit;
        // A ray that hits nothing leaves isPlayerInView at its previous value.
        if(Physics.Raycast(new Ray(transform.position, vectorToPlayer), out hit, Mathf.Infinity, layerMask, QueryTriggerInteraction.Ignore)){
            if(hit.rigidbody != null && hit.rigidbody.gameObject == player)
                isPlayerInView = true;
            else 
                isPlayerInView = false;
        }

        if(vectorToPlayer.magnitude <= perceptionRange && agent.destination != player.transform.position){
            if(isPlayerInView) transform.LookAt(player.transform.position);
            if(obstructedVision){
                if(isPlayerInView) agent.SetDestination(player.transform.position);
            }
            else{
                agent.SetDestination(player.transform.position);
            }
        }

        // Melee doesn't check for ray between them and character
        if(vectorToPlayer.magnitude <= attackRange){
            // Runs after the chase logic, so inside attackRange it overrides any destination set
            // above in the same step.
            agent.SetDestination(transform.position);
        }
    }

    private void UpdateStats()
    {
        agent.speed = moveSpeed;
        agent.acceleration = 1000000;
        agent.stoppingDistance = attackRange;
    }

    public IEnumerator TakeDamage(int damage){
        damagedRecently = true;
        yield return new WaitForSeconds(invulnerabilityTimer);
        damagedRecently = false;
    }
}
