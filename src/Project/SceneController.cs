/*
 * Runs a scene change as a coroutine that drives a SceneTransition around an asynchronous load.
 * Instance returns the SceneController found in the scene, or creates one on a new
 * DontDestroyOnLoad object that holds the overlays. UpdateScene plays the first animation and
 * waits for IsRunning to drop, then unloads unused assets and loads the scene. It waits while auto
 * start is off, records the name, then plays the closing animation and waits again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Project
{
    namespace Common
    {
        public class SceneController : MonoBehaviour
        {

            private static SceneController instance;
            /// <summary>
            /// While false, UpdateScene holds after the load finishes, which delays the closing
            /// animation and the update of m_nowSceneName.
            /// </summary>
            bool autoStart = true;
            public static SceneController Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType(typeof(SceneController)) as SceneController;
                        if (instance == null)
                        {
                            var obj = new GameObject("_SceneController");
                            DontDestroyOnLoad(obj);
                            instance = obj.AddComponent<SceneController>();
                            obj.transform.position = new Vector3(-100000.0f, -100000.0f, -100000.0f);
                        }
                    }

                    Debug.Log(instance);
                    return instance;
                }
            }

            /// <summary>
            /// True from ChangeScene until the closing animation has finished.
            /// </summary>
            public bool isChangeScene = false;
            

            /// <summary>
            /// Set only after the load completes and auto start is allowed. During a transition it
            /// still names the previous scene loaded through here.
            /// </summary>
            public static string m_nowSceneName { get; private set;}

            public void LoadLevel(string sceneName, SceneTransition transition = null)
            {
                Debug.Log("_SceneController " + sceneName);

                ChangeScene(sceneName, transition);
            }

            public void SetAutoStart(bool auto)
            {
                autoStart = auto;
            }

            private void ChangeScene(string sceneName, SceneTransition transition)
            {
                isChangeScene = true;
                //--Begin async load scene
                if (transition == null)
                {
                    // Every later step calls the transition, so a null one is replaced with one
                    // that finishes at once.
                    transition = SceneTransitionNull.Create();
                }

                StartCoroutine(UpdateScene(sceneName, transition));
            }

            private IEnumerator UpdateScene(string sceneName, SceneTransition transition)
            {
                // トランジション終了を、待つ
                transition.FirstAnimation();
                while (transition.IsRunning)
                {
                    yield return null;
                }

                // Runs while the previous scene is still loaded, behind the finished cover
                // animation.
                yield return Resources.UnloadUnusedAssets();


                var async = SceneManager.LoadSceneAsync(sceneName);
                async.allowSceneActivation = true;

                //シーンロード
                while (!async.isDone)
                {
                    yield return null;
                }

                async.allowSceneActivation = true;
                while (!autoStart)
                {
                    yield return null;
                }

                m_nowSceneName = sceneName;

                //トランジション
                transition.AfterAnimation();

                // トランジション終了を、待つ
                while (transition.IsRunning)
                {
                    yield return null;
                }


                isChangeScene = false;
            }
        }
    }
}
