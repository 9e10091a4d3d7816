using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for every menu, modal and HUD panel. Visibility is just the GameObject's own active flag.
/// </summary>
public class PanelBase : UnitBehaviour {

    [SerializeField] protected RawImage _darkLayer;
    [SerializeField] protected RawImage _maskLayer;
    [SerializeField] protected RawImage _UI3DBackground;

    public bool IsActive
    {
        get
        {
            // activeSelf ignores parents, so a panel counts as active even when an ancestor is
            // inactive.
            return gameObject.activeSelf;
        }
    }

    // Called when the UIManager Loads the Panels.
    public virtual void Initialize()
    {
    }

    // Used to activate/init the panel.
    public virtual void Init()
    {
        // Init and Finish are the hooks UIManager calls and subclasses override to animate. Show
        // and Hide only toggle the object.
        Show();
    }

    // Used to deactivate/finish the panel.
    public virtual void Finish()
    {
        Hide();
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
