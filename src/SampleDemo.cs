/*
 * Instantiates a layout prefab, waits until its LayoutUGUIRuntime is ready, and then pastes the
 * textures collected from the serialized pack. It then places the layout under this object and
 * starts a frame animation on every layout child of the root. Start creates the runtime and one UV
 * manager before launching UpdateLoad. ExecuteAnim turns the range and action settings into a
 * method name and calls it through reflection.
 */
using System.Collections;
using System.Reflection;
using System.Text;
using ToolSystem.Gfx;
using ToolSystem.Sound;
using UnityEngine;

public class SampleDemo : MonoBehaviour
{
    private enum AnimRange
    {
        Unit,
        Sibling,
        All
    }

    /// <summary>
    /// Member names go into the reflected method name through ToString, so they must match the
    /// target method names.
    /// </summary>
    private enum AnimAction
    {
        GoStop,
        Loop,
        Stop
    }

    [SerializeField]
    GameObject prefabMainPanel;

    [SerializeField]
    TexUVFilePack texUVFilePackList;

    LayoutUGUIRuntime runtime;
    TexUVListManager[] uvManagerList;

    ViewBase currentView;

    AnimRange m_animRange = AnimRange.Unit;
    AnimAction m_animAction = AnimAction.GoStop;

    void Start()
    {
        //シーンにあるPrefabと差し替える場合はコメントにしてください。
        GameObject instans = Object.Instantiate(prefabMainPanel);
        // The runtime comes from the new copy, not the prefab, so the prefab must carry a
        // LayoutUGUIRuntime.
        runtime = instans.GetComponent<LayoutUGUIRuntime>();

        uvManagerList = new TexUVListManager[]
        {
            texUVFilePackList.CreateUvManager()
        };

        runtime.Initialize(uvManagerList);

        StartCoroutine("UpdateLoad");
    }

    void Update()
    {
        //レイアウト更新を行わないときは、コメントにしてください。
    }

    IEnumerator UpdateLoad()
    {
        // This waits frame by frame until IsReady turns true.
        while (!runtime.IsReady)
            yield return null;

        LayoutUGUIRuntime.TextureSet[] texSetList = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVFilePackList });
        runtime.PasteTexture(texSetList);

        runtime.IsUpdate = true;

        // Passing false keeps the layout's local position, rotation and scale relative to this
        // object.
        runtime.transform.SetParent(transform, false);

        //--アニメーション実行の例--
        currentView = runtime.Layout.Root;

        AbsoluteLayout rootAbs = currentView as AbsoluteLayout;

        //例：シーンにあるアニメーション配置を全て再生
        for (int i = 0; i < rootAbs.viewCount; i++)
        {
            ViewBase v = rootAbs[i];

            if (v is AbsoluteLayout)
            {
                // With the default Unit range and GoStop action, this resolves to
                // ViewBase.StartAnimGoStopFrame(int, int) and passes 1 and 34.
                ExecuteAnimFrame(v as AbsoluteLayout, new object[] { 1, 34 });
            }
        }
    }

    /// <summary>
    /// 画アニメーションの例
    /// </summary>
    /// <param name="inAbs"></param>
    private void ExecuteAnimFrame(AbsoluteLayout inAbs, object[] param)
    {
        ExecuteAnim(inAbs, param, "Frame");
    }

    /// <summary>
    /// アニメーション実行
    /// </summary>
    private void ExecuteAnim(AbsoluteLayout inAbs, object[] param, string addition = "")
    {
        // Builds the method name from the range and action. For example, the Stop action with Unit
        // and "Frame" gives "StopAnimFrame", which is called with no arguments.
        bool needViewBase = false;
        bool playing = true;

        s_str.Clear();
        string baseName = null;
        AnimRange range = m_animRange;
        // A null target falls back to the Unit range and so to a ViewBase method.
        if (inAbs == null) range = AnimRange.Unit;

        switch (range)
        {
            case AnimRange.Unit:
                {
                    baseName = "Anim";
                    needViewBase = true;
                }
                break;

            case AnimRange.Sibling:
                {
                    baseName = "SiblingAnim";
                }
                break;

            case AnimRange.All:
                {
                    baseName = "AllAnim";
                }
                break;
        }

        switch (m_animAction)
        {
            case AnimAction.GoStop:
            case AnimAction.Loop:
                {
                    s_str.Append("Start");
                    s_str.Append(baseName);
                    s_str.Append(m_animAction.ToString());
                }
                break;

            case AnimAction.Stop:
                {
                    playing = false;
                    s_str.Append("Stop");
                    s_str.Append(baseName);
                }
                break;
        }

        s_str.Append(addition);

        System.Type type;
        if (needViewBase)
        {
            type = typeof(ViewBase);
        }
        else
        {
            type = typeof(AbsoluteLayout);
        }

        if (playing)
        {
            System.Type[] paramType = new System.Type[param.Length];
            for (int i = 0; i < param.Length; i++)
            {
                // Argument runtime types choose the overload, so boxed ints match int parameters
                // and no element may be null.
                paramType[i] = param[i].GetType();
            }
            type.GetMethod(s_str.ToString(), paramType).Invoke(inAbs, param);
        }
        else
        {
            type.GetMethod(s_str.ToString()).Invoke(inAbs, new object[] { });
        }
    }
    
    /// <summary>
    /// One builder is shared by all instances and cleared at the start of every ExecuteAnim call.
    /// </summary>
    static StringBuilder s_str = new StringBuilder(256);
}
