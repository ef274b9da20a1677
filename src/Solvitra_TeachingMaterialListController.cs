/*
 * Logs the user into an organisation, copies the server's login response into the shared PlayData
 * singleton, and then builds a scroll list of teaching-material buttons for the user to pick from.
 * Start picks the login ID and launches the Affiliation coroutine, which does all the work. The
 * coroutine sends one of two login requests, depending on whether an organisation or affiliation
 * code is known, and leaves for the Boot scene if the request says to go to the store or fails.
 * With several organisations or affiliations, it loops over an organisation list and then an
 * affiliation list. Button callbacks (Send, Send2Org, Send2Aff) write the chosen IDs into PlayData
 * and clear the wait flags that the coroutine polls each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;
using Project.Home;
using static Project.Common.WebApiManager;

/// <summary>
/// 教材取得完了シーンのコントローラクラスです
/// </summary>
public class Solvitra_TeachingMaterialListController : MonoBehaviour
{
    /// <summary> 一覧のボタンプレハブ </summary>
    [SerializeField]
    GameObject m_listButtonPrefab;

    /// <summary> 一覧の配置用オブジェクトのVerticalLayoutGroupコンポーネント </summary>
    [SerializeField]
    VerticalLayoutGroup m_listVerticalLayoutGroup;

    /// <summary> キャンセルボタンのButtonコンポーネント  </summary>
    [SerializeField]
    Button m_cancelButton;

    /// <summary> 続きから始めるボタンのButtonコンポーネント  </summary>
    [SerializeField]
    Button m_continueButton;

    /// <summary> スクロールビューのコンテンツのオブジェクト </summary>
    [SerializeField]
    Transform m_scrollContent;

    /// <summary> スクロールビューのコンテンツのContentSizeFitterコンポーネント </summary>
    [SerializeField]
    ContentSizeFitter m_contentSizeFitter;

    /// <summary> スクロールビューのコンテンツのVerticalLayoutGroupコンポーネント </summary>
    [SerializeField]
    VerticalLayoutGroup m_scrollContentLayoutGroup;

    /// <summary>
    /// SettingApiData component that Start adds to this GameObject at run time; SettingLoad uses it
    /// to read and write the mic and voice-recognition settings.
    /// </summary>
    SettingApiData isSettingApiData;    //アプリ設定API取得

    /// <summary>
    /// True from the start of Affiliation until the first FadeIn after the login request; each
    /// FadeIn site checks it, so the screen fades back in only once whichever path is taken.
    /// </summary>
    bool isConnection = false;

    /// <summary>
    /// Guard of the organisation/affiliation selection loop in Affiliation; set true only when the
    /// multi-account response lists affiliations, and cleared only by Send2Aff.
    /// </summary>
    bool isMultipleGroups = false;
    /// <summary>
    /// Wait flag: set true once the organisation buttons are shown; the coroutine yields each frame
    /// while it is true, and Send2Org clears it.
    /// </summary>
    bool isOrgSel = false;
    /// <summary>
    /// Wait flag for the affiliation list, as with isOrgSel; Send2Aff clears it, and so does the
    /// affiliation list's cancel button when an organisation list came first.
    /// </summary>
    bool isAffSel = false;
    /// <summary>
    /// True once an organisation list with more than one entry has been shown. The affiliation
    /// list's cancel button then goes back to the organisation list instead of leaving for Title;
    /// the flag is read when the button is clicked, not when the listener is added.
    /// </summary>
    bool isMultipleOrg = false;

    /// <summary>
    /// Both dictionaries map an index in isAffiliations to an ID, holding only the first index seen
    /// for each distinct organisation ID (dictOrg) or affiliation ID (dictAff); each is cleared
    /// before it is rebuilt on every pass of the loop.
    /// </summary>
    Dictionary<int, int> dictOrg = new Dictionary<int, int>();
    Dictionary<int, int> dictAff = new Dictionary<int, int>();

    /// <summary>
    /// Checked at the top of each Send method, which returns at once while it is true; the loop
    /// resets it to false before each list is built.
    /// </summary>
    bool isLoginWait = false;

    /// <summary>
    /// 初期化処理を行います
    /// </summary>
    private void Start()
    {
        //アプリ設定
        isSettingApiData = gameObject.AddComponent<SettingApiData>();


        // The QR reader result takes precedence over the stored login. This ID reaches Affiliation
        // only for its log line, because Affiliation reads the codes again from the same two
        // sources in the same order.
        string loginId = "";
        if (PlayData.Instance.isQRReaderControllerReadResult != null)
        {
            loginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;
        }
        else
        {
            loginId = PlayData.Instance.LoginId;
        }
        StartCoroutine(Affiliation(loginId));

    }

    /// <summary>
    /// 所属機関取得
    /// </summary>
    /// <returns></returns>
    IEnumerator Affiliation(string loginId)
    {
        Debug.Log("Affiliation " + loginId);

        // Marks that the FadeOut below still needs a matching FadeIn.
        isConnection = true;

        bool isToStore = false; // ストアへ遷移する(最新アプリではない)建てフラグ
        bool isError = false;   // 通信失敗等でエラーダイアログから抜ける用のフラグ

        // The screen stays faded out while the login request runs; the FadeIn comes later at one
        // of the isConnection checks.
        FadeManager.FadeOut();              //フェードアウト

        //ログイン情報
        string Org = null;
        string Aff = null;
        string log = null;
        

        // The organisation code, affiliation code and login ID all come together from either the
        // QR result or PlayData, never mixed from both.
        if (PlayData.Instance.isQRReaderControllerReadResult != null)
        {
            Org = PlayData.Instance.isQRReaderControllerReadResult.organizationCode;
            Aff = PlayData.Instance.isQRReaderControllerReadResult.affiliationCode;
            log = PlayData.Instance.isQRReaderControllerReadResult.loginId;
        }
        else
        {
            Org = PlayData.Instance.OrganizationCode;
            Aff = PlayData.Instance.affilationCode;
            log = PlayData.Instance.LoginId;
        }

        Debug.Log("団体ID：" + Org);
        Debug.Log("所属ID：" + Aff);
        Debug.Log("ログインID：" + log);

        bool isMultipleAcount = false;

        // Only a login ID with no organisation or affiliation code takes the multi-account
        // request. For example, Org "", Aff "" and log "u1" use SendOrganizationLoginAddUnitList2,
        // while Org "A1", Aff "" and log "u1" use the sequence below.
        if (string.IsNullOrEmpty(Org) && string.IsNullOrEmpty(Aff) && !string.IsNullOrEmpty(log))
        {
            isMultipleAcount = true;
            // The first callback sets isToStore and the second sets isError; the result itself is
            // read afterwards from PlayData.Instance.isOrganizationLoginAddUnitListResponse2.
            yield return WebApiManager.Instance.SendOrganizationLoginAddUnitList2(
                log,
                () =>
                {
                    isToStore = true;
                },
                ( errorcode ) =>
                {
                    isError = true;
                }
            );
        }
        else
        {
            // Same callbacks as above; this request's result is read from
            // PlayData.Instance.isOrganizationLoginAddUnitListResponse.
            yield return WebApiManager.Instance.OrganizationLoginAddUnitListSequence(
                Org,
                log,
                () =>
                {
                    isToStore = true;
                },
                ( errorcode ) =>
                {
                    isError = true;
                }
            );

        }

        // フェードが終わるまで待機
        while ( FadeManager.IsFade() ) { yield return null; }

        // isToStore is checked before isError, so if both callbacks ran, the store branch wins.
        // Either branch ends this coroutine at the final fade-in without touching PlayData.
        if ( isToStore )
        {
            // 最新アプリへ戻る
            SceneChanger.LoadScene( SceneChanger.Scene.Boot, SceneChanger.TransType.Base );
        }
        else if ( isError )
        {
            // Clears the login check before the error popup; pressing OK on the popup goes to
            // Boot.
            PlayData.Instance.bLoginCheck = false;
            // エラー表示、ホームへ戻る
            ApiPopupController.Instance.ShowOkPopup( MultilingualString.GetString( MultilingualString.StringType.error_network ),
                () => {
                    SceneChanger.LoadScene( SceneChanger.Scene.Boot, SceneChanger.TransType.Base );
                },
                true
            );
        }


        //プレイデータに各値を代入

        //通常モードリリース以降から切り替え
        else if (!isMultipleAcount)
        {
            // With a null response nothing is copied and no list is built; the coroutine only
            // fades back in at the end.
            if (PlayData.Instance.isOrganizationLoginAddUnitListResponse != null)
            {
                PlayData.Instance.UserID = PlayData.Instance.isOrganizationLoginAddUnitListResponse.userId;
                WebApiManager.Instance.sessionId = PlayData.Instance.isOrganizationLoginAddUnitListResponse.sessionId;
                PlayData.Instance.isOrganizationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse.organizationID;
                PlayData.Instance.isAffiliationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse.affiliationID;
                PlayData.Instance.isTeachingMaterialsID = PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterialsId;

                // 画面遷移時にGeneralModeControlFlagを更新 0:コントロールしない 1:コントロールする
                // GeneralModeControlFlag=1 ならば一般モードが使用できる！
                if (PlayData.Instance.isOrganizationLoginAddUnitListResponse.generalModeControlFlag == 1)
                {
                    PlayData.Instance.GeneralModeControlFlag = true;
                }
                else
                {
                    PlayData.Instance.GeneralModeControlFlag = false;
                }

                // kjeAcousticModelFlagが1なら、KJE音響モデルが利用可能
                if (PlayData.Instance.isOrganizationLoginAddUnitListResponse.kjeAcousticModelFlag == 1)
                {
                    PlayData.Instance.KJEAcousticModelControlFlag = true;
                }
                else
                {
                    PlayData.Instance.KJEAcousticModelControlFlag = false;
                }

                // Only the teaching-material part of the resume point comes from the server; the
                // unit and contents IDs are zeroed here, and SetContinueButton later tests all
                // three.
                PlayData.Instance.continuationTeachingMaterialsId = PlayData.Instance.isOrganizationLoginAddUnitListResponse.continuationTeachingMaterialsId;
                PlayData.Instance.continuationUnitId = 0;
                PlayData.Instance.continuationContentsId = 0;
                PlayData.Instance.teachingMaterials = PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterials;
                // The notification list falls back to notificationDatas when notificationLists is
                // null or empty.
                if (PlayData.Instance.isOrganizationLoginAddUnitListResponse.notificationLists == null
                    || PlayData.Instance.isOrganizationLoginAddUnitListResponse.notificationLists.Count == 0)
                {
                    PlayData.Instance.notificationDataList = PlayData.Instance.isOrganizationLoginAddUnitListResponse.notificationDatas;
                }
                else
                {
                    PlayData.Instance.notificationDataList = PlayData.Instance.isOrganizationLoginAddUnitListResponse.notificationLists;
                }

                //ログインID(専用、なしでも入れる)
                PlayData.Instance.LoginId = log;
                Debug.Log("☆☆☆ログインID保存確認用（なし、専用）☆☆☆=" + PlayData.Instance.LoginId);

                //ログインアカウントタイプ 専用端末か それ以外か
                if ((!string.IsNullOrEmpty(Org) && !string.IsNullOrEmpty(Aff) && !string.IsNullOrEmpty(log))){

                    // An account type already stored as SharedTerminalPersonalOLD is kept and only
                    // logged, instead of being overwritten with DedicatedTerminal.
                    if (PlayData.Instance.IsLoginAccountType == PlayData.LoginAccountType.SharedTerminalPersonalOLD.ToString())  //識別ありのQRコード旧版
                    {
                        Debug.Log(" ログインアカウントタイプ：共有端末個人識別ありのQRコード旧版:" + PlayData.Instance.IsLoginAccountType);
                    } else {
                        PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.DedicatedTerminal.ToString();      //識別なしのQRコード
                        Debug.Log(" ログインアカウントタイプ：専用端末:" + PlayData.Instance.IsLoginAccountType);
                    }
                }
                else
                {
                    PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalNoPersonal.ToString();       //個人識別ID未指定（QRコード読み込み無し、手入力）
                    Debug.Log(" ログインアカウントタイプ：共用端末個人識別なし:" + PlayData.Instance.IsLoginAccountType);
                }
                

                PlayData.Instance.isIAP = true;
                PlayData.Instance.PhonemeSendProbability = PlayData.Instance.isOrganizationLoginAddUnitListResponse.phonemeSendProbability;


                // Settings are synced with the server only outside general mode, and this finishes
                // before the title check and the list building below.
                if (PlayData.Instance.isTitleSelectedPlayMode != PlayData.TttleSelectedPlayMode.GeneralMode)
                {
                    yield return SettingLoad(); //通常モード(個人識別あり)をここに挟む
                }

                // In general mode this requests the Title scene. Its yield break ends only
                // CoReturnTitle, so Affiliation goes on to build the list after the load has been
                // requested.
                yield return CoReturnTitle();   //一般モードの場合はタイトルに戻る

                // 所属がある時は所属ごとに一覧ボタンを生成
                if ( PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations.Count >= 1 )
                {
                    // RemoveAllListeners before AddListener keeps a single cancel action instead
                    // of stacking handlers from earlier assignments.
                    m_cancelButton.onClick.RemoveAllListeners();
                    m_cancelButton.onClick.AddListener( () =>
                    {
                        SceneChanger.LoadScene( SceneChanger.Scene.Title, SceneChanger.TransType.Loading );
                    } );

                    SetContinueButton();

                    // Affiliations whose teachingMaterialsId has no matching entry in
                    // teachingMaterials are logged and get no button, so the button count can be
                    // lower than the affiliation count.
                    for ( int i = 0; i < PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations.Count; i++ )
                    {
                        int teachingMaterialsId = PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations[i].teachingMaterialsId;
                        // A null teachingMaterials list is treated as no match for every
                        // affiliation instead of calling FirstOrDefault on null.
                        var teachingMaterial = PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterials == null
                            ? null
                            : PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterials.FirstOrDefault( x => x.teachingMaterialID == teachingMaterialsId );
                        if ( teachingMaterial == null )
                        {
                            Debug.Log( PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations[i].affiliationName + "がない" );
                            continue;
                        }
                        // 一覧ボタンを生成
                        var obj = Instantiate( m_listButtonPrefab );
                        // worldPositionStays false keeps the prefab's local layout values, so the
                        // VerticalLayoutGroup positions the new child.
                        obj.transform.SetParent( m_scrollContent, false );
                        var comp = obj.GetComponent<Solvitra_TeachingMaterialContentController>();
                        // Copy of i for the click lambda. A lambda capturing the loop variable i
                        // itself would see its final value (Count) at click time and index past
                        // the list.
                        int count = i;

                        comp.SetTeachingMaterialName( PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations[i] );
                        comp.SetUnitData( teachingMaterial );
                        // On click: store the shown name, record the selection via Send, then
                        // toggle the button's open state and recompute the scroll content size so
                        // the list height follows.
                        comp.SetData( PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations[count], () =>
                        {
                            PlayData.Instance.teachingMaterialName = comp.TeachingMaterialName;
                            Send( PlayData.Instance.isOrganizationLoginAddUnitListResponse.isAffiliations[count], count );
                            comp.OpenCloseChange( m_listVerticalLayoutGroup, () =>
                            {
                                // 改修した時、スクロールのコンテンツサイズを再計算してレイアウトの修正
                                m_contentSizeFitter.SetLayoutVertical();
                            } );
                        } );
                    }

                    // Closes the in-progress popup once the buttons exist.
                    PopupManager.ReleasePopup(); // 通信中のポップアップを閉じる
                }
                else
                {
                    m_cancelButton.onClick.RemoveAllListeners();
                    m_cancelButton.onClick.AddListener( () =>
                    {
                        SceneChanger.LoadScene( SceneChanger.Scene.Title, SceneChanger.TransType.Loading );
                    } );

                    // 所属情報がそろっている時だけ一覧ボタンを生成
                    if ( !string.IsNullOrEmpty( PlayData.Instance.isOrganizationLoginAddUnitListResponse.affiliationName )
                        && PlayData.Instance.isOrganizationLoginAddUnitListResponse.affiliationID != 0
                        && PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterialsId != 0 )
                    {
                        SetContinueButton();

                        var obj = Instantiate( m_listButtonPrefab );
                        obj.transform.SetParent( m_scrollContent, false );

                        // Builds an AffiliationClass from the response's top-level fields, so this
                        // single button goes through the same SetTeachingMaterialName/SetData/Send
                        // path as the per-affiliation ones.
                        var isAffiliation = new OrganizationLoginAddUnitListResponse.AffiliationClass();
                        isAffiliation.affiliationName = PlayData.Instance.isOrganizationLoginAddUnitListResponse.affiliationName;
                        isAffiliation.affiliationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse.affiliationID;
                        isAffiliation.teachingMaterialsId = PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterialsId;

                        var comp = obj.GetComponent<Solvitra_TeachingMaterialContentController>();
                        comp.SetTeachingMaterialName( isAffiliation );
                        // Uses the first entry of teachingMaterials instead of matching it by
                        // teachingMaterialsId as the loop above does.
                        comp.SetUnitData( PlayData.Instance.isOrganizationLoginAddUnitListResponse.teachingMaterials[0] );
                        comp.SetData( isAffiliation, () =>
                        {
                            PlayData.Instance.teachingMaterialName = comp.TeachingMaterialName;
                            Send( isAffiliation, 0 );
                            comp.OpenCloseChange( m_listVerticalLayoutGroup, () =>
                            {
                                // 改修した時、スクロールのコンテンツサイズを再計算してレイアウトの修正
                                m_contentSizeFitter.SetLayoutVertical();
                            } );
                        } );
                    }
                }
            }
        }
        else
        {
            if (PlayData.Instance.isOrganizationLoginAddUnitListResponse2 != null)
            {
                // Clears the stored organisation code on the multi-account path, since the
                // organisation is chosen from the list below rather than entered.
                PlayData.Instance.OrganizationCode = "";
                PlayData.Instance.UserID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.userId;
                WebApiManager.Instance.sessionId = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.sessionId;
                PlayData.Instance.isOrganizationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.organizationID;
                PlayData.Instance.isAffiliationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.affiliationID;
                PlayData.Instance.isTeachingMaterialsID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterialsId;

                // UserCode is set only on this path.
                PlayData.Instance.UserCode = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.userCode;

                //ログインID(専用、なしでも入れる)
                PlayData.Instance.LoginId = log;
                Debug.Log("☆☆☆ログインID保存確認用（あり）☆☆☆=" + PlayData.Instance.LoginId);

                // Every successful multi-account login is recorded as a shared terminal with
                // personal identification, regardless of the stored type.
                PlayData.Instance.IsLoginAccountType = PlayData.LoginAccountType.SharedTerminalPersonal.ToString();   //個人識別ID指定（QRコード読み込み済み）
                Debug.Log(" ログインアカウントタイプ：共用端末個人識別あり:" + PlayData.Instance.IsLoginAccountType);

                PlayData.Instance.isIAP = true;
                PlayData.Instance.PhonemeSendProbability = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.phonemeSendProbability;

                // 画面遷移時にGeneralModeControlFlagを更新 0:コントロールしない 1:コントロールする
                // GeneralModeControlFlag=1 ならば一般モードが使用できる！
                if (PlayData.Instance.isOrganizationLoginAddUnitListResponse2.generalModeControlFlag == 1)
                {
                    PlayData.Instance.GeneralModeControlFlag = true;
                }
                else
                {
                    PlayData.Instance.GeneralModeControlFlag = false;
                }

                // kjeAcousticModelFlagが1なら、KJE音響モデルが利用可能
                if (PlayData.Instance.isOrganizationLoginAddUnitListResponse2.kjeAcousticModelFlag == 1)
                {
                    PlayData.Instance.KJEAcousticModelControlFlag = true;
                }
                else
                {
                    PlayData.Instance.KJEAcousticModelControlFlag = false;
                }

                PlayData.Instance.continuationTeachingMaterialsId = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.continuationTeachingMaterialsId;
                PlayData.Instance.continuationUnitId = 0;
                PlayData.Instance.continuationContentsId = 0;
                // Unlike the single-login path, only notificationDatas is used here, with no
                // fallback to notificationLists.
                PlayData.Instance.notificationDataList = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.notificationDatas;
                PlayData.Instance.teachingMaterials = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterials;

                if (PlayData.Instance.isTitleSelectedPlayMode != PlayData.TttleSelectedPlayMode.GeneralMode)
                {
                    yield return SettingLoad();
                }

                yield return CoReturnTitle();

                // Both flags start false on every login; the branch below decides whether the
                // selection loop runs.
                isMultipleGroups = false;
                isMultipleOrg = false;

                // 所属が無い時はレスポンスの団体・所属で一覧ボタンを生成
                if ( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations.Count <= 0 )
                {
                    PlayData.Instance.isOrganization = true;

                    // 申請キャンセルボタンの動作設定
                    if ( m_cancelButton != null )
                    {
                        m_cancelButton.onClick.RemoveAllListeners();
                        m_cancelButton.onClick.AddListener( () =>
                        {
                            // isMultipleOrg was just set false and is not set true on this path,
                            // so this cancel leads to Title. Both Title branches below are the
                            // same.
                            if ( isMultipleOrg ) // 団体の選択があった時の戻る
                            {
                                foreach ( Transform child in m_scrollContent.transform )
                                {
                                    GameObject.Destroy( child.gameObject );
                                }
                                isAffSel = false;
                            }
                            else // 団体選択の機能が無い時に戻る遷移
                            {
                                if ( PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode ) {
                                    SceneChanger.LoadScene( SceneChanger.Scene.Title, SceneChanger.TransType.Loading );
                                } else
                                {
                                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                }
                            }
                        } );
                    }

                    SetContinueButton();

                    // 一覧ボタンを生成
                    var obj = Instantiate( m_listButtonPrefab );
                    obj.transform.SetParent( m_scrollContent, false );

                    // The synthesized entry always uses font ID 0; the name flag passed below is
                    // false here and in the affiliation list, and true only in the organisation
                    // list.
                    var aff = new OrganizationLoginAddUnitListResponse2.AffiliationClass2();
                    aff.OrganizationName = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.organizationName;
                    aff.affiliationName = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.affiliationName;
                    aff.fontId = 0;
                    aff.OrganizationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.organizationID;
                    aff.affiliationID = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.affiliationID;
                    aff.teachingMaterialsId = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterialsId;

                    var comp = obj.GetComponent<Solvitra_TeachingMaterialContentController>();
                    comp.SetTeachingMaterialName2( aff, false );
                    comp.SetUnitData( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterials[0] );
                    comp.SetData2( aff, () =>
                    {
                        PlayData.Instance.teachingMaterialName = comp.TeachingMaterialName;
                        // Index 0 is passed because this entry does not come from isAffiliations.
                        // Send2Aff also clears the loop flags, which are already false here.
                        Send2Aff( aff, 0 );
                        comp.OpenCloseChange( m_listVerticalLayoutGroup, () =>
                        {
                            // 改修した時、スクロールのコンテンツサイズを再計算してレイアウトの修正
                            m_contentSizeFitter.SetLayoutVertical();
                        } );
                    }, false );
                }
                else
                {
                    isMultipleGroups = true;
                }

                // While any affiliation came back, this loop shows an organisation list
                // and then an affiliation list, each time waiting on a flag that a button callback
                // clears. It ends only when Send2Aff clears isMultipleGroups, so leaving the loop
                // needs an affiliation choice.
                while ( isMultipleGroups )
                {
                    // 団体・所属違いの取得
                    isLoginWait = false;
                    isOrgSel = false;
                    int cnt = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations.Count;
                    dictOrg.Clear();
                    // Keeps the first index per organisation ID. For example, OrganizationIDs [5,
                    // 5, 7] give dictOrg {0:5, 2:7}, so one button per organisation, labelled from
                    // its first affiliation.
                    for ( int i = 0; i < cnt; i++ )
                    {
                        int organization = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[i].OrganizationID;
                        if ( dictOrg.Count == 0 )
                        {
                            dictOrg.Add( i, organization );
                        }
                        else
                        {
                            bool enable = false;
                            foreach ( KeyValuePair<int, int> kvp in dictOrg )
                            {
                                if ( kvp.Value == organization )
                                {
                                    enable = true;
                                    break;
                                }
                            }
                            if ( !enable )
                            {
                                dictOrg.Add( i, organization );
                            }
                        }
                    }
        
                    // 取得した団体が複数ある
                    if ( dictOrg.Count > 1 )
                    {
                        // 取得団体の団体選択のフラグ
                        isMultipleOrg = true;

                        // 申請キャンセルボタンの動作設定
                        if ( m_cancelButton != null )
                        {
                            m_cancelButton.onClick.RemoveAllListeners();
                            m_cancelButton.onClick.AddListener( () =>
                            {
                                // バージョン情報の画面遷移を一般モードと個人識別ありのQRコードの場合に分ける
                                if ( PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode ) {  //string型から列挙型（数字）に変更
                                    SceneChanger.LoadScene( SceneChanger.Scene.Title, SceneChanger.TransType.Loading );
                                } else
                                {
                                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                }
                            } );
                        }

                        SetContinueButton();

                        // kvp.Key is the original index into isAffiliations. Each button shows the
                        // material whose ID matches that entry's, as in the single-login list.
                        foreach( KeyValuePair<int, int> kvp in dictOrg )
                        {
                            // Matches the material to the affiliation entry's teachingMaterialsId,
                            // as in the single-login list; entries without a match get no button.
                            var teachingMaterial = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterials.FirstOrDefault(
                                x => x.teachingMaterialID == PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key].teachingMaterialsId );
                            if ( teachingMaterial == null )
                            {
                                Debug.Log( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key].affiliationName + " がない" );
                                continue;
                            }
                            // 一覧ボタンを生成
                            var obj = Instantiate( m_listButtonPrefab );
                            obj.transform.SetParent( m_scrollContent, false );
                            var comp = obj.GetComponent<Solvitra_TeachingMaterialContentController>();

                            comp.SetTeachingMaterialName2( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], true );
                            comp.SetUnitData( teachingMaterial );
                            comp.SetData2( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], () =>
                            {
                                PlayData.Instance.teachingMaterialName = comp.TeachingMaterialName;
                                // Send2Org stores the chosen organisation ID in PlayData, where
                                // the affiliation filter below reads it, and then releases the
                                // wait.
                                Send2Org( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], kvp.Key );
                                comp.OpenCloseChange( m_listVerticalLayoutGroup, () =>
                                {
                                    // 改修した時、スクロールのコンテンツサイズを再計算してレイアウトの修正
                                    m_contentSizeFitter.SetLayoutVertical();
                                } );
                                }, true );
                        }
                        // OKでポップアップを出さずにボタン一覧の表示
                        isOrgSel = true;
                        // Fades in on the first list shown; later passes find isConnection false
                        // and skip it.
                        if ( isConnection )
                        {
                            FadeManager.FadeIn();
                            while ( FadeManager.IsFade() ) { yield return null; }
                            isConnection = false;
                        }

                    }

                    // Called on every pass, whether or not an organisation list was built.
                    PopupManager.ReleasePopup(); // 通信中のポップアップを閉じる

                    // OKでポップアップを出さずにボタン一覧の表示
                    while ( isOrgSel ) { yield return null; }
                    // The organisation buttons give way to the chosen organisation's affiliations.
                    foreach ( Transform child in m_scrollContent.transform )
                    {
                        GameObject.Destroy( child.gameObject );
                    }

                    // 団体が1つ時、教材情報を表示する為のデータを取得する
                    isLoginWait = false;
                    isAffSel = false;
                    // The organisation is the one stored in PlayData, set by Send2Org or by the
                    // login response, when it is above 0. Otherwise it is the first affiliation's
                    // organisation, taken at i == 0.
                    int Org1 = 0;
                    if ( PlayData.Instance.isOrganizationID > 0 )
                    {
                        Org1 = PlayData.Instance.isOrganizationID;
                    }
                    dictAff.Clear();
                    for ( int i = 0; i < cnt; i++ )
                    {
                        int organization = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[i].OrganizationID;
                        int affiliation = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[i].affiliationID;
                        int teaching = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[i].teachingMaterialsId;
                        if ( i == 0 && Org1 == 0 )
                        {
                            Org1 = organization;
                        }

                        // Keeps the first index per affiliation ID within the chosen organisation.
                        // For example, Org1 = 7 and (org, aff) pairs [(5,1), (7,2), (7,2), (7,3)]
                        // give dictAff {1:2, 3:3}.
                        if ( Org1 == organization )
                        {
                            if ( dictAff.Count == 0 )
                            {
                                dictAff.Add( i, affiliation );
                            }
                            else
                            {
                                bool enable = false;

                                foreach ( KeyValuePair<int, int> kvp in dictAff )
                                {
                                    if ( kvp.Value == affiliation )
                                    {
                                        enable = true;
                                        break;
                                    }
                                }

                                if ( !enable )
                                {
                                    dictAff.Add( i, affiliation );
                                }
                            }
                        }
                    }
        
                    // 取得した所属が1つ以上ある
                    if ( dictAff.Count > 0 )
                    {
                        // 申請キャンセルボタンの動作設定
                        if ( m_cancelButton != null )
                        {
                            m_cancelButton.onClick.RemoveAllListeners();
                            m_cancelButton.onClick.AddListener( () =>
                            {
                                // Clearing isAffSel ends the wait below while isMultipleGroups
                                // stays true, so the loop restarts and rebuilds the organisation
                                // list.
                                if ( isMultipleOrg ) // 団体の選択があった時の戻る
                                {
                                    foreach ( Transform child in m_scrollContent.transform )
                                    {
                                        GameObject.Destroy( child.gameObject );
                                    }
                                    isAffSel = false;
                                }
                                else // 団体選択の機能が無い時に戻る遷移
                                {
                                    // バージョン情報の画面遷移を一般モードと個人識別ありのQRコードの場合に分ける
                                    if ( PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode ) {   //string型から列挙型（数字）に変更
                                        SceneChanger.LoadScene( SceneChanger.Scene.Title, SceneChanger.TransType.Loading );
                                    } else
                                    {
                                        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                                    }
                                }
                            } );
                        }

                        SetContinueButton();

                        foreach ( KeyValuePair<int, int> kvp in dictAff )
                        {
                            var teachingMaterial = PlayData.Instance.isOrganizationLoginAddUnitListResponse2.teachingMaterials.FirstOrDefault(
                                x => x.teachingMaterialID == PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key].teachingMaterialsId );
                            if ( teachingMaterial == null )
                            {
                                Debug.Log( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key].affiliationName + " がない" );
                                continue;
                            }
                            // 一覧ボタンを生成
                            var obj2 = Instantiate( m_listButtonPrefab );
                            obj2.transform.SetParent( m_scrollContent, false );
                            var comp2 = obj2.GetComponent<Solvitra_TeachingMaterialContentController>();

                            comp2.SetTeachingMaterialName2( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], false );
                            comp2.SetUnitData( teachingMaterial );
                            comp2.SetData2( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], () =>
                            {
                                PlayData.Instance.teachingMaterialName = comp2.TeachingMaterialName;

                                // Send2Aff clears both isAffSel and isMultipleGroups, so this
                                // click ends the wait and then the whole loop.
                                Send2Aff( PlayData.Instance.isOrganizationLoginAddUnitListResponse2.isAffiliations[kvp.Key], kvp.Key );
                                comp2.OpenCloseChange( m_listVerticalLayoutGroup, () =>
                                {
                                    // 改修した時、スクロールのコンテンツサイズを再計算してレイアウトの修正
                                    m_contentSizeFitter.SetLayoutVertical();
                                } );
                            }, false );
                        }

                        // OKでポップアップを出さずにボタン一覧の表示
                        isAffSel = true;
                        if ( isConnection )
                        {
                            FadeManager.FadeIn();
                            while ( FadeManager.IsFade() ) { yield return null; }
                            isConnection = false;
                        }
                    }

                    PopupManager.ReleasePopup(); // 通信中のポップアップを閉じる

                    // OKでポップアップを出さずにボタン一覧の表示
                    while ( isAffSel ) { yield return null; }

                    // 団体が1つ、所属が1つの時 教材情報を表示する為のデータ取得
                    if ( isConnection )
                    {
                        FadeManager.FadeIn();
                        while ( FadeManager.IsFade() ) { yield return null; }
                        isConnection = false;
                    }
                }
            }
        }

        // Catch-all fade-in for the paths that never showed a selection list: store, error, null
        // response and the single-login lists.
        if ( isConnection )
        {
            FadeManager.FadeIn();
            while ( FadeManager.IsFade() ) { yield return null; }
            isConnection = false;
        }

    }

    // アプリ設定を取得し、マイク設定・ボイス認識設定を同期する
    IEnumerator SettingLoad()
    {
        // Waits for the settings download; on failure nothing is synced and PlayData keeps its
        // current mic and voice values.
        yield return isSettingApiData.SettingLoad();

        if ( !isSettingApiData.isSuccess )
        {
            yield break;
        }

        // When the server reports a mic setting change, its mic boost and voice recognition values
        // are copied into PlayData. Otherwise, each local value that differs from the server's is
        // sent as 1 or 0.
        if ( isSettingApiData.isSettingInfo.isMicSettingChange )
        {
            // These update coroutines are started but not awaited, so SettingLoad and Affiliation
            // go on while they run.
            StartCoroutine( isSettingApiData.SettingUpdateMicUpdate( 0 ) );
            PlayData.Instance.isMicBoostEnabled = isSettingApiData.isSettingInfo.isMicBoost;
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = isSettingApiData.isSettingInfo.isVoiceRecognition;
        }
        else
        {
            if ( PlayData.Instance.isMicBoostEnabled != isSettingApiData.isSettingInfo.isMicBoost )
            {
                StartCoroutine( isSettingApiData.SettingMic( PlayData.Instance.isMicBoostEnabled ? 1 : 0 ) );
            }
            if ( PlayData.Instance.isVoiceRecognitionSwitchingEnabled != isSettingApiData.isSettingInfo.isVoiceRecognition )
            {
                StartCoroutine( isSettingApiData.SettingVoice( PlayData.Instance.isVoiceRecognitionSwitchingEnabled ? 1 : 0 ) );
            }
        }
    }

    // バージョン情報の画面遷移を一般モードと個人識別ありのQRコードの場合に分ける
    IEnumerator CoReturnTitle()
    {
        // Only general mode leaves for Title here; in other modes this coroutine ends at once
        // without doing anything.
        if ( PlayData.Instance.isTitleSelectedPlayMode == PlayData.TttleSelectedPlayMode.GeneralMode)
        {
            PlayData.Instance.bLoginCheck = true;
            SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);    //タイトルへ戻る
            yield break;
        }
    }

    /// <summary>
    /// 選択した激ボタンへ遷移する処理
    /// </summary>
    /// <param name="data"> 選択した教材データ </param>
    void Send( OrganizationLoginAddUnitListResponse.AffiliationClass data, int index )
    {
        // Stores the chosen affiliation, material and font in PlayData; index is not read. For
        // example, a fontId of -1 is stored as 0, and the entry passed in is changed in place.
        if ( isLoginWait ) { return; }
        // フォントIDを-1で返ってきた際に0を入れる
        if ( data.fontId <= -1 )
        {
            data.fontId = 0;
        }
        // The button callback stores teachingMaterialName before calling this method, so both end
        // up in PlayData together.
        PlayData.Instance.isAffiliationID = data.affiliationID;    //所属IDに値を保存
        PlayData.Instance.isTeachingMaterialsID = data.teachingMaterialsId;    //教材IDに値を保存
        PlayData.Instance.fontID = data.fontId;　//フォントIDに値を保存
        Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID.ToString());
        //シーン遷移の前に通常モードである個人識別ありの組織ログインであることを念のため保存しておく
        PlayData.Instance.isOrganization = true;
    }

    void Send2Org( OrganizationLoginAddUnitListResponse2.AffiliationClass2 data, int index )
    {
        // Used by the organisation list: the IDs go through Send2Action unchanged.
        if ( isLoginWait ) { return; }

        Send2Action( data, index );
        // Releases the isOrgSel wait in Affiliation, which then destroys the organisation buttons
        // and filters affiliations by the organisation ID just stored.
        isOrgSel = false;
    }

    void Send2Aff( OrganizationLoginAddUnitListResponse2.AffiliationClass2 data, int index )
    {
        // Used by the affiliation list and by the single no-affiliation button; negative font IDs
        // become 0 before they are stored.
        if ( isLoginWait ) { return; }
        // フォントIDを-1で返ってきた際に0を入れる
        if ( data.fontId <= -1 )
        {
            data.fontId = 0;
        }
        Send2Action( data, index );
        PlayData.Instance.isOrganization = true;
        // Clearing both flags lets Affiliation leave the isAffSel wait and then the selection
        // loop.
        isAffSel = false;
        isMultipleGroups = false;
    }

    void Send2Action( OrganizationLoginAddUnitListResponse2.AffiliationClass2 data, int index )
    {
        // Shared by Send2Org and Send2Aff: copies the entry's organisation, affiliation, material
        // and font IDs into PlayData.
        PlayData.Instance.isOrganizationID = data.OrganizationID;
        PlayData.Instance.isAffiliationID = data.affiliationID;    //所属IDに値を保存
        PlayData.Instance.isTeachingMaterialsID = data.teachingMaterialsId;    //教材IDに値を保存
        PlayData.Instance.fontID = data.fontId;　//フォントIDに値を保存
        Debug.Log("フォントID＝" + data.fontId.ToString());
        Debug.Log("教材ID＝" + PlayData.Instance.isTeachingMaterialsID.ToString());
        // Restores LoginId from the QR result when there is one, so a QR login keeps its QR login
        // ID after the selection.
        if(PlayData.Instance.isQRReaderControllerReadResult != null)
        {
            PlayData.Instance.LoginId = PlayData.Instance.isQRReaderControllerReadResult.loginId;

        }
    }

    /// <summary>
    /// The continue button is wired to the Download scene only when all three continuation IDs are
    /// non-zero; Affiliation sets the unit and contents IDs to 0 shortly before calling this
    /// method.
    /// </summary>
    void SetContinueButton()
    {
        // 続きから始めるボタン表示（テキストの再生途中で止めていた情報がある時）
        if ( PlayData.Instance.continuationTeachingMaterialsId != 0
            && PlayData.Instance.continuationUnitId != 0
            && PlayData.Instance.continuationContentsId != 0 )
        {
            m_continueButton.onClick.RemoveAllListeners();
            m_continueButton.onClick.AddListener( () =>
            {
                SceneChanger.LoadScene( SceneChanger.Scene.Download, SceneChanger.TransType.Loading );

            } );
            // The top padding of the scroll content changes with the button's visibility: 113 when
            // the continue button is wired and 32 when it is hidden.
            m_scrollContentLayoutGroup.padding.top = 113;
        }
        else
        {
            m_continueButton.gameObject.SetActive( false );
            m_scrollContentLayoutGroup.padding.top = 32;
        }
    }
}
