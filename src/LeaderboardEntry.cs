/*
 * One leaderboard row that fills its texts from a ScoreModel and takes its picture from the
 * entry's texture, a download from its URL, or the default.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard entry.
/// </summary>
public class LeaderboardEntry : UnitBehaviour
{
	[SerializeField] private Text _rank;
	[SerializeField] private Text _name;
	[SerializeField] private Text _score;
	[SerializeField] private RawImage _image;
	[SerializeField] private Texture2D _defaultSprite;

	/// <summary>
	/// True when the texture is not _defaultSprite, so DestroyTexture never destroys the default.
	/// </summary>
	private bool _hasImage;

	public void Initialize(ScoreModel entry) 
	{
		_name.text = entry.name;
		_score.text = entry.score;
		_rank.text = entry.rank;

		if (entry.image != null)
		{
			_image.texture = entry.image;
			_hasImage = true;
		}
		else if (entry.imageUrl != null)
		{
			// The texture arrives later through OnDownloadTexture; until then, or on failure, the
			// image keeps its current texture.
			Singleton<TextureDownloader>.Instance.GetCachedTexture(entry.imageUrl, OnDownloadTexture);
			_hasImage = true;
		}
		else
		{
			_hasImage = false;
			_image.texture = _defaultSprite;
		}

		gameObject.SetActive (true);
	}

	private void OnDownloadTexture(bool success, Texture2D texture)
	{
		if (success)
		{
			_image.texture = texture;
		}
	}

	public void DestroyTexture()
	{
		if (_hasImage)
		{
			Destroy (_image.texture);
		}
		_image.texture = null;
	}
}
