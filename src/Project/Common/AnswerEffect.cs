/*
 * Shows a timed popup over the screen after a quiz answer. Each public coroutine plays a sound
 * effect where it has one, writes its texts or numbers into the serialized UI fields, and then
 * hands a numbered animation set to ShowAnimation. ShowAnimation plays an entry animation, holds
 * for the given seconds and then plays an exit animation. Callers wait on it by yielding the
 * returned IEnumerator or by running it with StartCoroutine. Update times the hold through the
 * shared isWait, elapsedTime, waitTime and isSkip fields, and a full-screen transparent button
 * built in Start can end the hold early.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace Project.Common
{
    public class AnswerEffect : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_base;
        [SerializeField]
        private LayoutUGUINumber m_questionNo;
        [SerializeField]
        private Text m_answer;
        [SerializeField]
        private LayoutUGUINumber m_timeBonus;
        [SerializeField]
        private LayoutUGUINumber m_comboBonus;
        [SerializeField]
        private LayoutUGUINumber m_multiplierBonus;
        [SerializeField]
        private LayoutUGUINumber m_penaltySec;

        [SerializeField]
        private UguiInfoComponent m_adviceBase;
        [SerializeField]
        private Text m_answerEn;
        [SerializeField]
        private Text m_answerJp;
        [SerializeField]
        private Text m_advice;

        /// <summary>
        /// ShowAnimation raises isWait, Update counts elapsedTime up each frame and lowers it, and
        /// the skip button's only effect is to raise isSkip.
        /// </summary>
        private bool isWait = false;
        private bool isSkip = false;
        private float elapsedTime = 0f;
        private float waitTime = 0f;

        void Start()
        {
            // Builds the dim and skip overlays once, then hides m_base.
            CreateFilter();
            m_base.gameObject.SetActive(false);
        }

        void Update()
        {
            if (isWait)
            {
                elapsedTime += Time.deltaTime;
                // The test is strictly greater than waitTime, so with wait 0.5 the hold ends on
                // the first frame whose running total passes 0.5 seconds. A pending skip ends it
                // on the next frame, however little time has passed.
                if (elapsedTime > waitTime || isSkip)
                { 
                    isWait = false;
                    // Clearing isSkip here stops a click that ended this hold from also ending the
                    // next one.
                    isSkip = false;
                }
            }
        }

        // „Éï„Ç£„É´„Çø„Éº„Çí‰ΩúÊàê
        private void CreateFilter()
        {
            GameObject go = new GameObject("AnswerFilter");
            go.transform.SetParent(transform, false);
            // The dim layer is a black Image at 0.125 alpha, and as the first child it draws
            // behind the popup content.
            go.AddComponent<Image>().color = new Color(0, 0, 0, 0.125f);

            RectTransform rectTransform = go.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with zero offsets stretch the layer over this object's whole
            // rectangle.
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);
            go.transform.SetAsFirstSibling();

            GameObject skip = new GameObject("SkipFilter");
            skip.transform.SetParent(transform, false);
            // The skip layer has alpha 0, but its Image still takes raycasts, so it can still
            // catch taps.
            skip.AddComponent<Image>().color = new Color(0, 0, 0, 0f);
            Button button = skip.AddComponent<Button>();
            button.onClick.AddListener(() => {
                if (!isSkip)
                { 
                    isSkip = true;
                }
            });

            RectTransform skipRectTransform = skip.GetComponent<RectTransform>();
            skipRectTransform.anchorMin = new Vector2(0, 0);
            skipRectTransform.anchorMax = new Vector2(1, 1);
            skipRectTransform.offsetMin = new Vector2(0, 0);
            skipRectTransform.offsetMax = new Vector2(0, 0);
            // As the last child at creation it sits above the earlier children and catches taps on
            // the popup area.
            skip.transform.SetAsLastSibling();
        }


        // Ë≥™ÂïèÂõûÁ≠îÂÖ•Âäõ„É°„ÉÉ„Çª„Éº„Ç∏Ë®≠ÂÆö
        private void SetAnswer(string message)
        {
            // Every backslash is shown as a yen sign. CorrectAnswerAdvice makes the same
            // replacement in each of its texts.
            m_answer.text = message.Replace("\\", "¥");

        }

        // Ë≥™ÂïèÂõûÁ≠îÂÖ•Âäõ
        public IEnumerator CorrectAnswer(string message, int questionNo, float wait = 0.5f)
        {
            // ÁúüÊ≠£Ëß£SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect);
            // Content is written before ShowAnimation, so the entry animation already shows the
            // new number and text.
            m_questionNo.SetNumber(questionNo);
            SetAnswer(message);

            // This is set 1; the other public coroutines use sets 2 to 8, and each set selects its
            // own labels in ShowAnimation.
            yield return ShowAnimation(1, wait);
        }

        // Ë≥™ÂïèÂõûÁ≠îÈñìÈÅï„ÅÑ
        public IEnumerator IncorrectAnswer(string message, float wait = 0.5f)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionIncorrect);
            SetAnswer(message);

            yield return ShowAnimation(2, wait);
        }

        // ÂõûÁ≠îË°®Á§∫
        public IEnumerator ShowAnswer(string message, float wait = 0.5f)
        {
            SetAnswer(message);

            yield return ShowAnimation(3, wait);
        }

        // Ê≠£Ëß£„ÉÜ„Ç≠„Çπ„Éà
        public IEnumerator Correct(float wait = 0.5f)
        {
            // ÁúüÊ≠£Ëß£SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect);

            yield return ShowAnimation(4, wait);
        }

        // ÈñìÈÅï„ÅÑ„ÉÜ„Ç≠„Çπ„Éà
        public IEnumerator Incorrect(float wait = 0.5f)
        {
            // Êú™Ëß£Á≠îSE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionIncorrect);

            yield return ShowAnimation(5, wait);
        }

        // ÂæóÁÇπË°®Á§∫(ÊôÇÈñì„Éú„Éº„Éä„Çπ„ÄÅÈÄ£Á∂öÊ≠£Ëß£„Éú„Éº„Éä„Çπ„ÄÅÂÄçÁéá)
        public IEnumerator ScoreBonus(int timeBonus, int comboBonus, int multiplierBonus, float wait = 1.0f)
        {
            m_timeBonus.SetNumber(timeBonus);
            m_comboBonus.SetNumber(comboBonus);
            m_multiplierBonus.SetNumber(multiplierBonus);
            // Restarts the animation labeled "01" on the first image component under the
            // multiplier's first child on every call. GetChild throws if that child does not
            // exist.
            m_multiplierBonus.transform.GetChild(0).GetComponentInChildren<UguiInfoImageComponent>().View.StartAnimGoStop("01");

            yield return ShowAnimation(6, wait);
        }

        // „Éö„Éä„É´„ÉÜ„Ç£Ë°®Á§∫
        public IEnumerator Penalty(int sec = 10, float wait = 0.5f)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionIncorrect);

            // When the caller gives no value, the penalty shown defaults to 10.
            m_penaltySec.SetNumber(sec);

            yield return ShowAnimation(7, wait);
        }

        // ÂõûÁ≠î„Ç¢„Éâ„Éê„Ç§„Çπ
        public IEnumerator CorrectAnswerAdvice(int questionNo, string answerEn, string answerJp, string advice, float wait = 0.5f)
        {
            // Font parameters for both answer fields are applied before their texts change.
            FontUpdate();

            // ÁúüÊ≠£Ëß£SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.QuestionCorrect);

            m_questionNo.SetNumber(questionNo);
            m_answerEn.text = answerEn.Replace("\\", "¥");
            // Spaces become non-breaking spaces in the Japanese answer and the advice, so Text
            // does not break lines at them. The English answer keeps its normal spaces.
            m_answerJp.text = answerJp.Replace(" ", "\u00A0").Replace("\\", "¥");
            // With null or empty advice, m_advice keeps its old text and the advice frame switches
            // to its "non" state instead.
            if (!string.IsNullOrEmpty(advice))
            { 
                m_advice.text = advice.Replace(" ", "\u00A0").Replace("\\", "¥");
            }
            else
            {
                m_adviceBase.View.StartAnimGoStop("non");
            }

            yield return ShowAnimation(8, wait);
        }

        // „Éï„Ç©„É≥„ÉàË®≠ÂÆö
        void FontUpdate()
        {
            // Èï∑Êñá„Çπ„ÇØ„É©„É≥„Éñ„É´Âõ∫ÊúâÂïèÈ°åÊñáÔºàÂá∫È°åÊñáÔºâ:Ëã±Ë™û
            Font_Ctr.Instance.SetFontParam(m_answerEn,
                                Font_Ctr.FNSC_SENTENCE_SCRAMBLE,
                                Font_Ctr.LOC_SENTENCE_ANSWER,
                                Font_Ctr.FontType.AUTO);
            // Èï∑Êñá„Çπ„ÇØ„É©„É≥„Éñ„É´Âõ∫ÊúâÂïèÈ°åÊñáÔºàÂá∫È°åÊñáÔºâ:Êó•Êú¨Ë™û
            Font_Ctr.Instance.SetFontParam(m_answerJp,
                                Font_Ctr.FNSC_SENTENCE_SCRAMBLE,
                                Font_Ctr.LOC_SENTENCE_ANSWER_JPN,
                                Font_Ctr.FontType.AUTO);
        }



        /// <summary>
        /// Labels are built from no. For example, no = 8 gives go_in_k08 to st_stop_k08 for entry
        /// and go_out_k08 to st_out_k08 for exit, so the prefab's layout must contain those labels.
        /// </summary>
        IEnumerator ShowAnimation(int no, float wait)
        {
            string entryFromLabel = string.Format("go_in_k0{0}", no);
            string entryToLabel = string.Format("st_stop_k0{0}", no);
            string exitFromLabel = string.Format("go_out_k0{0}", no);
            string exitToLabel = string.Format("st_out_k0{0}", no);

            (m_base.View as AbsoluteLayout).StartAllAnimGoStop("st_wait");
            // Every view is reset to st_wait and one frame passes before the entry starts, so the
            // entry begins from that pose whatever state the views were left in.
            yield return null;
            (m_base.View as AbsoluteLayout).StartAllAnimGoStop(entryFromLabel, entryToLabel);
            // Waits frame by frame until every view of the root layout has stopped playing.
            while ((m_base.View as AbsoluteLayout).IsPlayingAll())
            {
                yield return null;
            }

            // elapsedTime is reset before isWait is raised, so each hold counts from zero.
            elapsedTime = 0;
            waitTime = wait;
            isWait = true;
            while (isWait)
            {
                yield return null;
            }

            (m_base.View as AbsoluteLayout).StartAllAnimGoStop(exitFromLabel, exitToLabel);
            // The coroutine ends only after the exit animation finishes, so a caller that yields
            // it resumes once the popup has left.
            while ((m_base.View as AbsoluteLayout).IsPlayingAll())
            {
                yield return null;
            }
        }




    }
}
