using UnityEngine;

/// <summary>
/// Spins its object about its own up axis by speed degrees each frame, as the propeller hat does.
/// </summary>
public class RotateObject : MonoBehaviour
{
    public float speed;

    void Update()
    {
        transform.Rotate(Vector3.up * speed);
    }
}
