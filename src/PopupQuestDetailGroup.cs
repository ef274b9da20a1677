/*
 * Shows a details popup for one organization lesson content item and starts that item when the
 * user confirms. SetRole stores the content record, fills the title and picks an explanation text
 * from the record's contentCase, lpt and mode fields. Initialize reads the same record, so SetRole
 * must have stored one first; it wires both buttons, plays an animation chosen from lpt and mode,
 * and loads a texture chosen by content case. The OK button runs the QuestStart coroutine, which
 * writes the selection into the shared PlayData singleton and waits for LessonApiData.LessonStart;
 * it then either closes the popup and loads a scene or releases the popup. One isWait flag, shared
 * by both buttons, lets only the first press act. DebugQuestionInfo builds a set of up to five
 * random questions from asset bundles.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Project.Common.WebApiManager;
using UnityEngine.Events;
using ToolSystem;

/// <summary>
/// Derives from PopupBase, which supplies the overridden Initialize and the ClosePopup method that
/// takes a callback; every scene load here is done inside such a callback.
/// </summary>
public class PopupQuestDetailGroup : PopupBase
{
    /// <summary>
    /// Filled with the content title in SetRole. Case 718 in QuestStart reads this text back as the
    /// small item name, so it must still hold the title when OK is pressed.
    /// </summary>
    [SerializeField] public Text title = null;
    /// <summary>
    /// SetRole empties this label before its lookup, so any content case, mode or lpt combination
    /// without a matching branch shows an empty explanation.
    /// </summary>
    [SerializeField] public Text gameExplain = null;
    /// <summary>
    /// Initialize takes the LayoutUGUIButton on this component's object and subscribes
    /// OkButton_OnClick to it.
    /// </summary>
    [SerializeField] public ToolSystem.Gfx.UguiInfoComponent okButton = null;
    /// <summary>
    /// Initialize subscribes CancelButton_OnClick through the LayoutUGUIButton on this component's
    /// object.
    /// </summary>
    [SerializeField] public ToolSystem.Gfx.UguiInfoComponent cancelButton = null;

    /// <summary>
    /// Animation holder. Initialize passes its View a two-character code string, or "non" when no
    /// branch matches, through StartAnimGoStop.
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.UguiInfoComponent isTblMode = null;
    /// <summary>
    /// Raw image whose texture Initialize loads from Resources, using a path chosen by content
    /// case.
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.RawImageEx isRaw = null;

    /// <summary>
    /// Content record passed to SetRole. It stays null until then, and Initialize, SetRole,
    /// QuestStart and DebugQuestionInfo all dereference it without a check.
    /// </summary>
    private OrganizationLessonListResponse.ContentList data = null;
    /// <summary>
    /// Component added in Initialize. QuestStart yields on its LessonStart and then reads
    /// isOrganizationStartResponse, so Initialize must have run before OK is pressed.
    /// </summary>
    private Project.StudyHome.LessonApiData isLessonApiData = null;

    /// <summary>
    /// Count from SetRole. QuestStart copies it into PlayData.isOrganizationCount inside the close
    /// callbacks, except in case 619.
    /// </summary>
    private int isCnt = 0;
    /// <summary>
    /// Set by the first OK or Cancel press and never cleared in this class. After that, later
    /// presses only play the sound, including after a failed start that released the popup.
    /// </summary>
    private bool isWait = false;

    /// <summary>
    /// 初期化処理
    /// </summary>
    public override void Initialize()
    {
        // A new LessonApiData component is added on each Initialize call. The field always refers
        // to the most recently added one, which QuestStart then uses.
        isLessonApiData = this.gameObject.AddComponent<Project.StudyHome.LessonApiData>();
        // Wires the OK click to OkButton_OnClick. AddListener adds one more subscriber on each
        // call.
        okButton.GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);
        // Wires the Cancel click to CancelButton_OnClick in the same way as the OK button.
        cancelButton.GetComponent<ToolSystem.Gfx.LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);

        // Default animation code, kept when lpt, content case and mode fall outside every branch
        // below.
        string isAnim = "non";
        // lpt 0 takes its code from mode, while lpt 1, 2 and 3 map straight to 00, 01 and 02
        // whatever the mode. For example, lpt 0 with content case 403 and mode 3 gives 05, and lpt
        // 2 gives 01. A negative lpt or one above 3 keeps non.
        switch (data.lpt)
        {
            case 0:
                {
                    // With lpt 0, content case 403 has no entry for mode 2, so mode 2 keeps non,
                    // while every other case maps mode 2 to 04. Mode 1 gives 04 for case 403 but
                    // 03 for the rest, and mode 3 gives 05 in both branches.
                    if (data.contentCase == 403)
                    {
                        switch (data.mode)
                        {
                            case 0: break;
                            case 1: isAnim = "04"; break;
                            case 3: isAnim = "05"; break;
                        }
                    }
                    else
                    {
                        switch (data.mode)
                        {
                            case 0: break;
                            case 1: isAnim = "03"; break;
                            case 2: isAnim = "04"; break;
                            case 3: isAnim = "05"; break;
                        }
                    }
                    break;
                }
            case 1: isAnim = "00"; break;
            case 2: isAnim = "01"; break;
            case 3: isAnim = "02"; break;
        }

        // Plays the chosen code, including non when nothing matched, so the animation component
        // must accept that string.
        isTblMode.View.StartAnimGoStop(isAnim);

        // Default texture path. It equals the path for case 101, so case 619 and any other
        // unlisted content case show the same image as 101.
        string isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_09";
        // Maps each content case to one texture file. The file suffixes do not follow the order of
        // the cases: for example 507 loads 04 and 508 loads 03, and 717 loads 17 while 718 loads
        // 16.
        switch (data.contentCase) {
            case 101: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_09"; break;
            case 302: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_06"; break;
            case 403: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_07"; break;
            case 504: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_00"; break;
            case 505: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_01"; break;
            case 506: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_02"; break;
            case 507: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_04"; break;
            case 508: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_03"; break;
            case 509: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_05"; break;
            case 510: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_11"; break;
            case 511: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_12"; break;
            case 612: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_08"; break;
            case 613: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_10"; break;
            case 714: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_13"; break;
            case 715: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_14"; break;
            case 716: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_15"; break;
            case 717: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_17"; break;
            case 718: isUrl = "Textures/popup_quest_detail_group/p_q_d_g_contents_16"; break;
        }
        // Resources.Load returns null when nothing exists at the path, and the as cast gives null
        // for an asset that is not a Texture2D. Either way the raw image ends up with no texture
        // and no exception is raised.
        isRaw.texture = Resources.Load(isUrl) as Texture2D;
    }

    /// <summary>
    /// Stores the record and count, then fills both labels. inChiled chooses which of the two
    /// wording sets below supplies the explanation. Button wiring, animation and texture are left
    /// to Initialize, which reads the record stored here.
    /// </summary>
    public void SetRole(OrganizationLessonListResponse.ContentList inData, bool inChiled, int inCnt)
    {
        // Kept for QuestStart, which copies it into PlayData just before the scene loads.
        isCnt = inCnt;
        // Must be stored before the label code below and before Initialize, since both read it.
        data = inData;

        title.text = data.title;
        // Cleared first, so a case with no branch ends up empty instead of keeping earlier text.
        gameExplain.text = "";

        // Logs the four values that drive the explanation branches below.
        Debug.Log("SetRole "+ inChiled.ToString() + ": " + data.contentCase.ToString() + ": " + data.lpt.ToString() + ": " + data.mode.ToString());

        // First wording set. Cases 510, 511 and 717 are listed here with no text, and 619 is not
        // listed at all, so all four show an empty explanation in this set.
        if (inChiled)
        {
            switch (data.contentCase)
            {
                case 510: break;
                case 511: break;
                case 717: break;
                // Case 101 picks its text by lpt alone. lpt 0, or any value above 3, leaves the
                // label empty.
                case 101:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "お手本をみながらいってみよう！\nたくさんしゃべってみにつけよう！"; break;
                            case 2: gameExplain.text = "空白のなかをおもいだしながらいってみよう！\nぶんしょうをおぼえていこう！"; break;
                            case 3: gameExplain.text = "お手本なしでいってみよう！\n正しい文がいえるかな？"; break;
                        }
                        break;
                    }
                // Case 302 has one fixed text whatever the lpt and mode.
                case 302:
                    {
                        gameExplain.text = "エミーのせつめいをきいていってみよう！\nぶんのいみをしっておこう！";
                        break;
                    }
                // Cases 504, 505, 506, 508 and 509 switch on mode 1 to 3, and mode 0 leaves the
                // label empty. Cases 504, 506 and 508 use the same three texts.
                case 504:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！"; break;
                            case 2: gameExplain.text = "お手本につづけていってみよう！\n正しいアクセントをおぼえてね！"; break;
                            case 3: gameExplain.text = "こたえたあとに正しいたんごをきいてみよう！"; break;
                        }
                        break;
                    }
                // Same as 504 except for the mode 3 text.
                case 505:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！"; break;
                            case 2: gameExplain.text = "お手本につづけていってみよう！\n正しいアクセントをおぼえてね！"; break;
                            case 3: gameExplain.text = "こたえたあとに正しいすうじをきいてみよう！"; break;
                        }
                        break;
                    }
                // Same three texts as 504.
                case 506:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！"; break;
                            case 2: gameExplain.text = "お手本につづけていってみよう！\n正しいアクセントをおぼえてね！"; break;
                            case 3: gameExplain.text = "こたえたあとに正しいたんごをきいてみよう！"; break;
                        }
                        break;
                    }
                // Case 507 uses one text for every mode.
                case 507:
                    {
                        gameExplain.text = "テーマにそって正しいたんごをいおう！";
                        break;
                    }
                // Same three texts as 504 and 506.
                case 508:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！"; break;
                            case 2: gameExplain.text = "お手本につづけていってみよう！\n正しいアクセントをおぼえてね！"; break;
                            case 3: gameExplain.text = "こたえたあとに正しいたんごをきいてみよう！"; break;
                        }
                        break;
                    }
                // Differs from 504 in both the mode 2 and the mode 3 texts, while sharing the mode
                // 1 text.
                case 509:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！"; break;
                            case 2: gameExplain.text = "お手本につづけていってみよう！\nただしいイントネーションをおぼえてね！"; break;
                            case 3: gameExplain.text = "こたえたあとに正しい文をきいてみよう！"; break;
                        }
                        break;
                    }
                // Case 612 uses the same three lpt texts as case 101 in this set.
                case 612:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "お手本をみながらいってみよう！\nたくさんしゃべってみにつけよう！"; break;
                            case 2: gameExplain.text = "空白のなかをおもいだしながらいってみよう！\nぶんしょうをおぼえていこう！"; break;
                            case 3: gameExplain.text = "お手本なしでいってみよう！\n正しい文がいえるかな？"; break;
                        }
                        break;
                    }
                // Case 613 has one fixed text.
                case 613:
                    {
                        gameExplain.text = "もんだいにチャレンジしよう！\nぜんもんせいかいをめざそう！";
                        break;
                    }
                // Case 403 switches on mode and then on lpt. Modes 1 and 3 use identical texts,
                // mode 2 has its own three, and mode 0 or lpt 0 leaves the label empty.
                case 403:
                    {
                        switch (data.mode)
                        {
                            case 1:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "お手本をみながらいってみよう！\nたくさんしゃべってみにつけよう！"; break;
                                        case 2: gameExplain.text = "空白のなかをおもいだしながらいってみよう！\nぶんしょうをおぼえていこう！"; break;
                                        case 3: gameExplain.text = "お手本なしでいってみよう！\nただしい文が言えるかな？"; break;
                                    }
                                    break;
                                }
                            case 2:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "お手本をみながらよんでみよう！\nおとについていけるようにがんばろう！"; break;
                                        case 2: gameExplain.text = "空白のなかをおもいだしながらよんでみよう！\nおとについていけるようにがんばろう！"; break;
                                        case 3: gameExplain.text = "お手本なしでよんでみよう！\nおとについていけるようにがんばろう！"; break;
                                    }
                                    break;
                                }
                            case 3:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "お手本をみながらいってみよう！\nたくさんしゃべってみにつけよう！"; break;
                                        case 2: gameExplain.text = "空白のなかをおもいだしながらいってみよう！\nぶんしょうをおぼえていこう！"; break;
                                        case 3: gameExplain.text = "お手本なしでいってみよう！\nただしい文が言えるかな？"; break;
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // Cases 714, 715 and 716 each have one fixed text that ignores both lpt and mode.
                case 714:
                    {
                        gameExplain.text = "たんごをならびかえて正しい文をつくろう！";
                        break;
                    }
                case 715:
                    {
                        gameExplain.text = "フォニックスをつかってたんごをつくろう！";
                        break;
                    }
                case 716:
                    {
                        gameExplain.text = "出てきたえいたんごから\nしゅんかんでせいかいをえらぼう！";
                        break;
                    }
                // Case 718 picks its text by lpt. All three texts share the same first line and
                // differ only in the second.
                case 718:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "アルファベットを書くれんしゅうをしよう！\nなぞりに合わせてていねいに書こう！"; break;
                            case 2: gameExplain.text = "アルファベットを書くれんしゅうをしよう！\nお手本を見て、形に気をつけて書こう！"; break;
                            case 3: gameExplain.text = "アルファベットを書くれんしゅうをしよう！\n文字の形やいちに気をつけて書こう！"; break;
                        }
                        break;
                    }
            }
        }
        else
        {
            // Second wording set. Here case 510 gets a fixed text and 511 switches on mode, while
            // 717 is still listed without text and 619 is still missing, so those two stay empty.
            switch (data.contentCase)
            {
                // Picks the text by lpt. lpt 0 leaves the label empty.
                case 101:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって英文を身につけよう！"; break;
                            case 2: gameExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話しておぼえよう！"; break;
                            case 3: gameExplain.text = "お手本なしで発話してみよう！\n正しい英文を自由に使いこなそう！"; break;
                        }
                        break;
                    }
                // One fixed text, as in the first set.
                case 302:
                    {
                        gameExplain.text = "エミーの説明を聞いて発話してみよう！\n文章の意味をここできちんと理解しよう！";
                        break;
                    }
                // Cases 504, 505, 506 and 508 share all three mode texts in this set, unlike the
                // first set where the mode 3 text of 505 differs.
                case 504:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいアクセントを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                case 505:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいアクセントを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                // Same three texts as 504 and 505.
                case 506:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいアクセントを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                // One text for every mode.
                case 507:
                    {
                        gameExplain.text = "テーマにそって正しい単語を発話しよう！";
                        break;
                    }
                // Same three texts as 504.
                case 508:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいアクセントを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                // Differs from 504 only in the mode 2 text.
                case 509:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいイントネーションを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                // Unlike the first set, case 510 has a fixed text here.
                case 510:
                    {
                        gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！";
                        break;
                    }
                // Case 511 gets text only in this set, using the same three mode texts as 509.
                case 511:
                    {
                        switch (data.mode)
                        {
                            case 1: gameExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！"; break;
                            case 2: gameExplain.text = "お手本につづけて発話しよう！\n正しいイントネーションを身につけよう！"; break;
                            case 3: gameExplain.text = "問題を答えた後に正しい発話をたしかめよう！"; break;
                        }
                        break;
                    }
                // Same as case 101 in this set except for the second line of the lpt 2 text.
                case 612:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって英文を身につけよう！"; break;
                            case 2: gameExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話して記憶定着させよう！"; break;
                            case 3: gameExplain.text = "お手本なしで発話してみよう！\n正しい英文を自由に使いこなそう！"; break;
                        }
                        break;
                    }
                // One fixed text.
                case 613:
                    {
                        gameExplain.text = "出題された問題に正しく答えよう！\n全問正解を目指そう！";
                        break;
                    }
                // Same layout as the first set's 403 branch: modes 1 and 3 are identical, and mode
                // 2 has its own three lpt texts.
                case 403:
                    {
                        switch (data.mode)
                        {
                            case 1:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって英文を身につけよう！"; break;
                                        case 2: gameExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話して記憶定着させよう！"; break;
                                        case 3: gameExplain.text = "お手本なしで発話してみよう！\n正しい英文を自由に使いこなそう！"; break;
                                    }
                                    break;
                                }
                            case 2:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "発話文を見ながら発話してみよう！\n音声についていけるようにがんばろう！"; break;
                                        case 2: gameExplain.text = "空白部分を思い出しながら発話しよう！\n音声についていけるようにがんばろう！"; break;
                                        case 3: gameExplain.text = "お手本なしで発話してみよう！\n音声についていけるようにがんばろう！"; break;
                                    }
                                    break;
                                }
                            case 3:
                                {
                                    switch (data.lpt)
                                    {
                                        case 1: gameExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって英文を身につけよう！"; break;
                                        case 2: gameExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話して記憶定着させよう！"; break;
                                        case 3: gameExplain.text = "お手本なしで発話してみよう！\n正しい英文を自由に使いこなそう！"; break;
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // Cases 714, 715 and 716 each keep one fixed text.
                case 714:
                    {
                        gameExplain.text = "順番と活用に注意して正しい英文を作ろう！";
                        break;
                    }
                case 715:
                    {
                        gameExplain.text = "フォニックスを使ってたん語を作ろう！";
                        break;
                    }
                case 716:
                    {
                        gameExplain.text = "出てきた英単語から瞬間的に正解を選ぼう！";
                        break;
                    }
                // Picks by lpt, with all three texts sharing their first line.
                case 718:
                    {
                        switch (data.lpt)
                        {
                            case 1: gameExplain.text = "アルファベットを書く練習をしよう！\nなぞりに合わせてていねいに書こう！"; break;
                            case 2: gameExplain.text = "アルファベットを書く練習をしよう！\nお手本を見て、形に気をつけて書こう！"; break;
                            case 3: gameExplain.text = "アルファベットを書く練習をしよう！\n文字の形や位置に気をつけて書こう！"; break;
                        }
                        break;
                    }
                // Listed without text, so the label stays empty, the same as in the first set.
                case 717:
                    {
                        break;
                    }
            }
        }
    }


    /// <summary>
    /// 決定ボタンを押下した際の処理
    /// </summary>
    public void OkButton_OnClick()
    {
        // 決定の効果音を再生
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Only the first press starts QuestStart. The sound above plays on every press, ignored
        // ones included.
        if (!isWait)
        {
            isWait = true;
            // Run as a coroutine because QuestStart has to yield while LessonStart completes.
            StartCoroutine(QuestStart());
        }
    }

    /// <summary>
    /// 取消ボタンを押下した際の処理
    /// </summary>
    public void CancelButton_OnClick()
    {
        // 決定の効果音を再生
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        // Shares isWait with the OK button, so cancelling after OK, or pressing OK after
        // cancelling, does nothing beyond the sound.
        if (!isWait)
        {
            isWait = true;
            // The release from PopupManager is passed as the ClosePopup callback, so it happens
            // only when ClosePopup invokes it.
            this.ClosePopup(() =>
            {
                PopupManager.ReleasePopupQuestDetailGroup();
            });
        }
    }

    /// <summary>
    /// Writes the selected content's settings into PlayData, calls the start API and routes to a
    /// scene by content case. The settings shared by all cases are written before the API call.
    /// Per-case training types, question lists and mini game values are written inside the
    /// ClosePopup callback, just before LoadScene. A content case with no branch writes only the
    /// shared settings and leaves the popup open with isWait still set.
    /// </summary>
    private IEnumerator QuestStart()
    {
        // Yields once, so the work below starts on the frame after the click.
        yield return null;

        // Small item carrying only an ID; SetPlayGameInfo receives it to identify the game.
        SmallItem isSI = new SmallItem();
        isSI.id = data.contentID;

        // When the test flag is set, case 716 uses a fixed ID in place of the content ID. The
        // LessonStart calls below still send data.contentID.
        if (Project.Common.PlayData.Instance.isOrgTestFlg && data.contentCase == 716)
        {
            isSI.id = 71600001;
        }

        // Called before any PlayGameInfo field is written below, since those writes go to the
        // PlayGameInfo that this call leaves in place.
        Project.Common.PlayData.Instance.SetPlayGameInfo(isSI);

        // Keeps the raw lpt value beside LPTMode, because the mapping below folds lpt 0 and 1
        // together.
        Project.Common.PlayData.Instance.PlayGameInfo.bkLptMode = data.lpt;
        // レッスンプロセスごとに分岐
        switch (data.lpt)
        {
            // lpt 0 and 1 both become Learn, 2 becomes Practice and 3 becomes Try. Any other value
            // leaves LPTMode as PlayData already had it.
            case 0: Project.Common.PlayData.Instance.LPTMode = PlayData.LPT.Learn; break;
            case 1: Project.Common.PlayData.Instance.LPTMode = PlayData.LPT.Learn; break;
            case 2: Project.Common.PlayData.Instance.LPTMode = PlayData.LPT.Practice; break;
            case 3: Project.Common.PlayData.Instance.LPTMode = PlayData.LPT.Try; break;
        }

        // モード選択
        switch (data.mode)
        {
            // Mode 0 sets SayItMode to Non but leaves SelectedSpeachTrainingType unchanged. Modes
            // 1 to 3 set both fields; for example, mode 2 gives Repeat and Shadowing. Any other
            // value changes neither field.
            case 0: Project.Common.PlayData.Instance.SelectedSayItMode = Project.Common.PlayData.SayItMode.Non; break;
            case 1: Project.Common.PlayData.Instance.SelectedSayItMode = Project.Common.PlayData.SayItMode.Quiz;
                Project.Common.PlayData.Instance.SelectedSpeachTrainingType = Project.Common.PlayData.SpeachTrainingType.Repeat;
                break;
            case 2: Project.Common.PlayData.Instance.SelectedSayItMode = Project.Common.PlayData.SayItMode.Repeat;
                Project.Common.PlayData.Instance.SelectedSpeachTrainingType = Project.Common.PlayData.SpeachTrainingType.Shadowing;
                break;
            case 3: Project.Common.PlayData.Instance.SelectedSayItMode = Project.Common.PlayData.SayItMode.Check;
                Project.Common.PlayData.Instance.SelectedSpeachTrainingType = Project.Common.PlayData.SpeachTrainingType.Check;
                break;
        }

        // クエストコンテンツ反映
        Debug.Log("開始するクエストID：" + Project.Common.PlayData.Instance.SelectedCategory.ToString() + " " + Project.Common.PlayData.Instance.PlayGameId);

        // The integer is cast straight to the ContentCase enum. C# allows a value with no named
        // member, and it is stored as is.
        Project.Common.PlayData.Instance.PlayGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)data.contentCase;

        // Every branch except the test path of 715 first yields on LessonStart and then checks
        // isOrganizationStartResponse. A non-null value closes the popup and loads the scene; null
        // releases the popup through PopupManager with no scene change.
        switch (data.contentCase)
        {
            // Case 101 sets no training type and only records the count before loading Quest, so
            // whatever SelectedTrainingType PlayData already held stays in place.
            case 101:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.Quest, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Sets MiniLesson as the training type inside the callback, then loads the MiniLesson
            // scene.
            case 302:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.MiniLesson;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.MiniLesson, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
            // Sets SpeachTraining and loads the organization speech training scene. SayItMode and
            // SpeachTrainingType keep the values the mode switch wrote above.
            case 403:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SpeachTrainingORG, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Cases 504 to 511 all load SayIt with training type SayIt and differ mainly in
            // SayItType. Each one calls Shuffle on the response's question list unless
            // isQuestRandomDebug is set, then assigns that questionInfo to PlayGameInfo.
            case 504:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.WhatsThis;

                            // Shuffle runs before the assignment below, so when randomising is on
                            // the scene gets the list in its shuffled order.
                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Same flow as 504, with SayItType Numbers.
            case 505:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {

                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.Numbers;
                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Same flow as 504, with SayItType Pronunciation.
            case 506:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.Pronunciation;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Case 507 also forces SayItMode to Quiz, which overrides the value set from
            // data.mode, because this write runs later inside the callback.
            case 507:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.GiveExamples;
                            Project.Common.PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Same flow as 504, with SayItType TranslateWords.
            case 508:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.TranslateWords;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Same flow as 504, with SayItType TranslateSentences.
            case 509:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.TranslateSentences;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Case 510 forces Quiz in the same way as 507 and uses SayItType TOEICQuiz.
            case 510:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.TOEICQuiz;
                            Project.Common.PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);

                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // Same flow as 504 with DescribeThePictures; the mode chosen from data.mode stays in
            // effect.
            case 511:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
                            Project.Common.PlayData.Instance.SelectedSayItType = PlayData.SayItType.DescribeThePictures;

                            if (!Project.Common.PlayData.Instance.isQuestRandomDebug)
                            {
                                isLessonApiData.isOrganizationStartResponse.questionInfo.questionList.Shuffle();
                            }

                            Project.Common.PlayData.Instance.PlayGameInfo.questionInfo = isLessonApiData.isOrganizationStartResponse.questionInfo;
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SayIt, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
            // Cases 612 and 613 both load RolePlay and differ only in RolePlayType. Neither one
            // copies question data from the response.
            case 612:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
                            Project.Common.PlayData.Instance.SelectedRolePlayType = PlayData.RolePlayType.Interview;

                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.RolePlay, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
            // Same flow as 612, with RolePlayType SpeakingCheck.
            case 613:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
                            Project.Common.PlayData.Instance.SelectedRolePlayType = PlayData.RolePlayType.SpeakingCheck;

                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.RolePlay, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
            // Case 619 writes the content ID before ClosePopup instead of inside the callback, and
            // sets no organization count before loading AITalk. It has no texture or explanation
            // entry of its own.
            case 619:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        Project.Common.PlayData.Instance.isContentID = data.contentID;
                        ClosePopup(() => {
                            SceneChanger.LoadScene(SceneChanger.Scene.AITalk, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
            // Cases 714 to 717 each create a new MiniGameStart with levelMagnification 10,
            // penaltySec 5 and limitTime 180, replacing any previous one in PlayData before their
            // game scene loads.
            case 714:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Sentence;
                            Project.Common.PlayData.Instance.MiniGameStart = new MiniGameStart();
                            Project.Common.PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;
                            Project.Common.PlayData.Instance.MiniGameStart.penaltySec = 5;
                            Project.Common.PlayData.Instance.MiniGameStart.limitTime = 180;

                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.SentenceGame, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            // The test-flag path never yields, so the popup starts closing in the same frame as
            // the shared PlayData writes. No response check or release path applies there.
            case 715:
                {
                    if (Project.Common.PlayData.Instance.isOrgTestFlg)
                    {
                        //テストモードの場合は、英語学習に進む為、クエスト完了通信はしない。
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Phonics;
                            Project.Common.PlayData.Instance.MiniGameStart = new MiniGameStart();
                            Project.Common.PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;
                            Project.Common.PlayData.Instance.MiniGameStart.penaltySec = 5;
                            Project.Common.PlayData.Instance.MiniGameStart.limitTime = 180;

                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.PhonicsGame, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        // Outside test mode, 715 follows the usual start-and-check flow with the
                        // same mini game values as the test path.
                        yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                        if (isLessonApiData.isOrganizationStartResponse != null)
                        {
                            ClosePopup(() => {
                                Project.Common.PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Phonics;
                                Project.Common.PlayData.Instance.MiniGameStart = new MiniGameStart();
                                Project.Common.PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;
                                Project.Common.PlayData.Instance.MiniGameStart.penaltySec = 5;
                                Project.Common.PlayData.Instance.MiniGameStart.limitTime = 180;

                                Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                                SceneChanger.LoadScene(SceneChanger.Scene.PhonicsGame, SceneChanger.TransType.Loading);
                            });
                        }
                        else
                        {
                            PopupManager.ReleasePopupQuestDetailGroup();
                        }
                    }
                    break;
                }
            // Cases 716 and 717 both select Lightning and load LightningGame. Under the test flag,
            // case 716 carries the fixed ID set earlier.
            case 716:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Lightning;
                            Project.Common.PlayData.Instance.MiniGameStart = new MiniGameStart();
                            Project.Common.PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;
                            Project.Common.PlayData.Instance.MiniGameStart.penaltySec = 5;
                            Project.Common.PlayData.Instance.MiniGameStart.limitTime = 180;


                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.LightningGame, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            case 717:
                {
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Lightning;
                            Project.Common.PlayData.Instance.MiniGameStart = new MiniGameStart();
                            Project.Common.PlayData.Instance.MiniGameStart.levelMagnification = 10.0f;
                            Project.Common.PlayData.Instance.MiniGameStart.penaltySec = 5;
                            Project.Common.PlayData.Instance.MiniGameStart.limitTime = 180;

                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.LightningGame, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }

                    break;
                }
            case 718:
                {
                    // Writes the popup title into PlayGameInfo.smallItem before the API call.
                    // PlayGameInfo.smallItem must therefore be non-null at this point, and
                    // title.text still holds what SetRole wrote.
                    Project.Common.PlayData.Instance.PlayGameInfo.smallItem.smallItemName = title.text;
                    yield return isLessonApiData.LessonStart(data.contentCase, data.contentID);
                    if (isLessonApiData.isOrganizationStartResponse != null)
                    {
                        ClosePopup(() => {
                            Project.Common.PlayData.Instance.isOrganizationCount = isCnt;
                            SceneChanger.LoadScene(SceneChanger.Scene.WriteWordsGame, SceneChanger.TransType.Loading);
                        });
                    }
                    else
                    {
                        PopupManager.ReleasePopupQuestDetailGroup();
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// Builds a QuestionInfo of up to five random questions for the current content ID. It first
    /// collects unit IDs from the asset names in the organization bundle. It then reads each unit's
    /// text through DataManager, turns every line into a Question and draws from them without
    /// repeats. The SayIt bundle is loaded before the reading and unloaded after the draw.
    /// </summary>
    private QuestionInfo DebugQuestionInfo(int inId)
    {
        //CASE101の問題発話リスト作成
        string isPath = "org_" + Project.Common.PlayData.Instance.isOrganizationID.ToString() + "_" + Project.Common.PlayData.Instance.isAffiliationID.ToString() + "_" + data.contentID.ToString();
        // The bundle name joins org, organization ID, affiliation ID and content ID with
        // underscores; for example, IDs 3, 7 and 101 give org_3_7_101. A null bundle throws at
        // GetAllAssetNames below.
        AssetBundle isAssetBundle = Project.Common.AssetBundleManager.Instance.GetAssetBundle(isPath);

        // Assetの全名称リストを取得
        List<int> isUnits = new List<int>();
        // Every asset name in the bundle is scanned, and only the path structure is used.
        string[] allNames = isAssetBundle.GetAllAssetNames();
        for (int i = 0; i < allNames.Length; i++)
        {
            string[] name = allNames[i].Split('/');
            Debug.Log(allNames[i] + " : " + name.Length.ToString() + ": " + name[0]);
            // Only paths with at least nine slash-separated parts are read, and the eighth part
            // (index 7) must parse as an integer to count as a unit ID. For example,
            // a/b/c/d/e/f/g/12/x.txt yields unit 12, and a non-numeric eighth part is ignored.
            if (name.Length >= 9)
            {
                string isS = name[7];
                int isL = 0;
                if (int.TryParse(isS, out isL))
                {
                    // Adds each unit ID once, however many assets sit under it, so every unit is
                    // read only once below.
                    if (!isUnits.Contains(isL))
                    {
                        isUnits.Add(isL); //Unitidを決めている
                    }
                }
                Debug.Log(name[7]);
            }
        }

        //定形文選択
        List<Question> isQuestions = new List<Question>();
        // Loaded before GetSayItText is called in the loop, and unloaded after the draw at the end
        // of the method.
        Project.Common.DataManager.Instance.LoadSayItAssetBundle(data.contentID);

        for (int i = 0; i < isUnits.Count; i++)
        {
            Debug.Log("textAsset " + data.contentID.ToString() + ":" + isUnits[i].ToString());
            // A null text asset for a unit is skipped, so that unit adds no questions.
            TextAsset isAsset = Project.Common.DataManager.Instance.GetSayItText(data.contentID, isUnits[i]);
            if (isAsset != null)
            {
                Debug.Log("textAsset " + isAsset.text);

                var isStringReader = new System.IO.StringReader(isAsset.text);
                // Peek returns -1 only at the end of the text, so the loop reads every line,
                // including a last line with no trailing newline.
                while (isStringReader.Peek() > -1)
                {
                    string isS = isStringReader.ReadLine();
                    // Fields are split on the three-character sequence quote, comma, quote. Index
                    // 2 becomes the question and index 3 the hint, so any line, an empty one
                    // included, that yields fewer than four fields throws
                    // IndexOutOfRangeException.
                    string[] isTex = isS.Split(new[] { "\",\"" }, System.StringSplitOptions.None);

                    Question isQ = new Question();
                    // The unit ID is used for both imageId and dictionaryId, and packId is fixed
                    // at 0.
                    isQ.imageId = isUnits[i];

                    isQ.questionText = isTex[2];
                    isQ.hintText = isTex[3];
                    isQ.dictionaryId = isUnits[i];
                    isQ.packId = 0;
                    isQuestions.Add(isQ);
                }
            }
        }

        //5個を選んでコンテンツ制作
        QuestionInfo isQi = new QuestionInfo();
        // questionNum is fixed at 5 even when fewer questions exist. For example, with three
        // parsed questions the loop adds three, skips the last two passes, and questionList ends
        // with three items.
        isQi.questionNum = 5;
        isQi.questionList = new List<Question>();
        for (int i = 0; i < 5; i++)
        {
            if (isQuestions.Count == 0)
            {
                Debug.Log("question null");
                continue;
            }

            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // is always within the list. Removing the pick afterwards stops the same question
            // being drawn twice.
            int isR = Random.Range(0, isQuestions.Count);
            Question isQ = isQuestions[isR];

            isQi.questionList.Add(isQ);

            Debug.Log("question " + i.ToString() + " : " + isQ.imageId.ToString() + " : " + isQ.questionText + " : " + isQ.hintText + " : " + isQ.dictionaryId.ToString());

            isQuestions.RemoveAt(isR);
        }

        // Unloads the SayIt bundle loaded before the reading loop, after all drawing is done.
        Project.Common.DataManager.Instance.UnloadSayItAssetBundle();

        return isQi;
    }
}
