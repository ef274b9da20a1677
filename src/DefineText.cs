/// <summary>
/// Shared read-only strings: question text, a placeholder token, a log format with one {0} slot,
/// and three answer-result messages.
/// </summary>
public class DefineText
{
    public static readonly string QUESTION_TEXT_BASE = "音声出題問題";
    public static readonly string PHWORD = "PHWORD";
    public static readonly string PHWORD_LOG = "PHWORDが含まれていた為、回答を認識失敗用に変更します。:{0}";

    public static readonly string ANSWER_TEXT_UNRECOGNIZABLE = "発音が認識できませんでした";
    public static readonly string ANSWER_TEXT_TIMEUP = "時間切れとなりました";
    public static readonly string ANSWER_TEXT_SKIP = "問題をSKIPしました";
}
