using UnityEngine;

/// <summary>
/// Moves its object toward a target position at speed units per second; the target starts where the
/// object stands and NewPos changes it.
/// </summary>
public class MoveObject : MonoBehaviour
{
    public float speed = 1f;
    private Vector3 target;

    private void Awake()
    {
        target = transform.position;
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
    }

    public void NewPos(Vector3 newPos)
    {
        target = newPos;
    }
}
