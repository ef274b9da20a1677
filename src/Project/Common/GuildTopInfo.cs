/*
 * Carries the guild top screen data: position, guild name, rank, message, paging and a page of
 * quests.
 */
using System.Collections.Generic;

namespace Project.Common
{
    /// <summary>
    /// ギルドトップ画面情報
    /// </summary>
    public class GuildTopInfo
    {
        public int position;
        public bool isOfficial;
        public string guildName = "";
        public int guildRank;
        public string guildMessage = "";
        public int maxPage;
        public int nowPage;
        public int questNum;
        public List<GuildQuest> guildQuestList = new List<GuildQuest>();
    }

    public class GuildQuest : SmallItem
    {
        public bool newFlg;
        /// <summary>
        /// questId and questName read and write the inherited id and smallItemName fields, so
        /// setting one changes the other.
        /// </summary>
        public int questId { get { return id; } set { id = value; } }
        public string questName { get { return smallItemName; } set { smallItemName = value; } }
        public string createrName = "";
        public string limitDate = "";
    }
}
