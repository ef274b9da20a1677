namespace Project.Common
{
    /// <summary>
    /// 課金以外のアイテムID（課金アイテムは PlayData.IapItem）。値は AdminCommandManager のコマンドと同じ
    /// </summary>
    public enum ItemCode
    {
        Material = 1,           // マテリアル（素材ポイント ID:1）
        OpenAStore = 20010,     // 新規店舗権利書
        Reconstruction = 30010, // リフォーム依頼書
    }

    /// <summary>
    /// 所持バッテリーアイテムの並び（Max は種類数で、充電画面ではその次の枠がマテリアル）
    /// </summary>
    public enum BatteryItemType
    {
        Battery,
        BatteryV,
        BatteryGold,
        Max,
    }

    /// <summary>
    /// 報酬の種類と種別の名前（値は Reward.ItemType / Reward.PointType と同じ）
    /// </summary>
    public class Libro
    {
        public enum ItemType { POINT = 1, INTERIOR, ITEM }
        public enum PointType { MATERIAL = 1, GOLD }
    }

    /// <summary>
    /// DataManager.GetThumbnail の第一引数（報酬の種類）
    /// </summary>
    public enum ImageType
    {
        MATERIAL = (int)Reward.ItemType.Point,
        ITEM = (int)Reward.ItemType.Item,
    }

    /// <summary>
    /// アイテムのサムネイル（種別は使わない）
    /// </summary>
    public enum ItemThumbnailType
    {
        NORMAL = 0,
    }

    /// <summary>
    /// ポイントのサムネイル種別（Reward.PointType）
    /// </summary>
    public enum MaterialThumbnailType
    {
        ITEM = (int)Reward.PointType.Material,
    }

    /// <summary>
    /// 一覧セルのサムネイル（報酬の種類）
    /// </summary>
    public enum ThumbnailPrefabType
    {
        Items = (int)Reward.ItemType.Item,
    }
}
