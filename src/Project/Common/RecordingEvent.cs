using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// AI会話のボタン部品に付く録音イベントの受け口。ボタン制御が Start で GetComponent して保持する
    /// </summary>
    public class RecordingEvent : MonoBehaviour
    {
    }
}
