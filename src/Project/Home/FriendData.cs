/*
 * Plain data for one user entry; FriendButtonControl reads lists of it from isFriendApiData to
 * build the friend, pick-up and activity cells.
 */
using UnityEngine;


namespace Project.Home
{
    public class FriendData
    {
        public enum InfoType
        {
            Friend = 0,
            Picup,//ピックアップ
            None,
        }

        public int userIconId;
        public int userIconNum;
        public int friendUserId;
        public string encUserId;
        public int activityId;
        public int level;
        public string nickName;
        public InfoType infotype;
        public string activityText;
        public string day;
        public int iineStatus;
        public int iineCount;

    }
}
