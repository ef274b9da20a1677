/*
 * Base for popups that animate their layout in and out over a semi-transparent black backdrop.
 * OptionSetting builds the backdrop under uGuiCanvas. Start takes the root view, calls the
 * subclass's Initialize and, when isOpen is set, opens the popup. OpenPopup and ClosePopup play
 * the in and out animations on the root layout's AbsoluteLayout children, and isPopupClosing keeps
 * one close from starting twice. Release destroys both the backdrop and the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Project.Common
{
    public class PopupBase : PrefabObjectBase
    {
        /// <summary>
        /// Initialize runs before this is checked in Start, so a subclass can clear it there to
        /// keep the popup from opening on its own.
        /// </summary>
        protected bool isOpen = true;

        private ViewBase m_currentViewBase;
        private bool isPopupClosing;
        private GameObject m_blackFilter;

        /// <summary>
        /// スタート関数
        /// </summary>
        public void Start()
        {
            m_currentViewBase = GetRoot();
            // The root view stays disabled until OpenPopup enables it.
            m_currentViewBase.enabled = false;
                
            Initialize();

            if (isOpen)
            {
                OpenPopup();
            }
        }

        /// <summary>
        /// 有効化時にポップアップを開く
        /// </summary>
        public void OnEnable()
        {
            // Unity calls OnEnable before Start, while m_currentViewBase is still unset, so the
            // first enable is skipped and Start does the opening; later re-enables reopen the
            // popup.
            if (!ReferenceEquals(m_currentViewBase, null))
            {
                OpenPopup();
            }
        }

        /// <summary>
        /// 無効化時にブラックフィルターを非表示
        /// </summary>
        public void OnDisable()
        {
            m_blackFilter.SetActive(false);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void OptionSetting()
        {
            m_blackFilter = new GameObject();
            m_blackFilter.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
            m_blackFilter.name = "PopupBlackFilter";
            // Adding an Image also adds the RectTransform read on the next line; the full anchors
            // and zero offsets stretch the filter over the whole canvas.
            m_blackFilter.AddComponent<Image>().color = new Color(0, 0, 0, 0.3f);
            var rect = m_blackFilter.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0, 0);
            rect.anchorMax = new Vector2(1, 1);
            rect.offsetMin = new Vector2(0, 0);
            rect.offsetMax = new Vector2(0, 0);
            // The filter is moved to the end first and the popup after it, so the popup draws
            // above the filter while the filter covers everything else.
            m_blackFilter.transform.SetAsLastSibling();
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// ブラックフィルターにアクションを登録
        /// </summary>
        /// <param name="action"></param>
        public void SetBlackFilterAction(UnityAction action)
        {
            // Reuses an existing Button, so calling this again adds another listener rather than a
            // second Button component.
            if (m_blackFilter.TryGetComponent<Button>(out var button))
            {
                button.onClick.AddListener(action);
            }
            else
            {
                var blackFilter = m_blackFilter.AddComponent<Button>();
                blackFilter.onClick.AddListener(action);
            }
        }

        public virtual void Initialize(){
                
        }

        /// <summary>
        /// ポップアップ演出（開く）
        /// </summary>
        public void OpenPopup()
        {
            m_blackFilter.SetActive(true);
            m_currentViewBase.enabled = true;
            // Resets the guard so a popup that was closed and then reopened can close again.
            isPopupClosing = false;
            
            var layout = m_currentViewBase as AbsoluteLayout;
            for (int i = 0; i < layout.viewCount; i++)
            {
                var view = layout[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop("st_wait_k01", "st_stop");
                }
            }
        }

        /// <summary>
        /// ポップアップ演出（閉じる）
        /// </summary>
        public void ClosePopup(UnityAction callback = null)
        {
            if (!isPopupClosing)
            {
                isPopupClosing = true;
                bool isSetCallback = false;
                
                var layout = m_currentViewBase as AbsoluteLayout;
                for (int i = 0; i < layout.viewCount; i++)
                {
                    var view = layout[i];
                    if (view is AbsoluteLayout)
                    {
                        view.StartAnimGoStop("go_out", "st_out");

                        // Only the first AbsoluteLayout child gets the callback as its
                        // animation-end action; the appended delegate clears isSetCallback once
                        // the callback has run.
                        if (callback != null && !isSetCallback)
                        {
                            callback += delegate ()
                            {
                                isSetCallback = false;
                            };
                            view.FrameAnimation.SetAnimEndAction(callback);
                            isSetCallback = true;
                        }
                    }
                }
            }
        }

        IEnumerator CoUnloadAssetBundle()
        {
            yield return null;
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// オブジェクトを削除
        /// </summary>
        public void Release()
        {
            Destroy(m_blackFilter.gameObject);
            Destroy(this.gameObject);
        }
    }
}
