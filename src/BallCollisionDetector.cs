/*
 * Turns the ball's trigger and collision events into shot results, written into shared fields on
 * the referenced Basketball object. Leaving the "BasketballScore" trigger marks the shot as made.
 * The first collision handled during play sorts the outcome by the tag of the contact and by how
 * many hoop hits came before it. Only the bounce sound plays outside the Play state.
 */
using UnityEngine;

public class BallCollisionDetector : MonoBehaviour
{
    [SerializeField]
    private Basketball _basketballObject;

    #region Collider Events
    void OnTriggerExit(Collider other)
    {
        if (_basketballObject.gameState == Basketball.GameState.Play)
        {
            AudioController.Play("Basketball_Swoosh");

            if (other.CompareTag("BasketballScore"))
            {
                _basketballObject._isShootMade = true;

                //Score animation
                _basketballObject._basketballEnvironmentAnimator.Play("Score");
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        AudioController.Play("Basketball_BallBounce");

        // The flag is set here and never cleared in this file, so later collisions are ignored
        // until other code resets it.
        if (_basketballObject.gameState == Basketball.GameState.Play && !_basketballObject._isBallCollisionOnSameFrame)
        {
            _basketballObject._isBallCollisionOnSameFrame = true;

            // Only the first contact tagged ground or hoop counts, because each branch breaks out
            // of the loop.
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                if (collision.contacts[i].otherCollider.CompareTag("BasketballGround"))
                {
                    _basketballObject._basketballState = Basketball.BasketballState.Ground;

                    // A made shot keeps its type. Otherwise the hoop-hit count picks the type: 0
                    // hits before the ground gives Miss, and 1 hit gives BounceAndOut.
                    if (!_basketballObject._isShootMade)
                    {
                        if (_basketballObject._numberOfBounces == 0)
                        {
                            _basketballObject._shootType = Basketball.ShootType.Miss;
                        }
                        else if (_basketballObject._numberOfBounces > 0)
                        {
                            _basketballObject._shootType = Basketball.ShootType.BounceAndOut;
                        }
                    }

                    // Touching the ground ends the shot, whatever its outcome.
                    _basketballObject._isShootStarted = false;
                    break;
                }
                else if (collision.contacts[i].otherCollider.CompareTag("BasketballHoop"))
                {
                    _basketballObject._numberOfBounces++;

                    //Hoop animation
                    _basketballObject._basketballEnvironmentAnimator.Play("HoopCollision");
                    break;
                }
            }
        }
    }
    #endregion
}
