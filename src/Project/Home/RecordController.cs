/*
 * Builds the record screen. Start reads the shared RecordApiData from HomeManager, links the
 * fade-in and fade-out actions to the base slide animation, and fills a scroll list with one
 * RecordListController row per supported label plus a button row; it then starts UpdateLoad.
 * UpdateLoad sets the overall judgement icon, its two effect layers, and three sets of per-axis
 * mini icons, effects and backgrounds from gradeData. It waits for the main icon animation to
 * finish, then plays a judgement-specific effect on the overall panel. Every value is read from
 * gradeData, so it must be loaded before Start runs.
 */
using Project.Common;
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using static Project.Home.HomeManager;

namespace Project.Home
{
    /// <summary>
    /// 記録
    /// </summary>
    public class RecordController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_base = null;

        [SerializeField]
        private ScrollRectEx m_scrollRectEx = null;

        [SerializeField]
        private UguiInfoComponent m_allEval = null;

        [SerializeField]
        private UguiInfoComponent m_evalIcon = null;

        [SerializeField]
        private UguiInfoComponent m_evalIconEffect1 = null;

        [SerializeField]
        private UguiInfoComponent m_evalIconEffect2 = null;

        [SerializeField]
        private Text m_explainText = null;

        [SerializeField]
        private LayoutUGUIButton m_studyButton = null;

        [SerializeField]
        private UguiInfoComponent[] m_evalIconMini = null;

        [SerializeField]
        private UguiInfoComponent[] m_evalEffect = null;

        [SerializeField]
        private UguiInfoComponent[] m_evalIconBg = null;

        /// <summary>
        /// Set at the top of Start and read again by UpdateLoad, so both see the same shared grade
        /// data.
        /// </summary>
        private RecordApiData isRecordApiData;

