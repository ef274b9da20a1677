/*
 * Shows the gacha results and the follow-up buttons over a dimmed backdrop. GachaPlayController
 * calls Setup with the draw type, item type and price. Setup fills the continue buttons' texts and
 * clips and then sets isLoad, which UpdateLoad waits for before playing the intro and looping
 * clips. Alongside this, CreateGachaResultObject adds one list entry per result from HomeManager's
 * draw data. The buttons either close the screen, close it and jump to the edit page, or start
 * another draw and close once its popup is gone. Each close runs Exit.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using System.Collections;
using System.Collections.Generic;

namespace Project.Home
{
    public class GachaResultController : Project.Common.PrefabObjectBase
    {
        /// <summary>
        /// Setup casts raw integers into these enums; for the draw type, 1 and 2 are the only
        /// values any branch below handles.
        /// </summary>
        enum GachaType 
        {
            Once = 1,
            Tenth = 2,
        }

        /// <summary>
        /// Item numbers 1 to 3 match the m_gachaItem values GachaPlayController uses to pick its
        /// "00" to "02" clips.
        /// </summary>
        enum ItemType
        {
            Material = 1,
            Gold = 2,
            Nice = 3,
        }

        [SerializeField] public LayoutUGUIButton m_factoryButton;
        [SerializeField] public LayoutUGUIButton m_gotoEditButton;
        [SerializeField] public UguiInfoComponent m_continueTable;
        /// <summary>
        /// All continue buttons share one handler, which repeats the stored draw type.
        /// </summary>
        [SerializeField] public LayoutUGUIButton[] m_continueButton;

        /// <summary>
        /// Slots for the result entries, matched by index: result i is parented under slot i, so
        /// there must be at least as many slots as results.
        /// </summary>
        [SerializeField] public GameObject[] m_itemListObject;
        [SerializeField] public GameObject m_gachaListPrefab;
        private HomeManager m_homeManager;

        private GachaType m_gachaType;
        private ItemType m_gachaItemType;
        /// <summary>
        /// Set at the end of Setup; UpdateLoad waits on it so the intro never starts before the
        /// draw type is known.
        /// </summary>
        private bool isLoad;

        public override void OptionSetting()
        {
            base.OptionSetting();
            // Same dimming backdrop as the play screen: a black Image at 50% alpha, made first
            // sibling so it draws behind the rest and stretched to fill the object.
            GameObject blackFilter = new GameObject();
            blackFilter.SetParent(this.gameObject);
            blackFilter.transform.SetAsFirstSibling();
            blackFilter.name = "blackFilter";
            blackFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            RectTransform blackFilterRect = blackFilter.GetComponent<RectTransform>();
            blackFilterRect.anchorMin = Vector2.zero;
            blackFilterRect.anchorMax = Vector2.one;
            blackFilterRect.offsetMin = Vector2.zero;
            blackFilterRect.offsetMax = Vector2.zero;
        }
        private void Start()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.GachaSE13);
            // Assigned before the coroutines start, because CreateGachaResultObject reads it on
            // its first step.
            m_homeManager = HomeManager.Instance();

            m_factoryButton.onClick.AddListener(FactoryButton_OnClick);
            m_gotoEditButton.onClick.AddListener(GotoEditButton_OnClick);
            for (int i = 0; i < m_continueButton.Length; i++)
            {
                m_continueButton[i].onClick.AddListener(ContinueButton_OnClick);
            }
            // Both coroutines run side by side, so list entries can appear while the intro still
            // waits for Setup and the layout.
            StartCoroutine(UpdateLoad());
            StartCoroutine(CreateGachaResultObject());
        }

        /// <summary>
        /// Each item type uses its own button subtree: bt_f_p_02, bt_f_p_03 or bt_f_p_04. Setup
        /// shows the matching PlayData balance there and plays "00" for a single draw or "01" for a
        /// tenth draw on that button's parts. It then writes the price into the matching need
        /// label.
        /// </summary>
        public void Setup(int type, int itemType, int itemPrice)
        {
            m_gachaType = (GachaType)type;
            m_gachaItemType = (ItemType)itemType;

            string animAttValue = string.Empty;
            switch (m_gachaItemType)
            {
                case ItemType.Material:
                    animAttValue = "00";
                    // N0 formats with group separators and no decimals, e.g. 12345 becomes 12,345
                    // under a culture that groups with commas.
                    gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_02 (AbsoluteLayout)/pos_02 (AbsoluteLayout)/txt_sys_01 (TextView)").GetComponent<Text>().text = PlayData.Instance.isMaterial.ToString("N0");
                    string[] animatedObjName = new string[] { "tbl_02btn (AbsoluteLayout)", "tbl_02btn_ef (AbsoluteLayout)", "tbl_02fnt (AbsoluteLayout)" };
                    // Single and tenth draws differ only in the clip name and in which need label,
                    // fnt2 or fnt3, receives the price.
                    if(m_gachaType == GachaType.Once)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_02 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("00");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_02 (AbsoluteLayout)/tbl_02fnt (AbsoluteLayout)/f_p_02fnt2 (AbsoluteLayout)/txt_sys_01_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    else if (m_gachaType == GachaType.Tenth)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_02 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("01");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_02 (AbsoluteLayout)/tbl_02fnt (AbsoluteLayout)/f_p_02fnt3 (AbsoluteLayout)/txt_sys_01_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    break;
                case ItemType.Gold:
                    animAttValue = "01";
                    gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_03 (AbsoluteLayout)/pos_03 (AbsoluteLayout)/txt_sys_02 (TextView)").GetComponent<Text>().text = PlayData.Instance.isMoney.ToString("N0");
                    animatedObjName = new string[] { "tbl_03btn (AbsoluteLayout)", "tbl_03btn_ef (AbsoluteLayout)", "tbl_03fnt (AbsoluteLayout)" };
                    if (m_gachaType == GachaType.Once)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_03 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("00");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_03 (AbsoluteLayout)/tbl_03fnt (AbsoluteLayout)/f_p_03fnt2 (AbsoluteLayout)/txt_sys_02_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    else if (m_gachaType == GachaType.Tenth)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_03 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("01");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_03 (AbsoluteLayout)/tbl_03fnt (AbsoluteLayout)/f_p_03fnt3 (AbsoluteLayout)/txt_sys_02_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    break;
                case ItemType.Nice:
                    animAttValue = "02";
                    gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_04 (AbsoluteLayout)/pos_04 (AbsoluteLayout)/txt_sys_03 (TextView)").GetComponent<Text>().text = PlayData.Instance.isNice.ToString("N0");
                    // This subtree uses the tbl_02fnt name for its price parts, and the label
                    // paths below follow that name.
                    animatedObjName = new string[] { "tbl_04btn (AbsoluteLayout)", "tbl_04btn_ef (AbsoluteLayout)", "tbl_02fnt (AbsoluteLayout)" };
                    if (m_gachaType == GachaType.Once)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_04 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("00");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_04 (AbsoluteLayout)/tbl_02fnt (AbsoluteLayout)/f_p_04fnt2 (AbsoluteLayout)/txt_sys_03_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    else if (m_gachaType == GachaType.Tenth)
                    {
                        for (int i = 0; i < animatedObjName.Length; i++)
                        {
                            AbsoluteLayout animationForButton = gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_04 (AbsoluteLayout)/" + animatedObjName[i]).GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
                            for (int j = 0; j < animationForButton.viewCount; j++)
                            {
                                var viewbase = animationForButton[j];
                                if (viewbase is AbsoluteLayout)
                                {
                                    viewbase.StartAnimGoStop("01");
                                }
                            }
                        }
                        gameObject.transform.Find("tbl_continue (AbsoluteLayout)/bt_f_p_04 (AbsoluteLayout)/tbl_02fnt (AbsoluteLayout)/f_p_04fnt3 (AbsoluteLayout)/txt_sys_03_need (TextView)").GetComponent<Text>().text = itemPrice.ToString("N0");
                    }
                    break;
            }

            // The continue table as a whole plays the item clip, "00" to "02"; an unhandled item
            // type leaves the name empty.
            AbsoluteLayout continueTable = m_continueTable.View as AbsoluteLayout;
            for (int i = 0; i < continueTable.viewCount; i++)
            {
                var viewbase = continueTable[i];
                if (viewbase is AbsoluteLayout)
                {
                    viewbase.StartAnimGoStop(animAttValue);
                }
            }
            // Set last, so UpdateLoad only proceeds once every label and clip above is in place.
            isLoad = true;
        }

        private IEnumerator CreateGachaResultObject()
        {
            // Reads the same draw data GachaPlayController used to work out the rarity.
            List<WebApiManager.GachaPlayResponse.Item> gachaResultList = m_homeManager.isGachaApiData.isGachaPlays;
            for (int i = 0; i < gachaResultList.Count; i++)
            {
                // Adds one entry per frame, each with its own sound, so the entries appear one
                // after another.
                SoundManager.Instance.PlaySE(SoundManager.AudioData.GachaSE14);
                var obj = GameObject.Instantiate(m_gachaListPrefab);
                obj.GetComponent<GachaResultData>().ResultSetup(gachaResultList[i]);
                // Passing false keeps the prefab's local layout relative to the slot instead of
                // keeping its world position.
                obj.transform.SetParent(m_itemListObject[i].transform, false);
                yield return null;
            }
        }

        private IEnumerator UpdateLoad()
        {
            // Waits for both the layout runtime and Setup, since the clip names depend on the
            // stored draw type.
            LayoutUGUIRuntime runtime = GetComponent<LayoutUGUIRuntime>();
            while (!runtime.IsReady) yield return null;
            while (!isLoad) yield return null;
            AbsoluteLayout abs = runtime.Layout.Root;
            string animAttName = string.Empty;
            string animAttName2 = string.Empty;
            // Single draws use the k01 clips and tenth draws the k02 clips; any other type leaves
            // the names empty.
            if (m_gachaType == GachaType.Once)
            {
                animAttName = "go_in_k01";
                animAttName2 = "st_in_k01";
            }
            else if(m_gachaType == GachaType.Tenth)
            {
                animAttName = "go_in_k02";
                animAttName2 = "st_in_k02";
            }
            for (int i = 0; i < abs.viewCount; i++)
            {
                var viewbase = abs[i];
                if (viewbase is AbsoluteLayout)
                {
                    viewbase.StartAnimGoStop(animAttName, animAttName2);
                }
            }

            // Whether the intro has finished is judged from the first root child only.
            while (abs[0].IsPlaying())
            {
                yield return null;
            }

            string animAttName3 = string.Empty;
            string animAttName4 = string.Empty;
            if (m_gachaType == GachaType.Once)
            {
                animAttName3 = "logo_k01";
                animAttName4 = "loen_k01";
            }
            else if (m_gachaType == GachaType.Tenth)
            {
                animAttName3 = "logo_k02";
                animAttName4 = "loen_k02";
            }
            // After the intro, root children switch to the looping pair, e.g. logo_k02 and
            // loen_k02 for a tenth draw.
            for (int i = 0; i < abs.viewCount; i++)
            {
                var viewbase = abs[i];
                if (viewbase is AbsoluteLayout)
                {
                    viewbase.StartAnimLoop(animAttName3, animAttName4);
                }
            }

            // The background effect table is found by path and loops with frame arguments 0 and
            // 959.
            AbsoluteLayout bgEffectAnimationTable = gameObject.transform.Find("factory_play_bgef_anim (AbsoluteLayout)/factory_play_bgef (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int i = 0; i < bgEffectAnimationTable.viewCount; i++)
            {
                if (bgEffectAnimationTable != null)
                {
                    bgEffectAnimationTable.StartAnimLoopFrame(0, 959);
                }
            }
        }

        private void GotoEditButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Home BGM replaces the gacha track that the sound controller started.
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Home);
            //ドールの編集画面へ遷移し、ガチャ画面をクローズ
            Exit();
            // Exit only starts the outro and schedules destruction, so the page jump runs while
            // this screen is still on its way out.
            m_homeManager.PageJump(HomeManager.PageType.Edit);
        }

        private void FactoryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Home);

            // The top controller is looked up in the scene, so one must exist when this button is
            // pressed.
            FindObjectOfType<GachaTopButtonController>().TouchPermission();
            Exit();
        }

        /// <summary>
        /// Plays the intro pair with its two names swapped, settle name first, on every
        /// AbsoluteLayout root child, then schedules destruction.
        /// </summary>
        private void Exit()
        {
            AbsoluteLayout abs = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            string animAttName = string.Empty;
            string animAttName2 = string.Empty;
            if (m_gachaType == GachaType.Once)
            {
                animAttName = "st_in_k01";
                animAttName2 = "go_in_k01";
            }
            else if (m_gachaType == GachaType.Tenth)
            {
                animAttName = "st_in_k02";
                animAttName2 = "go_in_k02";
            }
            for (int i = 0; i < abs.viewCount; i++)
            {
                var viewbase = abs[i];
                if (viewbase is AbsoluteLayout)
                {
                    viewbase.StartAnimGoStop(animAttName, animAttName2);
                }
            }
            // The object and its coroutines are removed 0.2 seconds later, whether or not the
            // outro clip has finished.
            Destroy(gameObject, 0.2f);
        }

        private void ContinueButton_OnClick()
        {
            // The draw type stored by Setup decides whether a single or a tenth draw is repeated.
            StartCoroutine(ContinueEvent(m_gachaType));
        }

        private IEnumerator ContinueEvent(GachaType gachaType)
        {
            //もう一度引くの処理
            if (gachaType == GachaType.Once)
            {
                // Reuses the top controller's own draw handler, passing true as its argument.
                FindObjectOfType<GachaTopButtonController>().OnceGachaButton_OnClick(true);
            }
            else if (gachaType == GachaType.Tenth)
            {
                FindObjectOfType<GachaTopButtonController>().TenthGachaButton_OnClick(true);
            }

            //ポップアップ画面が消えるまで待つ
            while (m_homeManager.IsExistPopUp())
            {
                yield return null;
            }
            // Closes only once HomeManager reports no popup, so this screen stays up while any
            // popup is shown.
            Exit();
        }
    }
}
