/*
 * Builds and pools the avatar models: eleven male and eleven female instances with skins cycling
 * through three values, plus every special prefab, all parented under the shared inactive object
 * pool. The ordered _avatars list maps profile avatar indices to models, while the per-gender
 * lists supply opponents of the player's gender, each dressed for the active game. Initialize must
 * receive the pool first. It also subscribes to level-ups, which record newly unlocked special
 * avatars so that ShowUnlockedAvatar can present them later.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class AvatarManager : UnitBehaviour {
    /// <summary>
    /// This is the number of instances per gender created by LoadAvatars, and also the exclusive
    /// upper bound for random opponent picks.
    /// </summary>
    private const int OpponentsAmount = 11;
    /// <summary>
    /// GetPlayerAvatar accepts only indices 0 to 9 because of this value, and GetAvatars takes this
    /// many opponents by default.
    /// </summary>
    private const int AvailableAvatars = 10;

    [SerializeField] private Sprite[] _avatarImages;
    [SerializeField] private GameObject[] _specialPrefabs;
    /// <summary>
    /// Entry i holds the profile level that unlocks avatar i + 6. For example, {5, 10} unlocks
    /// avatar 6 at level 5 and avatar 7 at level 10.
    /// </summary>
    [SerializeField] private List<int> _unlockLevels;
    [SerializeField] private GameObject _malePrefab;
    [SerializeField] private GameObject _femalePrefab;

    private Transform _objectsPool;
    private Transform _avatar;
    private List<AvatarController> _avatars = new List<AvatarController>();
    private List<AvatarController> _maleAvatars = new List<AvatarController>();
    private List<AvatarController> _femaleAvatars = new List<AvatarController>();

    /// <summary>
    /// The id of an unlocked avatar still waiting for its modal. 0 means none is pending, since
    /// unlocked ids start at 6.
    /// </summary>
    private int _avatarUnlocked;

    public int Count {
        get { return AvailableAvatars; }
    }

    public void Initialize(Transform objectsPool) {
        _objectsPool = objectsPool;

        LoadAvatars();
        GM.Profile.LevelUp += OnCheckAvatarUnlock;
    }

    /// <summary>
    /// Every listed avatar goes back into the pool at the local origin in the sport costume.
    /// </summary>
    public void ResetAll() {
        foreach (var avatar in _avatars) {
            avatar.transform.SetParent(_objectsPool, false);
            avatar.transform.localPosition = Vector3.zero;
            avatar.transform.localRotation = Quaternion.identity;
            avatar.SetCostume(Costume.Sport, true);
        }
    }

    public Transform GetPlayerAvatar() {
        AvatarController avatar = null;
        int index = GM.Profile.Avatar;
        // An out-of-range profile index logs an error and yields null instead of a transform.
        if (index >= 0 && index < Count) {
            avatar = _avatars[index];
            if (GM.ActiveGame != null) {
                avatar.SetCostume(GM.ActiveGame.GetCostume(), true);
            }
        }
        else {
            Debug.LogError("Avatar index error");
        }

        return avatar != null ? avatar.transform : null;
    }

    public List<Transform> GetAvatars(int amount = AvailableAvatars) {
        var player = _avatars[GM.Profile.Avatar];
        if (player.Gender == Gender.Male) {
            // The player's own model is excluded by reference, and each returned opponent is
            // dressed in the active game's costume through PrepareAvatar.
            return _maleAvatars.Where(avatar => avatar != player).Take(amount).Select(a => PrepareAvatar(a)).ToList();
        }

        return _femaleAvatars.Where(avatar => avatar != player).Take(amount).Select(a => PrepareAvatar(a)).ToList();
    }

    public Transform GetRandomAvatar() {
        AvatarController opponent;
        // Random.Range with int arguments excludes the maximum, so idx is 0 to 10.
        int idx = UnityEngine.Random.Range(0, OpponentsAmount);

        var player = _avatars[GM.Profile.Avatar];
        if (player.Gender == Gender.Male) {
            opponent = _maleAvatars[idx];
        }
        else {
            opponent = _femaleAvatars[idx];
        }
        // If the pick is the player's own model, the next index is chosen instead.
        if (opponent == player) {
            if (idx < OpponentsAmount) {
                idx++;
            }
            else {
                idx--;
            }

            if (player.Gender == Gender.Male) {
                opponent = _maleAvatars[idx];
            }
            else {
                opponent = _femaleAvatars[idx];
            }
        }

        return PrepareAvatar(opponent);
    }

    public List<Transform> GetAllAvatars() {
        return _avatars.Select(a=>a.transform).ToList();
    }

    public void MoveAvatar(Transform placeHolder) {
        GetPlayerAvatar().SetParent(placeHolder, false);
    }

    public void ShowUnlockedAvatar() {
        // Shows the unlock modal for the pending avatar at most once, because clearing the id
        // afterwards makes later calls return early.
        if (_avatarUnlocked == 0) {
            return;
        }
        UI.GetModal<AvatarUnlockModal>().SetAvatar(_avatarUnlocked);
        UI.OpenModal<AvatarUnlockModal>();

        _avatarUnlocked = 0;
    }

    public string GetAvatarName(int avatar) {
        string name = string.Empty;
        // Only the special avatars 6 to 9 have names; any other index gets an empty string.
        switch (avatar) {
            case 6:
                name = "Tourist";
                break;
            case 7:
                name = "Belvabex Engineer";
                break;
            case 8:
                name = "Superwoman";
                break;
            case 9:
                name = "Ancient Hero";
                break;
        }

        return name;
    }

    public Sprite GetAvatarImage(int avatar) {
        // Special avatar ids start at 6, so avatar 8 maps to _avatarImages[2]; ids below 6 or past
        // the array return null.
        int i = avatar - 6;
        if (i >= 0 && i < _avatarImages.Length) {
            return _avatarImages[avatar - 6];
        }

        return null;
    }

    private void LoadAvatars() {
        for (int i = 0; i < OpponentsAmount; i++) {
            _maleAvatars.Add(LoadAvatar(_malePrefab, (Skin)(i%3)));
            _femaleAvatars.Add(LoadAvatar(_femalePrefab, (Skin)(i%3)));
        }

        // The order fixes the profile indices: male bases 0–2, female bases 3–5, special prefabs
        // from 6, then the remaining male and female instances. With four special prefabs, for
        // example, the specials sit at 6–9.
        _avatars.AddRange(_maleAvatars.GetRange(0, 3));
        _avatars.AddRange(_femaleAvatars.GetRange(0, 3));
        foreach (var prefab in _specialPrefabs) {
            var special = Instantiate(prefab).GetComponent<AvatarController>();
            special.transform.SetParent(_objectsPool, false);
            _avatars.Add(special);
        }
        _avatars.AddRange(_maleAvatars.GetRange(3, _maleAvatars.Count - 3));
        _avatars.AddRange(_femaleAvatars.GetRange(3, _femaleAvatars.Count - 3));
    }

    private AvatarController LoadAvatar(GameObject prefab, Skin skin) {
        var avatar = Instantiate(prefab).GetComponent<AvatarController>();
        avatar.transform.SetParent(_objectsPool, false);
        // The material is set up before the skin and costume are applied to it.
        avatar.SetupMaterial();
        avatar.SetSkin(skin);
        avatar.SetCostume(Costume.Sport,true);
        
        return avatar;
    }

    private Transform PrepareAvatar(AvatarController avatar) {
        // This reads the active game's costume, so it needs an active game.
        avatar.SetCostume(GM.ActiveGame.GetCostume(), false);
        return avatar.transform;
    }

    private void OnCheckAvatarUnlock(object sender, EventArgs e) {
        var count = _unlockLevels.Count;
        var level = GM.Profile.Level;
        // Scans from the last entry to the first. If several entries match the level, each new id
        // is added and _avatarUnlocked ends on the lowest one.
        for (int i = count-1; i >= 0; i--) {
            if (_unlockLevels[i] == level && !DM.UnlockedAvatars.Contains(i + 6)) {
                DM.UnlockedAvatars.Add(i + 6);
                _avatarUnlocked = i + 6;
            }
        }
    }
}
