/*
 * Lists the player's received, sent and completed challenges in three sections and reuses row
 * objects between loads. LoadChallenges fills each section from the DM lists through
 * InstantiateSlots, which creates only the rows the pool lacks, and then reports open and closed
 * counts to analytics. Init loads only when LoadOnInit is set. UpdateChallenges asks the social
 * service for fresh data, and Refresh runs on its callback to hide every row and reload. Finish
 * unsubscribes, frees downloaded textures and hides all rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChallengesMenu : MenuPanel {
	/// <summary>
	/// One-shot flag: Init clears it after loading, so a later Init skips loading unless the flag
	/// is set again.
	/// </summary>
	public bool LoadOnInit;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private RectTransform _received;
    [SerializeField]
    private RectTransform _sent;
    [SerializeField]
    private RectTransform _past;
    [SerializeField]
    private Text _emptyReceivedDescription;
    [SerializeField]
    private Text _emptySentDescription;
    [SerializeField]
    private Text _emptyCompletedDescription;
	[SerializeField]
	private Text _recievedLabel;
	[SerializeField]
	private Text _sentLabel;
	[SerializeField]
	private Text _pastLabel;
    [SerializeField]
    private GameObject _emptyReceivedObject;
    [SerializeField]
    private GameObject _emptySentObject;
    [SerializeField]
    private GameObject _emptyCompletedObject;
    [SerializeField]
    private GameObject _pendingPrefab;
    [SerializeField]
    private GameObject _completedPrefab;

    private List<PendingChallenge> _receivedChallenges = new List<PendingChallenge>();
    private List<PendingChallenge> _sentChallenges = new List<PendingChallenge>();
    private List<CompletedChallenge> _completedChallenges = new List<CompletedChallenge>();

	public override void Initialize ()
	{
		base.Initialize ();
		_recievedLabel.text = LM.challenges.received;
		_sentLabel.text = LM.challenges.sent;
		_pastLabel.text = LM.challenges.past;
		_emptySentDescription.text = LM.challenges.sentEmpty;
		_emptyReceivedDescription.text = LM.challenges.receivedEmpty;
		_emptyCompletedDescription.text = LM.challenges.pastEmpty;
	}

    public override void Init()
    {
        _UI3DBackground.texture = UI.UI3DImage;
        // Resets the scroll content to the same starting offset that Refresh uses.
        _content.anchoredPosition = new Vector2(0f, -1000f);
        _emptyReceivedObject.SetActive(false);
        _emptySentObject.SetActive(false);
        _emptyCompletedObject.SetActive(false);

		if (LoadOnInit) {
			LoadOnInit = false;
			LoadChallenges();
		}

        base.Init();
    }

    public void UpdateChallenges()
    {
		// Subscribed here and removed in Finish; removing first keeps a single handler when this
		// runs again before Finish.
		GM.Social.LoadChallengesCallback -= Refresh;
		GM.Social.LoadChallengesCallback += Refresh;
        GM.Social.UpdateChallenges();
    }

    public override void Finish()
    {
        base.Finish();
		GM.Social.LoadChallengesCallback -= Refresh;
        // Pictures downloaded for the rows are freed when the menu closes; LoadChallenges also
        // frees them before rows request pictures again.
        Singleton<TextureDownloader>.Instance.DestroyAllTextures();
        // Rows are hidden, not destroyed, so the pools survive for the next load.
        for (int i = 0; i < _completedChallenges.Count; i++)
        {
            _completedChallenges[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _receivedChallenges.Count; i++)
        {
            _receivedChallenges[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _sentChallenges.Count; i++)
        {
            _sentChallenges[i].gameObject.SetActive(false);
        }
    }

    public void Refresh()
    {
        // The pools can hold more rows than the new data needs. Hiding every row first leaves the
        // extra rows hidden, because each Initialize call reactivates only the row it fills.
        for (int i = 0; i < _completedChallenges.Count; i++)
        {
            _completedChallenges[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _receivedChallenges.Count; i++)
        {
            _receivedChallenges[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _sentChallenges.Count; i++)
        {
            _sentChallenges[i].gameObject.SetActive(false);
        }

        _content.anchoredPosition = new Vector2(0f, -1000f);
        _emptyReceivedObject.SetActive(false);
        _emptySentObject.SetActive(false);
        _emptyCompletedObject.SetActive(false);

        LoadChallenges();
    }

    private void LoadPendingChallenges()
    {
        // A null list counts as zero, which shows the empty-state object and leaves the rows
        // untouched.
        int required = 0;
        if (DM.ReceivedChallenges != null)
        {
            required = DM.ReceivedChallenges.Count;
        }

        if (required == 0)
        {
            _emptyReceivedObject.SetActive(true);
            return;
        }

        // Afterwards the pool holds at least required rows; with 3 pooled rows and 5 challenges, 2
        // more are created.
        InstantiateSlots(_pendingPrefab, _received, required, _receivedChallenges);

        for (int i = 0; i < required; i++)
        {
            _receivedChallenges[i].Initialize(DM.ReceivedChallenges[i]);
        }
    }

    private void LoadCompletedChallenges()
    {
        int required = 0;
        if (DM.CompletedChallenges != null)
        {
            required = DM.CompletedChallenges.Count;
        }

        if (required == 0)
        {
            _emptyCompletedObject.SetActive(true);
            return;
        }

        InstantiateSlots(_completedPrefab, _past, required, _completedChallenges);

        for (int i = 0; i < required; i++)
        {
            _completedChallenges[i].Initialize(DM.CompletedChallenges[i]);
        }
    }

    private void LoadSentChallenges()
    {
        int required = 0;
        if (DM.SentChallenges != null)
        {
            required = DM.SentChallenges.Count;
        }

        if (required == 0)
        {
            _emptySentObject.SetActive(true);
            return;
        }

        // Sent challenges use the same row prefab as received ones; PendingChallenge picks its
        // layout from model.challenger.
        InstantiateSlots(_pendingPrefab, _sent, required, _sentChallenges);

        for (int i = 0; i < required; i++)
        {
            _sentChallenges[i].Initialize(DM.SentChallenges[i]);
        }
    }

    private void InstantiateSlots<T>(GameObject prefab, Transform parent, int required, List<T> list)
    {
        // Negative when the pool already has more rows than needed; the loop then runs zero times
        // and no rows are removed.
        int amountToCreate = required - list.Count;
        for (int i = 0; i < amountToCreate; i++)
        {
            Transform challenge = GameObject.Instantiate(prefab).transform;
            // worldPositionStays false keeps the prefab's local layout under the new parent.
            challenge.SetParent(parent, false);
            list.Add(challenge.GetComponent<T>());
        }
    }

    public void LoadChallenges()
    {
        Singleton<TextureDownloader>.Instance.DestroyAllTextures();
        LoadPendingChallenges();
        LoadCompletedChallenges();
        LoadSentChallenges();

		// Open counts received plus sent, and closed counts completed; 2 received, 1 sent and 4
		// completed report open 3 and closed 4.
		int openCount = 0;
		int closedCount = 0;
		
		if (DM.ReceivedChallenges != null) {
			openCount += DM.ReceivedChallenges.Count;
		}
		if (DM.SentChallenges != null) {
			openCount += DM.SentChallenges.Count;
		}
		
		if (DM.CompletedChallenges != null) {
			closedCount = DM.CompletedChallenges.Count;
		}
		
		Dictionary<string, object> activityScreenInfo = new Dictionary<string, object>();
		activityScreenInfo.Add ("challenges.open", openCount.ToString());
		activityScreenInfo.Add ("challenges.closed", closedCount.ToString());
		// Both counts are sent as strings under the challenges.open and challenges.closed keys.
		GM.Analytics.TrackState ("pt:challenge", activityScreenInfo);
    }
}
