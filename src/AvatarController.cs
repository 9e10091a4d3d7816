/*
 * Drives a character's Animator through hashed parameter ids and manages its bones and a
 * per-avatar material for skin and costume. The Animator and base layer index are looked up on
 * first use and cached. SetupMaterial must run before SetSkin or SetCostume, which otherwise
 * return without effect; after it, the renderer's sharedMaterial is the private copy, so texture
 * and color writes reach only this avatar. Costume colors come from LM.costume, chosen by a color
 * index that all instances share.
 */
using System;

using UnityEngine;

public class AvatarController : UnitBehaviour
{
    private const string AvatarSkin = "_Skin";
    private const string CostumeCloth = "_ClothGrayscale";

    [SerializeField]
    private Transform[] _bones;
    [SerializeField]
    private Gender _avatarGender;
    [SerializeField]
    private AvatarType _avatarType;

    /// <summary>
    /// Static, so every avatar advances the same counter; GetColorSet wraps it with modulo, so it
    /// may grow past any set's length.
    /// </summary>
    private static int _costumeColorIndex;

    [SerializeField]
    private Texture[] _costume;
    [SerializeField]
    private Texture[] _skin;
    [SerializeField]
    private Renderer _renderer;

    private Animator _animator;
    /// <summary>
    /// Keeps SetSkin and SetCostume inactive until the material copy exists.
    /// </summary>
    private bool _materialSetup = false;

    private readonly int _speedHash = Animator.StringToHash("Speed");
    private readonly int _idleHash = Animator.StringToHash("Idle");
    private readonly int _gameHash = Animator.StringToHash("Game");
    private readonly int _moveHash = Animator.StringToHash("Move");
    private readonly int _auxHash = Animator.StringToHash("Aux");
    private readonly int _auxTriggerHash = Animator.StringToHash("AuxTrigger");
    private readonly int _moveLateralHash = Animator.StringToHash("MoveLateral");
    private readonly int _animSpeedHash = Animator.StringToHash("AnimSpeed");

    /// <summary>
    /// Starts at Casual, so a first SetCostume with Casual updates colors but leaves the cloth
    /// texture as authored.
    /// </summary>
    private Costume _currentCostume = Costume.Casual;
    /// <summary>
    /// -1 marks the layer index as not yet looked up.
    /// </summary>
    private int _baseLayer = -1;

    public Gender Gender
    {
        get
        {
            return _avatarGender;
        }
    }

    public AvatarType Type
    {
        get
        {
            return _avatarType;
        }
    }

    private Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    public int BaseLayer
    {
        get
        {
            if (_baseLayer == -1)
            {
                _baseLayer = Animator.GetLayerIndex("Base Layer");
            }

            return _baseLayer;
        }
    }

    public void SetAnimationState(bool state)
    {
        Animator.enabled = state;
    }

    public float GetSpeedCurve()
    {
        return Animator.GetFloat(_speedHash);
    }
    
    public float GetNextStateLenght()
    {
        return Animator.GetNextAnimatorStateInfo(BaseLayer).length;
    }

    public AnimatorStateInfo GetCurrentState()
    {
        return Animator.GetCurrentAnimatorStateInfo(BaseLayer);
    }

    public AnimatorStateInfo GetNextState()
    {
        return Animator.GetNextAnimatorStateInfo(BaseLayer);
    }

    public void Idle()
    {
        Animator.SetTrigger(_idleHash);
    }

    public void Move(float speed)
    {
        Animator.SetFloat(_moveHash, speed);
    }

    public void MoveLateral(float speed)
    {
        Animator.SetFloat(_moveLateralHash, speed);
    }

    public void SetAux(int value)
    {
        Animator.SetInteger(_auxHash,value);
    }

    public void AnimSpeed(float value)
    {
        Animator.SetFloat(_animSpeedHash, value);
    }

    public int GetAux()
    {
        return Animator.GetInteger(_auxHash);
    }
    
    public void SetAuxTrigger()
    {
        Animator.SetTrigger(_auxTriggerHash);
    }

    public void SetGame(int value)
    {
        Animator.SetInteger(_gameHash, value);
    }

    /// <summary>
    /// Jumps to stateHash at normalized time value, where 0 is the start and 1 the end; layer -1
    /// lets the Animator use the first layer holding that state, so calling this every frame with a
    /// changing value scrubs the animation by hand.
    /// </summary>
    public void PlayAnimationPerFrame(int stateHash, float value)
    {
        Animator.Play(stateHash, -1, value);
    }

    public void Attach(Transform attachment, Bones to, bool worldPositionStays = false)
    {
        if (_bones.Length < (int)Bones.Count)
        {
            Debug.LogError("Not all bones are assigned");
        }
        attachment.SetParent(_bones[(int)to], worldPositionStays);
    }

    /// <summary>
    /// Returns null after logging when the bone array is shorter than the Bones enum, so callers
    /// must handle null.
    /// </summary>
    public Transform GetBone(Bones bone)
    {
        if (_bones.Length < (int)Bones.Count)
        {
            Debug.LogError("Not all bones are assigned");
            return null;
        }
        return _bones[(int)bone];
    }

    [Obsolete("Won't apply anymore")]
    public void ShadowVisibilty(bool state)
    {
    }

    /// <summary>
    /// Copies the shared material once per avatar; later calls keep the existing copy and its
    /// settings.
    /// </summary>
    public void SetupMaterial()
    {
        if (!_materialSetup)
        {
            _renderer.material = new Material(_renderer.sharedMaterial);
            _materialSetup = true;
        }
    }

    public void SetSkin(Skin skin)
    {
        if (_skin.Length < 1 || !_materialSetup)
        {
            return;
        }
        _renderer.sharedMaterial.SetTexture(AvatarSkin, _skin[(int)skin]);
    }

    /// <summary>
    /// With reset the color index goes back to 0; otherwise it advances by one before colors are
    /// read, so repeated calls cycle sets: with three sets, indices 1, 2, 3 pick sets 1, 2, 0.
    /// </summary>
    public void SetCostume(Costume newCostume, bool reset = false)
    {
        if (_costume.Length < 1 || !_materialSetup)
        {
            return;
        }

        int index = (int)newCostume;

        if (reset)
        {
            _costumeColorIndex = 0;
        } else
        {
            _costumeColorIndex++;
        }

        SetVector("_DetailsColor", GetColorSet(LM.costume[index]).Details);
        SetVector("_HairColor", GetColorSet(LM.costume[index]).Hair);
        SetVector("_Cloth1Color", GetColorSet(LM.costume[index]).Cloth1);
        SetVector("_Cloth2Color", GetColorSet(LM.costume[index]).Cloth2);

        // The cloth texture swaps only when the costume kind changes, while colors update on every
        // call.
        if (newCostume != _currentCostume)
        {
            _renderer.sharedMaterial.SetTexture(CostumeCloth, _costume[index]);
            _currentCostume = newCostume;
        }
    }

    private void SetVector(string id, LocalizationModel.Color color)
    {
        // Channels on a 0 to 255 scale become 0 to 1, e.g. 128 gives about 0.502; alpha is fixed
        // at 0.
        _renderer.sharedMaterial.SetVector(id, new Vector4(
                color.r/255f,
                color.g/ 255f,
                color.b/255f,
                0));
    }

    private LocalizationModel.ColorSet GetColorSet(LocalizationModel.CostumeColor costume)
    {
        var setLength = costume.Set.Length;
        // Set must not be empty, since integer modulo by zero throws.
        return costume.Set[_costumeColorIndex % setLength];
    }
}
