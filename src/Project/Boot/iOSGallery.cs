/*
 * Lazily builds a tmpImg path under the temporary cache folder and keeps one pending callback that
 * receives a file path. OpenGallery stores the callback, and OnReceiveFilePath invokes it once and
 * then clears it.
 */
using UnityEngine;
using System;
using System.IO;

namespace Project.Boot
{
    public class iOSGallery : MonoBehaviour
    {
        Action<string> OnReceivePath;

        private static string m_temporaryImagePath;

        private static string TemporaryImagePath
        {
            get
            {
                if (m_temporaryImagePath == null)
                {
                    m_temporaryImagePath = Path.Combine(Application.temporaryCachePath, "tmpImg");

                    string temporaryCacheDirectory = Application.temporaryCachePath;
                    // Only the cache folder is created, not the tmpImg path itself.
                    Directory.CreateDirectory(temporaryCacheDirectory);
                }
                return m_temporaryImagePath;
            }
        }

        void Awake()
        {
            // The object is renamed to a fixed name whatever it was called in the scene.
            this.gameObject.name = "iOSGallery";
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 選択された写真のパスを受け取るアクションを設定する
        /// </summary>
        public void OpenGallery(Action<string> onReceivePath)
        {
            // A later call replaces any earlier callback that has not fired yet.
            OnReceivePath = onReceivePath;
        }

        /// <summary>
        /// アクションの呼び出し
        /// </summary>
        private void OnReceiveFilePath(string path)
        {
            OnReceivePath?.Invoke(path);
            // After clearing, a further path delivery without a new OpenGallery call does nothing.
            OnReceivePath = null;
        }
    }
}
