using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem; // new input system here

/// <summary>
/// Moves this marker to the clicked ground point, for a NavMeshAgent target.
/// </summary>
public class TargetController : MonoBehaviour
{
    public NavMeshAgent agent;
    public Camera cam;
    public LayerMask layerMask;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Move(InputAction.CallbackContext context)
    {
        // Reads the legacy mouse position rather than the action context, so the context value is
        // not used.
        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, layerMask))
        {
            if (hit.collider.gameObject.tag == "Ground")
            {
                // Lifted by its own y scale so the marker sits above the hit point instead of
                // sinking into the ground.
                transform.position = hit.point + new Vector3(0, transform.localScale.y, 0);
            }
        }
    }
}
