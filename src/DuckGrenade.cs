/*
 * A thrown duck grenade gets one push along the main camera's forward and up vectors when it
 * spawns, then runs a fuse timer while its mesh tint moves along a gradient. Each collision raises
 * the explosion radius, grows the model and moves the fuse forward. When the timer reaches
 * _liveTime it damages nearby entities, signals nearby beds, plays sound and effects, and destroys
 * itself. Radius and damage come from the handler of the BasePlayer found in Awake.
 */
using UnityEngine;

using FMODUnity;

public class DuckGrenade : MonoBehaviour
{
    [SerializeField] private float _baseExplosionRadius;
    [SerializeField] private float _radiusIncreasePerBounce;
    [SerializeField] private float _liveTime;
    [SerializeField] private float _launchVelocityForward;
    [SerializeField] private float _launchVelocityUp;
    [SerializeField] private int _damage;
    [SerializeField] private float _timePerBounce;

    private float explosionRadius;
    private LayerMask entityLayer;
    private Rigidbody rb;
    private PlayerHandler handler;
    
    [SerializeField] EventReference _duckBounce;
    [SerializeField] EventReference _duckExplosion;

    [SerializeField] private GameObject _explosionVFX;

    private float explosionScale;
    [SerializeField] private float scalePerBounce;

    private float timer;

    [SerializeField] private MeshRenderer _duckMesh;
    [SerializeField] private Gradient _duckGradient;

    void Awake()
    {
       // FindObjectOfType returns null when no BasePlayer exists, so reading _handler would then
       // throw.
       handler = FindObjectOfType<BasePlayer>()._handler;

       explosionRadius = handler.duckRadius; 
        rb = GetComponent<Rigidbody>(); 
        rb.AddForce (Camera.main.transform.forward * _launchVelocityForward + Camera.main.transform.up * _launchVelocityUp);
        entityLayer = LayerMask.GetMask("Entity");
        explosionScale = 1;
        _duckMesh = GetComponentInChildren<MeshRenderer>();
    }
    
    void Update()
    { 
        timer += Time.deltaTime;
        // timer / _liveTime runs from 0 to 1 over the fuse, and bounces make the colour jump
        // ahead.
        _duckMesh.material.color = _duckGradient.Evaluate(timer / _liveTime);
        if(timer >= _liveTime)
        {
            Explosion();
        }
    }
    private void Explosion()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius);
        foreach(Collider c in hitColliders)
        {
  
          // Layer-3 colliders pass damage to the object that holds the NavMeshAgent above them,
          // and BroadcastMessage reaches that object and all its children.
          if(c.gameObject.layer == 3)
          {
            c.gameObject.transform.GetComponentInParent<UnityEngine.AI.NavMeshAgent>().gameObject.BroadcastMessage("TakeDamage", handler.duckDamage, SendMessageOptions.DontRequireReceiver);
          }
            else if(c.gameObject.tag == "Bed")
            {
                c.gameObject.transform.GetComponentInParent<UnityEngine.AI.NavMeshAgent>().gameObject.BroadcastMessage("MoveBed", SendMessageOptions.DontRequireReceiver);
            }
        }
        RuntimeManager.PlayOneShotAttached(_duckExplosion, this.gameObject);
        GameObject explosionEffect = Instantiate(_explosionVFX, transform.position, Quaternion.identity);
        // GetComponentInChildren finds the effect's own root transform first, so this loop visits
        // the root's direct children.
        foreach (Transform c in explosionEffect.GetComponentInChildren<Transform>())
        {
            // A radius of 10 gives a scale of 1, and a radius of 15 gives 1.5.
            c.transform.localScale = new Vector3(explosionRadius,explosionRadius,explosionRadius) / 10;
        }
        Destroy(this.gameObject);
    }
    private void OnCollisionEnter(Collision collision)
    {
        explosionRadius += handler.duckRadiusPerBounce;
        RuntimeManager.PlayOneShotAttached(_duckBounce, this.gameObject);
        explosionScale += scalePerBounce;
        // With a timer of 1 and a _timePerBounce of 0.5, a bounce sets the timer to 1.5, so each
        // bounce shortens the remaining fuse.
        timer += _timePerBounce;
    
        transform.localScale = new Vector3(transform.localScale.x + 0.3f, transform.localScale.y + 0.3f, transform.localScale.z + 0.3f);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
