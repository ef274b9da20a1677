/*
 * Slides a character's UI object along its local x axis and fades its RawImage in or out, then
 * reports when that motion has ended. SetMoveInfo stores the target and starts any fade. Update
 * steps the object each frame and clears isMove when the end position is reached or the fade
 * finishes. MoveMonitoring, run as a coroutine after SetMoveInfo, waits for isMove to clear; after
 * an Out it unloads the character's model and destroys its camera object and this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class CharMoveControl : MonoBehaviour
    {
        public enum InOut
        {
            In,
            Out,
            Move
        }
        /// <summary>
        /// Distance passed to Translate each frame, so the speed is per frame rather than per
        /// second.
        /// </summary>
        private const float SPEED = 10.0f;
        private string m_charName = "";
        /// <summary>
        /// Only decides the direction on the first frame; after each step it holds the object's
        /// actual local x.
        /// </summary>
        private float m_startPos = 0;
        private float m_endPos = 0;
        private bool isMove = false;
        private InOut m_monitorType;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Equal positions mean no slide is pending; both are reset to 0 on arrival so later
            // frames take the fade branch.
            if (m_startPos != m_endPos)
            {
                if (m_startPos < m_endPos)
                {
                    gameObject.transform.Translate(SPEED, 0, 0);
                    m_startPos = gameObject.transform.localPosition.x;

                    // There is no clamping: with an end of 25 and local x going 20 then 30, the
                    // object stays at 30.
                    if (m_startPos >= m_endPos)
                    {
                        m_startPos = 0;
                        m_endPos = 0;
                        isMove = false;
                    }
                }
                else
                {
                    gameObject.transform.Translate(-SPEED, 0, 0);
                    m_startPos = gameObject.transform.localPosition.x;

                    if (m_startPos <= m_endPos)
                    {
                        m_startPos = 0;
                        m_endPos = 0;
                        isMove = false;
                    }
                }

            }
            else
            {
                if (isMove)
                {
                    // Move has no case here, so a Move ends only on reaching its end position; In
                    // and Out with equal positions end when the alpha reaches 1 or 0.
                    switch (m_monitorType)
                    {
                        case InOut.In:
                            if (gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() >= 1f)
                            {
                                isMove = false;
                            }
                            break;
                        case InOut.Out:
                            if (gameObject.GetComponent<RawImage>().canvasRenderer.GetAlpha() <= 0f)
                            {
                                isMove = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 登場、退出・移動の初期化
        /// </summary>
        /// <param name="type">監視する種類のモード</param>
        public void SetMoveInfo(string charName, InOut type, float startPos, float endPos)
        {
            m_charName = charName;
            m_monitorType = type;
            m_startPos = startPos;
            m_endPos = endPos;
            isMove = true;
            Debug.Log(m_charName + "の" + ((int)m_monitorType == (int)InOut.In ? "入場" : m_monitorType == InOut.Out ? "退場" : "移動") + "を監視開始");

            // In first forces alpha to 0 so the 0.8 second fade always starts from transparent,
            // while Out fades from whatever alpha is current.
            switch (m_monitorType)
            {
                case InOut.In:
                    gameObject.GetComponent<RawImage>().canvasRenderer.SetAlpha(0f);
                    gameObject.GetComponent<RawImage>().CrossFadeAlpha(1f, 0.8f, false);
                    break;
                case InOut.Out:
                    gameObject.GetComponent<RawImage>().CrossFadeAlpha(0f, 0.8f, false);
                    break;
            }
        }

        /// <summary>
        /// If started before SetMoveInfo, it finds isMove false and ends at once.
        /// </summary>
        public IEnumerator MoveMonitoring()
        {
            while (isMove)
            {
                yield return null;
            }

            Debug.Log(m_charName + "の監視を終了");

            //退場したならオブジェクトを削除
            if (m_monitorType == InOut.Out)
            {
                ModelManager.UnLoadLive2DModel(m_charName);
                // The camera object is located by name, so it must be named after the character
                // followed by _Camera.
                GameObject model_C = GameObject.Find(m_charName + "_Camera");
                Destroy(model_C);
                Destroy(this.gameObject);
                Debug.Log(m_charName + "のオブジェクトを削除");
            }
        }

    }
}
