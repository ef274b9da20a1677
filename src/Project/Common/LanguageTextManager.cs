namespace Project.Common
{
    /// <summary>
    /// 現在の言語設定で MultilingualString の文字列を引く
    /// </summary>
    public class LanguageTextManager
    {
        static LanguageTextManager instance;

        public static LanguageTextManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageTextManager();
                }
                return instance;
            }
        }

        public string GetString(MultilingualString.StringType type)
        {
            return MultilingualString.GetString(PlayData.Instance.Language, type);
        }
    }
}
