/*
 * Draws one GUI button per prefab. A click passes that prefab and every texture pack to the
 * attached viewer, then shows nothing until the viewer is no longer busy, when the buttons return.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolSystem.Gfx;

public class SampleLayoutViewerScene : MonoBehaviour
{
	// プレファブのリスト
	[SerializeField]
	GameObject[] m_prefabList;

	// 読み込むcsv、jsonのリスト
	[SerializeField]
	TexUVFilePack[] m_texUVFilePackList;

	// ビューワのフォーム
	LayoutUGUIViewer m_viewer;

	// ボタンを表示する OnGUI
	System.Action m_onGUI;

	void Awake ()
	{
		Application.targetFrameRate = 60;

		ToolSystem.SystemManager.Create();

		m_viewer = GetComponent<LayoutUGUIViewer>();
		m_onGUI = OnGUI_Select;
	}

	void OnGUI ()
	{
		m_onGUI();
	}

    // ボタンの作成
    void OnGUI_Select ()
	{
		// プレファブのボタンを表示
		for (int i = 0; i < m_prefabList.Length; ++i)
		{
			if (GUI.Button(ToolSystem.GUIUtil.PercentageRect(5, 5 + 10 * i, 80, 10), m_prefabList[i].name))
			{
				m_viewer.Initialize(m_prefabList[i], m_texUVFilePackList);
				// Swapping the handler hides the buttons during loading, so no second prefab can
				// be picked mid-load.
				m_onGUI = OnGUI_Wait;
			}
		}
	}


    // ロード完了まで待機
    void OnGUI_Wait ()
	{
		if (!m_viewer.IsBusy)
		{
			m_onGUI = OnGUI_Select;
		}
	}
}
