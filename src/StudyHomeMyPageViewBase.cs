/*
 * Base for the my-page sub-views. It owns the back button and an Animator that plays named in and
 * out clips as coroutines. Every transition disables the back button and the subclass controls
 * through SetEnabel while it waits for the clip to finish. The in transitions turn them back on
 * afterwards; the out transitions leave them off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPageViewBase : MonoBehaviour
{
    [SerializeField]
    protected Button _backButton;

    [SerializeField]
    private Animator _animator;

    /// <summary>
    /// Replaces any existing listeners, so only the latest back action runs; a null action does
    /// nothing.
    /// </summary>
    public virtual void SetBackEvent(Action backAction, bool isEnabled = true)
    {
        _backButton.onClick.RemoveAllListeners();
        _backButton.onClick.AddListener(() => { backAction?.Invoke(); } );
        _backButton.enabled = isEnabled;
    }

    public virtual IEnumerator InMove()
    {
        _backButton.enabled = false;
        SetEnabel(false);

        _animator.Play("InMove");
        // Waiting one frame after Play lets the Animator report the new state, so the loop does
        // not read the finished time of the previous clip.
        yield return null;
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        _backButton.enabled = true;
        SetEnabel(true);
    }

    public virtual IEnumerator OutMove()
    {
        _backButton.enabled = false;
        SetEnabel(false);

        _animator.Play("OutMove");
        yield return null;
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }
    }

    public virtual IEnumerator OutMoveLicense()
    {
        _backButton.enabled = false;
        SetEnabel(false);

        _animator.Play("OutMove_License");
        yield return null;
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }
    }

    public virtual IEnumerator InMoveLicense()
    {
        _backButton.enabled = false;
        SetEnabel(false);

        _animator.Play("InMove_License");
        yield return null;
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        _backButton.enabled = true;
        SetEnabel(true);
    }

    public virtual IEnumerator InMoveLicenseLeft()
    {
        _backButton.enabled = false;
        SetEnabel(false);

        _animator.Play("InMove_LicenseLeft");
        yield return null;
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        _backButton.enabled = true;
        SetEnabel(true);
    }

    /// <summary>
    /// Drops loaded asset bundles, unloads unreferenced assets and forces a garbage collection; the
    /// GameObject itself is not destroyed.
    /// </summary>
    public virtual void GameObjDestroy()
    {
        Project.Common.AssetBundleManager.Instance.ClearAssetBundle();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Empty by default; subclasses override it to lock or unlock their own controls.
    /// </summary>
    protected virtual void SetEnabel(bool isEnable)
    {

    }
}
