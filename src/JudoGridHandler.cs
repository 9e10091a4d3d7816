/*
 * Forwards Unity pointer enter, down and up events to callbacks set by Judo, passing the dot
 * number parsed from this object's name. One component type serves the grid, the sprite dots and
 * the collider dots. Each instance calls only the callbacks that were set on it and skips the
 * rest.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JudoGridHandler : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Receives the grid dot number parsed from the object's name.
    /// </summary>
    public delegate void OnPointerEvent(int index);
    public delegate void OnPointerStateEvent();

    #region Members

    private OnPointerEvent onEnterSpriteCallback;
    private OnPointerEvent onDownSpriteCallback;
    private OnPointerEvent onEnterColliderCallback;
    private OnPointerEvent onDownColliderCallback;
    private OnPointerStateEvent onUpGridCallback;
    private OnPointerStateEvent onDownGridCallback;
    private OnPointerStateEvent onUpSpriteCallback;
    private OnPointerStateEvent onUpColliderCallback;

    #endregion

    public void SetEnterSpriteCallback(OnPointerEvent callback)
    {
        onEnterSpriteCallback = callback;
    }

    public void SetEnterColliderCallback(OnPointerEvent callback)
    {
        onEnterColliderCallback = callback;
    }

    public void SetDownSpriteCallback(OnPointerEvent callback)
    {
        onDownSpriteCallback = callback;
    }

    public void SetDownColliderCallback(OnPointerEvent callback)
    {
        onDownColliderCallback = callback;
    }

    public void SetUpSpriteCallback(OnPointerStateEvent callback)
    {
        onUpSpriteCallback = callback;
    }

    public void SetUpColliderCallback(OnPointerStateEvent callback)
    {
        onUpColliderCallback = callback;
    }

    public void SetUpGridCallback(OnPointerStateEvent callback)
    {
        onUpGridCallback = callback;
    }

    public void SetDownGridCallback(OnPointerStateEvent callback)
    {
        onDownGridCallback = callback;
    }
    #region Callbacks

    /// <summary>
    /// int.Parse throws a FormatException if the object's name is not an integer, so dot objects
    /// must be named by their number. Enter fires whether or not a touch is held; Judo checks that
    /// itself.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData baseEvent)
    {

        if (onEnterSpriteCallback != null)
        {
            onEnterSpriteCallback(int.Parse(gameObject.name));
        }

        if (onEnterColliderCallback != null)
        {
            onEnterColliderCallback(int.Parse(gameObject.name));
        }
    }

    /// <summary>
    /// Calls the grid, sprite and collider release callbacks in that order, skipping any that were
    /// not set.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData baseEvent)
    {
        if (onUpGridCallback != null)
        {
            onUpGridCallback();
        }

        if (onUpSpriteCallback != null)
        {
            onUpSpriteCallback();
        }

        if (onUpColliderCallback != null)
        {
            onUpColliderCallback();
        }
    }

    /// <summary>
    /// The grid press callback runs before the dot callbacks, and any that were not set are
    /// skipped.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData baseEvent)
    {
        if (onDownGridCallback != null)
        {
            onDownGridCallback();
        }

        if (onDownSpriteCallback != null)
        {
            onDownSpriteCallback(int.Parse(gameObject.name));
        }

        if (onDownColliderCallback != null)
        {
            onDownColliderCallback(int.Parse(gameObject.name));
        }
    }
    #endregion
}
