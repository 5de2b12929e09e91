/*
 * When a collider tagged Player enters this trigger, the object tagged Cthulhu gets NewPos through
 * its MoveObject, and the assigned Cthulhu object takes the set position and rotation.
 */
using UnityEngine;

public class ChangeCthuluPos : MonoBehaviour
{
    public GameObject Cthulhu;
    public Vector3 NewCthulhuPos;
    public Quaternion NewCthulhuRot;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            GameObject.FindGameObjectWithTag("Cthulhu").GetComponent<MoveObject>().NewPos(NewCthulhuPos);
            Cthulhu.transform.position = NewCthulhuPos;
            Cthulhu.transform.rotation = NewCthulhuRot;
        }
    }

}
