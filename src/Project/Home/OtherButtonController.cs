/*
 * Defines two home-screen panels. ContactController shows support instructions and, when its
 * button is pressed, opens the device mail app with a body built from PlayData: the user code, the
 * app version, optional organization details, and the device model and OS. MenuButtonController
 * sets up a vertical scroll list and fills it with either menu or help buttons. It chooses the
 * lists and the screen controller from PlayData.Instance.isOrganization and the current page, and
 * registers fade-in and fade-out actions that play its entry and exit animations.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// 問い合わせボタンに関するコントローラー
    /// </summary>
    public class ContactController : PrefabObjectBase
    {
        /// <summary>
        /// Assigned in the Inspector; Start wires its click handler and shifts its view on X.
        /// </summary>
        [SerializeField] private LayoutUGUIButton m_contactButton;

        [SerializeField] private Text m_explain;

        //本文
        private readonly string MailBody = "以下に、「お問い合わせの内容」をできるだけ詳細にご記入ください。なお、下記に記載されております「お客様の情報」は消さないでください。";



        /// <summary>
        /// Instruction text written into m_explain in Start; the \n sequences provide its line and
        /// paragraph breaks.
        /// </summary>
        private readonly string Explain = "サポートセンターへのお問い合わせは、\n"
            + "下記の「お問い合わせ」ボタンを押してください。\n\n"
            + "端末のメールアプリが起動します。\n"
            + "本文中に記載されているユーザーコードは消さずに、\n"
            + "お問い合わせ内容をご記入ください。\n\n\n"
            + "＜注意事項＞\n"
            + "お問い合わせ内容によっては、お時間をいただく場合がございます。\n"
            + "普段ご使用になられているメールアドレスで送信してください。\n"
            + "PCメールからの受信を可能な状態にしてください。\n"
            + "ドメイン「@studyapp.example」のメール受信許可設定をお願いします。\n\n"
            + "＜せいとのみなさんへ＞\n"
            + "アプリでおかしなことがあったら、せんせいにそうだんして、おといあわせをしてください。";

        /// <summary>
        /// Start adds the click listener, moves the button's view 40 units along X from its
        /// laid-out position, and sets the explanation text in opaque black, since Color(r, g, b)
        /// sets alpha to 1.
        /// </summary>
        private void Start()
        {
            //ボタンを押したときの受付
            m_contactButton.onClick.AddListener(() => ContactButton_OnClick());

            //問い合わせボタン表示位置
            m_contactButton.GetComponent<UguiInfoComponent>().View.X += 40F;

            m_explain.text = Explain;
            m_explain.color = new Color (0f, 0f, 0f);
        }

        /// <summary>
        /// 問い合わせボタンが押された時の処理
        /// </summary>
        private void ContactButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            //問い合わせ画面への移行
            MailerStart();
        }



        /// <summary>
        /// mailApp 起動
        /// </summary>
        private void MailerStart()
        {
            // The recipient, subject and device model feed the mailto URL built at the end.
            string mailAddress = "support@studyapp.example";
            string mailSubject = "BRINENEX Study Assist(旧：おもてなCityへようこそ！)アプリ";
            string deviceModel = SystemInfo.deviceModel;

            // The body starts with PlayData's mail template, then blank lines and a separator
            // before the customer-information block; the user code is always included.
            var mailBody = PlayData.Instance.MAIL_TEMPLATE+"\n\n\n\n\n" + "----" +
                                "\nお客様の情報" + "\nユーザーコード：" + PlayData.Instance.UserCode;

            mailBody += "\nアプリバージョン："+PlayData.GetAppVersion();

            // Without an organization name, only the device line is added; with one, the
            // organization name and ID lines come before it. Either way the device line ends in a
            // space.
            if (String.IsNullOrEmpty(PlayData.Instance.MailOrganizationName))
            {
                mailBody += "\n端末：" + deviceModel + " "; //スマートデバイスのモデル
            }
            //団体名が存在すれば団体名と団体IDの値を入れる
            else
            {
                mailBody += "\n団体名：" + PlayData.Instance.MailOrganizationName + "\n" +                  //団体名
                            "団体ID：" + PlayData.Instance.MailOrganizationID + "\n" +                      //組織ID
                            "端末：" + deviceModel + " ";                                     //スマートデバイスのモデル

            }
                            // Appended after both branches, so the OS string joins the device
                            // model on one line: model "X" with OS "Y" gives "X Y". Subject and
                            // body are then percent-encoded with Uri.EscapeDataString so spaces,
                            // newlines and Japanese text survive in the mailto URL, while the
                            // address is inserted as is.
                            mailBody += SystemInfo.operatingSystem;                                     //OSのバージョン

            //mail起動
            Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", mailAddress, Uri.EscapeDataString(mailSubject), Uri.EscapeDataString(mailBody)));
        }
    }


    /// <summary>
    /// Builds one scrolling list screen that serves both the menu page and the help page.
    /// </summary>
    public class MenuButtonController : PrefabObjectBase
    {
        #region Member

        /// <summary>
        /// This order is the on-screen order, because buttons are instantiated and parented in list
        /// order. The general menu has 8 entries and includes purchase.
        /// </summary>
        readonly List<MenuCellButtonController.MenuType> GENERAL_MENU_LIST = new List<MenuCellButtonController.MenuType>()
        {
            MenuCellButtonController.MenuType.config,
            MenuCellButtonController.MenuType.micSens,
            MenuCellButtonController.MenuType.Help_2,
            MenuCellButtonController.MenuType.contact,
            MenuCellButtonController.MenuType.purchase,
            MenuCellButtonController.MenuType.terms,
            MenuCellButtonController.MenuType.policy,
            MenuCellButtonController.MenuType.license

        };


        /// <summary>
        /// Keeps the same first four entries as the general menu, drops purchase and adds
        /// handoverPassword last, so it also has 8 entries.
        /// </summary>
        readonly List<MenuCellButtonController.MenuType> ORGANIZATION_MENU_LIST = new List<MenuCellButtonController.MenuType>()
        {
            MenuCellButtonController.MenuType.config,
            MenuCellButtonController.MenuType.micSens,
            MenuCellButtonController.MenuType.Help_2,
            MenuCellButtonController.MenuType.contact,
            MenuCellButtonController.MenuType.terms,
            MenuCellButtonController.MenuType.policy,
            MenuCellButtonController.MenuType.license,
           
            MenuCellButtonController.MenuType.handoverPassword            



        };

        //Unity Parameter
        [SerializeField] private UguiInfoComponent m_menuButtons;
        /// <summary>
        /// Prefab for menu rows; it must carry MenuCellButtonController, which CreateMenuButton
        /// fetches with GetComponent.
        /// </summary>
        [SerializeField] private GameObject m_menuButtonPrefab;
        [SerializeField] private GameObject m_helpButtonPrefab;
        /// <summary>
        /// Used for organization help; m_helpButtonPrefab is used for general help.
        /// </summary>
        [SerializeField] private GameObject m_help2ButtonPrefab;
        /// <summary>
        /// Parent for every instantiated menu or help row.
        /// </summary>
        [SerializeField] private GameObject m_ParentContent;


        /// <summary>
        /// 15 general help topics, ending with FAQ.
        /// </summary>
        readonly List<Project.Common.PlayData.HelpType> GENERAL_HELP_LIST = new List<Project.Common.PlayData.HelpType>()
            {
            //ヘルプページ
            Project.Common.PlayData.HelpType.Home,
            Project.Common.PlayData.HelpType.Study,
            Project.Common.PlayData.HelpType.Mic,
            Project.Common.PlayData.HelpType.SayIt,
            Project.Common.PlayData.HelpType.SpeechTraining,
            Project.Common.PlayData.HelpType.RolePlay,
            Project.Common.PlayData.HelpType.Factory,
            Project.Common.PlayData.HelpType.Design,
            Project.Common.PlayData.HelpType.Friend,
            Project.Common.PlayData.HelpType.Guild,
            Project.Common.PlayData.HelpType.PhonicsGame,
            Project.Common.PlayData.HelpType.SentenceGame,
            Project.Common.PlayData.HelpType.LightningGame,
            Project.Common.PlayData.HelpType.LightningGameResult,
            Project.Common.PlayData.HelpType.FAQ,
            };


        /// <summary>
        /// 16 organization topics; only Mic and FAQ also appear in the general list.
        /// </summary>
        readonly List<Project.Common.PlayData.HelpType> ORGANIZATION_HELP_LIST = new List<Project.Common.PlayData.HelpType>()
        {
            //団体用ヘルプページ
            Project.Common.PlayData.HelpType.Mic,                 
            Project.Common.PlayData.HelpType.PictureORG,          
            Project.Common.PlayData.HelpType.TranslationWordORG,  
            Project.Common.PlayData.HelpType.NumberORG,           
            Project.Common.PlayData.HelpType.PronunciationORG,    
            Project.Common.PlayData.HelpType.IntroductionORG,     
            Project.Common.PlayData.HelpType.TranslationSentenceORG,
            Project.Common.PlayData.HelpType.RolePlayingORG,        
            Project.Common.PlayData.HelpType.LightningGameORG,      
            Project.Common.PlayData.HelpType.SentenceGameORG,       
            Project.Common.PlayData.HelpType.PhonicsGameORG,        
            Project.Common.PlayData.HelpType.ReadingORG,            
            Project.Common.PlayData.HelpType.SimulationORG,        
            Project.Common.PlayData.HelpType.ToeicQuizORG,        
            Project.Common.PlayData.HelpType.InterviewORG   ,
            Project.Common.PlayData.HelpType.FAQ

        };





        #endregion







        #region UnityMethod

        void Start()
        {
            //コンテンツに高さの調整
            ScrollRectEx btnset = gameObject.transform.Find("menu_btnset (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();
            // Only vertical scrolling is allowed, and the scrollbar hides when the content fits.
            btnset.horizontal = false;
            btnset.verticalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.AutoHide;
            // Adds a VerticalLayoutGroup to the scroll content with 20 units of top padding and 20
            // between children, left-aligned, leaving each child's size to its own RectTransform.
            var layoutGroup = btnset.content.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
            layoutGroup.padding = new RectOffset(0, 0, 20, 0);
            layoutGroup.spacing = 20f;
            layoutGroup.childAlignment = TextAnchor.UpperLeft;
            layoutGroup.childControlHeight = false;
            layoutGroup.childControlWidth = false;
            layoutGroup.childForceExpandHeight = true;
            layoutGroup.childForceExpandWidth = false;

            // VerticalLayoutGroup にあわせて ContentSizeFitter を追加（子コンポーネントのサイズから自動でサイズ調整してくれる）
            var contentSizeFitter = btnset.content.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
            contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
            // Preferred height makes the content grow to fit the group: 8 rows of 100 units give
            // 20 + 800 + 7 × 20 = 960. This growth is what lets the view scroll.
            contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;


            //メニュー画面が開かれた時の動きを登録
            if (PlayData.Instance.isOrganization)
            {
                // Organization mode registers the fade actions with StudyHomeController and
                // general mode with HomeManager, matching the controller used for each mode below.
                StudyHome.StudyHomeController.Instance().SetFadeInAction(() => MenuAnimation(true));
                StudyHome.StudyHomeController.Instance().SetFadeOutAction(() => MenuAnimation(false));
            }
            else
            {
                HomeManager.Instance().SetFadeInAction(() => MenuAnimation(true));
                HomeManager.Instance().SetFadeOutAction(() => MenuAnimation(false));
            }



            // Initial state before any fade; MenuAnimation later replays an entry pair or plays
            // the out pair.
            m_menuButtons.View.StartAnimGoStop("st_wait_k01");
            //メニュー画面ならMENUボタン,それ以外はHELPボタンが用意される
            if (PlayData.Instance.isOrganization)
            {
                // Organization mode checks StudyHomeController's next status: MENU gets menu
                // buttons and anything else gets help buttons.
                if (StudyHome.StudyHomeController.Instance().isNextStatus == StudyHome.StudyHomeController.Status.MENU)
                {
                    CreateMenuButton();
                }
                else
                {
                    CreateHelpButton();
                }
            }
            else
            {
                // General mode makes the same choice from HomeManager's current page.
                if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Menu)
                {
                    CreateMenuButton();
                }
                else {
                    CreateHelpButton();
                }
            }
               
        }



        /// <summary>リストのボタンのパーツを直下に生成</summary>
        private void CreateMenuButton()
        {
            // The list is chosen from the same isOrganization flag Start used, so the menu always
            // matches the mode.
            List<MenuCellButtonController.MenuType> typeList;
            if (PlayData.Instance.isOrganization == false)
            {
                typeList = GENERAL_MENU_LIST;
            }
            else
            {
                typeList = ORGANIZATION_MENU_LIST;
            }
            for (int i = 0; i < typeList.Count; i++)
            {
                // Passing false to SetParent keeps the prefab's local layout values instead of
                // preserving its world position.
                var Item = UnityEngine.Object.Instantiate(m_menuButtonPrefab);
                Item.transform.SetParent(m_ParentContent.transform, false);
                Item.GetComponent<MenuCellButtonController>().SetRole(typeList[i]);
            }

        }

        /// <summary>リストのボタンパーツを直下に生成</summary>
        private void CreateHelpButton()
        {
            List<Project.Common.PlayData.HelpType> typeList;
            // Group and general help use different prefabs, and both must carry
            // HelpCellButtonController.
            GameObject buttonPrefab;
            // Organization help pairs m_help2ButtonPrefab with ORGANIZATION_HELP_LIST; general
            // help pairs m_helpButtonPrefab with GENERAL_HELP_LIST.
            if (PlayData.Instance.isOrganization)
            {
                typeList = ORGANIZATION_HELP_LIST;
                buttonPrefab = m_help2ButtonPrefab;
            }
            else
            {
                typeList = GENERAL_HELP_LIST;
                buttonPrefab = m_helpButtonPrefab;
            }
            for (int i = 0; i < typeList.Count; i++)
            {
                var Item = UnityEngine.Object.Instantiate(buttonPrefab);
                
                Item.transform.SetParent(m_ParentContent.transform, false);
                // Each row learns its topic through SetRole, and its position in the list decides
                // where it appears.
                Item.GetComponent<HelpCellButtonController>().SetRole(typeList[i]);
            }

        }





        /// <summary>メニュー画面を開いた＆閉じた時のアニメーション制御</summary>
        public void MenuAnimation(bool isEntry)
        {
            // true plays "st_wait_k01" then "st_stop" as the fade-in action; false plays "go_out"
            // then "st_out" as the fade-out action.
            if (isEntry)
            {
                m_menuButtons.View.StartAnimGoStop("st_wait_k01", "st_stop");
            }
            else
            {
                m_menuButtons.View.StartAnimGoStop("go_out", "st_out");
            }
        }


        #endregion
    }

}
