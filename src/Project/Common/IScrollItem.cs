namespace Project.Common
{
    /// <summary>
    /// ReuseScrollRect が使い回すセル: 表示するデータを受け取るか、データの無い位置では隠れる
    /// </summary>
    public interface IScrollItem
    {
        void UpdateItemData(object data);
        void Hide();
    }
}
