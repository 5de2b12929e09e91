/*
 * Destroys enemies that hit this collider, and sends the player back to their last grounded
 * position at a cost of 2 health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillBox : MonoBehaviour
{
    private GameObject player;
    private Vector3 playerPos;

    private void OnCollisionEnter(Collision collision)
    {
        
        if(collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<BasePlayer>()._handler.currentHealth -= 2;
            player.transform.position = playerPos;
        }
        else if (collision.gameObject.tag == "Enemy")
        {
            Destroy(collision.gameObject);
        }
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        StartCoroutine(GetPos());
    }

    /// <summary>
    /// Samples the player's position every 0.5 s while they are grounded. It restarts itself
    /// instead of looping, and playerPos stays at the origin until the first grounded sample.
    /// </summary>
    private IEnumerator GetPos()
    {
        if (player.GetComponent<PlayerMovement>().isGrounded)
        {
            playerPos = player.transform.position;
        }

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(GetPos());
    }
}
