/*
 * Shows the result screen after a mini game and steps through its staged presentation: base score,
 * an optional time bonus, the level multiplier, the total, a success or time-up effect and the top
 * three scores. Start wires the buttons, reads the finished game's data from
 * PlayData.Instance.MiniGameEnd and runs EntryPage as a stored coroutine. A full-screen
 * transparent button lets a tap stop that coroutine and run SkipRoot, which sets the same end
 * state at once. The next button runs ResultPerform, which shows experience and the reward.
 * GaugeUp then fills the experience gauge level by level and can open a level-up popup.
 */
using System.Collections;
using System.Linq;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Project.Result
{
    public class MiniGameResultController : PrefabObjectBase
    {
        // uGUI
        [SerializeField] public LayoutUGUINumber      m_level;
        [SerializeField] public Text        m_miniGameNameText;
        [SerializeField] public Text        m_categpryNameText;
        [SerializeField] public LayoutUGUINumber      m_score;
        [SerializeField] public LayoutUGUINumber      m_timeBonusScore;
        [SerializeField] public UguiInfoComponent      m_levelMultiplier;
        [SerializeField] public LayoutUGUINumber      m_totalScore;
        [SerializeField] public UguiInfoComponent      m_effect;
        [SerializeField] public UguiInfoComponent      m_completeEffect;
        [SerializeField] public UguiInfoComponent      m_failedEffect;
        [SerializeField] public LayoutUGUINumber      m_firstScore;
        [SerializeField] public LayoutUGUINumber      m_secondScore;
        [SerializeField] public LayoutUGUINumber      m_thirdScore;
        [SerializeField] public UguiInfoComponent      m_highScoreLine;
        [SerializeField] public UguiInfoComponent      m_highScoreNewPos;
        [SerializeField] public UguiInfoComponent      m_expCount;
        [SerializeField] public UguiInfoComponent      m_expMark;
        [SerializeField] public UguiInfoComponent      m_expBar;
        [SerializeField] public UguiInfoComponent      m_rewardCount;
        [SerializeField] public UguiInfoComponent      m_rewardMark;
        [SerializeField] public ImageEx        m_rewardIcon;
        [SerializeField] public UguiInfoComponent      m_rewardEffect;
        [SerializeField] public UguiInfoComponent      m_nextButton;
        [SerializeField] public UguiInfoComponent      m_retryButton;
        [SerializeField] public UguiInfoComponent      m_listTopButton;
    
        [HideInInspector] public MiniGameApiData        isMiniGameApiData;
        
        /// <summary>
        /// Added to m_expBar's object in Start; ResultPerform waits until its isComponent returns
        /// true before setting it up.
        /// </summary>
        private GaugeController m_expGaugeCtrl;         // 経験値ゲージ用
        private MiniGameEnd     m_miniGameEnd;          // ゲーム結果
        private AbsoluteLayout  m_root;
        /// <summary>
        /// Kept as the same IEnumerator instance passed to StartCoroutine so SkipRoot can stop
        /// exactly that run with StopCoroutine.
        /// </summary>
        private IEnumerator     m_mainCoroutine;        // メインのコルーチン
        /// <summary>
        /// Created by CreateSkipButton and destroyed by whichever of EntryPage or SkipRoot reaches
        /// its end first; null means skipping is no longer offered.
        /// </summary>
        private GameObject      m_skipButton;           // スキップする為の透明ボタン
        /// <summary>
        /// Set on the first tap so later taps on the skip filter cannot start SkipRoot a second
        /// time.
        /// </summary>
        private bool isSkip;                            // スキップ中かどうか
    
        /**
         * 最初に処理される
         */
        private void Start()
        {
            // マルチタッチ無効設定
            Input.multiTouchEnabled = false;

            // The gauge controller is added at runtime rather than placed on the prefab, which is
            // why ResultPerform polls for it to become ready.
            m_expGaugeCtrl = m_expBar.gameObject.AddComponent<GaugeController>();
            m_root = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            
            // These three listeners are the only routes out of the result screen: the reward
            // presentation, the quest detail popup, or the Home scene.
            m_nextButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(NextButton_OnClick);
            m_retryButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(RetryButton_OnClick);
            m_listTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ListTopButton_OnClick);
        
            // ゲーム結果を取得
            m_miniGameEnd = PlayData.Instance.MiniGameEnd;

            // スキップボタン生成
            CreateSkipButton();

        // The debug menu button is created only in debug builds and only for the Sentence mini
        // game; it is placed under the LetterBox object and made half transparent.
        if (PlayData.Instance.isDebugBuild &&
            PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Sentence)
        {
            //! デバッグメニューボタン
            var debugBtnObj = InterfaceButton.Make("ResultDebug",
                                                          InterfaceRectTransformType.MiddleCenter,
                                                          new Vector2(325f, 617f),
                                                          new Vector2(100, 100),
                                                          "Debug Menu"
            );
            debugBtnObj.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
            debugBtnObj.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Each press instantiates a fresh copy of the debug prefab from Resources and puts
                // it last among the LetterBox children so it draws on top.
                var go =
                    Instantiate(Resources.Load<GameObject>("Debug/Prefabs/DebugMiniGameResult"));
                        go.transform.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform.transform, false);
                        go.transform.SetAsLastSibling();
                    }
                );

                debugBtnObj.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
            }

            // The skip button must exist before this coroutine starts, because EntryPage removes
            // it once the result effect has finished.
            m_mainCoroutine = EntryPage();
            StartCoroutine(m_mainCoroutine);
        }

        /**
         * 演出
         */
        public IEnumerator EntryPage()
        {
            //ミニゲーム結果BGM(リザルト)再生
            SoundManager.Instance.PlayBGM(SoundManager.AudioData.Result);

        // 一旦、ここで初期状態にする
        var view = transform.Find("tbl_result_subtitle (AbsoluteLayout)/result_subtitle (ImageView)").GetComponent<UguiInfoImageComponent>().View;
        // These fixed frames put the subtitle, mode image, scene type, topic title and button
        // table into a known starting state before any staged animation runs.
        view.StartAnimGoStop("03");

        view = transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_mode_select_image (AbsoluteLayout)/mode_select_image (ImageView)").GetComponent<UguiInfoImageComponent>().View;
        view.StartAnimGoStop("non");

        var abs = transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_scene_type (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
        abs.StartAllAnimGoStop("non");

        view = transform.Find("oth_result_base1 (AbsoluteLayout)/tbl_topic_title_fnt (AbsoluteLayout)/topic_title_fnt (ImageView)").GetComponent<UguiInfoImageComponent>().View;
        view.StartAnimGoStop("05");

        abs = transform.Find("oth_button_00 (AbsoluteLayout)/tbl_to_btn (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
        abs.StartAllAnimGoStop("06");

        // The level and names come from the played small item; any type other than Phonics shows
        // the Sentence title.
        m_level.SetNumber(PlayData.Instance.PlayGameInfo.smallItem.level);
            if(PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Phonics)
            {
                m_miniGameNameText.text = "PHONICS FESTIVAL";
            }
            else
            {
                m_miniGameNameText.text = "SENTENCE SCRAMBLE";
            }
            m_categpryNameText.text = PlayData.Instance.PlayGameInfo.smallItem.smallItemName;
            
            // 基礎点を加算
            m_root.StartAllAnimGoStop("go_bonus1_start", "go_bonus1_end");
            // Each stage starts a root animation range and then polls the root's last view once
            // per frame until it stops playing, so stages never overlap.
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            
            // Base score counts up from zero and only then does the time bonus stage begin.
            yield return ScoreCounter(m_score, m_miniGameEnd.score);  // 基礎点
            
            // 時間ボーナスを加算
            if(PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Phonics)
            {
                m_root.StartAllAnimGoStop("go_bonus2_start", "go_bonus2_end");
                while (m_root[m_root.viewCount - 1].IsPlaying())
                {
                    yield return null;
                }
            
                yield return ScoreCounter(m_timeBonusScore, m_miniGameEnd.timeBonusScore);  // 時間ボーナス
            }
            else
            {
                //タイムボーナス非表示
                transform.Find("oth_bonus2 (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.enabled = false;
                // For non-Phonics games the time bonus row and its number are disabled instead of
                // animated, so no time bonus value is counted here.
                m_timeBonusScore.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            
            // レベル倍率を加算
            m_root.StartAllAnimGoStop("go_bonus3_start", "go_bonus3_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            // The multiplier is shown by stepping two image views through numbered frames, one for
            // the part after the decimal point and one for the part before it.
            m_levelMultiplier.transform.Find("tbl_reward_item_mark (AbsoluteLayout)/num_l_mark (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop("01");

            // レベル倍率位演出のため文字列補完し数値化
            var strMagnification = PlayData.Instance.MiniGameStart.levelMagnification.ToString().Split('.');
            // The multiplier is split on '.' in its string form, for example 1.5 gives "1" and
            // "5". The fraction view then steps 01 to 05 over five frames and the integer view
            // steps to 01. A whole value such as 2 has no fraction part, so only the integer view
            // runs.
            int from = 0;
            int to = 0;
            // When the parse fails, to stays 0 and the loop below does not run.
            if(strMagnification.Length == 2)
            {
                int.TryParse(strMagnification[1], out to);
                while(from < to)
                {
                    from++;
                    m_levelMultiplier.transform.Find("numx_l_ws_1 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(from.ToString("00"));
                    yield return null;
                }
                    
            }
            from = 0;
            to = 0;
            // The integer part always exists after Split, so index 0 is read without a length
            // check.
            int.TryParse(strMagnification[0], out to);
            while(from < to)
            {
                from++;
                m_levelMultiplier.transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(from.ToString("00"));
                yield return null;
            }
            
            // 最終結果を加算
            m_root.StartAllAnimGoStop("go_total_start", "go_total_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            // The total count-up must finish before the success or failure effect and its sound
            // begin.
            yield return ScoreCounter(m_totalScore, m_miniGameEnd.totalScore);        // 合計結果

            m_root.StartAllAnimGoStop("go_total_anim_start", "go_total_anim_end");
            
            // isTimeUp decides both the effect frame, "01" for success and "02" for time up, and
            // which of the complete or failed layouts plays.
            var effect = m_effect.View as AbsoluteLayout;
            if (!m_miniGameEnd.isTimeUp)
            {   // 片付け成功
                effect.StartAllAnimGoStop("01");
                var completeEffect = m_completeEffect.View as AbsoluteLayout;
                // The sound is started as its own coroutine so it plays one second later while the
                // effect animation keeps running here.
                StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultComplete));
                completeEffect.StartAllAnimGoStop("st_wait", "st_stop");
                // The loop logo starts only after every view of the effect layout has stopped its
                // intro range.
                while (completeEffect.IsPlayingAll()) {
                    yield return null;
                }
                completeEffect.StartAllAnimLoop("logo", "loen");
            }
            else
            {   // 時間切れ
                effect.StartAllAnimGoStop("02");
                var failedEffect = m_failedEffect.View as AbsoluteLayout;
                StartCoroutine(DelayPlaySE1(SoundManager.AudioData.ResultFailed));
                failedEffect.StartAllAnimGoStop("st_wait", "st_stop");
                while (failedEffect.IsPlayingAll()) {
                    yield return null;
                }
                failedEffect.StartAllAnimLoop("logo", "loen");  
            }
           
            // From this point skipping is withdrawn; the extra frame lets the destroyed filter
            // leave the hierarchy before the high-score display starts.
            if(m_skipButton != null)
            {
                Destroy(m_skipButton.gameObject);
                m_skipButton = null;
                yield return null;
            }
            // Score slots are filled before the high-score animation is played, so that animation
            // reveals the values that are already set.
            SetBestScore();
        
            m_root.StartAllAnimGoStop("go_highscore", "go_highscore_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            
            // On success the next button animation plays; on time up only the retry button's
            // parent layout animates.
            if (!m_miniGameEnd.isTimeUp)
            {   // 片付け成功
                m_root.StartAllAnimGoStop("go_next", "go_next_end");
            }
            else
            {   // 時間切れ
                m_retryButton.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_oth_button_00", "st_stop_k02");
            }
        }
    
        // ベストスコアの反映
        private void SetBestScore()
        {
            // アニメーションを初期化
            m_firstScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
            // Every rank slot's first grandchild view is reset to "non" before any values are
            // filled in.
            m_secondScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
            m_thirdScore.transform.GetChild(0).transform.GetChild(0).GetComponent<UguiInfoComponent>().View.StartAnimGoStop("non");
            // Slots for which there is no entry are set to "non". With one score, slots two and
            // three are cleared; with two, only slot three. Three or more leave every slot to the
            // loop below.
            if (m_miniGameEnd.scoreInfoList.Count == 0)
            {
                (m_firstScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                (m_secondScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                (m_thirdScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
            }
            else if (m_miniGameEnd.scoreInfoList.Count == 1)
            {
                (m_secondScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                (m_thirdScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
            }
            else if (m_miniGameEnd.scoreInfoList.Count == 2)
            {
                (m_thirdScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
            }
            
            // Entries are placed by their rank field, not by list order, so a list of rank 2 then
            // rank 1 still fills the right slots.
            foreach (var scoreInfo in m_miniGameEnd.scoreInfoList)
            {
                switch (scoreInfo.rank)
                {
                    case 1:
                        // A stored score of zero counts as an empty slot: it is set to "non"
                        // instead of showing 0, but the isThisTime check below still runs for it.
                        if (scoreInfo.score == 0)
                        {
                            (m_firstScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                            break;
                        }
                        m_firstScore.SetNumber(scoreInfo.score);
                        break;
                    case 2:
                        if (scoreInfo.score == 0)
                        {
                            (m_secondScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                            break;
                        }
                        m_secondScore.SetNumber(scoreInfo.score);
                        break;
                    case 3:
                        if (scoreInfo.score == 0)
                        {
                            (m_thirdScore.GetComponent<UguiInfoComponent>().View as AbsoluteLayout).StartAllAnimGoStop("non");
                            break;
                        }
                        m_thirdScore.SetNumber(scoreInfo.score);
                        break;
                    default:
                        // In a switch inside foreach, continue moves to the next entry, so ranks
                        // outside 1 to 3 also skip the isThisTime marking.
                        continue;
                }

                // The entry flagged as this play moves the line and marker to frame rank minus
                // one, for example rank 3 gives "02".
                if (scoreInfo.isThisTime == 1)
                {
                    m_highScoreLine.View.StartAnimGoStop((scoreInfo.rank - 1).ToString("00"));
                    m_highScoreNewPos.View.StartAnimGoStop((scoreInfo.rank - 1).ToString("00"));
                    if (m_miniGameEnd.isHighScoreUpdate == 1)
                    {
                        // The common prefab is added under the marker and positioned there only
                        // when the server also reports that the high score was updated.
                        var commonPartsController = ResourceAccessor.GetCommonPrefab("oth_tbl_new_layout_root", m_highScoreNewPos.transform).GetComponent<CommonPartsController>();
                        commonPartsController.SetPos(m_highScoreNewPos.gameObject);
                    }
                }
            }

            // When no high-score update is reported, the line is hidden again even if an entry
            // from this play had already moved it.
            if (m_miniGameEnd.isHighScoreUpdate != 1)
            {
                m_highScoreLine.View.StartAnimGoStop("non");
            }
        }
    
        // 結果演出系
        private IEnumerator ScoreCounter(LayoutUGUINumber number, int score)
        {
            // Each frame shows the current value and then adds a step that grows by 10. For score
            // 100 the shown values are 0, 1, 12, 33 and 64, and then the exact 100.
            int workScore = 0;      // 演算用
            int addCnt = 1;
            int addScore = 10;
            // A score of zero or less skips the loop and goes straight to the final value.
            while (workScore < score)
            {
                number.SetNumber(workScore);
                workScore += addCnt;
                addCnt += addScore;
                yield return null;
            }
            // The step usually overshoots the target, so the exact score is set once the loop
            // ends.
            number.SetNumber(score);
        }
    
        private IEnumerator DelayPlaySE1(SoundManager.AudioData audio)
        {
            // Used only by EntryPage; SkipRoot plays the same sounds without the one-second delay.
            yield return new WaitForSeconds(1.0f);
            SoundManager.Instance.PlaySE(audio);
        }
    
        // 到着ボタン
        public void NextButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Each press starts a new ResultPerform.
            StartCoroutine(ResultPerform());
        }
    
        private IEnumerator ResultPerform()
        {
            // The result panel's out animation finishes before the experience and reward values
            // are written.
            m_root.StartAllAnimGoStop("go_out_k01", "st_out_k01");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            // 経験値
            m_expCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.getExp);
            // Item type 1 shows pointNum and types 2 and 3 show itemNum; any other type leaves the
            // reward count at its current value.
            switch (m_miniGameEnd.reward.itemType)
            {
                case 1:     // なかよし度　グループ経験値
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.reward.pointNum);
                    break;
                case 2:     // ポイント
                case 3:     // カード
                    m_rewardCount.GetComponent<LayoutUGUINumber>().SetNumber(m_miniGameEnd.reward.itemNum);
                    break;
                default:
                    break;
            }
        
            // アイテムアイコン生成
            m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(m_miniGameEnd.reward.itemType, m_miniGameEnd.reward.itemId, m_miniGameEnd.reward.pointType);

            // 受け取りアイテムエフェクト演出
            (m_rewardEffect.View as AbsoluteLayout).StartAllAnimLoopFrame(0, 59);
            (m_rewardMark.View as AbsoluteLayout).StartAllAnimGoStop("01");

            // The root animation is started here but waited for later, so gauge setup and digit
            // hiding happen while it plays.
            m_root.StartAllAnimGoStop("go_in_k02", "go_reward");

            // Sets a fixed horizontal offset of -10 on the reward mark's number view.
            m_rewardMark.transform.Find("num_l_mark (ImageView)").GetComponent<UguiInfoComponent>().View.MoveX = -10f;
        
            // 上手く処理を拾えなかったのでコンポーネントが取得できるまで待ちます
            while (!m_expGaugeCtrl.isComponent())
            {
                yield return null;
            }
            
            // ゲージ初期化
            m_expGaugeCtrl.SetupGauge(false);
            
            // ゲージ値設定
            var gaugeWorkPoint = 0f;
            // Despite its name, wkLevel here holds the experience needed for the level. Without a
            // level-up the gauge starts from current experience minus what was gained; with one it
            // starts from the stored previous values.
            int wkPoint = 0;
            int wkLevel = 0;
            if (m_miniGameEnd.isLevelUp == 0)
            {
                wkPoint = PlayData.Instance.isExp - m_miniGameEnd.getExp;   // 獲得前の経験値
                wkLevel = PlayData.Instance.isExpMax;                       // 必要経験値
            }
            else
            {
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
                wkLevel = PlayData.Instance.PlayGameInfo.bkExpMax;
            }

            // Negative starting points are clamped to 0, for example isExp 30 with getExp 50 would
            // otherwise give -20.
            wkPoint = wkPoint < 0 ? 0 : wkPoint;
            // For example 40 of 200 sets the gauge to 0.2.
            gaugeWorkPoint = (float)wkPoint / (float)wkLevel;
            m_expGaugeCtrl.SetValue(gaugeWorkPoint);
            
            // 0の場合は数値非表示
            var sleectItemAbs = m_expBar.View as AbsoluteLayout;
            // Child views whose ID does not contain "symbol" are shown only when the starting
            // experience is above zero.
            for (int i=0; i<sleectItemAbs.viewCount; i++)
            {
                if(!sleectItemAbs[i].ID.Contains("symbol"))
                    sleectItemAbs[i].enabled = wkPoint > 0;
            }
            
            // This waits for the root animation that was started above before the gauge starts
            // filling.
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
            
            // 経験値を反映していく
            yield return StartCoroutine(GaugeUp());
            
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ItemNormal);

            m_root.StartAllAnimGoStop("go_reward", "st_in_k02");
        }
    
        /// <summary>
        /// A small state machine run once per frame. Status 0 fills the first level up to the old
        /// maximum; status 1 fills further whole levels with the same maximum. Status 2 fills to
        /// the final nowExp over maxExp. Without a level-up it starts in status 2.
        /// </summary>
        private IEnumerator GaugeUp()
        {
            int wkPoint = 0;
            int wkLevel = 0;
            var gaugeWorkPoint = 0.0f;
            // Set only in status 2 once the final value is reached, after any level-up popup has
            // closed.
            bool endFlg = false;
            int status = 0; // 加算ステータス
            if (m_miniGameEnd.isLevelUp == 0)
            {
                status = 2;
                wkPoint = PlayData.Instance.isExp - m_miniGameEnd.getExp;   // 獲得前の経験値
            }
            else
            {
                wkPoint = PlayData.Instance.PlayGameInfo.bkNowExp;
            }

            wkPoint = wkPoint < 0 ? 0 : wkPoint;
            // Counting starts from PlayData's stored level and is compared against
            // levelUpReward.updateLevel to decide how many full laps to play.
            wkLevel = PlayData.Instance.isLevel;                        // ゲージ上昇用レベル
            
            while (!endFlg)
            {
                switch (status)
                {
                    // Digits are made visible at the start of the first lap because the gauge is
                    // about to hold a non-zero value even if it started at 0.
                    case 0: 
                        var sleectItemAbs = m_expBar.View as AbsoluteLayout;
                        for (int i=0; i<sleectItemAbs.viewCount; i++)
                        {
                            if(!sleectItemAbs[i].ID.Contains("symbol"))
                                sleectItemAbs[i].enabled = true;
                        }
                        // Each frame adds 1/50 of the old maximum, so a full bar takes about 50
                        // frames. The step is at least 1, so a maximum under 50 still advances.
                        // The same applies to maxExp in status 2.
                        wkPoint += Mathf.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        if (wkPoint >  PlayData.Instance.PlayGameInfo.bkExpMax)
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        gaugeWorkPoint = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(gaugeWorkPoint);
                        // Example: bkNowExp 80, bkExpMax 100, level 3, updateLevel 5. Status 0
                        // fills 80 to 100 in 10 frames, the level becomes 4 and status 1 runs one
                        // full lap, the level becomes 5 and status 2 fills the final amount.
                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0f);
                            wkLevel += 1;
                            // If the first lap already reaches the new level, status 1 is skipped.
                            if (wkLevel >= m_miniGameEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                            else
                            {
                                status = 1;
                            }
                        }
                        break;
                    // Intermediate levels are drawn against bkExpMax, the maximum of the starting
                    // level, since no per-level maximum is used here.
                    case 1:
                        wkPoint += Mathf.Max(1, PlayData.Instance.PlayGameInfo.bkExpMax / 50);
                        if (wkPoint > PlayData.Instance.PlayGameInfo.bkExpMax)
                            wkPoint = PlayData.Instance.PlayGameInfo.bkExpMax;
                        gaugeWorkPoint = (float)wkPoint / (float)PlayData.Instance.PlayGameInfo.bkExpMax;
                        m_expGaugeCtrl.SetValue(gaugeWorkPoint);
                        if (wkPoint >= PlayData.Instance.PlayGameInfo.bkExpMax)
                        {
                            wkPoint = 0;
                            m_expGaugeCtrl.SetupGauge(false);
                            m_expGaugeCtrl.SetValue(0f);
                            wkLevel += 1;
                            // Status stays 1 until the counted level reaches updateLevel, giving
                            // one full lap per extra level.
                            if (wkLevel >= m_miniGameEnd.levelUpReward.updateLevel)
                            {
                                status = 2;
                            }
                        }
                        break;
                    // Digits are enabled only while the value is above zero. When this state is
                    // reached after a lap, the point was reset to 0, so the first frame hides
                    // them.
                    case 2:
                        var sleectItemAbs2 = m_expBar.View as AbsoluteLayout;
                        for (int i=0; i<sleectItemAbs2.viewCount; i++)
                        {
                            if(!sleectItemAbs2[i].ID.Contains("symbol"))
                                sleectItemAbs2[i].enabled = wkPoint > 0;
                        }
                        // The final lap clamps to nowExp but scales against maxExp, so the bar
                        // stops partway, for example 30 of 120 stops at 0.25.
                        wkPoint += Mathf.Max(1, m_miniGameEnd.userInfo.maxExp / 50);
                        if (wkPoint > m_miniGameEnd.userInfo.nowExp)
                            wkPoint = m_miniGameEnd.userInfo.nowExp;
                        gaugeWorkPoint = (float)wkPoint / (float)m_miniGameEnd.userInfo.maxExp;
                        m_expGaugeCtrl.SetValue(gaugeWorkPoint);
                        
                        if (wkPoint >= m_miniGameEnd.userInfo.nowExp)
                        {
                            // The popup waits 0.3 seconds after the bar stops and opens only when
                            // a level-up happened; the loop then waits until no popup remains.
                            if (m_miniGameEnd.isLevelUp == 1)
                            {
                                yield return new WaitForSeconds(0.3f);
                                LevelUpPopup();
                                while (PopupManager.IsExistPopUp())
                                {
                                    yield return null;
                                }
                            }
                            endFlg = true;
                        }
                        break;
                }
                // One frame passes between each step, so every state advances at most one
                // increment per frame.
                yield return null;
            }
        }
    
        // ゲージ上昇後のレベルアッププレポップ生成
        public void LevelUpPopup()
        {
            // Shows the base and updated levels with the reward list and passes ReleasePopup as
            // the close callback, which GaugeUp relies on to detect that the popup is gone.
            var popup = PopupManager.GetPopupMiddle().GetComponent<PopupM_Controller>();
            popup.ShowLevelUpPopup(m_miniGameEnd.levelUpReward.baseLevel, m_miniGameEnd.levelUpReward.updateLevel, 
                m_miniGameEnd.levelUpReward.rewardList, PopupManager.ReleasePopup);
        }
    
        // リトライボタン
        public void RetryButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Retry opens the quest detail popup for the same small item instead of reloading the
            // game directly.
            PopupManager.GetPopupQuestDetail(PlayData.Instance.PlayGameInfo.smallItem);
        }
    
        // 一覧へボタン
        public void ListTopButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The played category is stored before the scene change so the Home scene can use it
            // for its starting page.
            PlayData.Instance.isPageTop = PlayData.Instance.PlayGameInfo.category;
            SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
        }

        // スキップボタンの生成
        private void CreateSkipButton()
        {
            // Only one filter is created; once it has been destroyed and cleared it could be
            // created again.
            if(m_skipButton == null)
            {
                // The new object is first parented under uGuiCanvas. Adding an Image below gives
                // it the RectTransform that is then read.
                m_skipButton = new GameObject();
                m_skipButton.transform.SetParent(GameObject.Find("uGuiCanvas").transform);
                m_skipButton.name = "skipFilter";
                // A fully transparent Image is what lets this invisible object receive taps across
                // its whole area.
                m_skipButton.AddComponent<Image>().color = new Color(0, 0, 0, 0);
                // Anchors 0 to 1 with zero offsets stretch the filter to fill its parent.
                var rect = m_skipButton.GetComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;

                m_skipButton.AddComponent<Button>().onClick.AddListener(() =>
                {
                    // Guarded by isSkip so that repeated taps start SkipRoot only once.
                    if(!isSkip)
                    {
                        isSkip = true;
                        StartCoroutine(SkipRoot());
                    }
                });
                // Reparenting under this controller with worldPositionStays false keeps the
                // stretched layout relative to the result screen, and last sibling puts it above
                // the other result views.
                m_skipButton.transform.SetParent(this.transform, false);
                m_skipButton.transform.SetAsLastSibling();
            }
        }

        // スキップ時の演出
        private IEnumerator SkipRoot()
        {
            // Stopping the stored coroutine freezes EntryPage wherever it was; every value it
            // would have set is then written directly below.
            StopCoroutine(m_mainCoroutine);
            // 基礎点
            m_score.SetNumber(m_miniGameEnd.score);  
            // Only the end label of each stage is played, jumping the root animations to their
            // finished state.
            m_root.StartAllAnimGoStop("go_bonus1_end");
            
            // 時間ボーナス
            if(PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Phonics)
            {
                m_timeBonusScore.SetNumber(m_miniGameEnd.timeBonusScore);  // 時間ボーナス
                m_root.StartAllAnimGoStop("go_bonus2_end");
            }
            else
            {
                //タイムボーナス非表示
                transform.Find("oth_bonus2 (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.enabled = false;
                m_timeBonusScore.GetComponent<UguiInfoComponent>().View.enabled = false;
            }
            
            
            // レベル倍率　
            m_levelMultiplier.transform.Find("tbl_reward_item_mark (AbsoluteLayout)/num_l_mark (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop("01");
            // The multiplier views are set straight to their final frames, integer part first and
            // then the fraction if the string has one.
            var strMagnification = PlayData.Instance.MiniGameStart.levelMagnification.ToString().Split('.');
            int wkValue = 0;
            int.TryParse(strMagnification[0], out wkValue);
            m_levelMultiplier.transform.Find("numx_l_ws_2 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(wkValue.ToString("00"));
            if(strMagnification.Length == 2)
            {
                int.TryParse(strMagnification[1], out wkValue);
                m_levelMultiplier.transform.Find("numx_l_ws_1 (AbsoluteLayout)/num_l_ws (ImageView)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(wkValue.ToString("00"));
            }
            m_root.StartAllAnimGoStop("go_bonus3_end");

            // 最終結果
            m_totalScore.SetNumber(m_miniGameEnd.totalScore);  // 合計結果
            m_root.StartAllAnimGoStop("go_total_anim_end");

            var effect = m_effect.View as AbsoluteLayout;
            // Despite its name, this holds the complete layout on success and the failed layout on
            // time up.
            AbsoluteLayout failedEffect = null;
            if (!m_miniGameEnd.isTimeUp)
            {   // 片付け成功
                effect.StartAllAnimGoStop("01");
                failedEffect = m_completeEffect.View as AbsoluteLayout;
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ResultComplete);
            }
            else
            {   // 時間切れ
                effect.StartAllAnimGoStop("02");
                failedEffect = m_failedEffect.View as AbsoluteLayout;
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ResultFailed);
            }
            // Goes straight to the stop frame and into the loop without waiting, and the result
            // sound plays without the one-second delay.
            failedEffect.StartAllAnimGoStop("st_stop");
            failedEffect.StartAllAnimLoop("logo", "loen");
            
            // From here on the sequence matches the end of EntryPage, so both paths finish in the
            // same state.
            SetBestScore();
            
            m_root.StartAllAnimGoStop("go_highscore", "go_highscore_end");
            while (m_root[m_root.viewCount - 1].IsPlaying())
            {
                yield return null;
            }
            
            if (!m_miniGameEnd.isTimeUp)
            {   // 片付け成功
                m_root.StartAllAnimGoStop("go_next", "go_next_end");
            }
            else
            {   // 時間切れ
                m_retryButton.transform.parent.GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_oth_button_00", "st_stop_k02");
            }
            // The filter is removed only after the high-score animation. The isSkip flag is never
            // cleared, so skipping happens at most once per screen.
            Destroy(m_skipButton.gameObject);
            m_skipButton = null;
        }
    }
}
