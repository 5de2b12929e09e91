using UnityEngine;
using UnityEngine.SceneManagement;

public class CthulhuLookAt : MonoBehaviour
{
    public GameObject player;

    private void Awake()
    {
        
        // The main menu is skipped on purpose, so there the player stays at whatever was set in
        // the inspector.
        if(SceneManager.GetActiveScene().name != "MainMenu" && GameObject.Find("Player") != null) {
            // Find gameObject for player
            player = GameObject.Find("Player");
        } 
        
        
    }

    void Update()
    {
        if(player != null)
        {
            // Rotate gameObject to face player
            transform.LookAt(player.transform.position);

            // Tilt gameObject by 10 degrees on the x axis.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x + 10, transform.eulerAngles.y, transform.eulerAngles.z);
        }
        
    }
}
