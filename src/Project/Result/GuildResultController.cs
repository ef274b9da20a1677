/*
 * Drives the guild quest result screen and routes the player onward. Start wires the buttons,
 * caches the quest-end data from PlayData and runs EntryPage. EntryPage shows the title, the
 * per-item grade animations, the overall judgement and the delayed sound cues, then enables the
 * next button or the return buttons. The button handlers start coroutines: NextPage moves to the
 * reward or confirm page, ExitPage returns home or restarts the quest, RetryCheck finds the quest
 * again, and TestPlayResult sends an approve or return decision. Every API coroutine shares the
 * one GuildApiData component and reads its isSuccess flag right after yielding on the call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Home;
using Project.Common;
using BestHTTP;
namespace Project.Result
{
    public class GuildResultController : PrefabObjectBase
    {
        [SerializeField] public UguiInfoComponent m_subTitle;
        [SerializeField] public Text m_guildQuestTitle;
        [SerializeField] public UguiInfoComponent m_lptMode;
        [SerializeField] public UguiInfoComponent m_evalType;
        [SerializeField] public UguiInfoComponent m_questEval;
        [SerializeField] public UguiInfoComponent m_otherEval;
        [SerializeField] public UguiInfoComponent m_confirmBg;
        [SerializeField] public UguiInfoComponent m_Effect;
        [SerializeField] public UguiInfoComponent m_perfectEffect;
        [SerializeField] public UguiInfoComponent m_completeEffect;
        [SerializeField] public UguiInfoComponent m_failedEffect;
        [SerializeField] public UguiInfoComponent m_noGradeEffect;
        [SerializeField] public Text m_commentJp;
        [SerializeField] public UguiInfoComponent m_rewardCount;
        [SerializeField] public ImageEx m_rewardIcon;
        [SerializeField] public UguiInfoComponent m_rewardEffect;
        [SerializeField] public UguiInfoComponent m_nextButton;
        [SerializeField] public UguiInfoComponent m_retryButton;
        [SerializeField] public UguiInfoComponent m_returnButtons;
        [SerializeField] public UguiInfoComponent m_guildTopButton;
        [SerializeField] public UguiInfoComponent m_listTopButton;
        [SerializeField] public UguiInfoComponent m_reconfirmButton;
        [SerializeField] public UguiInfoComponent m_confirmEndButton;
        [SerializeField] public UguiInfoComponent m_returnSubMasterButton;
        /// <summary>
        /// Created in Start rather than assigned in the inspector; it holds the last API call's
        /// result, so each coroutine must check isSuccess straight after its own yield.
        /// </summary>
        [HideInInspector] public GuildApiData isGuildApiData;
        private AbsoluteLayout m_root;
        /// <summary>
        /// Cached once in Start from PlayData; EntryPage, TestPlayResult and NextPage all read it,
        /// so Start must run before any of them.
        /// </summary>
        private GuildQuestEnd m_questEnd;
        void Start()
        {
            // Single touch keeps two buttons from firing in the same frame and starting competing
            // scene changes.
            Input.multiTouchEnabled = false;
            isGuildApiData = gameObject.AddComponent<GuildApiData>();
            m_questEnd = PlayData.Instance.GuildQuestEnd;
            // Added before EntryPage starts, because EntryPage fetches it with GetComponent to set
            // the comment text.
            gameObject.AddComponent<TextControl>();
            m_root = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => NextButton_OnClick());
            m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => RetryButton_OnClick());
            m_guildTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => GuildTopButton_OnClick());
            // The list-top button shares the guild-top handler, so both run the same ExitPage
            // path.
            m_listTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => GuildTopButton_OnClick());
            m_reconfirmButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ReconfirmButton_OnClick());
            m_confirmEndButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ConfirmEndButton_OnClick());
            m_returnSubMasterButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => ReturnSubMasterButton_OnClick());
            // The next button stays disabled until EntryPage finishes the judgement animation and
            // decides whether there is a reward or confirm page to show.
            m_nextButton.GetComponent<UguiInfoComponent>().View.enabled = false;
            // Confirm mode shows button layout "06"; a normal play shows "05".
            if (PlayData.Instance.isConfirmGuildQuest)
            {
                (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop("06");
            }
            else
            {
                (m_returnButtons.View as AbsoluteLayout).StartAllAnimGoStop("05");
            }
            // The sub-master return button stays visible only when the quest was played as
            // SUB_MASTER.
            if (m_questEnd.playType != GuildQuestPlayType.SUB_MASTER)
            {
                m_returnSubMasterButton.View.enabled = false;
            }
            StartCoroutine(EntryPage());
        }

        public void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(NextPage());
        }
        public void RetryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(RetryCheck());
        }
        public void GuildTopButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(ExitPage());
        }
        public void ReconfirmButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Despite its name, this runs the restart branch of ExitPage, calling GuildQuestStart
            // and loading the quest scene on success.
            StartCoroutine(ExitPage(true));
        }
        public void ConfirmEndButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Approve sends decision code 1 to GuildTestPlay; the sub-master return button sends
            // code 2.
            StartCoroutine(TestPlayResult(true));
        }

        public void ReturnSubMasterButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(TestPlayResult(false));
        }

        /// <summary>
        /// Pages through the team's quest list until the played quest is found, then opens its
        /// detail popup. The loop only ends on a match, an empty page or a failed GuildTop call.
        /// </summary>
        IEnumerator RetryCheck()
        {
            // Pages are numbered from 1, and each pass requests the next page of the quest list.
            int pageNo = 1;
            bool isFind = false;
            while (!isFind)
            {
                yield return isGuildApiData.GuildTop(pageNo, PlayData.Instance.isGuildId);
                if (isGuildApiData.isSuccess)
                {
                    var list = isGuildApiData.guildTop.guildQuestList;
                    if(list.Count > 0)
                    {
                        // Matches on the id of the quest just played; if several entries match,
                        // only the first is passed to the detail popup.
                        var getList = list.Where(x => x.questId == PlayData.Instance.PlayGameId).ToList();
                        if (getList.Count > 0)
                        {
                            isFind = true;
                            PopupManager.GetPopupGuildQuestDetail(getList[0]);
                            break;
                        }
                        else
                        {
                            pageNo++;
                        }
                    }
                    else
                    {
                        Debug.Log("あったはずのクエスト公開期間終了等でなくなった");
                        // The quest is started directly instead of through the detail popup; on
                        // success the quest scene is loaded.
                        yield return isGuildApiData.GuildQuestStart(PlayData.Instance.isGuildId,
                            PlayData.Instance.PlayGameId,
                            PlayData.Instance.PlayGameInfo.smallItem.shareId,
                            PlayData.Instance.isConfirmGuildQuest ? 1 : 0
                        );
                        if (isGuildApiData.isSuccess)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.GuildQuest, SceneChanger.TransType.Loading);
                            yield break;
                        }
                        else
                        {
                            StartCoroutine(ExitPage()); //結果は表示されているのでとりあえずクエスト画面にいかせてしまおう
                            yield break;
                        }
                    }
                }
                else
                {
                    // A failed list request ends the coroutine quietly, leaving the result screen
                    // as it was.
                    yield break;
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, then reports a test-play decision and returns to the guild home
        /// page.
        /// </summary>
        IEnumerator TestPlayResult(bool isApprove)
        {
            bool isOk = false;
            // The message is chosen by isApprove, so one popup path serves both buttons.
            var message = isApprove ? "確認を終了しますか？" : "クエストを返却しますか？";
            PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>().OkCancelPopup(PopupS_Controller.TitleType.Empty,
                PopupS_Controller.InfoLevel.Normal, message, () =>
                {
                    isOk = true;
                    PopupManager.ReleasePopup();
                }, PopupManager.ReleasePopup);
            // Polls each frame until the OK/cancel popup is released; isOk is true only if the OK
            // callback ran.
            while (PopupManager.IsExistPopUp())
            {
                yield return null;
            }
            if (isOk)
            {
                // Sends 1 to approve and 2 to return. A failed call ends here and stays on the
                // screen, with no message.
                yield return isGuildApiData.GuildTestPlay(PlayData.Instance.isGuildId, m_questEnd.questId, isApprove ? 1 : 2);
                if (isGuildApiData.isSuccess)
                {
                    // Releases any popup still open before either outcome, then waits one frame so
                    // the release takes effect before the next popup or scene load.
                    PopupManager.ReleasePopup();
                    yield return (null);
                    if (isApprove)
                    {
                        PlayData.Instance.isPageTop = PlayData.Category.Guild;
                        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                    }
                    else
                    {
                        // Returning the quest adds a second OK popup, and the scene change waits
                        // until that popup is dismissed.
                        PopupManager.GetOkPopupSmall("クエストを返却しました。",
                        () => {
                            PopupManager.ReleasePopup();
                            PlayData.Instance.isPageTop = PlayData.Category.Guild;
                            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Plays the opening sequence; the per-item grade setup yields one frame per item, and the
        /// judgement stage waits until its animation stops.
        /// </summary>
        public IEnumerator EntryPage()
        {
            m_subTitle.View.StartAnimGoStop("00");
            m_guildQuestTitle.text = m_questEnd.questName;
            // The lpt value is shown one lower: lpt 0 selects "non", and lpt 3 selects "02".
            if (m_questEnd.lpt == 0)
            {
                m_lptMode.View.StartAnimGoStop("non");
            }
            else
            {
                m_lptMode.View.StartAnimGoStop((m_questEnd.lpt - 1).ToString("00"));
            }
            m_root.StartAllAnimGoStop("st_wait_k01", "st_stop_k01");
            // Waits one frame after starting the root animation before sizing the comment box and
            // setting its text.
            yield return (null);
            m_commentJp.GetComponent<RectTransform>().sizeDelta = new Vector2(420, 142);
            // Initialize is called before GetCommnent, and the comment is chosen from all four
            // grades together.
            EvalComment.Initialize();
            var commnetData = EvalComment.GetCommnent(m_questEnd.pronunciationEval, m_questEnd.impressionEval, m_questEnd.fluencyEval, m_questEnd.talkEval);
            GetComponent<TextControl>().SetText(m_commentJp, commnetData.commentJp);



            AbsoluteLayout evalEffectAbs;
            // A talk grade of 7 switches to the alternate evaluation layout and type "01"; every
            // other value uses the quest layout and type "00".
            if (m_questEnd.talkEval == 7)
            {
                (m_evalType.View as AbsoluteLayout).StartAllAnimGoStop("01");
                evalEffectAbs = m_otherEval.View as AbsoluteLayout;
            }
            else
            {
                (m_evalType.View as AbsoluteLayout).StartAllAnimGoStop("00");
                evalEffectAbs = m_questEval.View as AbsoluteLayout;
            }
            evalEffectAbs.StartAllAnimGoStop("st_wait_k01", "st_in");

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ResulSE15);
            int rank = 0;
            // Child index i maps to one grade: 0 pronunciation, 1 impression, 2 fluency, 3 talk.
            // Any index past 3 keeps the rank from the previous pass.
            for (int i = 0; i < evalEffectAbs.viewCount; i++)
            {
                switch (i)
                {
                    case 0:
                        rank = m_questEnd.pronunciationEval;
                        break;
                    case 1:
                        rank = m_questEnd.impressionEval;
                        break;
                    case 2:
                        rank = m_questEnd.fluencyEval;
                        break;
                    case 3:
                        rank = m_questEnd.talkEval;
                        break;

                }
                var ab = evalEffectAbs[i] as AbsoluteLayout;
                // Only children with exactly four sub-views get grade-specific animations;
                // sub-view 3 falls to the default case and is left alone.
                if(ab.viewCount == 4)
                {
                    for (int j = 0; j < ab.viewCount; j++)
                    {
                        switch (j)
                        {
                            case 0:
                                (ab[j] as AbsoluteLayout)[0].StartAnimGoStop(rank <= 2 ? "01" : "00"); break;
                            case 1:
                                var intTalk = ab[j] as AbsoluteLayout;
                                // Ranks 1 and 2 start three sub-animations at once. Higher ranks
                                // play the fourth sub-view only, 0.7 seconds later through
                                // DelayEffect1.
                                if (rank <= 2)
                                {
                                    intTalk[0].StartAnimLoop("go_in_k02", "st_in_k02");
                                    intTalk[1].StartAnimGoStop("go_in_k02", "st_in_k02");
                                    intTalk[2].StartAnimGoStop("go_in_k02", "st_in_k02");
                                }
                                else
                                {
                                    StartCoroutine(DelayEffect1(intTalk[3]));
                                }
                                break;
                            case 2:
                                string e = "";
                                // The grade frame skips one value: rank 3 gives "02", rank 5 gives
                                // "04", and rank 6 gives "06", so "05" is never produced.
                                if (rank <= 5)
                                {
                                    e = (rank - 1).ToString("00");
                                }
                                else
                                {
                                    e = rank.ToString("00");
                                }
                                (ab[j] as AbsoluteLayout)[0].StartAnimGoStop(e);
                                break;
                            default:
                                break;
                        }
                    }
                }
                evalEffectAbs[i].StartAnimGoStop("st_wait_k01", "st_in");
                // Yields once per item, so each grade starts animating one frame after the
                // previous one.
                yield return (null);
            }
            var judgeEffect = m_Effect.View as AbsoluteLayout;
            AbsoluteLayout judgeAbs;
            // Judgements 1 to 3 each get their own effect and a sound one second later. Any other
            // value, including 0, reuses the failed layout, adds the no-grade mark and plays no
            // judgement sound.
            switch (m_questEnd.judgement)
            {
                case 1://超ドンビシャ
                    judgeEffect.StartAllAnimGoStop("00");
                    judgeAbs = m_perfectEffect.View as AbsoluteLayout;
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultPearfect));
                    break;
                case 2://ドンビシャ
                    judgeEffect.StartAllAnimGoStop("01");
                    judgeAbs = m_completeEffect.View as AbsoluteLayout;
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultComplete));
                    break;
                case 3:
                    judgeEffect.StartAllAnimGoStop("02");
                    judgeAbs = m_failedEffect.View as AbsoluteLayout;
                    StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultFailed));
                    break;
                default:
                    judgeEffect.StartAllAnimGoStop("02");
                    m_noGradeEffect.View.StartAnimGoStop("01");
                    judgeAbs = m_failedEffect.View as AbsoluteLayout;
                    break;

            }
            judgeAbs.StartAllAnimGoStop("st_wait", "st_stop");
            // Blocks the rest of the sequence until every part of the judgement animation has
            // stopped.
            while (judgeAbs.IsPlayingAll())
            {
                yield return null;
            }
            StartCoroutine(DelayPlaySE2());
            // In a normal play, the next button appears only for judgement 1 or 2 with a nonzero
            // reward count. Otherwise the return buttons' parent plays its reward-page animation
            // at once and the next page is skipped. Confirm mode always enables the next button.
            if (!PlayData.Instance.isConfirmGuildQuest)
            {
                if (m_questEnd.judgement == 0 || m_questEnd.judgement > 2 || m_questEnd.reward.GetNum() == 0) //対象外か及第点じゃないか報酬がない
                {
                    m_returnButtons.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_reward", "st_stop_k02");
                }
                else
                {
                    m_nextButton.GetComponent<UguiInfoComponent>().View.enabled = true;
                }
            }
            else
            {
                m_nextButton.GetComponent<UguiInfoComponent>().View.enabled = true;
            }
            StartCoroutine(DelayPlayBGM());
            // The looping logo animation runs only for judgements 1 to 3; the default case keeps
            // its stopped state.
            if (m_questEnd.judgement > 0 && m_questEnd.judgement < 4)
            {
                judgeAbs.StartAllAnimLoop("logo", "loen");
            }
        }
        /// <summary>
        /// Started without being awaited, so the 0.7 second delay runs alongside the grade
        /// sequence.
        /// </summary>
        private IEnumerator DelayEffect1(ViewBase effect)
        {
            yield return new WaitForSeconds(0.7f);
            effect.StartAnimGoStop("go_in_k01", "st_in_k01");
        }
        /// <summary>
        /// Plays the judgement sound one second after its animation starts, without holding up
        /// EntryPage.
        /// </summary>
        private IEnumerator DelayPlaySE1(SoundManager.AudioData audio)
        {
            yield return new WaitForSeconds(1.0f);
            SoundManager.Instance.PlaySE(audio);
        }
        private IEnumerator DelayPlaySE2()
        {
            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ResulSE16);
        }
        /// <summary>
        /// Starts the result music 1.5 seconds after the buttons become available.
        /// </summary>
        private IEnumerator DelayPlayBGM()
        {
            yield return new WaitForSeconds(1.5f);
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Result);
        }
        public IEnumerator NextPage()
        {
            // The first page must finish its out animation, followed by a 0.2 second gap, before
            // the second page animates in.
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");
            while (m_root.IsPlaying())
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.2f);
            if (PlayData.Instance.isConfirmGuildQuest)
            {
                // Confirm mode has no reward, so it shows the confirm background, hides retry, and
                // uses the k03 states that ExitPage later plays out.
                m_confirmBg.View.StartAnimGoStop("01");
                m_retryButton.GetComponent<UguiInfoComponent>().View.enabled = false;
                m_root.StartAllAnimGoStop("go_in_k03", "st_stop_k03");
            }
            else
            {
                m_root.StartAllAnimGoStop("go_in_k02", "st_stop_k02");
                (m_rewardEffect.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 59);
                m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_questEnd.reward.GetNum());
                m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(m_questEnd.reward.itemType, m_questEnd.reward.itemId, m_questEnd.reward.pointType);
                while (m_root.IsPlaying())
                {
                    yield return null;
                }
                // The item sound plays only after the reward page has fully animated in.
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ItemNormal);
            }
        }
        public IEnumerator ExitPage(bool isRetry = false)
        {
            // With isRetry, no out animation plays; a failed start call ends the coroutine and the
            // screen stays as it is.
            if (isRetry)
            {
                yield return isGuildApiData.GuildQuestStart(PlayData.Instance.isGuildId,
                    PlayData.Instance.PlayGameId,
                    PlayData.Instance.PlayGameInfo.smallItem.shareId,
                    PlayData.Instance.isConfirmGuildQuest ? 1 : 0);
                if (isGuildApiData.isSuccess)
                {
                    SceneChanger.LoadScene(SceneChanger.Scene.GuildQuest, SceneChanger.TransType.Loading);
                }
            }
            else
            {
                // Plays out the same k03 or k02 state that NextPage played in for the current
                // mode.
                if (PlayData.Instance.isConfirmGuildQuest)
                {
                    m_root.StartAllAnimGoStop("go_out_k03", "st_out_k03");
                }
                else
                {
                    m_root.StartAllAnimGoStop("go_out_k02", "st_out_k02");
                }
                while (m_root.IsPlaying())
                {
                    yield return null;
                }
                // Clears the guild-quest-in-progress flag and points the home scene at the guild
                // page before loading it.
                PlayData.Instance.isPageTop = PlayData.Category.Guild;
                PlayData.Instance.isPlayGuildQuest = false;
                SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
            }
        }
    }
}
