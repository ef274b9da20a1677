namespace Project.Common
{
    /// <summary>
    /// 表示言語（PlayData.Language に int で保存される）
    /// </summary>
    public enum LanguageType
    {
        Japanese = 0,
        English,
    }
}
