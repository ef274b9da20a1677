/*
 * Renders one row of a scrolling sentence book and is reused by the scroll list through
 * UpdateItemData and Hide. A row is either a section label or a sentence. A sentence row shows
 * English text, an optional Japanese line, and voice and favorite buttons. Its status decides
 * which buttons show and whether the row is drawn collapsed or expanded. Child objects are found
 * by path on first use and cached, and button listeners are attached once. Clicking the detail
 * button toggles the row between collapsed and expanded and writes the new status back into the
 * bound node data, so the state survives when the row is rebound.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
    public class SentenceNodeManager : MonoBehaviour, IScrollItem
    {
        /// <summary>
        /// The data currently bound. DetailButton_OnClick changes its isStatus in place.
        /// </summary>
        SentenceNodeNodeData isSentenceNodeNodeData = null;

        GameObject m_lavelObject;
        /// <summary>
        /// Looks the child up by path the first time it is used and caches it. A destroyed cached
        /// object tests false in Unity, so it would be looked up again.
        /// </summary>
        GameObject isLavelObject => m_lavelObject ? m_lavelObject : m_lavelObject = transform.Find("BookLabel").gameObject;
        Text m_lavelText;
        Text isLavelText => m_lavelText ? m_lavelText : m_lavelText = transform.Find("BookLabel/BackGround/TextAlphabet").GetComponent<Text>();

        GameObject m_sentenceObject;
        GameObject isSentenceObject => m_sentenceObject ? m_sentenceObject : m_sentenceObject = transform.Find("SentenceNode").gameObject;

        Text m_sentenceEnText;
        Text isSentenceEnText => m_sentenceEnText ? m_sentenceEnText : m_sentenceEnText = transform.Find("SentenceNode/Fitter/NodeArea/txt_EN").GetComponent<Text>();

        Text m_sentenceJpText;
        Text isSentenceJpText => m_sentenceJpText ? m_sentenceJpText : m_sentenceJpText = transform.Find("SentenceNode/Fitter/NodeArea/NodeDetail/txt_JP").GetComponent<Text>();

        RectTransform m_iconImage;
        RectTransform isIconImage => m_iconImage ? m_iconImage : m_iconImage = transform.Find("SentenceNode/Fitter/img_Icon").GetComponent<RectTransform>();

        RectTransform m_fitter;
        RectTransform isFitter => m_fitter ? m_fitter : m_fitter = transform.Find("SentenceNode/Fitter").GetComponent<RectTransform>();

        RectTransform m_rectTransform;
        RectTransform isRectTransform => m_rectTransform ? m_rectTransform : m_rectTransform = gameObject.GetComponent<RectTransform>();

        /// <summary>
        /// Found and wired in UpdateItemData only while still null, so a reused row never gains
        /// duplicate listeners.
        /// </summary>
        Button isButton = null;
        Button isFavoriteButton = null;
        Button isVoiceButton = null;

        public void UpdateItemData(object data)
        {
            // Any other data type leaves the row exactly as it was, including whether it is
            // active.
            if (!(data is SentenceNodeNodeData))
                return;

            isSentenceNodeNodeData = (SentenceNodeNodeData)data;

            if (isButton == null)
            {
                isButton = transform.Find("SentenceNode/Fitter/btn_Detail").GetComponent<Button>();
                isButton.onClick.AddListener(DetailButton_OnClick);
            }

            if (isFavoriteButton == null)
            {
                isFavoriteButton = transform.Find("SentenceNode/Fitter/btn_Favorite").GetComponent<Button>();
                isFavoriteButton.onClick.AddListener(FavoriteButton_OnClick);
            }

            if (isVoiceButton == null)
            {
                isVoiceButton = transform.Find("SentenceNode/Fitter/btn_VoiceText").GetComponent<Button>();
                // Existing listeners on the voice button are cleared before adding, which the
                // other two buttons do not do.
                isVoiceButton.onClick.RemoveAllListeners();
                isVoiceButton.onClick.AddListener(VoiceButton_OnClick);
            }

            // 音声ボタン設定
            if (isSentenceNodeNodeData.isStatus == SentenceNodeNodeData.Status.NormalOff ||
                isSentenceNodeNodeData.isStatus == SentenceNodeNodeData.Status.NormalOn)
            {
                // 音声再生ボタン有効
                if (isVoiceButton != null)
                {
                    // Only the two Normal statuses get the voice button. Label and SayIt rows hide
                    // it.
                    isVoiceButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // 音声再生ボタン無効
                if (isVoiceButton != null)
                {
                    isVoiceButton.gameObject.SetActive(false);
                }
            }

            // お気に入りボタンの設定
            if (isSentenceNodeNodeData.isStatus == SentenceNodeNodeData.Status.SayItOff ||
                isSentenceNodeNodeData.isStatus == SentenceNodeNodeData.Status.SayItOn)
            {
                // Only SayIt rows show the favorite button, and its on-state image then mirrors
                // isFavorite.
                isFavoriteButton.gameObject.SetActive(true);
                FavoriteButtonEnabled();
            }
            else
            {
                isFavoriteButton.gameObject.SetActive(false);
            }

            switch (isSentenceNodeNodeData.isStatus)
            {
                case SentenceNodeNodeData.Status.lavel:
                    // ラベル表示
                    isLavelObject.SetActive(true);
                    isLavelText.text = isSentenceNodeNodeData.isJp;
                    isSentenceObject.SetActive(false);
                    // A label row shrinks to a 713 by 30 strip with the sentence part hidden, and
                    // it shows the Japanese field as the label text.
                    isRectTransform.sizeDelta = new Vector2(713, 30);
                    break;
                case SentenceNodeNodeData.Status.NormalOff:
                case SentenceNodeNodeData.Status.SayItOff:
                    CloseDetail();
                    break;
                case SentenceNodeNodeData.Status.NormalOn:
                case SentenceNodeNodeData.Status.SayItOn:
                    OpenDetail();
                    break;
            }
            // Activated last, because Hide may have deactivated this row before it was reused.
            gameObject.SetActive(true);

        }

        void DetailButton_OnClick()
        {
            // 効果音
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // Each case flips between Off and On within its own family, so a Normal row never
            // becomes a SayIt row. A label status matches no case and nothing happens.
            switch (isSentenceNodeNodeData.isStatus)
            {
                //開いているものを閉じる開く
                case SentenceNodeNodeData.Status.NormalOff:
                    OpenDetail();
                    isSentenceNodeNodeData.isStatus = SentenceNodeNodeData.Status.NormalOn;
                    break;
                //開いているものを閉じる
                case SentenceNodeNodeData.Status.NormalOn:
                    CloseDetail();
                    isSentenceNodeNodeData.isStatus = SentenceNodeNodeData.Status.NormalOff;
                    break;
                //お気に入りものを閉じる開く
                case SentenceNodeNodeData.Status.SayItOff:
                    OpenDetail();
                    isSentenceNodeNodeData.isStatus = SentenceNodeNodeData.Status.SayItOn;
                    break;
                //お気に入りものを閉じる
                case SentenceNodeNodeData.Status.SayItOn:
                    CloseDetail();
                    isSentenceNodeNodeData.isStatus = SentenceNodeNodeData.Status.SayItOff;
                    break;
            }
        }

        void OpenDetail()
        {

            isLavelObject.SetActive(false);
            isSentenceObject.SetActive(true);
            isSentenceEnText.text = isSentenceNodeNodeData.isEn;
            isSentenceJpText.text = isSentenceNodeNodeData.isJp;
            // The expanded height is 152. The fitter is placed at minus half that height, -76, and
            // the icon is flipped vertically.
            isRectTransform.sizeDelta = new Vector2(713, 152);
            isFitter.anchoredPosition = new Vector2(0, -76);
            isFitter.sizeDelta = new Vector2(713, 152);
            isIconImage.localScale = new Vector3(1, -1, 1);
        }

        void CloseDetail()
        {
            isLavelObject.SetActive(false);
            isSentenceObject.SetActive(true);
            isSentenceEnText.text = isSentenceNodeNodeData.isEn;
            isSentenceJpText.text = "";
            // The collapsed height is 96, with the fitter at -48. The Japanese text is blanked
            // rather than hidden, and the icon returns to its normal orientation.
            isRectTransform.sizeDelta = new Vector2(713, 96);
            isFitter.anchoredPosition = new Vector2(0, -48);
            isFitter.sizeDelta = new Vector2(713, 96);
            isIconImage.localScale = new Vector3(1, 1, 1);
        }

        void FavoriteButton_OnClick()
        {
            // 効果音
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // Looks up the sentence book controller by its instantiated object's name. If that
            // object is absent, the click does nothing beyond the sound.
            GameObject root = GameObject.Find("root_sayit_book_layout_root(Clone)");
            if (root != null && root.GetComponent<SayItBookController>().IsCoroutineGuard == false)
            {
                // The guard is raised before either request starts, so further clicks are ignored
                // while it stays true.
                root.GetComponent<SayItBookController>().IsCoroutineGuard = true;

                if (isSentenceNodeNodeData.isFavorite == true)
                {
                    // A favorite sentence is removed and any other is added, both by the book
                    // controller's coroutine, which is started on this row and passed the sentence
                    // ID.
                    StartCoroutine(root.GetComponent<SayItBookController>().SentenceDel(isSentenceNodeNodeData.isID));
                }
                else if (isSentenceNodeNodeData.isFavorite == false)
                {
                    StartCoroutine(root.GetComponent<SayItBookController>().SentenceAdd(isSentenceNodeNodeData.isID));
                }
            }
        }

        void FavoriteButtonEnabled()
        {
            // The img_btn01 child is the on-state image and shows only when the sentence is a
            // favorite.
            GameObject onButton = isFavoriteButton.gameObject.transform.Find("img_btn01").gameObject;
            bool isOn = isSentenceNodeNodeData.isFavorite;
            onButton.SetActive(isOn);
        }

        //IScrollItemインターフェイス用
        public void Hide()
        {
            // 非表示にすれば良い
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 再生ボタン押下イベント
        /// </summary>
        private void VoiceButton_OnClick()
        {
            // Searches up the hierarchy for the book controller. With none found, the click does
            // nothing.
            var sayItParent = GetComponentInParent<SentenceBookController>();
            // Every ".mp3" occurrence is removed from the file name, so "s01.mp3" becomes "s01",
            // and a null name is sent as an empty string.
            if (sayItParent != null)
                sayItParent.PlaySentenceVoice(isSentenceNodeNodeData.fileName?.Replace(".mp3", "") ?? "");
        }

        /// <summary>
        /// ボタン押下フラグ変更
        /// </summary>
        /// <param name="isActive">押下フラグ</param>
        public void ChangeTouchButton(bool isActive)
        {
            Button btn_VoiceText = isVoiceButton;
            // Grays the img_btn01 image and disables the Button component together, so the look
            // and the clickability stay in step. isVoiceButton must already have been set by
            // UpdateItemData.
            var img_check = btn_VoiceText.transform.Find("img_btn01").GetComponent<Image>();
            img_check.color = isActive ? Color.white : Color.gray;
            btn_VoiceText.enabled = isActive;
        }
    }
}
