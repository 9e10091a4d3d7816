/*
 * Persists the player's DataModel in a file under the app's persistent data path, encrypted with
 * TripleDES using a key and IV derived from the device's Android ID. It also loads the English
 * localization text from Resources. Initialize must run first, because it sets the paths and
 * cipher before loading or creating the file. Saves write a temporary file that is swapped in with
 * a backup, and they also happen whenever the app is paused.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;
using System.Security.Cryptography;

using com.adobe.mobile;

[ExecuteInEditMode]
public class DataManager : Singleton<DataManager> {
    private static readonly byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
    /// <summary>
    /// Sizes in bytes: 24 bytes is a 192-bit TripleDES key, and 8 bytes matches the cipher's 64-bit
    /// block, which the IV must equal.
    /// </summary>
    private static readonly int KeyLength = 24;
    private static readonly int IVLength = 8;
    
    private const string localizationDataFile = "Localization/en";
    private string dataFile;
    private string tempDataFile;
    private string dataFileBackup;
    private TripleDES encryptionAlgorithm;
    private TripleDESCryptoServiceProvider serviceProvider;

    public DataModel _data;
    public LocalizationModel _localizationData;

    public void Initialize() {
        dataFile = Application.persistentDataPath + "/Data";
        dataFileBackup = Application.persistentDataPath + "/Data.bak";
        tempDataFile = Application.persistentDataPath + "/tempData";

        // Runs PBKDF2 over the device ID and the salt. The two GetBytes calls read successive
        // parts of one derived stream, so the key and IV differ. Data written under one device ID
        // will not decrypt with the key derived from another.
        var encryptionHelper = new Rfc2898DeriveBytes(GetUDID(), salt);
        encryptionAlgorithm = TripleDES.Create();
        encryptionAlgorithm.Key = encryptionHelper.GetBytes(KeyLength);
        encryptionAlgorithm.IV = encryptionHelper.GetBytes(IVLength);
        encryptionAlgorithm.Padding = PaddingMode.PKCS7;
        encryptionAlgorithm.Mode = CipherMode.CBC;

        serviceProvider = new TripleDESCryptoServiceProvider();

        _data = new DataModel();

        _localizationData = new LocalizationModel();
        _localizationData.LoadDataModel(Resources.Load<TextAsset>(localizationDataFile).text);

        LoadDataFile();
    }

    public void Save() {
        SaveDataFile();
    }

    void OnApplicationPause(bool pause) {
        if (pause) {
            SaveDataFile();
        }
    }

    private void LoadDataFile() {
        if (File.Exists(dataFile)) {
            using (FileStream dataReader = new FileStream(dataFile, FileMode.Open, FileAccess.Read)) {
                using (CryptoStream decryptCryptoStream = new CryptoStream(dataReader, serviceProvider.CreateDecryptor(encryptionAlgorithm.Key, encryptionAlgorithm.IV), CryptoStreamMode.Read)) {
                    using (StreamReader dataReaderDecrypted = new StreamReader(decryptCryptoStream)) {
                        _data.LoadDataModel(dataReaderDecrypted.ReadToEnd());
                    }
                }
            }
        } else {
            // On first run an empty file is created, because File.Replace in SaveDataFile needs
            // the destination to exist. The default model is then written into it.
            File.Create(dataFile).Dispose();
            SaveDataFile();
        }
    }

    private void SaveDataFile() {
        //Write the data to a new tempFile
        using (FileStream dataWriter = new FileStream(tempDataFile, FileMode.Create, FileAccess.Write)) {
            using (CryptoStream encryptCryptoStream = new CryptoStream(dataWriter, serviceProvider.CreateEncryptor(encryptionAlgorithm.Key, encryptionAlgorithm.IV), CryptoStreamMode.Write)) {
                using (StreamWriter dataWriterEncrypted = new StreamWriter(encryptCryptoStream)) {
                    dataWriterEncrypted.Write(_data.StoreDataModel());
                }
            }
        }

        // Swaps the finished temp file into place and keeps the previous data as Data.bak. A write
        // that fails before this point leaves the existing file as it was.
        File.Replace(tempDataFile, dataFile, dataFileBackup);
    }

    private string GetUDID() {
        // Uses JNI to call Settings.Secure.getString with "android_id", so this only works on
        // Android.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass settingsSecureCls = new AndroidJavaClass("android.provider.Settings$Secure");
        return settingsSecureCls.CallStatic<string>("getString", contentResolver, "android_id");
    }
}
