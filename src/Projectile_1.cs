using UnityEngine;
using FMODUnity;

/// <summary>
/// Thrown chalk: flies along direction, hurts the player it touches and breaks on anything that is not
/// an enemy, or once it has flown past range.
/// </summary>
public class Projectile_1 : MonoBehaviour
{
    public Vector3 direction;
    public float speed;
    public float range;
    public int damage;
    public EventReference ChalkHit;
    public GameObject ChalkBreak;

    private float travelled;

    void Update()
    {
        // The sphere sits under the prefab's root, so the whole projectile is moved.
        Vector3 step = direction * speed * Time.deltaTime;
        transform.root.position += step;
        travelled += step.magnitude;
        if (travelled > range)
        {
            Break();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.GetComponent<BasePlayer>().PlayerHurt(damage);
            RuntimeManager.PlayOneShot(ChalkHit, transform.position);
            Break();
        }
        else if (other.gameObject.tag != "Enemy")
        {
            Break();
        }
    }

    private void Break()
    {
        Instantiate(ChalkBreak, transform.position, Quaternion.identity);
        Destroy(transform.root.gameObject);
    }
}
