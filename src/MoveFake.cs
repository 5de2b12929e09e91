/*
 * Mirrors _toTrack's position through _betweenObject along its forward axis, keeping the sideways
 * part and dropping height, and turns to face the camera on the horizontal plane; a target 2 units
 * behind and 1 right ends up 2 ahead and 1 right.
 */
using UnityEngine;

public class MoveFake : MonoBehaviour
{
    [SerializeField]
    private Transform _toTrack;
    [SerializeField]
    private Transform _betweenObject;

    void Update()
    {
        Vector3 targetOffset = _betweenObject.position - _toTrack.position;
        Vector3 directionToCamera = Vector3.Scale(transform.position - Camera.main.transform.position, new Vector3(1, 0, 1));

        transform.position = _betweenObject.position + Vector3.Project(targetOffset, _betweenObject.forward) + (Vector3.Project(targetOffset, _betweenObject.right) * -1);
        transform.rotation = Quaternion.LookRotation(-directionToCamera);
    }
}
