/*
 * Plain data for one guild: ID, name, rank, master name, official and joined flags.
 */
namespace Project.Common
{
    /// <summary>
    /// ギルド情報
    /// </summary>
    public class Guild
    {
        public int guildId;
        public string guildName = "";
        public int guildRank;
        public string guildMasterName = "";
        public bool isOfficial;
        public bool isJoin;
    }
}
