/*
 * Data for one guild mission: contents, type, deadline text, status, progress counts, reward and
 * reward token.
 */
namespace Project.Common
{
    public class GuildMission
    {
        public int missionId;
        public string missionContents = "";
        public int contentsType;
        public string limitDate;

        public int missionStatus;

        // 依頼数/ゴールとなる数
        public int numerator;
        public int denominator;

        public bool isNew;
        
        public Reward reward = new Reward();
        public string rewardToken = "";
    }
}
