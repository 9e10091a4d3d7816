/*
 * Abstract base for achievement cards: each subclass hooks a game event in RegisterAchievement and
 * calls Unlock when its condition holds. Init first unhooks and then rehooks only if the id is not
 * already stored as unlocked, so repeated Init calls never stack handlers. Unlock stores the id as
 * both unlocked and pending, shows a toast, raises Unlocked and reports full progress to the
 * platform service. A successful report clears the pending entry. Text and service ids are looked
 * up in LM.ach by id.
 */
using UnityEngine;
using EventHandler = System.EventHandler;
using EventArgs = System.EventArgs;
using System.Diagnostics;

public abstract class Achievement : UnitBehaviour
{
	public int id;
	public Sprite image;

	public string Title { get { return LM.ach[id].title; } }
	public string Description { get { return LM.ach[id].description; } }
	public string Trivia { get { return LM.ach[id].trivia; } }

	string gcID { get { return LM.ach[id].gcID; } }
	string gpgsID { get { return LM.ach[id].gpgsID; } }

	public event EventHandler Unlocked;

	public bool IsUnlocked() { return DM.UnlockedAchievements.Contains(id); }
	
	public virtual void Init()
	{
		UnRegisterAchievement();
		if (!IsUnlocked()) RegisterAchievement();
	}

	public void Unlock()
	{
		if (!IsUnlocked())
		{
			GM.Analytics.TrackAction("pt:card:unlock", new System.Collections.Generic.Dictionary<string, object>
				{
					{ "card.id", id.ToString() },
					{ "card.unlock", "1" }
				});

			// Stops further condition checks for this card once it is unlocked.
			UnRegisterAchievement();

			UI.Toast.Show(new Toast.Notification("Unlocked " + Title, image).SetAction(Open));

			DM.UnlockedAchievements.Add(id);
			DM.PendingAchievements.Add(id);
			
			OnUnlocked();
		}

		// Runs even when already unlocked, so every call reports the id again; each call is
		// compiled in only in its platform's builds.
		UnlockGC();
		UnlockGPGS();
	}
	
	[Conditional("UNITY_IOS")]
	void UnlockGC()
	{
		if (Social.localUser.authenticated) Social.ReportProgress(gcID, 100, UnlockResult);
	}	
	
	[Conditional("UNITY_ANDROID")]
	void UnlockGPGS()
	{
		if (Social.localUser.authenticated) Social.ReportProgress(gpgsID, 100, UnlockResult);
	}
	
	void UnlockResult(bool success)
	{
		UnityEngine.Debug.Log("Unlock result " + success + " pending " + DM.PendingAchievements.Count);
		// A failed report leaves the id pending.
		if (success)DM.PendingAchievements.Remove(id);
	}

	protected void OnUnlocked()
	{
		EventHandler handler = Unlocked;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
			// The manager is told only when at least one Unlocked handler is attached.
			GM.Achievements.OnAchievementUnlocked();
		}
	}
	
	void Open()
	{
		UI.OpenModal<AchievementsModal>().UpdateDisplay(this);
	}	
	
	public abstract void RegisterAchievement();
	public abstract void UnRegisterAchievement();
}
