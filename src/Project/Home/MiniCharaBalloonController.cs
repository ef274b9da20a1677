/*
 * Shows a speech balloon for a mini character using a ToolSystem layout loaded from Resources.
 * Create adds the component, and Init instantiates the layout and starts a coroutine that waits
 * for the runtime, pastes textures, and collects the balloon table and one animation set per
 * balloon type. ChangeBalloon plays the chosen type on the table; its entry coroutine plays the
 * wait animation, sets looping frames, and after two to four seconds plays the exit. ChangeBalloon
 * needs the load coroutine to have finished, because both fields it reads are filled there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Project.Common.InteriorData;
using ToolSystem.Gfx;
using UnityEngine.UI;

namespace Project.Home
{
	public class MiniCharaBalloonController : MonoBehaviour
	{
		// フキダシの種類
		public enum BalloonType
		{
			Talk,		// ポエくん、お客さん
			Like,		// ポエくん、お客さん
			Thinking,	// ポエくん、お客さん
			Inspiration,// ポエくん、お客さん
			Surprise,	// ポエくん、お客さん
			Imagination,// ポエくん
		}

		private ToolSystem.Gfx.LayoutUGUIRuntime m_runtime;
		private ToolSystem.Gfx.TexUVFilePack m_texUVFilePack;
		private ToolSystem.Gfx.TexUVListManager[] m_texUVManagerList;

		//アニメーション再生タイプをリストで管理する（非アクティブ時)
		private List<ToolSystem.Gfx.UguiInfoComponent> m_animSetList = new List<ToolSystem.Gfx.UguiInfoComponent>();

		//表示するフキダシ
		private ToolSystem.Gfx.UguiInfoComponent m_balloonTable = null;

		#region public メソッド

		//Createは自分自信のComponentをAddComponentさせるため必ずstaticで作成すること！
		public static MiniCharaBalloonController Create(Transform parent)
		{
			// 自分のオブジェクト作成
			return parent.gameObject.AddComponent<MiniCharaBalloonController>();
		}

		public void Init( Transform parent )
		{
			// Hierarchyに表示するRoot（レイアウトRoot）を設定してHierarchy表示を綺麗に見やすくしています。
			const string FILE_PATH_ROOT_LAYOUT = "Prefabs/040_Home/miniChara/root_balloon_00_layout_root";
			GameObject baloonRootLayout = GameObject.Instantiate(Resources.Load(FILE_PATH_ROOT_LAYOUT) as GameObject);
			// The root is parented without keeping its world position, so its anchored position
			// can then be reset relative to this object.
			baloonRootLayout.transform.SetParent(gameObject.transform, false);
			// Childオブジェクト用の設定
			// ※ CreateしたObjectから見たRootからの座標になるため、位置の初期化のみ行ってます。親とサイズが同じ場合変更は不要
			RectTransform bgLayout = baloonRootLayout.GetComponent<RectTransform>();
			bgLayout.pivot = Vector2.up;	// UP
			bgLayout.anchoredPosition = Vector2.zero;

			m_runtime = baloonRootLayout.GetComponent<ToolSystem.Gfx.LayoutUGUIRuntime>();

			// TexUVFilePackは吐き出したTOOLからimporterで作成してください。
			const string FILE_PATH_TEXUVFORMAT = "Prefabs/040_Home/miniChara/TexUVFilePack";
			m_texUVFilePack = Resources.Load<ToolSystem.Gfx.TexUVFilePack>(FILE_PATH_TEXUVFORMAT);
			// One UV manager is built from the pack. The same pack is used again in UpdateLoad to
			// collect textures.
			m_texUVManagerList = new ToolSystem.Gfx.TexUVListManager[] { m_texUVFilePack.CreateUvManager() };

			// 初期化コールです
			m_runtime.Initialize(m_texUVManagerList);

			// 読み込み完了後にフキダシを取得
			StartCoroutine(UpdateLoad());
		}

		private IEnumerator UpdateLoad()
		{
			// 準備完了待ち
			while( !m_runtime.IsReady )
			{
				yield return null;
			}

			// 使用テクスチャを貼り付けて更新開始
			ToolSystem.Gfx.LayoutUGUIRuntime.TextureSet[] textureSets = m_runtime.CollectUseTextureSet(new ToolSystem.Gfx.TexUVFilePack[] { m_texUVFilePack });
			m_runtime.PasteTexture(textureSets);
			m_runtime.IsUpdate = true;

			// The path includes the "(Clone)" suffix Unity adds to instantiated objects, so the
			// lookup depends on the root keeping that generated name.
			m_balloonTable = gameObject.transform.Find("root_balloon_00_layout_root(Clone)/tbl_balloon_00_set (AbsoluteLayout)").GetComponent<ToolSystem.Gfx.UguiInfoComponent>();

			// フキダシの種類ごとにアニメーションセットを取得
			m_animSetList.Clear();
			// There are six sets, balloon_00 to balloon_05, one per BalloonType value in
			// declaration order, so the enum's int value indexes this list.
			for( int i = 0; i < 6; i++ )
			{
				string idx = i.ToString("00");
				ToolSystem.Gfx.UguiInfoComponent animSet = m_balloonTable.gameObject.transform.Find("balloon_" + idx + " (AbsoluteLayout)/balloon_" + idx + "set (AbsoluteLayout)").GetComponent<ToolSystem.Gfx.UguiInfoComponent>();
				m_animSetList.Add(animSet);
			}
		}

		/// <summary>
		/// Precondition: UpdateLoad has completed. Each call starts its own BalloonEntry, so
		/// overlapping calls each run their own exit after their own delay.
		/// </summary>
		public void ChangeBalloon( BalloonType type )
		{
			int animSetIdx = (int)type;
			// The same two-digit index names the animation started on each AbsoluteLayout child;
			// for example, Surprise gives "04".
			string idx = animSetIdx.ToString("00");

			// StartAnimGoStopはAbsolutePlayMode::Once以外のAnimPlayModeを持ったViewは無効になります。
			// なので、Onceしか再生できません。
			AbsoluteLayout tables = m_balloonTable.View as AbsoluteLayout;
			for (int i = 0; i < tables.viewCount; i++)
			{
				ViewBase childView = tables[i];

				// tbl_ballonはAbsoluteLayout
				if (childView is AbsoluteLayout)
				{
					childView.StartAnimGoStop(idx);
				}
			}


			// エントリー
			StartCoroutine(BalloonEntry(type));
		}



		private IEnumerator BalloonEntry( BalloonType type )
		{
			int animSetIdx = (int)type;

			//復帰させるためにタイプを選択してそのタイプので始まりアニメを再生（非アクティブ時であれば進めじゃなくてそのタイプの始まりから！）
			ViewBase view = m_animSetList[animSetIdx].View;
			view.StartAnimGoStop("st_wait", "st_stop");
			// Waits until the view reports it is playing before the loop frames are set.
			while( !view.IsPlaying() )
			{
				yield return null;
			}
			AbsoluteLayout balloonRoot = view as AbsoluteLayout;
			//ビューを取得し、繰り返し設定を追加（繰り返しをビューのタイプが設定ではなく、ここから追加している）
			//ビューを取得し、繰り返し設定を追加
			for( int i = 0; i < balloonRoot.viewCount; i++ ){
				// Each child is given frames 0 to 47 for looping.
				balloonRoot[i].StartAnimLoopFrame(0, 47);

			}
			// エントリーしておいて、少し経ったら退場
			yield return new WaitForSeconds( Random.Range( 2.0f, 4.0f ) );
			// The delay above comes from Random.Range on floats, so it lies between 2 and 4
			// seconds.
			BalloonExit( type );
		}


		private void BalloonExit( BalloonType type )
		{
			int animSetIdx = (int)type;
			// 退場
			// StartAnimGoStopはAbsolutePlayMode::Once以外のAnimPlayModeを持ったViewは無効になります。
			// なので、Onceしか再生できません。
			m_animSetList[animSetIdx].View.StartAnimGoStop("go_out", "st_out");
		}

		#endregion
	}
}
