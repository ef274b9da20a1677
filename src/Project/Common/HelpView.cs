namespace Project.Common
{
    /// <summary>
    /// シナリオ中に出すヘルプ。番号は PlayData.HelpType と同じで、ヘルプ再表示フラグの番号にもなる
    /// </summary>
    public class HelpView
    {
        public enum HELP_TYPE
        {
            /// <summary>最初の発話パート: マイクの使い方</summary>
            SPEAK_FIRST = (int)PlayData.HelpType.Mic,
        }
    }
}
