/*
 * Manages the renovation header and the panels it creates. On Start it instantiates the interior
 * list, loads the detail and footer prefabs as children and plays their entry animation.
 * EditFooterButtonController calls InterioListEntry and InteriorListExit to swap the detail panel
 * with the list, and calls RenovationAnimation(false) when leaving. During these swaps the
 * EventSystem is disabled so no input arrives mid-animation. On fade-in it may show help page 7,
 * and it holds HomeManager's isFadeInWait until no popup remains.
 */
using System.Collections;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Project.Home
{
    /// <summary>
    /// リノベーション：ヘッダー表示管理クラス
    /// </summary>
    public class EditHeaderController : PrefabObjectBase
    {
        [SerializeField]
        private LayoutUGUIButton m_tutorialButton = null;

        [SerializeField]
        private GameObject m_interiorListPrefab = null;

        private GameObject m_detailObj;
        private GameObject m_footerObj;
        private GameObject m_interiorListObj;

        /// <summary>
        /// Found in Start and used by the list transitions to block input while they run.
        /// </summary>
        private EventSystem m_eventSystem;

        private void Start()
        {
            m_eventSystem = GameObject.FindObjectOfType<EventSystem>();
            m_tutorialButton.onClick.AddListener(TutorialButton_OnClick);

            Initialize();
            HomeManager.Instance().SetFadeInAction(ShowHowToPlay);
        }

        /// <summary>
        /// ヘルプ
        /// </summary>
        public void ShowHowToPlay()
        {
            // Disables the EventSystem and sets isFadeInWait before the coroutine starts, so the
            // flag is already up on the first frame.
            EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();
            eventSystem.enabled = false;
            HomeManager.Instance().isFadeInWait = true;
            StartCoroutine(ShowHowToPlayCoroutine());
        }
        public IEnumerator ShowHowToPlayCoroutine()
        {
            // The help page is shown automatically only when the player comes from Home or
            // Factory into Edit and help page 7 is not flagged in PlayData.
            if ((HomeManager.Instance().GetBeforePage() == HomeManager.PageType.Home ||
                HomeManager.Instance().GetBeforePage() == HomeManager.PageType.Factory) &&
                HomeManager.Instance().GetNowPage() == HomeManager.PageType.Edit &&
                !PlayData.Instance.GetHelpRedisplay(7))
            {
                // A half-second delay before the help popup opens.
                yield return new WaitForSeconds(0.5f);
                PopupManager.GetHowToPlayPopup(7, false);
            }
            // Runs whether or not help was shown, so any open popup also delays clearing
            // isFadeInWait.
            while (PopupManager.IsExistPopUp())
            {
                yield return null;
            }
            HomeManager.Instance().isFadeInWait = false;
        }

        private void Initialize()
		{
            // Parented with worldPositionStays false so the list keeps its prefab layout inside
            // the header.
            m_interiorListObj = Instantiate(m_interiorListPrefab);
            m_interiorListObj.transform.SetParent(transform, false);

            m_detailObj = ResourceAccessor.GetPrefab("oth_edit_detail_layout_root", transform);
			m_footerObj = ResourceAccessor.GetPrefab("oth_edit_footer_layout_root", transform);
			
			RenovationAnimation(true);
        }

		/// <summary>
		/// Starts the three animations in parallel without waiting for them. It is used here for
		/// entry and by the footer's end button for exit.
		/// </summary>
		public void RenovationAnimation(bool isEntry)
		{
            StartCoroutine(RenovationModeAnimation(gameObject, isEntry));
            StartCoroutine(RenovationModeAnimation(m_detailObj, isEntry));
            StartCoroutine(RenovationModeAnimation(m_footerObj, isEntry));
        }
        /// <summary>
        /// Plays the entry or exit clip pair on each direct child of the root layout that is itself
        /// an AbsoluteLayout, and skips other views. Callers that yield on this coroutine wait only
        /// the fixed 0.2 seconds, not for the animation to end.
        /// </summary>
        IEnumerator RenovationModeAnimation(GameObject obj,bool isEntry)
        {
            AbsoluteLayout mainLayout = obj.GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for (int i = 0; i < mainLayout.viewCount; i++)
            {
                var view = mainLayout[i];
                if (view is AbsoluteLayout)
                {
                    if (isEntry)
                        view.StartAnimGoStop("st_wait_k01", "st_stop");
                    else
                        view.StartAnimGoStop("go_out", "st_out");

                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        /// <summary>
        /// チュートリアルボタン押下処理
        /// </summary>
        public void TutorialButton_OnClick()
        {
            Debug.Log("チュートリアルボタン押下");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Commits the moving piece and clears the selection before the help popup opens.
            ShopEditManager.Instance.isInteriorController.AddConfirmFurniture();
            ShopEditManager.Instance.ResetSelectData();

            PopupManager.GetHowToPlayPopup(7, true);
        }

        /// <summary>
        /// Hides the detail panel, then shows the list, each step waiting 0.2 seconds. Setting
        /// SelectedBackUpItemId to 0 makes the footer's Update re-check the put button for whatever
        /// is selected.
        /// </summary>
        public IEnumerator InterioListEntry()
        {
            m_eventSystem.enabled = false;
            yield return RenovationModeAnimation(m_detailObj,false);
            ShopEditManager.Instance.SelectedBackUpItemId = 0;
            yield return RenovationModeAnimation(m_interiorListObj,true);
            m_eventSystem.enabled = true;
        }

        /// <summary>
        /// Reverse of InterioListEntry: the list goes out, then the detail panel comes in, with
        /// input off meanwhile.
        /// </summary>
        public IEnumerator InteriorListExit()
        {
            m_eventSystem.enabled = false;
            yield return RenovationModeAnimation(m_interiorListObj,false);
            yield return RenovationModeAnimation(m_detailObj,true);
            m_eventSystem.enabled = true;
        }
    }
}
