/*
 * Moves the Soccer script's kick state from BallKicked to BallCollisioned on the first collision
 * after a kick, storing the name of the hit collider.
 */
using UnityEngine;

public class FootballCollisionDetector : MonoBehaviour 
{
    [SerializeField]
    private Soccer _soccerScript;

    private void OnCollisionEnter(Collision collision)
    {
        if (_soccerScript._kickState == Soccer.KickState.BallKicked)
        {
            _soccerScript._kickState = Soccer.KickState.BallCollisioned;
            _soccerScript._collisionWith = collision.collider.name;
        }
    }
}
