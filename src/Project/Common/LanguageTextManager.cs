/*
 * Exposes MultilingualString lookup through one shared instance created when the type initializes.
 * GetString forwards the type and adds no caching or state.
 */
namespace Project.Common
{
    /// <summary>
    /// 現在の言語設定で MultilingualString の文字列を引く（MultilingualString.GetString(type) の窓口）
    /// </summary>
    public class LanguageTextManager
    {
        public static LanguageTextManager Instance { get; } = new LanguageTextManager();

        public string GetString(MultilingualString.StringType type)
        {
            return MultilingualString.GetString(type);
        }
    }
}
