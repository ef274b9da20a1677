/*
 * Blinks a Cubism model automatically. Update alternates between waiting a randomized interval and
 * playing a fixed close-and-reopen curve into the eye-blink controller that Start finds in the
 * children.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Live2D.Cubism.Framework;
using Live2D.Cubism.Framework.MotionFade;
using Live2D.Cubism.Framework.MouthMovement;
using Live2D.Cubism.Framework.Motion;
using Live2D.Cubism.Framework.Physics;
using Live2D.Cubism.Framework.Expression;
using Live2D.Cubism.Framework.Json;
using System;

/// <summary>
/// モデルの目のまばたきを管理する
/// </summary>
public class Live2DAutoEyeBlinkController : MonoBehaviour
{
    // 次のまばたきまで
    private const float EyeBlinkTiming = 4.0f;

    /// <summary>
    /// Seconds to wait before the next blink. It starts at 4 and is re-randomized after each blink.
    /// </summary>
    float EyeBlinkTimingOffset = EyeBlinkTiming;
    private float EyeBlinkTimingDeltaTime;
    // まばたき中？
    private bool IsEyeBlink;
    private float EyeBlinkDeltaTime;

    /// <summary>
    /// Curve times in seconds: the eyes are fully closed at CloseEye and open again at OpenEye.
    /// </summary>
    float CloseEye = 0.4f;
    float OpenEye = 0.7f;

    private AnimationCurve EyeBlinkCurve;

    // 目のまばたき管理コンポーネント
    private CubismEyeBlinkController EyeBlinkController;

    // Use this for initialization
    private void Start()
    {
        // Keys: open at 0 s, closed from 0.4 s to 0.5 s, open again at 0.7 s.
        EyeBlinkCurve = new AnimationCurve();
        EyeBlinkCurve.AddKey(new Keyframe(0.0f, 1.0f));
        EyeBlinkCurve.AddKey(new Keyframe(CloseEye, 0.0f));
        EyeBlinkCurve.AddKey(new Keyframe(CloseEye + 0.1f, 0.0f));
        EyeBlinkCurve.AddKey(new Keyframe(OpenEye, 1.0f));

        EyeBlinkController = GetComponentInChildren<CubismEyeBlinkController>();
    }

    // Update is called once per frame
    void Update()
    {
        if(EyeBlinkController == null)
        {
            return;
        }

        if(IsEyeBlink)
        {
            EyeBlinkDeltaTime += Time.deltaTime;
            // The blink phase lasts CloseEye + OpenEye = 1.1 s. After 0.7 s the curve holds its
            // last key, so the eyes stay open.
            if (EyeBlinkDeltaTime > CloseEye + OpenEye)
            {
                IsEyeBlink = false;
                EyeBlinkDeltaTime = 0.0f;
                EyeBlinkTimingDeltaTime = 0.0f;
                var r = new System.Random();
                // Next(-20, 20) yields -20 to 19, so the next wait is 2.0 to 5.9 seconds.
                EyeBlinkTimingOffset = EyeBlinkTiming + (r.Next(-20, 20))/10f;
            }
            else
            {
                float EyeOpening = EyeBlinkCurve.Evaluate(EyeBlinkDeltaTime);
                EyeBlinkController.EyeOpening = EyeOpening;
            }
        }
        else
        {
            EyeBlinkTimingDeltaTime += Time.deltaTime;
            if (EyeBlinkTimingDeltaTime > EyeBlinkTimingOffset)
            {
                IsEyeBlink = true;
            }
        }
    }
}
