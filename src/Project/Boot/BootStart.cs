/*
 * Before the splash screen it shrinks the window to 96% of the current screen size. On Start it
 * sets the frame rate, logging, resolution and sleep behaviour, creates the platform player and
 * starts the microphone, then loads the title scene with a loading transition.
 */
using Project.Common;
using ToolSystem;
using UnityEngine;
using SceneChanger = Project.Common.SceneChanger;

namespace Project.Boot
{
    public class BootStart : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        private static void InitBeforeSplashScreen()
        {
            // On a 1920x1080 screen this requests a 1843x1036 windowed resolution, because the
            // cast truncates 1843.2 and 1036.8.
            Screen.SetResolution((int)(Screen.width * 0.96f), (int)(Screen.height * 0.96f), false);
        }

        void Awake()
        {
            
        }

        private void Start()
        {
            Application.targetFrameRate = 30;
            RectTransform size = gameObject.GetComponent<RectTransform>();
            // Once disabled, every later Debug call is silent, so the two Screen logs below appear
            // only in debug builds.
            if (!PlayData.Instance.isDebugBuild) Debug.unityLogger.logEnabled = false;

            Debug.Log("Screen " + Screen.width + ":" + Screen.height);
            //AI_ImageCaptureの画像が見えなくなる問題を防ぐために、リソースの指定解像度足したらとりあえず
            if (size.sizeDelta.x > Screen.width || size.sizeDelta.y > Screen.height)
            {
                //解像度変えない
            }
            else
            {
                // The fullscreen switch to the RectTransform's design size happens only when that
                // size fits the current screen on both axes.
                Screen.SetResolution((int)size.sizeDelta.x, (int)size.sizeDelta.y, true);
            }

            Debug.Log("Screen " + Screen.width + ":" + Screen.height);

            //画面を消えないようにする
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // トークンを取得する時用のプレイヤーセットアップ
            Platform.Create();

            //初手のオーディオ初期化でガーガー雑音防止のための沼現象対処の一環
            AudioSource src = this.gameObject.AddComponent<AudioSource>();
            // This records up to 5 seconds of non-looping 44.1 kHz audio from the default device
            // into the clip.
            src.clip = Microphone.Start(null, false, 5, 44100);

            PlayData.Instance.isRNNoiseCheckEnabled = false;

            SceneChanger.LoadScene(SceneChanger.Scene.Title , SceneChanger.TransType.Loading);
        }
    }
}
