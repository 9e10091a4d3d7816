/*
 * Swipe subclass adding only an editor-assigned RectTransform field, without behaviour.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CurvedSwipe : Swipe 
{
	#region Editor Variables
	[SerializeField] public RectTransform _curvedSwipe;
	#endregion
}
