/*
 * Drives the horse's Animator through two parameters. SetRunSpeed writes the Move float, and the
 * other methods write the Aux integer with values 1 to 5 for idle, run, jump, win and lose, which
 * match the values ShowJumpingAnimatorController sends for the rider.
 */
using UnityEngine;

public class HorseAnimatorController : MonoBehaviour 
{
    private const int ANIM_IDLE = 1;
    private const int ANIM_RUN = 2;
    private const int ANIM_JUMP = 3;
    private const int ANIM_WIN = 4;
    private const int ANIM_LOSE = 5;

    private Animator _animator;

    private readonly int _moveHash = Animator.StringToHash("Move");
    private readonly int _auxHash = Animator.StringToHash("Aux");

    /// <summary>
    /// Looks up the Animator on first use and caches it, so callers need no separate setup call.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (_animator == null)
                _animator = GetComponent<Animator>();

            return _animator;
        }
    }

    public void SetRunSpeed(float speed)
    {
        Animator.SetFloat(_moveHash, speed);
    }

    public void SecondIdle()
    {
        Animator.SetInteger(_auxHash, ANIM_IDLE);
    }

    public void Run()
    {
        Animator.SetInteger(_auxHash, ANIM_RUN);
    }

    public void Jump()
    {
        Animator.SetInteger(_auxHash, ANIM_JUMP);
    }

    public void Win()
    {
        Animator.SetInteger(_auxHash, ANIM_WIN);
    }

    public void Lose()
    {
        Animator.SetInteger(_auxHash, ANIM_LOSE);
    }
}
