/*
 * Puts the lock icon's view into the "non" animation when the list item starts.
 */
using UnityEngine;
using ToolSystem.Gfx;

namespace Project.Home
{
	public class CommonSelectList_Info : Common.PrefabObjectBase
	{
		[SerializeField] public UguiInfoComponent m_lockIcon;

		//-------------------------------------------------------
		//	初期化処理
		//-------------------------------------------------------
		private void Start()
		{
			m_lockIcon.View.StartAnimGoStop("non");
		}
	}
}
