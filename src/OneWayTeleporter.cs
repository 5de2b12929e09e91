using UnityEngine;

/// <summary>
/// Puts the player at a fixed position and rotation when they enter.
/// </summary>
public class OneWayTeleporter : MonoBehaviour
{
    public Vector3 NewPlayerPos;
    public Quaternion NewCthuluRot;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.transform.position = NewPlayerPos;
            other.gameObject.transform.rotation = NewCthuluRot;
        }
    }
}
