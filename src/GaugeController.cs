/*
 * Drives a gauge whose parts are nested AbsoluteLayout children of the view held by the sibling
 * UguiInfoComponent, by playing each child's animation between frames 0 and 100. SetupGauge pins
 * the gauge at one end, StartAnimExecute animates from the last recorded frame to a new rate, and
 * SetValue jumps straight to a rate. Each call records the frame it ends on in m_startFrame, and
 * Awake must run before any of them.
 */
using UnityEngine;
using ToolSystem.Gfx;

public class GaugeController : MonoBehaviour
{
	private UguiInfoComponent m_infoComponent;
	/// <summary>
	/// Frame the gauge last stopped on; StartAnimExecute uses it as its starting point.
	/// </summary>
	private int m_startFrame;
	private const int m_FrameMin = 0;
	private const int m_FrameMax = 100;

	private void Awake()
	{
		m_infoComponent = GetComponent<UguiInfoComponent>();
	}

	//-------レイアウト処理に必要な関数たち
	public void SetupGauge(bool isFrameMax)
	{
		var absoluteLayout = m_infoComponent.View as AbsoluteLayout;
		int count = absoluteLayout.viewCount;
		int startFrame = 0;

		if (isFrameMax)
		{
			startFrame = m_FrameMax;
		}
		else
		{
			startFrame = m_FrameMin;
		}
		
		for (int i = 0; i < count; i++)
		{
			ViewBase view = absoluteLayout[i];
			// Only direct children that are themselves AbsoluteLayouts are animated; other view
			// types are skipped.
			if (view is AbsoluteLayout)
			{
				// Equal start and stop frames hold the animation on a single frame.
				view.StartAnimGoStopFrame(startFrame, startFrame);
			}
		}
		m_startFrame = startFrame;
	}
	
	public void StartAnimExecute(float rate)
	{
		var absoluteLayout = m_infoComponent.View as AbsoluteLayout;
		int count = absoluteLayout.viewCount;
		// The rate is scaled to the 0–100 frame range and truncated, so a rate of 0.456 gives
		// frame 45; rates outside 0–1 are not clamped.
		int finFrame = (int)(rate * m_FrameMax);

		for (int i = 0; i < count; i++)
		{
			ViewBase view = absoluteLayout[i];
			if (view is AbsoluteLayout)
			{
				view.StartAnimGoStopFrame(m_startFrame, finFrame);
			}
		}

		m_startFrame = finFrame;
	}

	public void SetValue(float rate)
	{
		var absoluteLayout = m_infoComponent.View as AbsoluteLayout;
		int count = absoluteLayout.viewCount;
		int finFrame = (int)(rate * m_FrameMax);

		for (int i = 0; i < count; i++)
		{
			ViewBase view = absoluteLayout[i];
			if (view is AbsoluteLayout)
			{
				view.StartAnimGoStopFrame(finFrame, finFrame);
			}
		}

		m_startFrame = finFrame;
	}



	/// <summary>
	/// 暫定処理、シーン切り替え時にゲームオブジェクトが消えており、
	/// 一部条件で処理の途中でぬけるので、コンポーネントが存在するかどうか参照する関数
	/// </summary>
	public bool isComponent()
	{
		return m_infoComponent != null;
	}
}
