/*
 * Shows a debug overlay with the app version and OS, plus a frame-rate readout coloured by speed.
 * Awake reads BundleVersion, which fetches the version from the Android package manager the first
 * time and keeps it. Start then shows or hides both texts from the saved options, and Update
 * refreshes the rate only while its text is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUtils : Singleton<DebugUtils> {
	[SerializeField] private Text _versionInfo;
	[SerializeField] private Text _fpsInfo;

	private float _lastTime;
	private float _updateTime;
	private int _lastFrameCount;
	private string _bundleVersion;

	#region Android-Only calls

	/// <summary>
	/// Goes from UnityPlayer's current activity to the package info for this bundle identifier and
	/// reads versionName, and each using block releases its Java reference.
	/// </summary>
	private string _GetBundleVersion() {
		using (AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
				using (AndroidJavaObject packageMgr = unityActivity.Call<AndroidJavaObject> ("getPackageManager")) {
					using (AndroidJavaObject packageInfo = packageMgr.Call<AndroidJavaObject> ("getPackageInfo", Application.bundleIdentifier, 0)) {
						return packageInfo.Get<string>("versionName");
					}
				}
			}
		}
	}

	#endregion

	#region Public API

	public string BundleVersion {
		get {
			if (_bundleVersion == null) GetVersionInfo();
			return _bundleVersion;
		}
	}

	public void ShowDebugInfo(bool value) {
		_versionInfo.gameObject.SetActive(value);
		_fpsInfo.gameObject.SetActive(value);
	}

	#endregion

	#region Main Methods

	private void Awake() {
		UpdateVersionInfo();
	}

	private void Start() {
		// DataManager data has to be loaded before this Start runs.
		ShowDebugInfo(DataManager.Instance._data.Options.versionInfo);
	}

	private void Update() {
		if (_fpsInfo.gameObject.activeSelf) UpdateFPS();
	}

	private void UpdateVersionInfo() {
		_versionInfo.text = string.Format("{0}\n{1}", BundleVersion, SystemInfo.operatingSystem);
	}

	private void UpdateFPS() {
		float timeSpan = Time.realtimeSinceStartup - _lastTime;
		int frameCount = Time.frameCount - _lastFrameCount;
		
		_updateTime -= Time.unscaledDeltaTime;
		// Samples every 0.1 s as frames since the last sample divided by the real seconds since
		// it. For example, 6 frames in 0.1 s gives 60, shown green and as "60 fps". Because both
		// markers start at zero, the first sample averages from startup.
		if (_updateTime < 0.0f) {
			_updateTime = 0.1f;
			_lastFrameCount = Time.frameCount;
			_lastTime = Time.realtimeSinceStartup;
			
			float fpsIndicator = frameCount / timeSpan;

            if (fpsIndicator > 45)
                _fpsInfo.color = Color.green;
            else if (fpsIndicator > 30)
                _fpsInfo.color = Color.yellow;
            else
                _fpsInfo.color = Color.red;
				
			_fpsInfo.text = string.Format("{0:00} fps", fpsIndicator);
		}
	}

	private void GetVersionInfo() {
		_bundleVersion = _GetBundleVersion();
	}
	
	#endregion
}
