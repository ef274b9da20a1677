/*
 * Holds the mic-mode button colours: opaque white while active and opaque half grey while waiting.
 */
using UnityEngine;


public class SpeechDefineValue
{
    /// <summary>
    /// マイクモード発話モード(アクティブ)
    /// </summary>
    public static readonly Color MIC_MODE_BUTTON_ACTIVE_COLOR = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// マイクモード発話モード(非アクティブ)
    /// </summary>
    public static readonly Color MIC_MODE_BUTTON_WAIT_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
}
