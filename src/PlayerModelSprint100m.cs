/*
 * Drives a sprinter model: its win and lose methods set aux animation values on the avatar,
 * PlayRun starts a looping run sound on its transform plus dirt particles, and FadeOut fades that
 * sound over 2 s and then stops it through StopRun, while the particles stop after 1 s.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerModelSprint100m : PlayerModel
{
    public const float MAX_PARTICLE_SPEED = 7;

    private float _sprintTime;

    [SerializeField]
    private ParticleSystem dirtParticles;
    private AudioObject runSFX;

	public float SprintTime
	{
		get
		{
			return _sprintTime;
		}
		set
		{
			_sprintTime = value;
		}
	}
	
	public override void Reset()
	{
		base.Reset();
		
		_sprintTime = 0f;
	}

    public void JumpWinning()
    {
        Avatar.SetAux( (int)EAnimationAux.Victory );
    }

    public void WinPos01()
    {
        Avatar.SetAux( 7 );

    }
    public void WinPos02()
    {
        Avatar.SetAux( 8 );
    }
    public void LosePos()
    {
        Avatar.SetAux( 5 );
    }

    public void PlayRun()
    {
        runSFX = AudioController.Play( "Shared_RunLoop3", transform );

        dirtParticles.Play();
    }

    public void FadeOut()
    {
		if (runSFX != null)
		{
			runSFX.FadeOut(2,false,0);
			
			DOVirtual.DelayedCall( 2, StopRun, false ); // STOP THE RUN SFX
		}
		
        DOVirtual.DelayedCall(1, dirtParticles.Stop, false);
    }

	public void StopRun()
	{
		if (runSFX != null)
		{
			runSFX.Stop();
			runSFX = null;
		}
	}

    public void ParticlesSpeed(float normSpeed)
    {
        // Start speed grows with normalized speed: 0 gives 1, 0.5 gives 4.5 and 1 gives 8.
        dirtParticles.startSpeed = normSpeed * MAX_PARTICLE_SPEED + 1;

    }
}
