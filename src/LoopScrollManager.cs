/*
 * Fills a scroll view with one button per sentence in VoiceTextWorkData, each showing the Japanese
 * and English text, and plays voice when a button is pressed. Start sets the content height to 40
 * per sentence (25 sentences give 1000) and then builds the buttons. The click handler reads the
 * English text back from the child at the clicked index. It then starts a voice coroutine using
 * the name from a CharToggleManager found in the scene, and calls PlayAnimation.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using UnityEngine.Events;

public class LoopScrollManager : MonoBehaviour
{
    Transform parentTran;

    // Start is called before the first frame update
    void Start()
    {
        parentTran = transform.Find("Viewport/Content");

        // ContentViewサイズをデータ数から割り出す
        parentTran.GetComponent<RectTransform>().sizeDelta = new Vector2(parentTran.GetComponent<RectTransform>().sizeDelta.x, VoiceTextWorkData.JapaneseWordList.Count * 40);

        // スクロール内ボタン作成
        for (var i = 0; i < VoiceTextWorkData.JapaneseWordList.Count; i++)
        {
            // The index is copied into a loop-local variable so each click lambda keeps its own
            // value.
            var no = i;

            var prefab = DataManager.Instance.GetObject("SentenceNodeButton");
            prefab.transform.SetParent(parentTran);

            prefab.transform.Find("JpText").GetComponent<Text>().text = VoiceTextWorkData.JapaneseWordList[i];
            // EnglishWordList is indexed with the same i, so it needs at least as many entries as
            // JapaneseWordList.
            prefab.transform.Find("EnText").GetComponent<Text>().text = VoiceTextWorkData.EnglishWordList[i];
            prefab.transform.GetComponent<Button>().onClick.AddListener(() => { NodeButton_OnClick(no); });
            prefab.transform.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void LateUpdate()
    {
    }

    //文章ボタン押下時、音声再生
    public void NodeButton_OnClick(int idx)
    {
        //声キャラ名取得
        var charaName = GameObject.Find("uGuiCanvas/GameObject/Image").GetComponent<CharToggleManager>().GetName();

        //ワード取得
        var word = parentTran.transform.GetChild(idx).Find("EnText").GetComponent<Text>().text;

        StartCoroutine(VoiceManager.PlayVoice(charaName, word, null, null, null));

        //モーション、フェイスモーション変更
        ModelManager.PlayAnimation("");
    }
}
