using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buttons and fill images are indexed by the Fencing.Attack value, so both arrays must follow the
/// enum order.
/// </summary>
public class FencingButtonsHUD : PanelBase
{
	#region Variables
	[SerializeField] private GameObject[] _buttons;
	[SerializeField] private Image[] _filledImages;
	#endregion


	#region Overriden methods
	public override void Init()
	{
		base.Init();
	}
	#endregion

	#region Public methods
	// All buttons
	public void EnableAllButtons(bool enable)
	{
		for (int i=0; i<_buttons.Length; ++i)
		{
			_buttons[i].SetActive(enable);
		}
	}

	// Single button
	public void EnableButton(Fencing.Attack button, bool enable)
	{
		_buttons[(int)button].SetActive(enable);
	}

	// Set amount of fill at specific button
	public void SetFillAmount(Fencing.Attack button, float value)
	{
		// Image.fillAmount is clamped by Unity to the range 0 to 1.
		_filledImages[(int)button].fillAmount = value;
	}

	// Set amount of fill at all buttons
	public void SetFillAmount(float value)
	{
		for (int i=0; i<_filledImages.Length; ++i)
		{
			_filledImages[i].fillAmount = value;
		}
	}
	#endregion
}
