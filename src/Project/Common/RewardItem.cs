/*
 * Shows one reward on a prefab: an icon looked up from the reward's type, id and point type, and a
 * count chosen by item type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using ToolSystem.Gfx;

namespace Project.Common
{
    /// <summary>
    /// 報酬アイテムの表示
    /// </summary>
    public class RewardItem : PrefabObjectBase
    {
        [SerializeField]
        private ImageEx m_rewardIcon;
        [SerializeField]
        private LayoutUGUINumber m_rewardNum;

        public void SetReward(Reward reward)
        {
            m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(reward.itemType, reward.itemId, reward.pointType);

            // Type 1 shows pointNum, and types 2 and 3 show itemNum; any other type leaves the
            // number as it was.
            switch (reward.itemType)
            {
                case 1:
                    m_rewardNum.SetNumber(reward.pointNum);
                    break;
                case 2:
                case 3:
                    m_rewardNum.SetNumber(reward.itemNum);
                    break;
            }
        }
    }
}
