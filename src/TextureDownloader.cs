/*
 * Loads textures from URLs into a shared, reference-counted table, optionally backed by PNG files
 * named by the URL's MD5 hash. GetTexture and GetCachedTexture each add a holder and either answer
 * at once or queue the callback until a coroutine finishes. DestroyTexture drops a holder and
 * frees the texture when none remain. Awake trims the disk cache, and OnDestroy frees every
 * texture still held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;


public class TextureDownloader : Singleton<TextureDownloader> {
	/// <summary>
	/// Cap on the .png files kept in the cache folder at startup.
	/// </summary>
	private const int MAX_DOWNLOADED_TEXTURES = 100;

	private const string CACHE_FOLDER_PATH = "CachedTextures/";
	private const string IMAGE_EXTENSION = ".png";

	public delegate void OnDownloadTexture(bool success, Texture2D texture);

	/// <summary>
	/// Table entry for one URL, where count is the number of holders and callbacks collects the
	/// requests waiting for the download.
	/// </summary>
	private class DownloadedImage {
		public string url;
		public Texture2D texture;
		public int count;
		public bool isDownloaded;
		public OnDownloadTexture callbacks;

		public DownloadedImage(string _url) {
			url = _url;
			// The request that creates the entry is its first holder.
			count = 1;
			isDownloaded = false;
			callbacks = null;
		}

		/// <summary>
		/// Calls every queued callback once and then clears them, so no request is answered twice.
		/// </summary>
		public void Notify(bool success) {
			if (callbacks != null) {
				callbacks (success, texture);
				callbacks = null;
			}
		}
	}
	
	private Dictionary<string, DownloadedImage> m_textureDictionary;







	void Awake() {
		m_textureDictionary = new Dictionary<string, DownloadedImage>();

		// Cached image management  
		string cacheFolderPath = Application.persistentDataPath + "/" + CACHE_FOLDER_PATH;
		if (!Directory.Exists(cacheFolderPath)) {
			Directory.CreateDirectory(cacheFolderPath);
		}

		DirectoryInfo info = new DirectoryInfo(cacheFolderPath);
		FileInfo[] fileInfo = info.GetFiles("*" + IMAGE_EXTENSION);
		// With 130 files, the sort puts them in oldest-access order and the loop deletes the first
		// 30, leaving 100.
		if (fileInfo.Length > MAX_DOWNLOADED_TEXTURES) {
			// Get timestamps
			DateTime[] timestamps = new DateTime[fileInfo.Length];
			for (int i = 0; i < fileInfo.Length; ++i) {
				timestamps[i] = fileInfo[i].LastAccessTimeUtc;
			}

			// Sort the array in ascending order
			Array.Sort(timestamps, fileInfo);

			// Erase the oldest items
			for (int i = 0; i < fileInfo.Length - MAX_DOWNLOADED_TEXTURES; ++i) {
				fileInfo[i].Delete();
			}
		}
	}

	void OnDestroy() {
		DestroyAllTextures();
	}

	public void GetTexture(string url, OnDownloadTexture callback) {
		// A URL already in the table, whether downloading or done, is not fetched again while it
		// has holders.
		if (m_textureDictionary.ContainsKey(url)) {
			DownloadedImage img = m_textureDictionary[url];
			img.count++;

			if (img.isDownloaded) {
				// Execute callback
				callback(true, img.texture);
			} else {
				// Stack callback
				img.callbacks += callback;
			}

		} else {
			// If it hasn't been downloaded, we need to add it
			DownloadedImage img = new DownloadedImage(url);
			img.callbacks += callback;
			m_textureDictionary.Add(url, img);

			// Start downloading
			StartCoroutine(DownloadCoroutine(img));
		}
	}

	/// <summary>
	/// Works like GetTexture, except that a new URL is read from its cache file when one exists and
	/// saved there after a network download. A URL first requested through GetTexture is never
	/// written to disk.
	/// </summary>
	public void GetCachedTexture(string url, OnDownloadTexture callback) {
		if (m_textureDictionary.ContainsKey(url)) {
			DownloadedImage img = m_textureDictionary[url];
			img.count++;

			if (img.isDownloaded) {
				// Execute callback
				callback(true, img.texture);
			} else {
				// Stack callback
				img.callbacks += callback;
			}

		} else {
			string cacheFolderPath = Application.persistentDataPath + "/" + CACHE_FOLDER_PATH;
			string file = cacheFolderPath + ComputeMD5(url) + IMAGE_EXTENSION;

			// If it hasn't been downloaded, we need to add it
			DownloadedImage img = new DownloadedImage(url);
			img.callbacks += callback;
			m_textureDictionary.Add(url, img);

			// Checks if there is any file
			if (File.Exists(file)) {
				// Start downloading - useLocalFile = true
				StartCoroutine(DownloadAndCacheCoroutine(file, img, true));
			} else {
				// Start downloading - useLocalFile = false
				StartCoroutine(DownloadAndCacheCoroutine(file, img, false));
			}

		}
	}

	public void DestroyTexture(string url, OnDownloadTexture callback) {
		if (m_textureDictionary.ContainsKey(url)) {
			DownloadedImage img = m_textureDictionary[url];
			// Removing the callback stops a released caller from being called when a pending
			// download ends.
			img.callbacks -= callback;
			img.count--;
			// At zero holders the entry leaves the table, though a running coroutine still keeps
			// its own reference to it.
			if (img.count == 0) {
				m_textureDictionary[url].callbacks = null;

				// Destroy
				if (m_textureDictionary[url].isDownloaded) {
					Destroy(m_textureDictionary[url].texture);
				}
				m_textureDictionary.Remove(url);
			}
		}
	}

	/// <summary>
	/// Frees every downloaded texture whatever its count and empties the table, and pending
	/// callbacks are dropped without being called.
	/// </summary>
	public void DestroyAllTextures(){
		foreach (KeyValuePair<string, DownloadedImage> kp in m_textureDictionary) {
			kp.Value.callbacks = null;

			if (kp.Value.isDownloaded) {
				Destroy(kp.Value.texture);
			}
		}

		m_textureDictionary.Clear();
	}

	private IEnumerator DownloadCoroutine(DownloadedImage img) {
		WWW www = new WWW(img.url);
		yield return www;
		
		if ((www.error == null) || (www.error == string.Empty)) {
			Debug.Log ("TextureDownloader. Success downloading image " + img.url);
			img.texture = www.texture;
			img.isDownloaded = true;
			// When every holder released it during the download, nothing keeps the texture.
			if (img.count == 0) Destroy(img.texture);
			img.Notify(true);
		} else {
			Debug.Log ("TextureDownloader. Error downloading image " + img.url);
			Debug.Log (www.error);
			// Failure passes a null texture, and removing the entry lets the next request try
			// again.
			img.Notify(false);
			m_textureDictionary.Remove(img.url);
		}
	}

	private IEnumerator DownloadAndCacheCoroutine(string path, DownloadedImage img, bool useLocalFile) {
		WWW www;
		if (useLocalFile) {
			// The cached copy is read through a file URL from the MD5-named path.
			www = new WWW("file://" + path);
		} else {
			www = new WWW(img.url);
		}
		yield return www;
		
		if ((www.error == null) || (www.error == string.Empty)) {
			Debug.Log ("TextureDownloader. Success downloading image " + (useLocalFile ? path : img.url));
			img.texture = www.texture;
			img.isDownloaded = true;
			if (img.count == 0) Destroy(img.texture);
			img.Notify(true);

			// Saves the PNG after the callbacks run, so a later new entry for this URL loads from
			// disk.
			if (!useLocalFile) {
				// Write down
				byte[] bytes = img.texture.EncodeToPNG();
				File.WriteAllBytes (path, bytes);
			}
		} else {
			Debug.Log (www.error);
			img.Notify(false);
			m_textureDictionary.Remove(img.url);
		}
	}





	/// <summary>
	/// Returns 32 lowercase hex characters, two for each byte of the 16-byte hash, and this string
	/// serves as the cache file name.
	/// </summary>
	public static string ComputeMD5(string url) {
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes (url);
		byte[] hash;
		using (MD5 md5 = MD5.Create ()) {
			hash = md5.ComputeHash (bytes);
		}
		
		// Convert byte array to hex
		StringBuilder sb = new StringBuilder (hash.Length * 2);
		for (int i = 0; i < hash.Length; ++i) {
			sb.AppendFormat("{0:x2}", hash[i]);
		}
		return sb.ToString ();
	}

	/// <summary>
	/// Deletes every .png in the cache folder. The folder must already exist, which Awake ensures.
	/// </summary>
	public static void ClearProfileTexturesCache() {
		string cacheFolderPath = Application.persistentDataPath + "/" + CACHE_FOLDER_PATH;
		string[] files = Directory.GetFiles(cacheFolderPath, "*" + IMAGE_EXTENSION);
		
		for (int i = 0; i < files.Length; ++i) {
			File.Delete (files [i]);
		}
	}
}
