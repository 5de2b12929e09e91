/*
 * Activates the assigned Enemies object whenever a collider tagged Player enters this object's
 * trigger.
 */
using System.Collections;
using UnityEngine;

public class EnemyTriggerSpawn : MonoBehaviour
{

    public GameObject Enemies;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            Enemies.SetActive(true);
        }
    }

    private IEnumerator ExampleCoroutine()
    {
        yield return new WaitForSeconds(2.1f);

        Enemies.SetActive(false);
        Enemies.SetActive(true);
    }
}
