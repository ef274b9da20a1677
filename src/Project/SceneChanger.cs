/*
 * Turns a Scene enum value into a scene load with a chosen transition overlay. LoadScene first
 * stops the BGM and clears asset bundles and cached resources, before any animation runs. It then
 * maps the value to a scene file name through isSceneName and builds a SceneTransition for the
 * requested TransType. For TransType.Loading, the overlay depends on the active scene, the
 * Solvitra flag, general mode and the target. The name and transition go to
 * SceneController.LoadLevel, which plays the transition and loads the scene asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// シーン遷移クラス
        /// シーン名とenum名が同じにすること！
        /// エラー防止
        /// </summary>
        public class SceneChanger
        {
            /// <summary>
            /// The file loaded comes from isSceneName, not from the value's own name, so each new
            /// value needs an entry there too.
            /// </summary>
            public enum Scene
            {
                // System
                Boot, // 起動
                Title, // タイトル
                OrganizationRegist, // 法人登録
                OrganizationRegistQR , // 法人登録QRコード
                OrganizationRegistList, // 法人登録一覧
                OrganizationRegistConf, // 法人登録確認ページ
                OrganizationRegistTitle, //法人登録画面
                Download, // DL
                // Page 各ページ
                Home, // TOP
                /// <summary>
                /// Target substituted for Home when PlayData marks an organization player.
                /// </summary>
                StudyHome, // 法人TOP
                SubStudyHome,// スタディモード
                ShopEdit, // ショップ
                Gacha, //ガチャ
                Story, // ストーリー
                Option, // オプション
                //Test テスト
                Debug, // Debug
                JuliusTest, // JuliusTest
                JuliusTestSayIt, // JuliusTestSayIt
                VoiceTextTest, //VoiceTextTest
                /// <summary>
                /// Loads the scene file Live2DAndVoiceText, not one named after this value.
                /// </summary>
                Live2DTest, //Live2DTest
                //Featured Game Mode
                Quest, //Quest
                // CategoryGame
                SayIt, //SayIt
                SpeachTraining, // Speaching...
                SpeachTrainingORG, // Speaching...法人モード用
                MiniLesson, // MiniLesson
                RolePlay, //RolePlay
                SolvitraRolePlay, //異人格ロールプレイ
                Result, // 単語系共通リザルト
                ResultORG, // 法人モード用
                // Game ゲーム本編
                // Quest
                GuildQuest, //GuildQuest
                // Special
                Special, // Special
                // New カテゴリ追加ゲーム
                PhonicsGame, //フォニックス
                SentenceGame, // 文法ゲーム
                LightningGame, // 稲妻ゲーム
                WriteWordsGame, // ワード書ゲーム
                PortalModal,
                InputLogin,//ログイン情報を入力するUI
                GeneralRegistList,//一般登録一覧
                MaterialAddQR,//素材追加
                AccountManagement,//アカウント管理
                Communication,//コミュニケーション一覧
                
                //デバッグ
                DebugIAP,
                AdminCommand,
                DebugMenu,
                /// <summary>
                /// Mapped to the file DebugMenuTitle.
                /// </summary>
                DebugTitle ,
                BrinenexDebug,
                MessageTest,
                SpecialTest,
                SpecialSelect,
                SayItSelect,
                GameDebug,
                QRCodeTest,

                AITalk,
                SolvitraAITalk,

                /// <summary>
                /// Mapped to the file DebugAzureTTS.
                /// </summary>
                AzureTTS,

                // ログイン・登録の遷移先
                AccountRegistration,
                AccountSelect,
                InputEntryCord,
                BarcodeLoginReader,
                MaterialList,
                PlayUseOrganizationNo,
                OrganizationRegistNickName,
                Setting,
                login,
                start,
                webSerch,
            }

            /// <summary>
            /// 遷移アニメーション
            /// </summary>
            public enum TransType
            {
                /// <summary>
                /// Plain black colour fade lasting 0.2 seconds. A TransType value without a case of
                /// its own falls back to the same fade.
                /// </summary>
                Base,
                /// <summary>
                /// Chooses between the plain and the Solvitra loading overlay from the current
                /// scene, as worked out in LoadScene.
                /// </summary>
                Loading, //黒背景のロード
                SolvitraTalkStart,
                SolvitraTalkEnd,
                /// <summary>
                /// No animation: LoadScene passes null and SceneController swaps in
                /// SceneTransitionNull.
                /// </summary>
                Non,
            }

            // シーンファイル名の配列
            public static Dictionary<Scene, string> isSceneName = new Dictionary<Scene, string>() {
            {Scene.Boot, "Boot"},
            {Scene.Title, "Title"},
            {Scene.OrganizationRegist, "OrganizationRegist"},
            {Scene.OrganizationRegistQR, "OrganizationRegistQR"},
            {Scene.OrganizationRegistList, "OrganizationRegistList"},
            {Scene.OrganizationRegistConf, "OrganizationRegistConf"},
            {Scene.OrganizationRegistTitle, "OrganizationRegistTitle"},

            {Scene.Download, "Download"},

            {Scene.Home, "Home"},
            {Scene.StudyHome, "StudyHome"},
            {Scene.SubStudyHome, "SubStudyHome"},

                {Scene.ShopEdit, "ShopEdit"},
                {Scene.Gacha, "Gacha"},
                {Scene.Story, "Story"},
                {Scene.Option , "Option"},
                {Scene.Debug, "Debug"},
                {Scene.JuliusTest, "JuliusTest"},
                {Scene.JuliusTestSayIt, "JuliusTestSayIt"},
                {Scene.VoiceTextTest, "VoiceTextTest"},
                {Scene.Live2DTest, "Live2DAndVoiceText"},
                {Scene.Quest, "Quest"},

                //カテゴリゲーム
                {Scene.SayIt, "SayIt"},
                {Scene.SpeachTraining, "SpeachTraining"},
                {Scene.SpeachTrainingORG, "SpeachTrainingORG"},
                {Scene.MiniLesson , "MiniLesson"},
                {Scene.RolePlay, "RolePlay"},
                {Scene.SolvitraRolePlay, "SolvitraRolePlay"},
                {Scene.Result, "Result"},
                {Scene.ResultORG, "ResultORG"},

                {Scene.GuildQuest , "GuildQuest"},
                {Scene.Special , "Special"},

                //new
                {Scene.PhonicsGame , "PhonicsGame"},
                {Scene.SentenceGame, "SentenceGame"},
                {Scene.LightningGame, "LightningGame"},
                {Scene.WriteWordsGame, "WriteWordsGame"},
                {Scene.PortalModal, "PortalModal"},
                {Scene.InputLogin, "InputLogin"},
                {Scene.GeneralRegistList, "GeneralRegistList"},
                {Scene.MaterialAddQR, "MaterialAddQR"},
                {Scene.AccountManagement, "AccountManagement"},
                {Scene.Communication, "Communication"},

                {Scene.DebugIAP, "DebugIAP"},
                {Scene.AdminCommand, "AdminCommand"},
                {Scene.DebugMenu, "DebugMenu"},
                {Scene.DebugTitle, "DebugMenuTitle"},


                {Scene.BrinenexDebug, "BrinenexDebug"},
                {Scene.MessageTest, "MessageTest"},
                {Scene.SpecialTest, "SpecialTest"},
                {Scene.SpecialSelect, "SpecialSelect"},
                {Scene.SayItSelect, "SayItSelect"},
                {Scene.GameDebug, "GameDebug"},
                {Scene.QRCodeTest, "QRCodeTest"},
                {Scene.AITalk, "AITalk"},
                {Scene.SolvitraAITalk, "SolvitraAITalk"},

                {Scene.AzureTTS, "DebugAzureTTS"},

                {Scene.AccountRegistration, "AccountRegistration"},
                {Scene.AccountSelect, "AccountSelect"},
                {Scene.InputEntryCord, "InputEntryCord"},
                {Scene.BarcodeLoginReader, "BarcodeLoginReader"},
                {Scene.MaterialList, "MaterialList"},
                {Scene.PlayUseOrganizationNo, "PlayUseOrganizationNo"},
                {Scene.OrganizationRegistNickName, "OrganizationRegistNickName"},
                {Scene.Setting, "Setting"},
                {Scene.login, "login"},
                {Scene.start, "start"},
                {Scene.webSerch, "webSerch"},
            };

            /// <summary>
            /// シーン遷移関数
            /// 
            /// 指定されたシーンを読み込む
            /// </summary>
            /// <param name="scene">シーン名</param>
            public static void LoadScene(Scene scene, TransType type = TransType.Base)
            {
                // BGMストップ
                SoundManager.Instance.StopBGM();

                // Keeps its initial value when the scene has no entry in isSceneName, and that
                // value is passed on unchanged.
                string sceneName = "";

                // すべてアンロードする
                AssetBundleManager.Instance.ClearAssetBundle(true);
                // Runs after the bundles are released and before the cached resources are cleared.
                // All of this happens before the transition starts, while the old scene is still
                // shown.
                System.GC.Collect();
                ResourceAccessor.AllClear();


                // 法人の場合の処理
                if(PlayData.Instance.isOrganization && scene == Scene.Home)
                {
                    // Organization players never land on Home: a request for Home becomes
                    // StudyHome, and the dictionary then yields the file StudyHome. Other targets
                    // are not redirected.
                    scene = Scene.StudyHome;
                }


                // シーンファイル名の取得
                if (isSceneName.ContainsKey(scene))
                {
                    // The lookup uses the value after the Home redirect.
                    sceneName = isSceneName[scene];
                }

                // 画面遷移の取得
                SceneTransition trans;
                // Each case creates its overlay canvas immediately under SceneController. Only the
                // animation waits until LoadLevel starts it.
                switch (type)
                {
                    //通常の遷移
                    case TransType.Base:
                        // Black fade over 0.2 seconds each way: out before the load and back in
                        // after it.
                        trans = SceneTransitionColorFade.Create(0.2f, Color.black);
                        break;

                    // The branches below are tested in order against the name of the scene that is
                    // still active, read before the new one loads. The first test also passes
                    // whenever IsSolvitraFlag is set, so every call with the flag set is settled
                    // there, whatever the current scene.
                    case TransType.Loading:
                        // ロード遷移アニメーション

                        string nowScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

                        //イベント中
                        if (PlayData.Instance.IsSolvitraFlag || nowScene == "Boot" || nowScene == "Download" || nowScene == "OrganizationRegist")
                        {
                            // Outside general mode, the plain loading screen is used here only
                            // when leaving Download for SubStudyHome with the Solvitra flag off;
                            // every other case in this branch gets the Solvitra loading screen.
                            if (PlayData.Instance.isGeneralMode || (!PlayData.Instance.IsSolvitraFlag && nowScene == "Download" && scene == Scene.SubStudyHome))
                            {
                                // In this branch, general mode always gets the plain loading
                                // overlay, even with the Solvitra flag set.
                                trans = SceneTransitionLoading.Create();
                            }
                            else
                            {
                                // Example: leaving Boot outside general mode with the flag off
                                // fails both tests above and ends here.
                                trans = SceneTransitionSolvitraLoading.Create();
                            }
                        }
                        else if (nowScene == "Title")
                        {
                            //一般モードと、素材登録だった場合
                            if (PlayData.Instance.isGeneralMode || scene == Scene.Download)
                            {
                                //白ロード
                                trans = SceneTransitionLoading.Create();
                            }
                            //法人登録一覧に行く場合
                            else if (scene == Scene.OrganizationRegistList)
                            { 
                                // Going from Title to the organization list, the Solvitra flag
                                // alone decides which loading screen is shown.
                                if (PlayData.Instance.IsSolvitraFlag)
                                {
                                    //異人格ロード
                                    trans = SceneTransitionSolvitraLoading.Create();
                                }
                                else
                                {
                                    //白ロード
                                    trans = SceneTransitionLoading.Create();
                                }
                            }
                            else
                            {
                                //それ以外は全部異人格ロード
                                trans = SceneTransitionSolvitraLoading.Create();
                            }
                        }
                        else if (nowScene == "OrganizationRegistConf")
                        {
                            // Leaving the organization confirmation page, the Solvitra flag alone
                            // picks the loading screen.
                            if (PlayData.Instance.IsSolvitraFlag)
                            {
                                // 異人格
                                trans = SceneTransitionSolvitraLoading.Create();
                            }
                            else
                            {
                                //白
                                trans = SceneTransitionLoading.Create();
                            }
                        }
                        else if (nowScene == "OrganizationRegistQR")
                        {
                            //異人格ロード
                            trans = SceneTransitionSolvitraLoading.Create();
                        }
                        else if (nowScene == "AccountManagement")
                        {
                            //異人格ロード
                            trans = SceneTransitionSolvitraLoading.Create();
                        }
                        else
                        {
                            //白ロード
                            trans = SceneTransitionLoading.Create();
                        }
                        break;

                    // 異人格
                    case TransType.SolvitraTalkStart:
                        // Overlay built from the SolvitraTalkStart prefab and played through its
                        // Animator.
                        trans = SceneTransitionSolvitraTalkStart.Create();
                        break;

                    // 異人格終了アニメーション
                    case TransType.SolvitraTalkEnd:
                        // Counterpart of SolvitraTalkStart, built from the SolvitraTalkEnd prefab.
                        trans = SceneTransitionSolvitraTalkEnd.Create();
                        break;
                    //トランジション無し
                    case TransType.Non:
                        // Null is allowed, because SceneController replaces it with
                        // SceneTransitionNull, which finishes at once.
                        trans = null;
                        break;

                    // Reached only by a TransType value with no case of its own; it uses the same
                    // fade as Base.
                    default:
                        trans = SceneTransitionColorFade.Create(0.2f, Color.black); 
                        break;
                }

                // Returns immediately. The fade, the load and the reveal run as a coroutine on
                // SceneController, whose isChangeScene stays true until they finish.
                SceneController.Instance.LoadLevel(sceneName, trans);
            }
        }
    }
}
