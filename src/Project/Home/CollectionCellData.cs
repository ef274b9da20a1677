namespace Project.Home
{
	using UnityEngine;

	/// <summary>
	/// ゲーム一覧画面セルアイテムデータ
	/// </summary>
	public class CollectionCellData
	{
		/// <summary>カードID</summary>
		public int m_id;

		/// <summary>
		/// 該当フラグ
		/// </summary>
		public bool isOpenFlg;
	}
}
