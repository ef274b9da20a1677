/*
 * A tappable card that finds its own Button, Text and RawImage, applies the game's font settings
 * to the text, and passes its count value to the owning controller when tapped while enabled.
 */
using UnityEngine;
using Project.Common;
using UnityEngine.UI;

namespace Project.LightningGame
{
    public class LightningCarutaData : MonoBehaviour
    {
        public Button isButton = null;
        public Text isText=null;
        public RawImage isRawImage = null;

        public bool isEnable = false;  // 表示オブジェクトが存在するかどうか

        public int isId = 0;  // 知識ID（サーバー問い合わせ用）
        public bool isCorrect = false;
        public LightningGameButtonController context = null;

        public int isCount = 0; // 数の値

        /// <summary>
        /// Must run before any tap, because it looks up children named exactly "Text" and
        /// "RawImage" under this object and hooks TapEvent to the button's click.
        /// </summary>
        public void init()
        {
            isButton = gameObject.GetComponent<Button>();
            isText = gameObject.transform.Find("Text").GetComponent<Text>();
            isRawImage = gameObject.transform.Find("RawImage").GetComponent<RawImage>();
            // ボタン登録
            isButton.onClick.AddListener(TapEvent);
            // 初期化
            SetFontStatus();
        }


        /// <summary>
        /// フォント制御
        /// </summary>
        private void SetFontStatus()
        {
            // テロップ
            Project.Common.Font_Ctr.Instance.SetFontParam(isText, Project.Common.Font_Ctr.FNSC_LIGHTNING_GAME, Project.Common.Font_Ctr.LOC_TOUCH_TEXT, Font_Ctr.FontType.AUTO);
        }

        public void TapEvent()
        {
            // Taps on a card with no shown object are ignored; otherwise context must already be
            // assigned or the call below throws.
            if (isEnable)
            {
                UnityEngine.Debug.Log("TapEvent " + isCount);

                context.carutaTap(isCount);

            }
        }
    }
}
