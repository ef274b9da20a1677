/*
 * Loads several layout prefabs at once: each is instantiated and its runtime initialized with a UV
 * manager from the shared pack. A single UpdateLoad coroutine waits until every runtime is ready
 * before finishing any of them. It then pastes textures, turns on updating and reparents each
 * layout under this object. Finally it plays a frame animation on each layout child of every root,
 * through the reflection call built in ExecuteAnim.
 */
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Text;
using ToolSystem.Gfx;
using ToolSystem.Sound;
using UnityEngine;

public class SceneDemo : MonoBehaviour {

    // メインシーン用のプレファブを格納する
    [SerializeField]
    private List<GameObject> mPrefabMainPanel;

    // csv， jsonファイルを格納する
    [SerializeField]
    private TexUVFilePack mTexUVFilePackList;

    private LayoutUGUIRuntime[] mRunTime;
    private TexUVListManager[] mUVManagerList;

    private ViewBase mCurrentView;

    // アニメーションの範囲
    private enum AnimRange
    {
        Unit,
        Sibling,
        All
    }

    // アニメーションの挙動
    private enum AnimAction
    {
        GoStop,
        Loop,
        Stop
    }

    // アニメーションの範囲のデフォルト値
    AnimRange mAnimRange = AnimRange.Unit;
    /// <summary>
    /// GoStop's name is appended to the reflected method name, so it must match the target method.
    /// </summary>
    AnimAction mAnimAction = AnimAction.GoStop;

    void Start()
    {
        // レイアウトファイルを全て読み込む前に
        // プレファブを生成し、コンポーネントを取得しておく
        int panelCount = mPrefabMainPanel.Count;
        // One slot per prefab; an empty list leaves UpdateLoad with nothing to do.
        mRunTime = new LayoutUGUIRuntime[panelCount];

        for (int i = 0; i < panelCount; i++)
        {
            GameObject instans = Instantiate(mPrefabMainPanel[i]);
            mRunTime[i] = instans.GetComponent<LayoutUGUIRuntime>();

            // Each runtime gets its own new array, and the field keeps only the last one made.
            mUVManagerList = new TexUVListManager[]
            {
                mTexUVFilePackList.CreateUvManager()
            };

            mRunTime[i].Initialize(mUVManagerList);
        }

        // One coroutine is started once every panel exists, and it sets up and animates every
        // panel.
        StartCoroutine("UpdateLoad");
    }

    IEnumerator UpdateLoad()
    {
        int runTimeMax = mRunTime.Length;

        // レイアウトファイルをすべて読み込んでから
        // 実行する
        for (int i = 0; i < runTimeMax; i++)
        {
            // Each not-ready panel is waited on frame by frame until IsReady is true.
            while (!mRunTime[i].IsReady)
                yield return null;
        }

        // Textures are pasted only after every panel has reported ready, so all panels become
        // visible in the same frame.
        for (int i = 0; i < runTimeMax; i++)
        {
            LayoutUGUIRuntime.TextureSet[] texSetList = mRunTime[i].CollectUseTextureSet(new TexUVFilePack[] { mTexUVFilePackList });
            mRunTime[i].PasteTexture(texSetList);

            mRunTime[i].IsUpdate = true;

            // Passing false keeps each layout's local position, rotation and scale relative to
            // this object.
            mRunTime[i].transform.SetParent(transform, false);
        }

        //--アニメーション実行の例--
        for (int i = 0; i < runTimeMax; i++)
        {
            // Overwritten for each panel, so after the loop it holds the last panel's root.
            mCurrentView = mRunTime[i].Layout.Root;

            AbsoluteLayout rootAbs = mCurrentView as AbsoluteLayout;

            //例：シーンにあるアニメーション配置を全て再生
            int count = rootAbs.viewCount;
            for (int j = 0; j < count; j++)
            {
                ViewBase v = rootAbs[j];

                if (v is AbsoluteLayout)
                {
                    // With the default range and action, this resolves to
                    // ViewBase.StartAnimGoStopFrame(int, int) and passes 1 and 6.
                    ExecuteAnimFrame(v as AbsoluteLayout, new object[] { 1, 6});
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
        // The method name is built as Start or Stop, the range stem, the action name when
        // starting, then addition. For example, Sibling with Loop and "Frame" gives
        // "StartSiblingAnimLoopFrame" on AbsoluteLayout.
        bool needViewBase = false;
        bool playing = true;

        s_str.Clear();
        string baseName = string.Empty;
        AnimRange range = mAnimRange;
        // A null target forces the Unit range and a ViewBase lookup.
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

        switch (mAnimAction)
        {
            case AnimAction.GoStop:
            case AnimAction.Loop:
                {
                    s_str.Append("Start");
                    s_str.Append(baseName);
                    s_str.Append(mAnimAction.ToString());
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
            int paramCount = param.Length;
            for (int i = 0; i < paramCount; i++)
            {
                // Overloads are matched on argument runtime types, so boxed ints pick int
                // parameters and no element may be null.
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
    /// Shared across instances and cleared at the start of each ExecuteAnim call.
    /// </summary>
    static StringBuilder s_str = new StringBuilder(256);
}
