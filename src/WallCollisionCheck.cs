/*
 * Sends any collision with an object whose name contains WallCollider to the canoe game's wall-hit
 * handling.
 */
using System;
using UnityEngine;

public class WallCollisionCheck : MonoBehaviour
{
    [SerializeField]
    private Canoeing _canoeing;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name.Contains("WallCollider")) 
            _canoeing.OnCollideWall();
    }
}
