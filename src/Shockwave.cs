/*
 * Expanding ring that grows from nothing to a diameter of twice radius over duration seconds. It
 * damages the player once if it touches them, then destroys itself.
 */
using System.Collections;
using UnityEngine;

public class Shockwave : MonoBehaviour
{
    private GameObject player;
    /// <summary>
    /// Set on the first player hit so later trigger entries during the same expansion deal no more
    /// damage.
    /// </summary>
    private bool hit = false;
    private Vector3 startScale = Vector3.zero;
    public float duration = 2f;
    public float radius = 5.0f;
    public int damage = 2;

    void Start()
    {
        startScale = new Vector3(0f, 0.2f, 0f);
        player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            throw new System.NullReferenceException("Player not found");
        }

        StartCoroutine(ScaleOverTime());
    }

    private IEnumerator ScaleOverTime()
    {
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            // Example: radius 5 and duration 2 give an x/z scale of 5 after 1 s and 10 at the end,
            // while height stays 0.2.
            transform.localScale = Vector3.Lerp(startScale, new Vector3(radius * 2f, 0.2f, radius * 2f), elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.localScale = new Vector3(radius * 2f, 0.2f, radius * 2f);

        // Destroy the shockwave after the scaling is done
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!hit && other.gameObject == player)
        {
            hit = true;
            player.GetComponent<BasePlayer>().PlayerHurt(damage);
        }
    }
}
