/*
 * Menu showing the world and Facebook friends leaderboards side by side in one scrolled content
 * area. Init starts both spinners, subscribes to the two update events and requests both boards.
 * Each event handler stops its spinner, grows its pool of LeaderboardEntry rows and fills them,
 * then resizes the scroll area if its board is visible. OnToggleLeaderboard slides between boards,
 * and Finish unsubscribes, frees textures and hides all rows for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class LeaderboardsMenu : MenuPanel 
{
	[SerializeField] private float _entryHeight;
	[SerializeField] private float _spacing;

	[SerializeField] private GameObject _entryPrefab;
	[SerializeField] private GameObject _connectFB;

	[SerializeField] private RectTransform _selected;
	[SerializeField] private RectTransform _content;
	[SerializeField] private RectTransform _world;
	[SerializeField] private RectTransform _facebook;
	[SerializeField] private RectTransform _loading;
	[SerializeField] private RectTransform _loadingFB;

	[SerializeField] private Text _worldLabel;
	[SerializeField] private Text _facebookLabel;

	[SerializeField] private Text _emptyDescription;
	[SerializeField] private Text _emptyDescriptionFB;

	[SerializeField] private Color _customColor;

	[SerializeField] private RectTransform _shareButton;

	/// <summary>
	/// False while the world board is shown; flipped by OnToggleLeaderboard.
	/// </summary>
	private bool _facebookSelected = false;

	private List<LeaderboardEntry> _facebookScores = new List<LeaderboardEntry>();
	private List<LeaderboardEntry> _worldScores = new List<LeaderboardEntry>();

	/// <summary>
	/// Shares the users rank on Facebook
	/// </summary>
	public void OnShare()
	{
		UI.OpenModal<ShareRankModal>();
	}

	public override void Initialize()
	{
		base.Initialize();
		_worldLabel.text = LM.leaderboards.world;
		_facebookLabel.text = LM.leaderboards.facebook;
		_emptyDescription.text = LM.leaderboards.worldEmpty;
		_emptyDescriptionFB.text = LM.leaderboards.facebookEmpty;
	}
	/// <summary>
	/// Init method which will setup the data, request for scores and start the loading animation.
	/// </summary>
	public override void Init()
	{
		GM.Analytics.TrackState ("pt:leaderboards", new Dictionary<string, object>{ {"leaderboard.context", _facebookSelected? "friends":"world" } });
		_UI3DBackground.texture = UI.UI3DImage;

		LoadingAnimation();

		// Handlers are attached before the requests below, so an update raised during those calls
		// still reaches them.
		GM.Leaderboards.WorldLeaderboardUpdated += LoadWorldScores;
		GM.Leaderboards.FacebookLeaderboardUpdated += LoadFacebookScores;

		GM.Leaderboards.LoadLeaderboard();
		GM.Social.UpdateFacebookLeaderboard();

		base.Init();
	}

	public override void Finish()
	{
		base.Finish();

		// Detaching keeps a closed menu from rebuilding rows when a late update arrives.
		GM.Leaderboards.WorldLeaderboardUpdated -= LoadWorldScores;
		GM.Leaderboards.FacebookLeaderboardUpdated -= LoadFacebookScores;

		Singleton<TextureDownloader>.Instance.DestroyAllTextures();

		// Rows are hidden, not destroyed; they stay pooled for InstantiateSlots, and Initialize
		// reactivates each row it fills.
		for (int i = 0; i < _worldScores.Count; i++)
		{
			_worldScores[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < _facebookScores.Count; i++)
		{
			_facebookScores[i].gameObject.SetActive(false);
		}

		GM.Leaderboards.FreeWorldLeaderboard();
	}

	/// <summary>
	/// Method which will animate all the UI transitions between the two leaderboards.
	/// </summary>
	public void OnToggleLeaderboard()
	{
		_facebookSelected = !_facebookSelected;

		if(_facebookSelected)
		{
			// The highlight moves 340 units under the chosen tab, and the content shifts one
			// 1920-unit screen left to show the Facebook board; the share button shrinks away
			// meanwhile.
			_selected.DOAnchorPosX(340, 0.3f, false);

			_worldLabel.DOColor(_customColor, 0.2f);
			_facebookLabel.DOColor(Color.white, 0.2f);

			_content.DOAnchorPosX(-1920, 0.5f, false);
			_shareButton.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
		}
		else
		{
			_selected.DOAnchorPosX(-340, 0.3f, false);

			_worldLabel.DOColor(Color.white, 0.2f);
			_facebookLabel.DOColor(_customColor, 0.2f);

			_content.DOAnchorPosX(0, 0.5f, false);
			_shareButton.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		}

		SetupScrollSize();
		GM.Analytics.TrackState ("pt:leaderboards", new Dictionary<string, object>{ {"leaderboard.context", _facebookSelected? "friends":"world" } });
	}

	public void OnFacebookConnect()
	{
		GM.Social.ConnectFB();
	}

	/// <summary>
	/// Plays the loading animation on UI (spinner).
	/// </summary>
	private void LoadingAnimation()
	{
		_emptyDescription.gameObject.SetActive(false);
		_emptyDescriptionFB.gameObject.SetActive(false);

		// The spinners' tweens of the last opening are killed, so only one rotation runs.
		_loading.DOKill();
		_loadingFB.DOKill();
		_loading.localScale = Vector3.zero;
		_loadingFB.localScale = Vector3.zero;

		_loading.DOScale(Vector3.one, 0.2f);
		// Adds -360 degrees every 2 seconds, looping forever with linear ease, until DOKill stops
		// it.
		_loading.DOLocalRotate(new Vector3(0, 0, -360), 2, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);

		_loadingFB.DOScale(Vector3.one, 0.2f);
		_loadingFB.DOLocalRotate(new Vector3(0, 0, -360), 2, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
	}

	private void LoadWorldScores()
	{
		_loading.DOScale(Vector3.zero, 0.2f);
		
		int required = 0;
		List<ScoreModel> entryList = GM.Leaderboards.GetWorldLeaderboard ();
		if(entryList != null)
		{
			required = entryList.Count;
		}
		
		if(required == 0)
		{
			_emptyDescription.gameObject.SetActive(true);
		}

		InstantiateSlots (_world, required, _worldScores);

		// Only the first required rows are filled; rows past them are left as they were.
		for (int i = 0; i < required; i++)
		{
			_worldScores[i].Initialize (entryList [i]);
		}

		if (!_facebookSelected)
		{	
			SetupScrollSize();
		}
	}
	
	private void LoadFacebookScores()
	{
		_loadingFB.DOScale(Vector3.zero, 0.2f);

		int required = 0;
		List<ScoreModel> entryList = GM.Leaderboards.GetFacebookLeaderboard ();
		if(entryList != null)
		{
			required = entryList.Count;
		}

		// The connect prompt shows when logged out, and the empty text only when logged in with no
		// scores, so this method never turns both on.
		_connectFB.SetActive (!GM.Social.IsLoggedInFB);

		if(required == 0 && !_connectFB.activeSelf)
		{
			_emptyDescriptionFB.gameObject.SetActive(true);
		}

		InstantiateSlots (_facebook, required, _facebookScores);

		for (int i = 0; i < required; i++)
		{
			_facebookScores[i].Initialize (entryList [i]);
		}

		if (_facebookSelected)
		{	
			SetupScrollSize();
		}
	}
	/// <summary>
	/// Init method which will check how many slots are needed and throw the exact amount of GameObjects on the content area.
	/// </summary>
	private void InstantiateSlots<T>(Transform parent, int required, List<T> list)
	{
		// Pools only grow: with 3 pooled rows and 5 entries two prefabs are added; with 5 pooled
		// and 3 entries none are added or removed.
		int toInstantiate = required - list.Count;

		for (int i = 0; i < toInstantiate; i++)
		{
			Transform instance = Instantiate(_entryPrefab).transform;

			// Passing false keeps the prefab's local layout values instead of its world position.
			instance.SetParent(parent, false);
			list.Add (instance.GetComponent<T> ());
		}
	}

	private void SetupScrollSize()
	{
		int required = 0;

		if (_facebookSelected)
		{
			// When logged out, required stays 0 whatever rows exist.
			if (GM.Social.IsLoggedInFB)
			{
				required = _facebookScores.FindAll(e => e.gameObject.activeSelf).Count;
			}
		}
		else
		{
			required = _worldScores.FindAll(e => e.gameObject.activeSelf).Count;
		}

		// Row heights plus the gaps between them: 5 rows of 100 with spacing 10 give 5*100 + 4*10
		// = 540.
		_content.sizeDelta = new Vector2(_content.sizeDelta.x, (required * _entryHeight) + ((required - 1) * _spacing));
	}
}
