/*
 * Destroys this object once its ParticleSystem's main duration has elapsed.
 */
using UnityEngine;

public class VFXDestroy : MonoBehaviour
{
    private void Awake()
    {
        Destroy(gameObject, GetComponent<ParticleSystem>().main.duration);
    }
}
