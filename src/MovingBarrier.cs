/*
 * Starts the barrier sliding sideways at speed in a random direction when it first becomes
 * visible, and destroys it once no camera sees it.
 */
using UnityEngine;
using System;

public class MovingBarrier : MonoBehaviour
{
    public float speed;

    private bool isMoving;


    void OnBecameVisible()
    {
        if (isMoving)
        {
            return;
        }
        // Integer Random.Range excludes the upper bound, so it returns -1 or 0 and each direction
        // is picked about half the time.
        if (UnityEngine.Random.Range(-1, 1) >= 0)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, 0);
        }

        isMoving = true;
    }

    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
}
