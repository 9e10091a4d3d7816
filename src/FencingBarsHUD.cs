/*
 * HUD for four bars, a green and a red for the player and for the opponent, each toggled alone or
 * all together. EnableTimer arms a countdown that Update advances by frame time; when it reaches
 * the set length all four bars are hidden and the timer stops. The timer only hides bars, so
 * callers enable the bars they want before arming it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FencingBarsHUD : PanelBase
{
	[SerializeField] private GameObject _playerGreenBar;
	[SerializeField] private GameObject _opponentGreenBar;
	[SerializeField] private GameObject _playerRedBar;
	[SerializeField] private GameObject _opponentRedBar;

    private bool _timerEnabled;
    private float _timer;
	/// <summary>
	/// Seconds until the bars hide; replaced on every EnableTimer call.
	/// </summary>
	private float _timerLength = 1F;
    
	// Properties
	public bool timerEnabled { get { return _timerEnabled; } }
    
	public override void Init()
	{
		_timer = 0F;
		_timerEnabled = false;

        base.Init();
	}

	public void EnableAll(bool enable)
	{
		_playerGreenBar.SetActive(enable);
		_playerRedBar.SetActive(enable);
		_opponentRedBar.SetActive(enable);
		_opponentGreenBar.SetActive(enable);
	}

	public void EnablePlayerGreenBar(bool enable)
	{
		_playerGreenBar.SetActive(enable);
	}

	public void EnableOpponentGreenBar(bool enable)
	{
		_opponentGreenBar.SetActive(enable);
	}

	public void EnablePlayerRedBar(bool enable)
	{
		_playerRedBar.SetActive(enable);
	}

	public void EnableOpponentRedBar(bool enable)
	{
		_opponentRedBar.SetActive(enable);
	}

	/// <summary>
	/// Restarts the countdown from zero; calling it again while running extends the display. With a
	/// duration of 1.5 the bars hide 1.5 seconds after the last call.
	/// </summary>
	public void EnableTimer(float duration = 1F)
	{
		_timerLength = duration;
		_timerEnabled = true;
		_timer = 0F;
	}

	private void Update()
	{
		if (_timerEnabled)
		{
			// Time.deltaTime is scaled, so the countdown stalls while Time.timeScale is 0.
			_timer += Time.deltaTime;
			if (_timer >= _timerLength)
			{
				EnableAll(false);
				_timer = 0F;
				_timerEnabled = false;
			}
		}
	}
}
