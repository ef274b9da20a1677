/// <summary>
/// 家具のユニーク情報
/// </summary>
public class UniqueData
{
    /// <summary>
    /// 個数
    /// </summary>
    public int num;
    /// <summary>
    /// インテリアID
    /// </summary>
    public int interiorID = -1;
    /// <summary>
    /// ユニークID
    /// </summary>
    public int uniqueID = -1;
}
