/*
 * Holds the entries for one row of six collection cells; unfilled slots stay null.
 */
namespace Project.Home
{
	public class CollectionColumnData
	{
		public CollectionCellData[] m_columnDataList = new CollectionCellData[6];
	}
}
