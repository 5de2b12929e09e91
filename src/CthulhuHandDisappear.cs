/*
 * Each frame, raises the object 0.1 units and shrinks every axis by 0.0015. It is destroyed once x
 * scale reaches zero, which takes about 667 frames from scale 1.
 */
using UnityEngine;

public class CthulhuHandDisappear : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
        transform.localScale = new Vector3(transform.localScale.x - 0.0015f, transform.localScale.y - 0.0015f, transform.localScale.z - 0.0015f);

        if(transform.localScale.x <= 0)
        {
            Destroy(gameObject);
        }
    }
}
