/*
 * Shows notifications one at a time in a banner that slides down, waits, then slides back up, and
 * queues any that arrive while one is visible. Activate builds the In tween. When In is killed,
 * SoftHide runs; Update then waits half a second and calls Hide. Hide runs the Out tween, and when
 * Out is killed, Reset shows the next queued item. Init must run before Show so the RectTransform
 * is cached. All tweens run on unscaled time, so the banner still moves when the time scale is
 * zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class Toast : UnitBehaviour
{
    /// <summary>
    /// Holds text, an optional icon, an optional click action and a hold time. SetAction and
    /// SetTimeout return the same object, so calls can be chained.
    /// </summary>
    public class Notification
    {
        string _text;
        Sprite _icon;
        System.Action _action;
        float _timeout;

        public Notification(string text, Sprite icon = null)
        {
            _text = text;
            _icon = icon;
            // Defaults to TIME_SHOWN, which gives 2 seconds of hold after the slide-in.
            _timeout = TIME_SHOWN;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public Sprite Icon
        {
            get
            {
                return _icon;
            }
        }

        public System.Action Action
        {
            get
            {
                return _action;
            }
        }

        public float Timeout
        {
            get
            {
                return _timeout;
            }
        }

        public Notification SetAction(System.Action action)
        {
            _action = action;
            return this;
        }

        public Notification SetTimeout(float timeout)
        {
            _timeout = timeout;
            return this;
        }
    }

    Queue<Notification> _notifications = new Queue<Notification>();

    [SerializeField]
    Text _message;
    [SerializeField]
    Image _icon;

    RectTransform _rectTransform;
    const float TIME_SHOWN = 2.0f;
    const float HIDDEN_POSITION = 200f;
    const float SHOWN_POSITION = -15f;

    System.Action _action;

    Sequence In;
    Sequence Out;
    bool _active;
    bool _hide;
    float _hideStartTime;

    public void Init()
    {
        _rectTransform = GetComponent<RectTransform>();
        _active = false;
        _hide = false;
        _hideStartTime = 0;
    }

    public void Show(Notification notification, bool instant = false)
    {
        if(instant)
        {
			// Killing In fires SoftHide, but _active is cleared first, so no delayed hide is
			// scheduled. Queued notifications keep waiting.
			if(_active)
			{
				_active = false;
				_hide = false;
				In.Kill();
			}
            Activate(notification);
        }
        else
        {
            _notifications.Enqueue(notification);

            // The queue is only started here when the banner is idle; otherwise Reset dequeues
            // this item after the current toast leaves.
            if(!_active)
                Activate(_notifications.Dequeue());
        }
    }

    public void OnClick()
    {
        if (_action != null)
        {
            _action();
            _action = null;
        }

        // Skips the hold and the delay: In is killed while _active is already false, so SoftHide
        // does nothing, and the banner slides out at once.
        if (_active)
        {
            _active = false;
            _hide = false;
            In.Kill();
            Hide();
        }
    }

    void Activate(Notification notification)
    {
        AudioController.Play("UI_Notification_01");
        _active = true;
        _message.text = notification.Text;
        _icon.gameObject.SetActive(notification.Icon != null);
        _icon.sprite = notification.Icon;
        _action = notification.Action;

        In = DOTween.Sequence();
        In.Append(_rectTransform.DOAnchorPosY(SHOWN_POSITION, 0.3f).SetEase(Ease.OutBack));
        In.AppendInterval(notification.Timeout);
        // Resumes the tween if anything pauses it, so the hold always runs to its end.
        In.OnPause(()=>In.Play());
        // Fires whenever In is killed, including on completion under DOTween's default auto-kill.
        // With default timing a toast takes 0.3 s in, 2 s hold, 0.5 s wait in Update and 0.3 s
        // out, about 3.1 s in all.
        In.OnKill(SoftHide);
        In.SetUpdate(true);
    }

    void Hide()
    {
        Out = DOTween.Sequence();
        Out.Append(_rectTransform.DOAnchorPosY(HIDDEN_POSITION, 0.3f).SetEase(Ease.InBack));
        Out.OnPause(()=>Out.Play());
        Out.OnKill(Reset);
        Out.SetUpdate(true);

        Out.Play();
    }

    void SoftHide()
    {
        if (_active)
        {
            _hide = true;
            _hideStartTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Snaps the banner fully hidden and clears its state before starting the next queued
    /// notification, if there is one.
    /// </summary>
    void Reset()
    {
        _rectTransform.anchoredPosition = new Vector2(0, HIDDEN_POSITION);
        _active = false;
        _action = null;
        _message.text = string.Empty;

        if (_notifications.Count > 0)
            Activate(_notifications.Dequeue());
    }

    void Update()
    {
        if(_hide && Time.unscaledTime - _hideStartTime >= 0.5f)
        {
            _hide = false;
            Hide();
        }
    }
}
