/*
 * Builds a popup from the LayoutUGUIRuntime on the same object: it fills the popup's textures,
 * moves it under a given parent and starts its animations. Callers set Parent and WindowType, then
 * call Initialize, which makes one UV manager from the serialized pack and starts UpdateLoad. Once
 * the runtime is ready, UpdateLoad pastes the textures, turns on updating and reparents the
 * runtime. It then plays the WindowType's title and button animations and a frame animation on
 * every layout child of the root. ExecuteAnim picks each animation method by building its name as
 * a string and calling it through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Text;
using ToolSystem.Gfx;
using ToolSystem.Sound;
using UnityEngine;
using Object = UnityEngine.Object;

public class PopupWindow : MonoBehaviour
{
    /// <summary>
    /// Chooses the name stem and the lookup type in ExecuteAnim: Unit uses "Anim" on ViewBase,
    /// while Sibling and All use "SiblingAnim" and "AllAnim" on AbsoluteLayout.
    /// </summary>
    private enum AnimRange
    {
        Unit,
        Sibling,
        All
    }

    /// <summary>
    /// GoStop and Loop are appended to the method name through ToString, so renaming a member
    /// changes which method is found.
    /// </summary>
    private enum AnimAction
    {
        GoStop,
        Loop,
        Stop
    }

    [SerializeField]
    private TexUVFilePack mTexUVFilePackList;

    private LayoutUGUIRuntime mRunTime;
    private TexUVListManager[] mUVManagerList;

    private Dictionary<string, AnimName> mAnimData;

    private Transform mParent;

    private ViewBase mCurrentView;

    private AnimRange m_animRange = AnimRange.Unit;
    private AnimAction m_animAction = AnimAction.GoStop;

    private string mWindowType = string.Empty;

    public Transform Parent
    {
        set { this.mParent = value; }
    }

    public string WindowType
    {
        set { this.mWindowType = value; }
    }
    
    private void Awake()
    {
        this.mAnimData = new Dictionary<string, AnimName>();
        // Only "support" has entries, so TitleSetting does nothing for any other WindowType.
        this.mAnimData.Add("support", new AnimName(){ titleAnim = "00", buttonAnim = "01"});
    }

    /// <summary>
    /// Set Parent and WindowType before this call. If the runtime is already ready, StartCoroutine
    /// runs UpdateLoad to its end before returning, and both values are read there.
    /// </summary>
    public void Initialize()
    {
        mRunTime = this.GetComponent<LayoutUGUIRuntime>();

        mUVManagerList = new TexUVListManager[]
        {
            mTexUVFilePackList.CreateUvManager()
        };

        mRunTime.Initialize(mUVManagerList);

        StartCoroutine("UpdateLoad");
    }

    IEnumerator UpdateLoad()
    {
        // This waits frame by frame until IsReady turns true.
        while (!mRunTime.IsReady)
            yield return null;

        LayoutUGUIRuntime.TextureSet[] texSetList = mRunTime.CollectUseTextureSet(new TexUVFilePack[] { mTexUVFilePackList });
        mRunTime.PasteTexture(texSetList);

        mRunTime.IsUpdate = true;

        // Passing false keeps the runtime's local position, rotation and scale under the new
        // parent; a null Parent puts it at the scene root.
        mRunTime.transform.SetParent(this.mParent, false);

        //--アニメーション実行の例--
        mCurrentView = mRunTime.Layout.Root;

        AbsoluteLayout rootAbs = mCurrentView as AbsoluteLayout;

        // Only the first root child is treated as the title container, and TitleSetting casts it
        // to AbsoluteLayout to walk it.
        this.TitleSetting(rootAbs[0], this.mWindowType);

        //例：シーンにあるアニメーション配置を全て再生
        for (int i = 0; i < rootAbs.viewCount; i++)
        {
            ViewBase v = rootAbs[i];

            if (v is AbsoluteLayout)
            {
                // With the default range and action, each call resolves to
                // ViewBase.StartAnimGoStopFrame taking two ints, here 0 and 6.
                ExecuteAnimFrame(v as AbsoluteLayout, new object[] { 0, 6 });
            }
        }
    }

    /// <summary>
    /// タイトルの設定
    /// </summary>
    /// <param name="inAbs">タイトルコンテナ</param>
    private void TitleSetting(ViewBase inAbs, string type)
    {
        // An unknown type, including the empty default, returns before any view is touched.
        if(!this.mAnimData.ContainsKey(type))
            return;

        var titleConteiner = inAbs as AbsoluteLayout;
        for (int i = 0; i < titleConteiner.viewCount; i++)
        {
            ViewBase view = titleConteiner[i];
            if (view is AbsoluteLayout)
            {
                // The title check comes first, so an ID containing both words is handled only as a
                // title. Title containers start only their ImageView children, while button
                // containers start their AbsoluteLayout children.
                if (view.ID.Contains("title"))
                {
                    var title = view as AbsoluteLayout;
                    for (int j = 0; j < title.viewCount; j++)
                    {
                        ViewBase titleImg = title[j];
                        if (titleImg is ImageView)
                            titleImg.StartAnimGoStop(this.mAnimData[type].titleAnim);
                    }
                }
                else if (view.ID.Contains("button"))
                {
                    var btn = view as AbsoluteLayout;
                    for (int j = 0; j < btn.viewCount; j++)
                    {
                        ViewBase btnObj = btn[j];
                        if (btnObj is AbsoluteLayout)
                            btnObj.StartAnimGoStop(this.mAnimData[type].buttonAnim);
                    }
                }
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
        // The name is built as Start or Stop, then the range stem, then the action name when
        // starting, then addition. For example, Unit and GoStop with "Frame" give
        // "StartAnimGoStopFrame" on ViewBase.
        bool needViewBase = false;
        bool playing = true;

        s_str.Clear();
        string baseName = null;
        AnimRange range = m_animRange;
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

        Type type;
        if (needViewBase)
        {
            type = typeof(ViewBase);
        }
        else
        {
            type = typeof(AbsoluteLayout);
        }

        if(playing)
        {
            Type[] paramType = new Type[param.Length];
            for(int i=0; i < param.Length;i++)
            {
                // Overloads are matched on the runtime types of the arguments, so boxed ints
                // select int parameters; each element must be non-null.
                paramType[i] = param[i].GetType();
            }
            type.GetMethod(s_str.ToString(), paramType).Invoke(inAbs, param);
        }
        else
        {
            // Stop methods are found by name alone and get no arguments, so param is not used.
            type.GetMethod(s_str.ToString()).Invoke(inAbs, new object[] { });
        }
    }
    
    /// <summary>
    /// Shared by every instance and cleared at the start of each ExecuteAnim call.
    /// </summary>
    static StringBuilder s_str = new StringBuilder(256);

    /// <summary>
    /// Animation names started on title images and button children for one window type.
    /// </summary>
    private struct AnimName
    {
        public string titleAnim;
        public string buttonAnim;
    }
}
