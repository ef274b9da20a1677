/*
 * Plays a timed, random mouth-flap animation without audio. StartAnimation turns off the audio
 * mouth input and builds a curve. Update feeds that curve to the mouth controller until the time
 * runs out, then closes the mouth and turns audio input back on. StartAnimation needs the two
 * components that Start finds.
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
/// Live2Dモデルの口パク動作を制御するクラス
/// </summary>
public class Live2DNoVoiceLipSyncController : MonoBehaviour
{
    bool isStartAnimation;
    /// <summary>
    /// Length of the current animation in seconds. Each StartAnimation call replaces it.
    /// </summary>
    float LipSyncTime = 2f;
    float LipSyncDeltaTime;
    private AnimationCurve LipSyncCurve;

    // 口の管理クラス
    private CubismMouthController MouthController;
    private CubismAudioMouthInput MouthInput;

    // Use this for initialization
    void Start()
    {
        MouthController = GetComponentInChildren<CubismMouthController>();
        MouthInput = GetComponentInChildren<CubismAudioMouthInput>();

        MouthController.MouthOpening = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (MouthController == null)
        {
            return;
        }

        if (isStartAnimation == true)
        {
            LipSyncDeltaTime += Time.deltaTime;
            if (LipSyncDeltaTime > LipSyncTime)
            {
                isStartAnimation = false;
                MouthInput.enabled = true;

                // Leaves the elapsed time at the end value. StartAnimation resets it to 0 for the
                // next run.
                LipSyncDeltaTime = LipSyncTime;
                MouthController.MouthOpening = 0;
            }
            else
            {
                float MouthOpening = LipSyncCurve.Evaluate(LipSyncDeltaTime);
                
                MouthController.MouthOpening = MouthOpening;
            }
        }

    }


    public void StartAnimation(float lipSyncTime = 2.0f)
    {
        isStartAnimation = true;
        LipSyncTime = lipSyncTime;
        LipSyncDeltaTime = 0.0f;

        MouthInput.enabled = false;
        LipSyncCurve = new AnimationCurve();
        // Adds one key every 0.2 s. With lipSyncTime 2, i runs 0 to 9, so keys sit at 0 to 1.8 s.
        // From 1.8 s to 2.0 s the curve holds the last key.
        for (var i = 0; i < lipSyncTime / 0.2f; i++)
        {
            // Every third key closes the mouth (0, 0.6, 1.2 and 1.8 s in a 2 s run). The other
            // keys open it to a random value between 0.5 and 0.8.
            if (i % 3 == 0)
            {
                LipSyncCurve.AddKey(new Keyframe(i * 0.2f, 0.0f));
            }
            else
            {
                LipSyncCurve.AddKey(new Keyframe(i * 0.2f, UnityEngine.Random.Range(0.5f, 0.8f)));
            }
        }
    }
}
