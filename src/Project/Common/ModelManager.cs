/*
 * Static registry and controller for the Live2D character models on screen. Loaded models are kept
 * in one shared list, matched by GameObject name, and every lookup, motion change and unload goes
 * through it; in most lookups an empty character name means the first loaded model.
 * ChangeAnimation stores the latest animator and motion name in shared fields that WaitAnimEnd,
 * CheckAnimationState and SetMotion read later, so those follow only the most recent call.
 * LoadAndCreateTexture loads a model, moves it to a free horizontal slot and adds a camera that
 * renders it into a per-slot texture, which is shown by a new RawImage.
 */
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.MouthMovement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class ModelManager : MonoBehaviour
    {
        public enum CharacterName
        {
            Alicia,
            Ralph,
            Lindsey,
            Daniel,
            Ted,
            Emmy,
        }

        /// <summary>
        /// 登場しているキャラクターリスト
        /// </summary>
        static List<GameObject> Live2DObjectList = new List<GameObject>();

        // Animator
        private static Animator m_anim;
        // モーション名格納用
        private static string m_motionName;
        // モーションBK用
        private static string m_bkMotionName;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init()
        {
            // Only forgets the models; unlike AllUnLoadLive2DModel, it does not destroy their
            // GameObjects.
            Live2DObjectList.Clear();
        }

        /// <summary>
        /// 出現しているキャラ名を返す
        /// </summary>
        public static List<string> GetLoadedCharName()
        {
            // Names come back in the order the models were added to the list.
            List<string> nameList = new List<string>();
            foreach (var obj in Live2DObjectList)
            {
                nameList.Add(obj.name);
            }

            return nameList;
        }

        /// <summary>
        /// Live2Dオブジェクトの取得
        /// </summary>
        /// <param name="charName">キャラ名</param>
        public static GameObject GetLive2DObject(string charName = "")
        {
            GameObject obj = null;
            // An empty name selects the first loaded model, or nothing when no model is loaded.
            if (string.IsNullOrEmpty(charName))
            {
                if (Live2DObjectList.Count > 0)
                {
                    obj = Live2DObjectList[0];
                }
            }
            else
            {
                obj = Live2DObjectList.Find(x => x.name.Equals(charName));
            }

            // Callers get null when nothing matches; the log only reports it.
            if (obj == null)
            {
                Debug.Log(charName + "は存在しない。シナリオデータ見直し");
            }

            return obj;
        }

        /// <summary>
        /// live2Dモデルの読み込み
        /// </summary>
        /// <param name="name">キャラ名を指定(例:Alicia)</param>
        /// <param name="defaultMotion">デフォルトで保持するモーションを指定（例：F01_idle_00)</param>
        /// <param name="onlyOneFlg">一人ずつ再生したい場合はtrue</param>
        public static bool LoadLive2DModel(string name, string defaultMotion = "", bool onlyOneFlg = false)
        {
            //最終的にLipdataを読みに行くためcharNameが存在しているか確認する。
            var names = new List<string>(DataManager.Instance.GetLive2DDatas().Keys);
            if (names.IndexOf(name) == -1)
            {
                Debug.Log("存在しないキャラ名 : " + name);
                return false;
            }

            //既にロードされて入ればloadしない
            if (Live2DObjectList.Find(x => x.name.Equals(name)) != null)
            {
                //モーションが指定されていたら、違うモーションだったら変更する
                if (!string.IsNullOrEmpty(defaultMotion))
                {
                    Debug.Log("モーションのみ変更する");
                    ChangeAnimation(name, defaultMotion);
                }
                // Returns false even after changing the motion, so LoadAndCreateTexture treats an
                // already loaded model as nothing new and builds no second camera.
                return false;
            }

            // In one-at-a-time mode, every scene object named after any known character is
            // destroyed, whether or not it is in the list, and then the list is emptied.
            if (onlyOneFlg == true)
            {
                foreach (var obj in names)
                {
                    if (GameObject.Find(obj))
                    {
                        Destroy(GameObject.Find(obj.ToString()));
                    }
                }
                Live2DObjectList.Clear();
            }

            var live2dModel = DataManager.Instance.GetScenarioCharacter(name);

            if (live2dModel != null)
            {
                // The object is renamed to the requested name because every later lookup matches
                // on GameObject name.
                live2dModel.name = name;
                Live2DObjectList.Add(live2dModel);

                if (!string.IsNullOrEmpty(defaultMotion))
                {
                    ChangeAnimation(name, defaultMotion);
                }

                return true;
            }

            // When DataManager yields no model, the list is left unchanged.
            return false;
        }

        /// <summary>
        /// Live2Dモデルをアンロードする
        /// </summary>
        /// <param name="name">キャラ名</param>
        public static void UnLoadLive2DModel(string name)
        {
            var live2dModel = Live2DObjectList.Find(x => x.name.Equals(name));

            if (live2dModel != null)
            {
                // Only the model object is destroyed and dropped from the list, so that name can
                // be loaded again.
                Destroy(live2dModel);
                Live2DObjectList.Remove(live2dModel);
            }
            else
            {
                Debug.Log("はじめからいない");
            }
        }

        /// <summary>
        /// 全てのLive2Dモデルをアンロードする
        /// </summary>
        public static void AllUnLoadLive2DModel()
        {
            // Character move controls go first, then each model's render camera (found by name)
            // and the model itself; the list is cleared only after the loop, because removing
            // entries during the foreach would break the enumeration.
            foreach (CharMoveControl charObj in FindObjectsOfType(typeof(CharMoveControl)))
            {
                Destroy(charObj.gameObject);
            }
            foreach (var live2dModel in Live2DObjectList)
            {
                Destroy(GameObject.Find(live2dModel.name + "_Camera"));
                Destroy(live2dModel.gameObject);
            }

            Live2DObjectList.Clear();
        }

        /// <summary>
        /// アニメーションの変更
        /// </summary>
        /// <param name="charName">キャラ名</param>
        /// <param name="motionName">アニメーション名</param>
        public static bool ChangeAnimation(string charName = "", string motionName = "")
        {
            // Motion names must be exactly six characters, such as F01W01 as built in SetMotion;
            // any other length, an empty name included, returns false before anything else runs.
            if (motionName.Length != 6)
            {
                return false;
            }

            // With no loaded model there is nothing to animate; otherwise an empty name falls back
            // to the first model.
            if (Live2DObjectList.Count > 0)
            {
                if (string.IsNullOrEmpty(charName))
                {
                    charName = Live2DObjectList[0].name;
                }
            }
            else
            {
                return false;
            }

            // These shared fields are overwritten on every call. m_bkMotionName keeps the name for
            // GetJustBeforeMotionAnime even after WaitAnimEnd clears m_motionName.
            m_anim = GetLive2DObject(charName).GetComponentInChildren<Animator>();
            m_motionName = motionName;
            m_bkMotionName = motionName;

            try
            {
                var stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
                if (string.IsNullOrEmpty(motionName))
                {
                    m_anim.Play(stateInfo.fullPathHash, 0, 0f);
                }
                else
                {
                    //ループ再生中はアニメーションが切り替わらない
                    if (m_anim.GetCurrentAnimatorClipInfo
                        (0)
                        .Select(a => a.clip)
                        .Where(a => !a.isLooping)
                        .Count() == 0 && stateInfo.IsName(motionName))
                    {
                        // When layer 0 is already in the requested state and all of its current
                        // clips loop, the trigger is skipped so the running loop is not restarted,
                        // and the call still reports true.
                        return true;
                    }

                    // The motion name doubles as the Animator trigger name, so the controller
                    // needs a trigger with exactly that name.
                    m_anim.SetTrigger(motionName);

                    Debug.Log("アニメーション：" + motionName);
                }
            }
            catch (Exception e)
            {
                // Animator errors are only logged, and the method still returns true.
                Debug.Log(e.ToString());
            }

            return true;
        }

        /// <summary>
        /// アニメーションの終了を診断する
        /// </summary>
        public static IEnumerator WaitAnimEnd()
        {
            // Returns at once when no motion is pending, for example after an earlier wait has
            // already cleared it.
            if (string.IsNullOrEmpty(m_motionName))
            {
                yield break;
            }

            bool finish = false;
            while (finish == false)
            {
                // Polls layer 0 every 0.1 seconds until the animator enters the requested state,
                // then clears the pending name; the loop has no other exit.
                if (m_anim.GetCurrentAnimatorStateInfo(0).IsName(m_motionName))
                {
                    finish = true;
                    m_motionName = "";
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return null;
        }

        /// <summary>
        /// モーションの状態が変わっていないか確認
        /// </summary>
        public static bool CheckAnimationState()
        {
            // The result is true when no motion is pending, when the pending name contains W0
            // (F01W01, for example), or when the animator already plays that state; otherwise it
            // is false.
            var returnBool = string.IsNullOrEmpty(m_motionName);
            if (returnBool == false)
            {
                returnBool = m_motionName.Contains("W0");
            }
            if (returnBool == false && m_anim != null)
            {
                returnBool = m_anim.GetCurrentAnimatorStateInfo(0).IsName(m_motionName);
            }

            return returnBool;
        }

        /// <summary>
        /// 直前に指定したモーション名を返す
        /// </summary>
        public static string GetJustBeforeMotionAnime()
        {
            return m_bkMotionName;
        }

        /// <summary>
        /// アニメーモーションを変更する
        /// </summary>
        /// <param name="motion">Ｆ１かＦ２にする</param>
        public static IEnumerator SetMotion(string motion)
        {
            // Waits for the last requested motion to start, then one more second, before switching
            // the loaded models.
            yield return WaitAnimEnd();
            yield return new WaitForSeconds(1f);

            if (string.IsNullOrEmpty(motion))
            {
                motion = "F01" + "W01";
            }

            // The same motion is applied to every loaded model in load order.
            foreach (var charName in GetLoadedCharName())
            {
                ChangeAnimation(charName, motion);
            }
        }

        /// <summary>
        /// アニメーションしているキャラの口を動かす／止める
        /// </summary>
        /// <param name="charName">キャラ名</param>
        public static void LipSyncControl(string charName)
        {
            // Falls back to the first model for an empty name and does nothing when none is
            // loaded; the model must have a Live2DNoVoiceLipSyncController under it.
            if (Live2DObjectList.Count > 0)
            {
                if (string.IsNullOrEmpty(charName))
                {
                    charName = Live2DObjectList[0].name;
                }
            }
            else
            {
                return;
            }
            Live2DNoVoiceLipSyncController Live2DLipSyncController = GetLive2DObject(charName).GetComponentInChildren<Live2DNoVoiceLipSyncController>();

            Live2DLipSyncController.StartAnimation(0.5f);
        }

        /// <summary>
        /// アイドルモーション（待機中）に戻す
        /// ※セリフが終わった後に戻す際に使用
        /// </summary>
        /// <param name="charName">キャラ名</param>
        public static void PlayAnimation(string charName = "")
        {
            ChangeAnimation(charName);
        }

        /// <summary>
        /// 画像のレンダリングと初期化を行う
        /// </summary>
        /// <param name="name">追加するキャラ名</param>
        /// <param name="defaultMotion">キャラのアイドルモーションを指定</param>
        /// <param name="onlyOneFlg">モデルの破棄</param>
        /// <returns>表示するキャラ画像</returns>
        public static GameObject LoadAndCreateTexture(string name, string defaultMotion = "", bool onlyOneFlg = false)
        {
            // Loading returns false for unknown names, already loaded models and failed loads; in
            // those cases no camera or image is made and null is returned.
            bool rtFlg = LoadLive2DModel(name, defaultMotion, onlyOneFlg);
            GameObject go = null;

            if (rtFlg == true)
            {
                //レンダリング用、カメラの位置等の設定
                int slot = GetFreeRenderSlot(GetLive2DObject(name));
                // Models are spaced 10 units apart on x, and each camera sits at its model's x,
                // 4.5 units back along z; for example, slot 2 puts both at x = 20.
                GetLive2DObject(name).transform.localPosition = new Vector3(slot * 10, 0f, 0f);
                // The slot number also picks the render asset name, for example Live2DRender2,
                // which is used to look up both the camera target and the RawImage texture.
                string renderName = "Live2DRender" + slot.ToString();

                // The model name plus _Camera is the name AllUnLoadLive2DModel searches for when
                // it cleans up.
                GameObject tmp = new GameObject(name + "_Camera");
                tmp.transform.localPosition = new Vector3(slot * 10, 0f, -4.5f);
                //レンダリング用アセットを参照
                Camera scenarioCamera = tmp.AddComponent<Camera>();
                scenarioCamera.clearFlags = CameraClearFlags.SolidColor;
                scenarioCamera.targetTexture = DataManager.Instance.GetScenarioRenderTexture(renderName);
                scenarioCamera.orthographic = true;
                scenarioCamera.orthographicSize = 2.6f;


                //レンダリング用アセットをRawImageに設定。
                go = new GameObject();
                go.name = name + "Render";
                go.transform.localPosition = new Vector3(0f, 0f, 0f);
                go.transform.localScale = Vector3.one;
                //RawImageのサイズ調整
                var rect = go.AddComponent<RectTransform>();
                // The image object is created without a parent and returned for the caller to
                // attach.
                rect.sizeDelta = new Vector2(1334f, 1334f);
                var scenarioImageControl = go.AddComponent<RawImage>();
                scenarioImageControl.texture = DataManager.Instance.GetScenarioTextureResources(renderName);


            }

            return go;
        }

        /// <summary>
        /// 他のモデルが使っていない最小のレンダリング番号を返す
        /// </summary>
        private static int GetFreeRenderSlot(GameObject model)
        {
            // Checks slots from 1 up to one below the list count and returns the first whose
            // rounded x position no other model uses; with two models and the other at x = 20,
            // slot 1 is returned, but with the other at x = 10 the loop ends and the count, 2, is
            // returned.
            for (int slot = 1; slot < Live2DObjectList.Count; slot++)
            {
                if (!Live2DObjectList.Any(x => x != null && x != model && Mathf.RoundToInt(x.transform.localPosition.x) == slot * 10))
                {
                    return slot;
                }
            }
            return Live2DObjectList.Count;
        }

        /// <summary>
        /// オーディオソースを取得数
        /// </summary>
        public static AudioSource GetAudioSource(string charName = "")
        {
            AudioSource audio = null;
            var obj = GetLive2DObject(charName);
            if (obj != null)
            {
                // A name containing Geppetto, in any letter case, takes the first AudioSource
                // under the model; any other name, empty included, takes the audio input of the
                // model's CubismAudioMouthInput, which must exist.
                if (charName.Contains("Geppetto", StringComparison.OrdinalIgnoreCase))
                {
                    audio = obj.GetComponentInChildren<AudioSource>();
                }
                else
                {
                    audio = obj.GetComponentInChildren<CubismAudioMouthInput>().AudioInput;
                }
            }

            return audio;
        }
    }
}
