/*
 * Draws one reusable row of a word list from the data object the scroll view passes in, showing
 * either the letter label or the word part. Button lookups and listeners are made once, on first
 * use. A favourite tap goes to the open say-it book, and a voice tap goes to the nearest
 * vocabulary book above the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
    /// <summary>
    /// Row of the word lists (the vocabulary book and the say-it book), reused by the scroll view:
    /// a letter's label row or a word row. Every visible state is set again on each UpdateItemData.
    /// </summary>
    public class VocabularyNodeManager : MonoBehaviour, IScrollItem
    {
        VocabularyNodeNodeData isVocabularyNodeNodeData = null;

        Button isFavoriteButton = null;
        Button isVoiceButton = null;

        public void UpdateItemData(object data)
        {
            // Any other data leaves the row exactly as it was, including whether it is active.
            if (!(data is VocabularyNodeNodeData))
                return;

            isVocabularyNodeNodeData = (VocabularyNodeNodeData)data;

            // Found and hooked once, then kept, so a reused row never adds a second listener.
            if (isFavoriteButton == null)
            {
                isFavoriteButton = transform.Find("WordNode/btn_Favorite").GetComponent<Button>();
                isFavoriteButton.onClick.AddListener(FavoriteButton_OnClick);
            }

            if (isVoiceButton == null)
            {
                isVoiceButton = transform.Find("WordNode/btn_Voice").GetComponent<Button>();
                isVoiceButton.onClick.AddListener(VoiceButton_OnClick);
            }

            // Label and word parts are switched every time, because a reused row may have shown
            // the other kind before.
            bool isLavel = isVocabularyNodeNodeData.isStatus == VocabularyNodeNodeData.Status.lavel;
            transform.Find("BookLabel").gameObject.SetActive(isLavel);
            transform.Find("WordNode").gameObject.SetActive(!isLavel);

            if (isLavel)
            {
                // ラベル表示（頭文字）
                transform.Find("BookLabel/BackGround/TextAlphabet").GetComponent<Text>().text = isVocabularyNodeNodeData.isJp;
            }
            else
            {
                transform.Find("WordNode/txt_EN").GetComponent<Text>().text = isVocabularyNodeNodeData.isEn;
                transform.Find("WordNode/txt_JP").GetComponent<Text>().text = isVocabularyNodeNodeData.isJp;

                // 単語帳の単語は音声、音読本の単語はお気に入り
                isVoiceButton.gameObject.SetActive(isVocabularyNodeNodeData.isStatus == VocabularyNodeNodeData.Status.Normal);
                // A word row shows the favourite button only for SayItOff, and its inner image
                // marks whether the word is already a favourite.
                isFavoriteButton.gameObject.SetActive(isVocabularyNodeNodeData.isStatus == VocabularyNodeNodeData.Status.SayItOff);
                isFavoriteButton.transform.Find("img_btn01").gameObject.SetActive(isVocabularyNodeNodeData.isFavorite);
            }
            gameObject.SetActive(true);
        }

        void FavoriteButton_OnClick()
        {
            // 効果音
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // Found by the instantiated object's name; with no such object, the tap only plays the
            // sound.
            GameObject root = GameObject.Find("root_sayit_book_layout_root(Clone)");
            // As the sentence row: nothing happens without the book or while its guard is set, and
            // the guard is raised before the request starts.
            if (root != null && root.GetComponent<SayItBookController>().IsCoroutineGuard == false)
            {
                root.GetComponent<SayItBookController>().IsCoroutineGuard = true;

                // A favourite is removed and any other word is added, so the tap toggles the state
                // the row shows.
                if (isVocabularyNodeNodeData.isFavorite)
                {
                    // The request runs as a coroutine on this row's object, and Unity stops it if
                    // this object is deactivated.
                    StartCoroutine(root.GetComponent<SayItBookController>().WordDel(isVocabularyNodeNodeData.isID));
                }
                else
                {
                    StartCoroutine(root.GetComponent<SayItBookController>().WordAdd(isVocabularyNodeNodeData.isID));
                }
            }
        }

        /// <summary>
        /// 再生ボタン押下イベント
        /// </summary>
        void VoiceButton_OnClick()
        {
            // Searches this object and its parents; with no book found, the tap does nothing.
            var book = GetComponentInParent<VocabularyBookController>();
            if (book != null)
                book.PlayVocabularyVoice(isVocabularyNodeNodeData.isEn, isVocabularyNodeNodeData.isEnSound);
        }

        //IScrollItemインターフェイス用
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
