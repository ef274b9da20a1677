/*
 * Shows and retires a full-screen transition overlay and a separate connecting icon, keeping every
 * field static so callers never hold an instance. FadeOut and FadeIn create the overlay on demand
 * and attach a FadeManager to it. That instance's Update keeps the overlay in front and advances
 * the shared status until it reaches Non, when the overlay's resource is cleared. A FadeIn after
 * FadeOut ends the WaitFadeIn hold, and IsFade is true only while either animation runs. The
 * connecting icon is handled by CreateConnectObject and ReleaseConnectObject, apart from the fade
 * status.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ToolSystem.Gfx;

namespace Project.Common
{
    /// <summary>
    /// Drives the screen-transition overlay as a static state machine: FadeOut, then WaitFadeIn,
    /// then FadeIn, then Non, where the overlay is cleared. PlayData.Instance.IsSolvitraFlag picks
    /// between an Animator-driven overlay and a LoadingTransController-driven one. This component
    /// is added to the overlay itself, so Update only runs while an overlay exists.
    /// </summary>
    public class FadeManager : MonoBehaviour
    {
        public enum FadeStatus
        {
            FadeOut,
            WaitFadeIn,
            FadeIn,
            Non,
        }

        /// <summary>
        /// Overlay shared by every static method; null means no transition is on screen, and Update
        /// does nothing while it is null.
        /// </summary>
        private static GameObject m_eyecatch = null;
        private static LoadingTransController m_eyeLoadCtrl = null;

        private static Animator m_eyeLoadCtrlAnimator = null;
        private static GameObject m_connectIcon = null;

        private static FadeStatus m_status = FadeStatus.Non;


        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (PlayData.Instance.IsSolvitraFlag)
            {
                if (m_eyecatch != null)
                {
                    // While an error popup is shown, the overlay is kept just below the sibling
                    // named PopupBlackFilter so the popup stays over it. Otherwise it is moved to
                    // the front each frame so UI added later does not cover it. Find searches only
                    // the overlay's siblings.
                    if (PopupManager.IsExistErrorPopUp() == true)
                    {
                        m_eyecatch.transform.SetSiblingIndex(transform.parent.Find("PopupBlackFilter").GetSiblingIndex() - 1);
                    }
                    else {
                        m_eyecatch.transform.SetAsLastSibling();

                    }

                    // FadeOut and FadeIn advance when their animation ends; WaitFadeIn holds until
                    // a FadeIn call changes the status from outside.
                    switch (m_status)
                    {
                        case FadeStatus.FadeOut:
                            // Advances once normalizedTime reaches 1, when the animation has
                            // played through.
                            if (m_eyeLoadCtrlAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                            {
                                m_status = FadeStatus.WaitFadeIn;
                            }
                            break;

                        case FadeStatus.WaitFadeIn:
                            break;

                        case FadeStatus.FadeIn:
                            if (m_eyeLoadCtrlAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                            {
                                m_status = FadeStatus.Non;
                            }
                            break;

                        case FadeStatus.Non:
                            // Clears the overlay's resource and drops the reference, so later
                            // frames skip all of this until a new FadeOut or FadeIn creates
                            // another overlay; UnloadUnusedAssets then frees assets no longer
                            // referenced.
                            ResourceAccessor.Clear("solvitra_loading_fade");

                            m_eyecatch = null;

                            Resources.UnloadUnusedAssets();
                            break;
                    }

                }
            }
            else
            {
                if (m_eyecatch != null)
                {
                    if (PopupManager.IsExistErrorPopUp() == true)
                    {
                        m_eyecatch.transform.SetSiblingIndex(transform.parent.Find("PopupBlackFilter").GetSiblingIndex() - 1);
                    }
                    else {
                        m_eyecatch.transform.SetAsLastSibling();
                    }

                    switch (m_status)
                    {
                        case FadeStatus.FadeOut:
                            // The entry animation has finished once no fade view is playing; Stay
                            // then starts the looping animation held during WaitFadeIn.
                            if (m_eyeLoadCtrl.isPlaying() == false)
                            {
                                m_status = FadeStatus.WaitFadeIn;
                                m_eyeLoadCtrl.Stay();
                            }
                            break;

                        case FadeStatus.WaitFadeIn:
                            break;

                        case FadeStatus.FadeIn:
                            if (m_eyeLoadCtrl.isPlaying() == false)
                            {
                                m_status = FadeStatus.Non;
                            }
                            break;

                        case FadeStatus.Non:
                            // The controller reference is dropped along with the overlay, so the
                            // next FadeOut gets its controller from a freshly created overlay.
                            ResourceAccessor.Clear("root_loading_trans_layout_root");
                            m_eyecatch = null;
                            m_eyeLoadCtrl = null;
                            Resources.UnloadUnusedAssets();
                            break;
                    }

                }
            }
        }

        void OnDisable()
        {
            // Destroying or deactivating the overlay also disables this component, so the shared
            // status falls back to Non and IsFade turns false even if no animation finished.
            m_status = FadeStatus.Non;
        }

        public static bool IsFade()
        {
            // WaitFadeIn counts as not fading, so the covered screen between FadeOut and FadeIn
            // reports false.
            return m_status == FadeStatus.FadeOut || m_status == FadeStatus.FadeIn;
        }

        public static void FadeOut()
        {
            if (PlayData.Instance.IsSolvitraFlag)
            {
                // A FadeOut while the screen is already covered is ignored, so the overlay is not
                // re-entered; during FadeOut, FadeIn or Non it restarts the fade-out on the
                // existing overlay.
                if (m_status != FadeStatus.WaitFadeIn)
                {
                    m_status = FadeStatus.FadeOut;
                    CreateFadeObject();
                }
            }
            else
            {
                if (m_status != FadeStatus.WaitFadeIn)
                {
                    m_status = FadeStatus.FadeOut;
                    CreateFadeObject();
                    // Entry needs the controller that CreateFadeObject has just set, so the order
                    // of these two calls matters.
                    m_eyeLoadCtrl.Entry();
                }
            }
        }

        public static void FadeIn()
        {
            if (PlayData.Instance.IsSolvitraFlag)
            {
                m_status = FadeStatus.FadeIn;
                CreateFadeObject();
            }
            else
            {
                m_status = FadeStatus.FadeIn;
                CreateFadeObject();
                // Exit skips the wait for running animations in LoadingTransController, so the
                // fade-in starts even if the looping animation is mid-cycle.
                m_eyeLoadCtrl.Exit();
            }
        }

        private static void CreateFadeObject()
        {
            if (PlayData.Instance.IsSolvitraFlag)
            {
                // Each overlay is created once; while one exists, repeated calls only change the
                // status set by the caller.
                if (m_eyecatch == null)
                {
                    m_eyecatch = ResourceAccessor.GetPrefab("solvitra_loading_fade", GameObject.Find("uGuiCanvas").transform);
                    m_eyeLoadCtrlAnimator = m_eyecatch.GetComponent<Animator>();
                    m_eyecatch.AddComponent<FadeManager>();

                    RectTransform rt = InterfaceUI.CreateUI(m_eyecatch.GetComponent<RectTransform>(), "tap");

                    InterfaceRectTransform.SetType(rt, InterfaceRectTransformType.Free, Vector2.zero, Vector2.zero);


                    // The transparent image on the "tap" child is a raycast target, so taps that
                    // land on it are caught by the overlay instead of the UI beneath.
                    Image image1 = rt.gameObject.AddComponent<Image>();
                    image1.color = Color.clear;
                    image1.raycastTarget = true;
                }

            }
            else
            {
                if (m_eyecatch == null)
                {
                    m_eyecatch = ResourceAccessor.GetPrefab("root_loading_trans_layout_root", GameObject.Find("uGuiCanvas").transform);
                    // The prefab must carry a LoadingTransController, since FadeOut and FadeIn
                    // call into it right after this.
                    m_eyeLoadCtrl = m_eyecatch.GetComponent<LoadingTransController>();
                    m_eyecatch.AddComponent<FadeManager>();

                    RectTransform rt = InterfaceUI.CreateUI(m_eyecatch.GetComponent<RectTransform>(), "tap");

                    InterfaceRectTransform.SetType(rt, InterfaceRectTransformType.Free, Vector2.zero, Vector2.zero);


                    Image image1 = rt.gameObject.AddComponent<Image>();
                    image1.color = Color.clear;
                    image1.raycastTarget = true;
                }
            }

        }

        /// <summary>
        /// Shows the "connecting" indicator. Outside general mode, the Solvitra icon is used in
        /// that mode and on the Title and OrganizationRegist scenes. Otherwise the mini icon is
        /// used, and it is skipped while a transition overlay exists.
        /// </summary>
        public static void CreateConnectObject()
        {
            string currentSceneName = SceneManager.GetActiveScene().name;

            if (PlayData.Instance.isGeneralMode == false)
            {
                if (PlayData.Instance.IsSolvitraFlag || currentSceneName == "Title" || currentSceneName == "OrganizationRegist" || currentSceneName == "OrganizationRegistConf")
                {
                    // The icon is created at most once until ReleaseConnectObject clears the
                    // reference; repeated calls do nothing.
                    if (m_connectIcon == null)
                    {
                        m_connectIcon = ResourceAccessor.GetPrefab("solvitra_loading_nowloading", GameObject.Find("uGuiCanvas").transform);
                    }
                }
                else
                {
                    if(m_eyecatch == null && m_connectIcon == null)
                    {
                        m_connectIcon = ResourceAccessor.GetPrefab("root_loading_mini_layout_root", GameObject.Find("uGuiCanvas").transform);
                    }
                }
            }else{
                if(m_eyecatch == null && m_connectIcon == null)
                {
                    m_connectIcon = ResourceAccessor.GetPrefab("root_loading_mini_layout_root", GameObject.Find("uGuiCanvas").transform);
                }
            }
        }

        public static void ReleaseConnectObject()
        {
            string currentSceneName = SceneManager.GetActiveScene().name;

            // Uses the same test as CreateConnectObject, so the release path matches the prefab
            // that was created only if mode and scene are unchanged between the two calls.
            if (PlayData.Instance.isGeneralMode == false && (PlayData.Instance.IsSolvitraFlag || currentSceneName == "Title" || currentSceneName == "OrganizationRegist" || currentSceneName == "OrganizationRegistConf"))
            {
                if (m_connectIcon != null)
                {
                    ResourceAccessor.Clear("solvitra_loading_nowloading");

                    m_connectIcon = null;
                }
            }
            else
            {
                if(m_connectIcon != null)
                {
                    // The mini icon's LoadingController also destroys its separate black filter,
                    // which clearing the prefab by name alone would leave behind.
                    m_connectIcon.GetComponent<LoadingController>().Release();
                    m_connectIcon = null;
                }
            }
        }
    }
}
