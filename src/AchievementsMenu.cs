/*
 * Builds a paged grid of achievement cards and shows how many are unlocked. Awake runs LoadGrid
 * once, which creates one CardButton per achievement and places eight cards on each page. Init
 * then fills the "unlocked / total" text using the total that LoadGrid counted, and Hide resets
 * the scroll position before the base hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenu : MenuPanel {
	[SerializeField]
	private GameObject _cardButtonPrefab;
	[SerializeField]
	private Transform[] _pages;
	[SerializeField]
	private Text _totalInfo;
	[SerializeField]
	private Text _unlockedLabel;
	[SerializeField]
	private ScrollRectUI _scrollRect;

	private int _totalAchievements;

	public override void Hide ()
	{
		_scrollRect.ResetScroll ();
		base.Hide ();
	}

	public override void Initialize (){
		base.Initialize ();
		_unlockedLabel.text = LM.achievementsUnlocked;
	}

	public override void Init ()
	{
		_UI3DBackground.texture = UI.UI3DImage;
		// _totalAchievements is set by LoadGrid when Awake runs.
		_totalInfo.text = string.Format ("{0} / {1}", DM.UnlockedAchievements.Count, _totalAchievements);
		base.Init ();
	}

	private void Awake(){
		LoadGrid ();
	}

	void LoadGrid ()
	{
		int achievementsPerPage = 8;
	
		List<Achievement> achievements = GM.Achievements.GetAllAchievements ();
		_totalAchievements = achievements.Count;	
		for (int i = 0; i < _totalAchievements; ++i) {
			Transform achievementTransform = Instantiate(_cardButtonPrefab).transform;
			// Card i goes to page i / 8, so cards 0–7 fill the first page and card 8 starts the
			// second; _pages needs at least one entry for every eight achievements or the index
			// throws.
			achievementTransform.SetParent(_pages[i / achievementsPerPage]);
			achievementTransform.GetComponent<CardButton>().Init(achievements[i]);
		}
		
	}
	
	
}
