/*
 * Hides this object once the latest voice's play time has passed, a value read when WaitHidden
 * starts the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class DebugAzureTTSLog : MonoBehaviour
{
    //ログが非表示になるのを待つ
    public void WaitHidden()
    {
        StartCoroutine(Hidden());
    }

    IEnumerator Hidden()
    {
        yield return new WaitForSeconds(AzureSpeechServiceManager.LatestVoicePlayTime);
        this.gameObject.SetActive(false);
    }
}
