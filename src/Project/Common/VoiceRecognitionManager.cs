/*
 * Drives the microphone indicator, the auto/push-to-talk toggle buttons and the stopping of the
 * Julius recognizer for the speaking screen. MicOnOffButton_Init reads the saved setting and wires
 * the two buttons, and SetDefaultMicStatus shows the idle state for that mode. ChangeMicStatus
 * plays the indicator animation for a state. StopJulius is a coroutine that stops a running
 * recognizer, waits until it reports Initialize or End, exits it, and leaves the indicator on
 * justawait.
 */
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 発話画面のマイク表示とスキップボタン、Julius の停止。SayItManager と同じオブジェクトに付く
    /// </summary>
    public class VoiceRecognitionManager : MonoBehaviour
    {
        /// <summary>
        /// ChangeMicStatus の並びで、マイク表示のアニメーション名 "00".."06" になる
        /// </summary>
        public enum MicStatus
        {
            speak,      // 受付中
            listening,  // 聞き取り中
            justawait,  // 受付不可能な状態
            judging,    // 採点中
            auto,       // 自動認識
            push,       // プッシュトーク
            non,        // 何もない
        }

        /// <summary>キャラクターの立ち絵（発話画面が作って渡す）</summary>
        [HideInInspector]
        public GameObject m_charImageObjects = null;

        /// <summary>判定のあと、次の録音で Julius を起動し直すか</summary>
        public bool isJuliusRestart = true;

        /// <summary>StopJulius で止めている途中（この終了は判定しない）</summary>
        public bool isStopping { get; private set; }

        [SerializeField]
        UguiInfoComponent m_mic = null;
        [SerializeField]
        LayoutUGUIButton m_micOnButton = null;
        [SerializeField]
        LayoutUGUIButton m_micOffButton = null;
        [SerializeField]
        LayoutUGUIButton m_skipButton = null;
        [SerializeField]
        Button m_newSkipButton = null;

        private MicStatus m_micStatus = MicStatus.non;
        /// <summary>
        /// This mode picks the idle indicator: true means auto recognition, false means
        /// push-to-talk.
        /// </summary>
        private bool isAutoMode = true;

        /// <summary>
        /// マイク ON/OFF（自動認識かプッシュトークか）を設定に合わせ、ボタンで切り替えられるようにする
        /// </summary>
        public void MicOnOffButton_Init()
        {
            isAutoMode = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;
            // Clearing the listeners first stops a repeated Init from stacking handlers.
            m_micOnButton.onClick.RemoveAllListeners();
            m_micOffButton.onClick.RemoveAllListeners();
            // The ON button switches to push-to-talk and the OFF button to auto. Each button is
            // visible only in its own mode, so the visible button shows the current mode and
            // pressing it flips it.
            m_micOnButton.onClick.AddListener(() => SetAutoMode(false));
            m_micOffButton.onClick.AddListener(() => SetAutoMode(true));
            // Button presses change only isAutoMode; PlayData is not updated here.
            SetAutoMode(isAutoMode);
        }

        private void SetAutoMode(bool isAuto)
        {
            isAutoMode = isAuto;
            m_micOnButton.gameObject.SetActive(isAuto);
            m_micOffButton.gameObject.SetActive(!isAuto);
        }

        public void ChangeMicStatus(MicStatus status)
        {
            // Repeating the current status is ignored, which avoids restarting the same animation.
            // Because m_micStatus starts as non, requesting non first does nothing.
            if (m_micStatus == status)
            {
                return;
            }
            m_micStatus = status;
            // Example: judging has value 3, so the animation "03" is played.
            m_mic.View.StartAnimGoStop(((int)status).ToString("00"));
        }

        /// <summary>
        /// 待機中の表示（自動認識かプッシュトーク）
        /// </summary>
        public void SetDefaultMicStatus()
        {
            ChangeMicStatus(isAutoMode ? MicStatus.auto : MicStatus.push);
        }

        public void MicButtonSetValid(bool value)
        {
            m_micOnButton.SetValid(value);
            m_micOffButton.SetValid(value);
        }

        public LayoutUGUIButton GetSkipButton()
        {
            return m_skipButton;
        }

        public Button GetNewSkipButton()
        {
            return m_newSkipButton;
        }

        /// <summary>
        /// 起動中か認識中の Julius を止め、待機に戻るまで待つ
        /// </summary>
        public IEnumerator StopJulius()
        {
            // When Julius is in neither Start nor Recognition, nothing is stopped and only the
            // indicator changes.
            if (JuliusManager.GetStatus() == JuliusManager.Status.Start || JuliusManager.GetStatus() == JuliusManager.Status.Recognition)
            {
                // isStopping stays true for every frame of the wait and is cleared only after
                // Exit.
                isStopping = true;
                JuliusManager.Instance.Stop(false);
                // The loop has no timeout; if the status never reaches Initialize or End, the
                // coroutine keeps waiting.
                while (JuliusManager.GetStatus() != JuliusManager.Status.Initialize && JuliusManager.GetStatus() != JuliusManager.Status.End)
                {
                    yield return null;
                }
                JuliusManager.Instance.Exit();
                isStopping = false;
            }
            ChangeMicStatus(MicStatus.justawait);
        }
    }
}
