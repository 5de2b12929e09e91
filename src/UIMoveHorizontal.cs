/*
 * Adds a sine offset to the current x every frame, so x moves by the running sum of the offsets.
 */
using UnityEngine;

public class UIMoveHorizontal : MonoBehaviour
{
    [SerializeField] private float speed = 1.5f;
    [SerializeField] private float amplitude = 0.01f;

    void Update()
    {
        float modifiedX = Mathf.Sin(Time.time * speed) * amplitude;
        transform.position = new Vector3(modifiedX + transform.position.x, transform.position.y,
            transform.position.z);
    }
}
