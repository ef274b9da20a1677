/*
 * Plain data holders for ending a guild quest. GuildQuestEndRequest carries the play identifiers,
 * the speech scores and the phoneme and failure lists to be sent. GuildQuestEnd holds the returned
 * evaluations, judgement, quest name, reward and user info. Every list and object field starts as
 * a new empty instance, so none of them starts out null.
 */
using System.Collections.Generic;

namespace Project.Common
{
    public class GuildQuestEndRequest
    {
        public int guildId;
        public int questId;
        public int shareId;
        public int playType;
        public int lpt;
        public int skipPart;

        public int pronunciation;
        public int impression;
        public int fluency;
        /// <summary>
        /// Starts at -1 rather than 0 like the other score fields.
        /// </summary>
        public int talkScore = -1;
        public List<object[]> phonemeList = new List<object[]>();

        public List<int[]> failedList = new List<int[]>();
    }

    /// <summary>
    /// GuildQuestEnd(Request).playType の値: 1 はサブマスターによる確認プレイ（PlayData.isConfirmGuildQuest）
    /// </summary>
    public static class GuildQuestPlayType
    {
        public const int SUB_MASTER = 1;
    }

    public class GuildQuestEnd
    {
        public int guildId;
        public int questId;
        public int lpt;

        public int playType;

        public int pronunciationEval;
        public int impressionEval;
        public int fluencyEval;
        public int talkEval;
        public int judgement;
        public string questName = "";

        //レスポンス
        public Reward reward = new Reward();
        public ResponseUserInfo userInfo = new ResponseUserInfo();
    }

    public class LetsWriteAnswerInfo
    {
        public bool skip;
        public int eval = 1;
    }
}