        /// <summary>
        /// セットアップ
        /// </summary>
        private void Start()
        {
            // Reads the RecordApiData held by HomeManager; all counts and judgements below come
            // from its gradeData.
            isRecordApiData = HomeManager.Instance().isRecordApiData;

            // Holds the base on its wait state until the fade-in action plays the slide-in
            // animation.
            m_base.View.StartAnimGoStop("st_wait_k01");
            // フェードイン時のアクション設定
            HomeManager.Instance().SetFadeInAction(() =>
            {
                this.ScrollAnimation(true);
            });
            // フェードアウト時のアクション設定
            HomeManager.Instance().SetFadeOutAction(() =>
            {
                this.ScrollAnimation(false);
            });

            m_explainText.text = "STUDYをプレイすると\n総合評価が出るよ！";

            m_studyButton.onClick.AddListener(StudyButton_OnClick);

            // The content gets a VerticalLayoutGroup that stacks rows at their own size with no
            // padding or spacing. It also gets a ContentSizeFitter that sets the height to the
            // rows' preferred size, so the scroll range matches the list.
            var verticalLayoutGroup = m_scrollRectEx.content.gameObject.AddComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.padding = new RectOffset(0, 0, 0, 0);
            verticalLayoutGroup.spacing = 0;
            verticalLayoutGroup.childControlWidth = false;
            verticalLayoutGroup.childControlHeight = false;
            verticalLayoutGroup.childForceExpandWidth = false;
            verticalLayoutGroup.childForceExpandHeight = true;
            var contentSizeFitter = m_scrollRectEx.content.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // Clamped movement stops the list at its ends, and the scrollbar hides when the
            // content fits the view.
            m_scrollRectEx.movementType = ScrollRect.MovementType.Clamped;
            m_scrollRectEx.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            int playCount = 0;
            int clearCount = 0;
            // Walks every label up to MaxCount. Training and MiniGame fall to the default case and
            // get no row, which leaves seven rows in enum order.
            for (int ii = 0; ii < (int)RecordListController.RecordLabelType.MaxCount; ii++)
            {
                playCount = 0;
                clearCount = 0;

                var label = (RecordListController.RecordLabelType)ii;
                switch (label)
                {
                    case RecordListController.RecordLabelType.Quest:
                        {
                            playCount = isRecordApiData.gradeData.questPlayCount;
                            clearCount = isRecordApiData.gradeData.questClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.Story:
                        {
                            playCount = isRecordApiData.gradeData.storyPlayCount;
                            clearCount = isRecordApiData.gradeData.storyClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.MiniLesson:
                        {
                            playCount = isRecordApiData.gradeData.miniLessonPlayCount;
                            clearCount = isRecordApiData.gradeData.miniLessonClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.SpeechTraining:
                        {
                            playCount = isRecordApiData.gradeData.speechTrainingPlayCount;
                            clearCount = isRecordApiData.gradeData.speechTrainingClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.SayIt:
                        {
                            playCount = isRecordApiData.gradeData.sayItPlayCount;
                            clearCount = isRecordApiData.gradeData.sayItClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.RolePlay:
                        {
                            playCount = isRecordApiData.gradeData.rolePlayPlayCount;
                            clearCount = isRecordApiData.gradeData.rolePlayClearCount;
                            break;
                        }
                    case RecordListController.RecordLabelType.Special:
                        {
                            playCount = isRecordApiData.gradeData.specialPlayCount;
                            clearCount = isRecordApiData.gradeData.specialClearCount;
                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }

                // Each row is a fresh instance of the common list prefab, parented without keeping
                // its world position. SetInfo is called before the row's Start runs, and Start is
                // where the row reads these values.
                var child = ResourceAccessor.GetCommonPrefab("oth_record_list_mode_layout_root");
                child.transform.SetParent(m_scrollRectEx.content, false);
                var component = child.GetComponent<RecordListController>();
                component.SetInfo(label, playCount, clearCount);
            }
            // If the content was empty beforehand, the rows are Quest, Story, Special, MiniLesson,
            // SpeechTraining, SayIt and RolePlay, so index 2 is Special and this moves it to the
            // end of the list.
            m_scrollRectEx.content.GetChild(2).SetAsLastSibling();
            {
                // The button row is added after the reorder, so it stays below every label row;
                // HistoryOnly selects table "00".
                var child = ResourceAccessor.GetCommonPrefab("oth_record_list_btn_layout_root");
                child.transform.SetParent(m_scrollRectEx.content, false);
                var component = child.GetComponent<RecordListButtonController>();
                component.SetUp(RecordListButtonController.TableType.HistoryOnly);
            }

            // The evaluation display runs as a coroutine because it has to wait for the icon
            // animation to end.
            StartCoroutine(UpdateLoad());
        }

        /// <summary>
        /// アップデート読み込み
        /// </summary>
        private IEnumerator UpdateLoad()
        {
            // Every child of the overall panel slides in with go_in and then holds on st_in.
            var layout = m_allEval.View as AbsoluteLayout;
            for (int ii = 0; ii < layout.viewCount; ii++)
            {
                layout[ii].StartAnimGoStop("go_in", "st_in");
            }
	    {
		int id = isRecordApiData.gradeData.judgement;
		// Judgements above 5 clamp to "05"; otherwise the id is judgement minus one, e.g. 6 gives
		// "05" and 1 gives "00". The icon and both effect layers use the same id.
		var judgeTable = (id > 5 ? 5 : id - 1).ToString("00");
                var judge = m_evalIcon.View as AbsoluteLayout;
                for (int ii = 0; ii < judge.viewCount; ii++)
                {
                    judge[ii].StartAnimGoStop(judgeTable);
                }
	    }
	    {
		int id = isRecordApiData.gradeData.judgement;
		var judgeTable = (id > 5 ? 5 : id - 1).ToString("00");
                var effect1 = m_evalIconEffect1.View as AbsoluteLayout;
                for (int ii = 0; ii < effect1.viewCount; ii++)
                {
                    effect1[ii].StartAnimGoStop(judgeTable);
                }
	    }
	    {
		int id = isRecordApiData.gradeData.judgement;
		var judgeTable = (id > 5 ? 5 : id - 1).ToString("00");
                var effect1 = m_evalIconEffect2.View as AbsoluteLayout;
                for (int ii = 0; ii < effect1.viewCount; ii++)
                {
                    effect1[ii].StartAnimGoStop(judgeTable);
                }
	    }


            // Mini icon slots 0 to 2 read pronunciation, impression and fluency; any slot past the
            // third keeps judge at 0.
            for (int ii = 0; ii < m_evalIconMini.Length; ii++)
            {
                int judge = 0;
                switch (ii)
                {
                    case 0:
                        {
                            judge = isRecordApiData.gradeData.pronunciationEval;
                            break;
                        }
                    case 1:
                        {
                            judge = isRecordApiData.gradeData.impressionEval;
                            break;
                        }
                    case 2:
                        {
                            judge = isRecordApiData.gradeData.fluencyEval;
                            break;
                        }
                }

		// Same mapping as the main icon: a value above 5 gives "05", otherwise the value minus
		// one, e.g. 2 gives "01".
		var judgeTable = (judge > 5 ? 5 : judge - 1).ToString("00");

                var absolute = m_evalIconMini[ii].View as AbsoluteLayout;
                for (int jj = 0; jj < absolute.viewCount; jj++)
                {
                    absolute[jj].StartAnimGoStop(judgeTable);
                }
            }

            // Effect slots read the same three evaluations in the same order as the mini icons.
            for (int ii = 0; ii < m_evalEffect.Length; ii++)
            {
                int rank = 0;
                switch (ii)
                {
                    case 0:
                        {
                            rank = isRecordApiData.gradeData.pronunciationEval;
                            break;
                        }
                    case 1:
                        {
                            rank = isRecordApiData.gradeData.impressionEval;
                            break;
                        }
                    case 2:
                        {
                            rank = isRecordApiData.gradeData.fluencyEval;
                            break;
                        }
                }

                // Only a rank of 1 loops frames 0 to 119 on the effect layer; any other rank parks
                // it on the "non" frame.
                if (rank == 1)
                {
                    var absolute2 = m_evalEffect[ii].View as AbsoluteLayout;
                    for (int jj = 0; jj < absolute2.viewCount; jj++)
                    {
                        absolute2[jj].StartAnimLoopFrame(0, 119);
                    }
                }
                else
                {
                    var absolute = m_evalEffect[ii].View as AbsoluteLayout;
                    for (int jj = 0; jj < absolute.viewCount; jj++)
                    {
                        absolute[jj].StartAnimGoStop("non");
                    }
                }
            }

            // Background slots follow the same order again, so slot ii of each array describes the
            // same evaluation.
            for (int ii = 0; ii < m_evalIconBg.Length; ii++)
            {
                int rank = 0;
                switch (ii)
                {
                    case 0:
                        {
                            rank = isRecordApiData.gradeData.pronunciationEval;
                            break;
                        }
                    case 1:
                        {
                            rank = isRecordApiData.gradeData.impressionEval;
                            break;
                        }
                    case 2:
                        {
                            rank = isRecordApiData.gradeData.fluencyEval;
                            break;
                        }
                }

                // Rank 1 picks background "01"; every other rank picks "00".
                var color = rank == 1 ? "01" : "00";

                var absolute = m_evalIconBg[ii].View as AbsoluteLayout;
                for (int jj = 0; jj < absolute.viewCount; jj++)
                {
                    absolute[jj].StartAnimGoStop(color);
                }
            }

            // Polls once per frame until the main icon's animation stops, so the overall effect
            // starts only after the icon settles.
            while (m_evalIcon.View.IsPlaying())
            {
                yield return null;
            }

            // Judgement 6 plays go_ef_k03 once and holds st_ef_k03, judgement 1 loops the k01
            // effect, and every other value loops the k02 effect.
            if (isRecordApiData.gradeData.judgement == 6)
            {
                var absolute = m_allEval.View as AbsoluteLayout;
                for (int ii = 0; ii < absolute.viewCount; ii++)
                {
                    var view = absolute[ii];
                    // Only children that are themselves AbsoluteLayouts receive the effect; other
                    // child views are left as they are.
                    if (view is AbsoluteLayout)
                    {
                        view.StartAnimGoStop("go_ef_k03", "st_ef_k03");
                    }
                }
            }
            else if (isRecordApiData.gradeData.judgement == 1)
            {
                var absolute = m_allEval.View as AbsoluteLayout;
                for (int ii = 0; ii < absolute.viewCount; ii++)
                {
                    var view = absolute[ii];
                    if (view is AbsoluteLayout)
                    {
                        view.StartAnimLoop("go_ef_k01", "st_ef_k01");
                    }
                }
            }
            else
            {
                var absolute = m_allEval.View as AbsoluteLayout;
                for (int ii = 0; ii < absolute.viewCount; ii++)
                {
                    var view = absolute[ii];
                    if (view is AbsoluteLayout)
                    {
                        view.StartAnimLoop("go_ef_k02", "st_ef_k02");
                    }
                }
            }
        }

        /// <summary>
        /// スクロールのアニメーション
        /// </summary>
        private void ScrollAnimation(bool isEntry)
        {
            // Called from the fade actions set in Start: true slides the base in, false slides it
            // out.
            if (isEntry)
            {
                m_base.View.StartAnimGoStop("go_in", "st_in");
            }
            else
            {
                m_base.View.StartAnimGoStop("go_out", "st_out");
            }
        }

        /// <summary>
        /// StudyButton押下
        /// </summary>
        private void StudyButton_OnClick()
        {
            // The ButtonSelect sound plays before the jump to the Study page.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            //ページジャンプ
            HomeManager.Instance().PageJump(PageType.Study);
        }
    }
}
