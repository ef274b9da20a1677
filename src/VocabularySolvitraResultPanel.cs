/*
 * Fills one vocabulary result row from an OrgPlayError entry: question, answer text and a correct
 * or wrong icon. If the question has any ASCII letter, its speaker is shown and the answer
 * speaker's parent is hidden; otherwise the reverse. Either speaker starts PlayVoice. PlayVoice
 * stops the nearest parent AudioSource and calls VoiceManager.PlayVoice with the voice text and a
 * callback that plays a bundled mp3 through PlayMp3Sound.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class VocabularySolvitraResultPanel : MonoBehaviour {
    [SerializeField] Text _ansText = default;
    [SerializeField] Text _questionText = default;
    [SerializeField] Image _ansIcon = default;
    [SerializeField] Button _ansSpeaker = default;
    [SerializeField] Button _questionSpeaker = default;
    [SerializeField] Sprite[] _ansSprites = default;

    public void SetInfo(OrgPlayError data) {

        // Matches one ASCII letter anywhere: "apple" is true and "りんご" is false.
        var reg = new Regex(@"[A-Za-z]", RegexOptions.Compiled);
        var isAlphabet = reg.IsMatch(data.isString);

        _questionText.text = data.isString;
        _questionSpeaker.gameObject.SetActive(isAlphabet);
        _ansSpeaker.transform.parent.gameObject.SetActive(!isAlphabet);
        _ansText.text = data.answerEn;
        // _ansSprites[0] marks a correct answer and [1] a wrong one.
        _ansIcon.sprite = data.crrect ? _ansSprites[0] : _ansSprites[1];
        // Both buttons play the same entry's voice. Each SetInfo call adds one more listener.
        _ansSpeaker.onClick.AddListener(() => {
            StartCoroutine(PlayVoice(data));
        });

        _questionSpeaker.onClick.AddListener(() => {
            StartCoroutine(PlayVoice(data));
        });
    }

    private IEnumerator PlayVoice(OrgPlayError data) {
        var audioSource = GetComponentInParent<AudioSource>();
        // Stops whatever the source is playing before the new voice starts.
        audioSource.Stop();

        var isVoiceFile = false;
        // Fallback clip name built from the question's own number, e.g. lightningIsNo 12 gives q_12_w_0.
        var fileName = "q_" + data.lightningIsNo.ToString() + "_w_0";

        yield return VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), data.VoiceText, audioSource, (res) => isVoiceFile = res, () => PlayMp3Sound(audioSource, fileName));

        // Only when the result callback reported true does the coroutine wait, one frame at a
        // time, until playback ends.
        if (isVoiceFile) {
            while (audioSource.isPlaying) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// assetbundle上のmp3を鳴らす
    /// </summary>
    /// <returns>再生出来たならtrue</returns>
    private bool PlayMp3Sound(AudioSource audioSource, string fileName) {
        bool isSuccess;

        AudioClip audioClip = null;
        // The lookup is chosen by isOrganization; both are keyed by file name and the current
        // small item id.
        if (PlayData.Instance.isOrganization) {
            audioClip = DataManager.Instance.GetLightningAudioClip(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
            Debug.Log("LDataManager: 指定あり: 団体");
        }
        else {
            audioClip = DataManager.Instance.GetLightningAudioClipNomal(fileName, PlayData.Instance.PlayGameInfo.smallItem.id);
            Debug.Log("LDataManager: 指定あり: 一般");
        }

        if (audioClip != null) {
            // The source volume is set before PlayOneShot at scale 1, so VolumeVoice sets the
            // loudness.
            audioSource.volume = PlayData.Instance.VolumeVoice;
            audioSource.PlayOneShot(audioClip, 1f);
            Debug.Log("LDataManager: 音声データあり: " + audioClip.name);
            isSuccess = true;
        }
        else {
            Debug.Log("LDataManager: 音声ファイルのAssetBundleがない");

            isSuccess = false;
            Debug.Log("音声ファイル「" + fileName + "」が見つかりませんでした");

        }
        //デバッグ用アイコン
        VoiceManager.SetDebugValue(fileName, isSuccess);
        // True only when a clip was found and started, and VoiceManager gets this same value.
        return isSuccess;
    }


}
