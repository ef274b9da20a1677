/*
 * Builds the settings screen. On Start it works out which page was requested, from
 * StudyHomeController when PlayData reports an organization and from HomeManager otherwise. It
 * then registers enter and exit animations with that same controller's fade actions, and turns the
 * scroll view's content into a vertical stack. Finally it instantiates either the game-setting
 * panels or the mic panel into that stack. The layout components added here are later looked up by
 * the child panels, such as SoundSettingController, on their parent, so they must be in place
 * before any panel is instantiated.
 */
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;
using UnityEngine.UI;
using Project.StudyHome;

namespace Project.Home
{
    /// <summary>
    /// Screen-level controller; it owns the scroll area and decides which setting panels are placed
    /// in it.
    /// </summary>
    public class SettingController : PrefabObjectBase
    {
        //Prefab
        [SerializeField] private GameObject m_soundSettingPrefab;
        /// <summary>
        /// Panel prefabs instantiated into the scroll content; the mic-recognition one is optional
        /// and skipped when left unassigned.
        /// </summary>
        [SerializeField] private GameObject m_voiceSettingPrefab;
        [SerializeField] private GameObject m_micSettingPrefab;
        [SerializeField] private GameObject m_otherSettingPrefab;
        [SerializeField] private GameObject m_micRecognitionSettingPrefab;

        //ScrollRectEx
        private ScrollRectEx m_scrollRect = null;

        /// <summary>
        /// Selects which group of panels Start instantiates.
        /// </summary>
        enum SettingType
        {
            GameSetting,
            MicSetting,
        }

        /// <summary>
        /// If neither branch in Start matches, this keeps the enum default, 0, which is
        /// GameSetting.
        /// </summary>
        private SettingType m_settingType;

        private void Start()
        {
            // The prefab hierarchy must contain this exact child path, since the result is used
            // without a null check.
            m_scrollRect = gameObject.transform.Find("oth_setting (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();
			m_scrollRect.horizontal = false;
			m_scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;

			// The page source depends on account type: organization accounts read
			// StudyHomeController's next status, others read HomeManager's current page.
			if (PlayData.Instance.isOrganization)
            {
                if (StudyHomeController.Instance().isNextStatus == StudyHomeController.Status.OPTION)
                    m_settingType = SettingType.GameSetting;
                else if (StudyHomeController.Instance().isNextStatus == StudyHomeController.Status.MicSetting)
                    m_settingType = SettingType.MicSetting;
            }
            else
            {
                if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Option)
                    m_settingType = SettingType.GameSetting;
                else if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.MicSetting)
                    m_settingType = SettingType.MicSetting;
            }

            // Puts every AbsoluteLayout directly under the layout root into its waiting state
            // until the fade-in action plays the entry animation.
            AbsoluteLayout _layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for (var i = 0; i < _layout.viewCount; i++)
            {
                ViewBase _view = _layout[i];
                if (_view is AbsoluteLayout)
                {
                    _view.StartAnimGoStop("st_wait_k01");
                }
            }

            if (PlayData.Instance.isOrganization)
            {
                // Entry and exit animations are handed to whichever controller owns the page, so
                // they run when that controller fades this screen in or out.
                StudyHomeController.Instance().SetFadeInAction(() =>
                {
                    ScrollAnimation(true);
                });

                StudyHomeController.Instance().SetFadeOutAction(() =>
                {
                    ScrollAnimation(false);
                });
            }
            else
            {
                HomeManager.Instance().SetFadeInAction(() =>
                {
                    ScrollAnimation(true);
                });

                HomeManager.Instance().SetFadeOutAction(() =>
                {
                    ScrollAnimation(false);
                });
            }

            // Added at runtime so the panels stack vertically; child panels find it later through
            // their parent transform.
            VerticalLayoutGroup _verticalLayoutGroup = m_scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            _verticalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
            // Size control is off, so the sizeDelta set on each instantiated panel below decides
            // its height.
            _verticalLayoutGroup.childControlHeight = false;
            _verticalLayoutGroup.childControlWidth = false;
            _verticalLayoutGroup.childForceExpandHeight = true;
            _verticalLayoutGroup.childForceExpandWidth = true;
            _verticalLayoutGroup.spacing = 0;

            ContentSizeFitter _contentSizeFitter = m_scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            _contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            // PreferredSize lets the content grow with the stacked panels, which gives the
            // vertical scroll its range.
            _contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // GameSetting stacks sound, voice, other and optionally mic-recognition panels;
            // MicSetting places only the mic panel.
            switch (m_settingType)
            {
                case SettingType.GameSetting:
                    var _soundSettingPrefabInstance = Instantiate(m_soundSettingPrefab);
                    _soundSettingPrefabInstance.transform.SetParent(m_scrollRect.content.transform, false);
                    // 940 is an initial height; the sound panel's own Start resets it to 940 or
                    // 520 depending on the account.
                    _soundSettingPrefabInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 940f);

                    var _voiceSettingPrefabInstance = Instantiate(m_voiceSettingPrefab);
                    // SetParent with false keeps the prefab's local layout values rather than its
                    // world position.
                    _voiceSettingPrefabInstance.transform.SetParent(m_scrollRect.content.transform, false);
                    _voiceSettingPrefabInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 520f);

                    var _otherSettingPrefabInstance = Instantiate(m_otherSettingPrefab);
                    _otherSettingPrefabInstance.transform.SetParent(m_scrollRect.content.transform, false);
                    _otherSettingPrefabInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 520f);

                    // Unassigned in the inspector means no mic-recognition panel is added.
                    if (m_micRecognitionSettingPrefab != null)
                    {
                        var _micRecognationSettingInstance = Instantiate(m_micRecognitionSettingPrefab);
                        _micRecognationSettingInstance.transform.SetParent(m_scrollRect.content.transform, false);
                        _micRecognationSettingInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 520f);
                    }

                    break;
                case SettingType.MicSetting:
                    var _micSettingPrefabInstance = Instantiate(m_micSettingPrefab);
                    _micSettingPrefabInstance.transform.SetParent(m_scrollRect.content.transform, false);
                    _micSettingPrefabInstance.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 520f);

                    break;
            }
        }

        /// <summary>
        /// Plays the entry or exit animation on every AbsoluteLayout directly under the layout
        /// root; called from the fade actions registered in Start.
        /// </summary>
        private void ScrollAnimation(bool isEntry)
        {
            AbsoluteLayout _Layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;

            if (isEntry)
            {
                for (var i = 0; i < _Layout.viewCount; i++)
                {
                    ViewBase _view = _Layout[i];
                    if (_view is AbsoluteLayout)
                    {
                        _view.StartAnimGoStop("go_in", "st_in");
                    }
                }
            }
            else
            {
                // On exit, voice text playback is ended before the out animations start.
                VoiceText.EndVoiceTextFile();
                for (var i = 0; i < _Layout.viewCount; i++)
                {
                    ViewBase _view = _Layout[i];
                    if (_view is AbsoluteLayout)
                    {
                        _view.StartAnimGoStop("go_out", "st_out");
                    }
                }
            }
        }
    }
}
