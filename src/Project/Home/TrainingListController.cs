/*
 * Drives one list button for speech training, whose icons, labels and explanation text depend on
 * the training type given to Setup. Setup must run before Start, since Start finds the child views
 * by path, hooks the click and calls Setting with m_nodeType; without Setup the type stays Repeat.
 * A click stores the type in PlayData and jumps to the speech training genre page.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class TrainingListController : PrefabObjectBase
    {
        /// <summary>
        /// Defaults to Repeat when Setup is not called before Start.
        /// </summary>
        private PlayData.SpeachTrainingType m_nodeType = PlayData.SpeachTrainingType.Repeat;
        /// <summary>
        /// Explanation text shown only for Shadowing.
        /// </summary>
        readonly string Explain = "ヘッドセットがあると、より正確にプレイできるよ！";
        private LayoutUGUIButton m_trainingButton;
        private Text m_explanationText;

        private UguiInfoComponent m_iconTable;
        private UguiInfoComponent m_labelTable;


        // ------------------------------
        //              更新
        // ------------------------------
        void Start()
        {
            // These paths must match the prefab's hierarchy; if Find returns null, the
            // GetComponent call that follows throws.
            m_trainingButton = transform.Find("bt_list_training (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_explanationText = transform.Find("bt_list_training (AbsoluteLayout)/oth_training_list (AbsoluteLayout)/txt_explanation (TextView)").GetComponent<Text>();

            m_iconTable = transform.Find("bt_list_training (AbsoluteLayout)/oth_training_list (AbsoluteLayout)/tbl_training_ico (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            m_labelTable = transform.Find("bt_list_training (AbsoluteLayout)/oth_training_list (AbsoluteLayout)/tbl_training_fnt (AbsoluteLayout)").GetComponent<UguiInfoComponent>();

            m_trainingButton.onClick.AddListener(() => TrainingButton_OnClick());

            Setting();
        }

        /// <summary>
        ///  ボタン設定
        /// </summary>
        void Setting()
        {
            // タイトルとアイコンとボタン下地の設定
            switch (m_nodeType)
            {
                // Repeat: no explanation, icons non, labels 00. Types not listed in this switch
                // leave the text and frames as they are.
                case PlayData.SpeachTrainingType.Repeat:
                    {
                        m_explanationText.text = string.Empty;

                        var iconTable = (m_iconTable.View as AbsoluteLayout);
                        int foi = 0;
                        // Every child of the icon table gets the same frame, and every child of
                        // the label table likewise.
                        for (foi = 0; foi < iconTable.viewCount; foi++)
                        {
                            iconTable[foi].StartAnimGoStop("non");
                        }

                        var labelTable = (m_labelTable.View as AbsoluteLayout);
                        for (int foi2 = 0; foi2 < labelTable.viewCount; foi2++)
                        {
                            labelTable[foi2].StartAnimGoStop("00");
                        }

                        break;
                    }
                // Shadowing: Explain text, icons 00, labels 01.
                case PlayData.SpeachTrainingType.Shadowing:
                    {
                        m_explanationText.text = Explain;

                        var iconTable = (m_iconTable.View as AbsoluteLayout);
                        int foi = 0;
                        for (foi = 0; foi < iconTable.viewCount; foi++)
                        {
                            iconTable[foi].StartAnimGoStop("00");
                        }

                        var labelTable = (m_labelTable.View as AbsoluteLayout);
                        for (int foi2 = 0; foi2 < labelTable.viewCount; foi2++)
                        {
                            labelTable[foi2].StartAnimGoStop("01");
                        }

                        break;
                    }
                // Check: no explanation, icons non, labels 02.
                case PlayData.SpeachTrainingType.Check:
                    {
                        m_explanationText.text = string.Empty;

                        var iconTable = (m_iconTable.View as AbsoluteLayout);
                        int foi = 0;
                        for (foi = 0; foi < iconTable.viewCount; foi++)
                        {
                            iconTable[foi].StartAnimGoStop("non");
                        }
                        var labelTable = (m_labelTable.View as AbsoluteLayout);
                        for (int foi2 = 0; foi2 < labelTable.viewCount; foi2++)
                        {
                            labelTable[foi2].StartAnimGoStop("02");
                        }
                        break;
                    }
            }
        }

        void TrainingButton_OnClick()
        {
            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // データ
            PlayData.Instance.SelectedSpeachTrainingType = m_nodeType;

            Debug.Log("RSC: " + m_nodeType.ToString() + "を選択");

            // ページ遷移
            HomeManager.Instance().PageJump(HomeManager.PageType.SpeachTrainingGenre);
        }

        public void Setup(PlayData.SpeachTrainingType type)
        {
            m_nodeType = type;
        }

        /// <summary>
        /// Needs m_trainingButton, which Start assigns; before Start it is still null.
        /// </summary>
        public void ButtonSetValid(bool value)
        {
            m_trainingButton.GetComponent<LayoutUGUIButton>().SetValid(value, true);
        }
    }
}
