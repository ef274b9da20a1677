/*
 * Drives a speech-bubble message. Start sets the text by organisation mode, left-aligns it and
 * puts the bubble back at (160, -15). ShowMessage picks the bubble side through the position
 * view's "00" or "01" animation and then plays the entry animation; ExitMessage plays the exit
 * one. SetFontInfo applies Font_Ctr settings for the given font scene.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 上下カメレオン用メッセージスクリプト
    /// 表示位置と表位置の吹き出しの向き切り替え
    /// </summary>
    public class QuestMessageController : PrefabObjectBase
    {
        [SerializeField]
        private UguiInfoComponent m_messageBase;//Quest_mass

        [SerializeField]
        private Text m_messageText;//Quest_mass_Text

        [SerializeField]
        private UguiInfoComponent m_posType;//QuestMassBaseType

        private void Start()
        {
            if (PlayData.Instance.isOrganization)
            {
                m_messageText.text = "表現に気をつけよう";
            }
            else
            {
                m_messageText.text = "いろんな言い回しを試してみてね！";
            }

            //フォント設定
            m_messageText.alignment = TextAnchor.MiddleLeft;

            //変更した座標を戻す
            m_messageBase.View.MoveX = 160;
            m_messageBase.View.MoveY = -15;
        }

        public void SetFontInfo(int fontScene)
        {
            Debug.Log("フォントシーン区分: " + fontScene.ToString()); // フォントサイズ適用確認用

            //フォント設定
            Font_Ctr.Instance.SetFontParam
                (m_messageText, fontScene, Font_Ctr.LOC_DOWN_MESSAGE, Font_Ctr.FontType.AUTO);
        }

        /// <summary>
        /// Entry uses the st_wait and st_stop animations, exit uses go_out and st_out. The message
        /// base view must be an AbsoluteLayout, since the as cast gives null otherwise.
        /// </summary>
        private void MessageAnimation(bool isEntry)
        {
            //コメント登場
            if (isEntry)
            {
                (m_messageBase.View as AbsoluteLayout).StartAllAnimGoStop
                    ("st_wait", "st_stop");
            }
            //コメント退場
            else
            {
                (m_messageBase.View as AbsoluteLayout).StartAllAnimGoStop
                    ("go_out", "st_out");
            }
        }

        /// <summary>
        /// 吹き出しの向きを変える
        /// </summary>
        /// <param name="isEmmy">どっちから表示するか</param>
        public void ShowMessage(bool isEmmy)
        {
            //表示設定
            m_posType.View.StartAnimGoStop((isEmmy) ? "00" : "01");

            // The side is set before the entry animation starts; true selects "00" and false
            // selects "01".
            MessageAnimation(true);
        }

        public void ExitMessage()
        {
            MessageAnimation(false);
        }
    }
}
