/*
 * Serves as the base behaviour for uGUI prefabs drawn through a LayoutUGUIRuntime on the same
 * object. Awake starts a coroutine that builds UV data from the serialized texture pack, pastes
 * the textures, turns model updating on, adjusts every child Text and then calls the OptionSetting
 * hook that subclasses override. FirstVisibleCheck and VisibleCheck test the object's
 * RectTransform against a given rect, store the result in isInViewRect and enable or disable each
 * child's view to match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;

namespace Project.Common
{
    public class PrefabObjectBase : MonoBehaviour
    {
        [SerializeField]
        public TexUVFilePack m_texUVFilePack;
        private LayoutUGUIRuntime m_runTime;

        [HideInInspector]
        public bool isReady = false;

        // Unity3Dのバージョンでテキストの相対サイズが行間に反映されるので
        // その値を変更できるように定数化
        private const float TEXT_LINE_SPACING = 0.7f;

        [HideInInspector]
        public bool isInViewRect { get; set; }    // 表示判定結果が外部から見たい時用

        public void Awake()
        {
            isInViewRect = false;
            // StartCoroutine runs Initialize at once up to its first yield, so m_runTime is
            // already set when Awake returns.
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // rootPanel直下のPanelにLayoutUGUIRuntime,LayoutUGUIUpdaterがアタッチされているのでそちらを利用する
            m_runTime = GetComponent<LayoutUGUIRuntime>();

            // UV情報を生成する(テクスチャ貼り付け時に行う）
            TexUVListManager[] uvManagerArray = new TexUVListManager[] {
                m_texUVFilePack.CreateUvManager()
            };
            m_runTime.Initialize(uvManagerArray);

            // 準備が出来ていなければ1フレーム待つ
            if (m_runTime.IsReady == false)
            {
                // This waits at most one frame; after it, the remaining steps run without checking
                // IsReady again.
                yield return null;
            }

            // テクスチャとモデルのリンク
            var texutreSetArray = m_runTime.CollectUseTextureSet(
                new TexUVFilePack[] { m_texUVFilePack });

            // テクスチャをはる
            m_runTime.PasteTexture(texutreSetArray);

            // モデルの更新を開始
            m_runTime.IsUpdate = true;

            // Passing true includes inactive Texts, so hidden texts get the same wrap and spacing.
            foreach(Text text in GetComponentsInChildren<Text>(true))
            {
                // 横方向は折り返して表示する
                text.horizontalOverflow = HorizontalWrapMode.Wrap;

                // 行間サイズの調整
                text.lineSpacing = TEXT_LINE_SPACING;

                // Only a Text whose name contains txt_B and that has no Outline yet gets one, so
                // an Outline set in the prefab is kept as it is.
                if(text.gameObject.GetComponent<Outline>() == null)
                {
                    // テキスト色の下地を設定(FontType_B)
                    if(text.name.Contains("txt_B"))
                    {
                        // Shadowクラスを継承したOutlineを追加
                        Outline outline = text.gameObject.AddComponent<Outline>();
                        outline.effectColor = text.color;
                        // The outline copies use the text's own colour, half a unit around the
                        // glyphs, so the text reads heavier rather than framed.
                        outline.effectDistance = new Vector2(0.5f, -0.5f);
                    }
                }
            }

            // 派生クラス毎の追加設定
            OptionSetting();
        }

        /// <summary>
        /// 初期化中に呼ばれる追加設定
        /// </summary>
        public virtual void OptionSetting()
        {
        }

        /// <summary>
        /// レイアウトのルートを取得
        /// </summary>
        public AbsoluteLayout GetRoot()
        {
            return m_runTime.Layout.Root;
        }

        /// <summary>
        /// 初回の表示判定では表示しているオブジェクトを判別したいので、判定した後の状態で
        /// 必ず一回表示処理を実行する
        /// </summary>
        public virtual void FirstVisibleCheck(Rect rect)
        {
            // The result is applied to every child unconditionally. Each child must carry a
            // UguiInfoComponent, or GetComponent returns null and reading View throws.
            isInViewRect = GetComponent<RectTransform>().IsVisibleFrom(rect);

            // 子のビューの有効・無効を切り替える
            for (int i = 0; i < transform.childCount; ++i)
            {
                var view = transform.GetChild(i).gameObject.GetComponent<UguiInfoComponent>().View;
                if (view != null)
                {
                    view.enabled = isInViewRect ? true : false;
                }
            }
        }

        /// <summary>
        /// 表示判定部分だけ切り出し
        /// </summary>
        /// <param name="rect">表示領域</param>
        public virtual void VisibleCheck(Rect rect)
        {
            bool before = isInViewRect;
            isInViewRect = GetComponent<RectTransform>().IsVisibleFrom(rect);

            // Children are touched only when visibility changed; for example, false before and
            // still false leaves every view as it was.
            if(isInViewRect != before)
            {
                for(int i=0; i < transform.childCount; ++i)
                {
                    var view = transform.GetChild(i).gameObject.GetComponent<UguiInfoComponent>().View;
                    if (view != null)
                    {
                        view.enabled = isInViewRect ? true : false;
                    }
                }
            }
        }
    }
}
