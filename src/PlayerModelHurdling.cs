/*
 * Adds run, jump and landing sound and dust particle effects to a kinematic runner model. PlayRun
 * starts the run sound and dust, PlayJump stops both and plays a jump sound, PlayJumpLand plays a
 * landing sound and restarts the dust, and StopParticles also deactivates the particle object.
 */
using UnityEngine;

public class PlayerModelHurdling : PlayerModelKinematic
{
    [SerializeField]
    ParticleSystem _dirtyParticles;

    AudioObject _runSFX;
    public void PlayRun()
    {
        // Only the latest run sound is kept; it is stopped at the next PlayJump.
        _runSFX = AudioController.Play("Shared_RunLoop3", transform);
        _dirtyParticles.gameObject.SetActive(true);
        _dirtyParticles.Play();
    }

    public void PlayJump()
    {
        if(_runSFX != null)
            _runSFX.Stop();
        AudioController.Play("Shared_Jump", transform);
        _dirtyParticles.Stop();
    }

    public void PlayJumpLand()
    {
        AudioController.Play("Shared_JumpLand", transform);
        _dirtyParticles.Play();
    }

    public void StopParticles()
    {
        _dirtyParticles.Stop();
        _dirtyParticles.gameObject.SetActive(false);
    }
}
