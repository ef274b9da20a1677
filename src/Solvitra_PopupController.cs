/*
 * Drives a generic modal popup: on start it plays an "Open" animation, then wires the background,
 * OK and cancel buttons to coroutines that play a "Close" animation and then run caller-supplied
 * callbacks. Callers set the popup up through DataRepair, the Set... switches and the resize
 * helpers. The click handlers never destroy the popup; the callbacks decide what happens next, and
 * Release removes it. Background clicks are forwarded to the cancel button, or to the OK button
 * when there is no cancel button, so they reuse that button's listeners. Subclasses add their own
 * listeners in an overriding Start after calling base.Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Solvitra_PopupController : MonoBehaviour
{
    [SerializeField] private Button m_blackFilter;
    [SerializeField] private Animator _animator;

    [SerializeField] protected Text m_titleText;
    [SerializeField] protected Text m_subTitleText;
    [SerializeField] protected Text m_bodyText;
    [SerializeField] protected Button m_cancelButton;
    [SerializeField] protected Button m_okButton;
    [SerializeField] protected Text m_cancelButtonName;
    [SerializeField] protected Text m_okButtonName;

    /// <summary>
    /// Lets subclasses read or replace the callback that OK runs after its close animation; it is
    /// the same field DataRepair sets.
    /// </summary>
    protected UnityEngine.Events.UnityAction OkAction
    {
        get
        {
            return m_okAction;
        }
        set
        {
            m_okAction = value;
        }
    }
    private UnityEngine.Events.UnityAction m_okAction;
    private UnityEngine.Events.UnityAction m_cancelAction;

    /// <summary>
    /// When false, background clicks are ignored entirely, so only the buttons can dismiss the
    /// popup.
    /// </summary>
    private bool isBlackFilterClose = true;
    /// <summary>
    /// When false, OK skips the close animation but still runs the OK callback.
    /// </summary>
    private bool isOkClose = true;
    /// <summary>
    /// Turns on single-press mode: isPush records the first OK or cancel press and blocks every
    /// later one, because both buttons share it and only Initialize clears it.
    /// </summary>
    private bool isPushCheck = false;
    private bool isPush = false;

    /// <summary>
    /// Virtual so subclasses can add listeners after base.Start has wired the close coroutines; on
    /// each click those listeners run after the base ones.
    /// </summary>
    public virtual void Start()
    {
        if (_animator != null)
        {
            _animator.Play("Open");
        }

        Initialize();
    }

    private void Initialize()
    {
        isPush = false;

        //背景操作
        if (m_blackFilter != null)
        {
            m_blackFilter.onClick.AddListener(() =>
            {
                StartCoroutine(OnClickBlackFilterClose());
            });
        }
        else
        {
            // With no filter assigned, a child named "bg" becomes the click target, and its
            // transition is turned off so the backdrop does not tint when pressed.
            var bg = transform.Find("bg");
            if (bg != null)
            {
                var btn = bg.gameObject.AddComponent<UnityEngine.UI.Button>();
                btn.onClick.AddListener(() =>
                {
                    StartCoroutine(OnClickBlackFilterClose());
                });
                btn.transition = Selectable.Transition.None;
            }
        }
        //OKボタン操作
        if (m_okButton != null)
        {
            m_okButton.onClick.AddListener(() =>
            {
                StartCoroutine(OnClickOkClose());
            });
        }
        //キャンセルボタン操作
        if (m_cancelButton != null)
        {
            m_cancelButton.onClick.AddListener(() =>
            {
                StartCoroutine(OnClickCancelClose());
            });
        }
    }

    /// <summary>
    /// Fills in the popup; any argument left null keeps the current text or callback, so repeated
    /// calls can change only some parts. The title, subtitle and body Text fields must be assigned
    /// whenever their argument is non-null, while the button-name fields are checked first.
    /// </summary>
    public void DataRepair(string titleText = null, string subTitleText = null, string bodyText = null,
        UnityEngine.Events.UnityAction okAction = null, UnityEngine.Events.UnityAction cancelAction = null,
        string okBtunText = null, string cancelBtunText = null)
    {
        if (titleText != null)
        {
            m_titleText.text = titleText;
        }
        if (subTitleText != null)
        {
            m_subTitleText.text = subTitleText;
        }
        if (bodyText != null)
        {
            m_bodyText.text = bodyText;
        }
        if (m_okButtonName != null && okBtunText != null)
        {
            m_okButtonName.text = okBtunText;
        }
        if (m_cancelButtonName != null && cancelBtunText != null)
        {
            m_cancelButtonName.text = cancelBtunText;
        }
        if (okAction == null) { } else m_okAction = okAction;
        if (cancelAction == null) { } else m_cancelAction = cancelAction;
    }

    public void SetBlackFilterNotClose()
    {
        isBlackFilterClose = false;
    }

    public void SetOkNotClose()
    {
        isOkClose = false;
    }

    public void SetPushCheck()
    {
        isPushCheck = true;
    }

    /// <summary>
    /// Moves the body text to x = 22 and scales its size per axis: a sizeDelta of (400, 200) with a
    /// scale of (1.5, 1) becomes (600, 200). Repeated calls compound.
    /// </summary>
    public void ResizeTextArea(Vector2 resizeScale)
    {
        var textarea = m_bodyText.transform as RectTransform;
        if (textarea != null)
        {
            var anchorePos = textarea.anchoredPosition;
            anchorePos.x = 22;
            textarea.anchoredPosition = anchorePos;
            textarea.sizeDelta *= resizeScale;
        }
    }

    /// <summary>
    /// Scales each active RectTransform named frame_top, frame_middle or frame_bottom under this
    /// popup; as with ResizeTextArea, each further call multiplies again.
    /// </summary>
    public void ResizeFrame(Vector2 resizeScale)
    {
        var array = transform.GetComponentsInChildren<RectTransform>();
        foreach (var component in array)
        {
            if (component.name == "frame_top" || component.name == "frame_middle" || component.name == "frame_bottom")
            {
                component.sizeDelta *= resizeScale;
            }
        }
    }

    /// <summary>
    /// Middle-left centres the body vertically but keeps it left-aligned.
    /// </summary>
    public void TextAreaCenter()
    {
        m_bodyText.alignment = TextAnchor.MiddleLeft;
    }

    /// <summary>
    /// Lets callers wait for the close animation themselves; it finishes at once when there is no
    /// animator.
    /// </summary>
    public IEnumerator CloseAnim()
    {
        if (_animator != null)
        {
            _animator.Play("Close");

            // Waiting one frame lets the animator enter Close, so the check below reads Close's
            // normalizedTime rather than the previous state's; the wait ends at 1, one full pass
            // of layer 0.
            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() =>
            {
                return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            });
        }
    }

    public void SetOkButtonName(string name)
    {
        if (m_okButtonName != null)
        {
            m_okButtonName.text = name;
        }
    }
    public void SetCancelButtonName(string name)
    {
        if (m_cancelButtonName != null)
        {
            m_cancelButtonName.text = name;
        }
    }

    /// <summary>
    /// Unity finishes the destroy at the end of the frame, so code later in the same frame can
    /// still reach the object.
    /// </summary>
    public void Release()
    {
        UnityEngine.GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// 背景押下
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnClickBlackFilterClose()
    {
        Debug.Log("背景押下");
        if (!isBlackFilterClose) yield break;

        if (_animator != null)
        {
            _animator.Play("Close");

            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() =>
            {
                return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            });
        }
        // Invoking the cancel button's event runs all of its listeners, including
        // OnClickCancelClose, so the cancel callback and the single-press check also apply to
        // background clicks; when there is no cancel button, OK stands in.
        if (m_cancelButton != null)
        {
            m_cancelButton.onClick.Invoke();
        }
        else if (m_okButton != null)
        {
            m_okButton.onClick.Invoke();
        }

    }

    private IEnumerator OnClickOkClose()
    {
        Debug.Log("Ok押下");
        // With push checking on, the first press sets isPush and continues; any later press, OK or
        // cancel, stops here.
        if (isPushCheck)
        {
            if (isPush)
            {
                yield break;
            }
            else
            {
                isPush = true;
            }
        }

        // With isOkClose false the popup stays on screen without animating, and the OK callback
        // below runs at once.
        if (isOkClose && _animator != null)
        {
            _animator.Play("Close");

            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() =>
            {
                return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            });
        }

        // Runs after the animation ends; nothing here hides or destroys the popup, so that is left
        // to the callback or to Release.
        if (m_okAction != null) m_okAction();

    }

    private IEnumerator OnClickCancelClose()
    {
        if (isPushCheck)
        {
            if (isPush)
            {
                yield break;
            }
            else
            {
                isPush = true;
            }
        }

        Debug.Log("Cancel押下");

        if (_animator != null)
        {
            _animator.Play("Close");

            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() =>
            {
                return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            });
        }

        // As with OK, the cancel callback runs after the close animation and does not release the
        // popup.
        if (m_cancelAction != null) m_cancelAction();
    }
}
