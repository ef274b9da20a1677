/*
 * Holds one page of a guild member listing: role counts, page position, totals and member limit,
 * plus members each carrying icon, level, authority and nickname.
 */
using System.Collections.Generic;

namespace Project.Common
{
    public class GuildMemberInfo
    {
        public int masterNum;
        public int subMasterNum;
        public int memberNum;
        public int maxPage;
        public int nowPage;
        public int allMemberNum;
        public int memberLimit;

        public List<GuildMember> memberList = new List<GuildMember>();
    }

    public class GuildMember
    {
        public int userId;
        public int iconId;
        public int iconStackNum;
        public int level;
        public int authority;

        public string nickName = "";
    }
}
