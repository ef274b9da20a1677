/*
 * Keeps separate daily and achievement cell sets under one content object and shows one set while
 * hiding the other. Start adds a VerticalLayoutGroup and ContentSizeFitter so the content grows
 * with its cells. Each Active method builds its cells once from HomeManager's MissionApiData and
 * later only reactivates them. The cells therefore show the data as it was when they were first
 * built.
 */
using Project.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class MissionViewController : MonoBehaviour
    {
        // デイリーミッションとアチーブメントミッションの幅が違うので、リストは2つに変更
        [SerializeField]
        GameObject m_missionCellPrefab = null;
        [SerializeField]
        GameObject m_content;

        List<GameObject> m_dailyObjectList = new List<GameObject>();
        List<GameObject> m_achieveObjectList = new List<GameObject>();
        void Start()
        {
            var vertical = m_content.AddComponent<VerticalLayoutGroup>();
            // Padding is 17 on the left and 7 on the right, with 20 between cells. Widths are
            // controlled by the group, while heights come from each cell.
            vertical.padding = new RectOffset(17, 7, 0, 0);
            vertical.spacing = 20;
            vertical.childControlWidth = true;
            vertical.childControlHeight = false;
            vertical.childForceExpandWidth = false;
            vertical.childForceExpandHeight = true;

            var content = m_content.AddComponent<ContentSizeFitter>();
            content.horizontalFit = ContentSizeFitter.FitMode.Unconstrained; // 改行を検知して最後のScrollのY軸幅を調整してくれます
            content.verticalFit = ContentSizeFitter.FitMode.PreferredSize;   // 折返し検知して位置調整行うやつ
        }

        /// <summary>
        /// The check is on built cells, not on the data. If the server list was empty, later calls
        /// read the data again and may build cells then.
        /// </summary>
        public void DairyMissionActive()
        {
            if (m_dailyObjectList.Count > 0)
            {
                for (int i = 0; i < m_dailyObjectList.Count; i++)
                {
                    m_dailyObjectList[i].SetActive(true);
                }
            }
            else
            {
                var dailyList = HomeManager.Instance().isMissionApiData.dailyLists;
                for (int i = 0; i < dailyList.Count; i++)
                {
                    GameObject item = Instantiate(m_missionCellPrefab);
                    // Passing false keeps the prefab's local position and scale under the new
                    // parent.
                    item.transform.SetParent(m_content.transform, false);
                    item.GetComponent<MissionCell>().SetupDailyData(dailyList[i]);

                    m_dailyObjectList.Add(item);
                }
            }
            // The other tab's cells are deactivated but not destroyed, so switching back is cheap.
            for (int i = 0; i < m_achieveObjectList.Count; i++)
            {
                m_achieveObjectList[i].SetActive(false);
            }

        }

        public void AchievementMissionActive()
        {
            if (m_achieveObjectList.Count > 0)
            {
                for (int i = 0; i < m_achieveObjectList.Count; i++)
                {
                    m_achieveObjectList[i].SetActive(true);
                }
            }
            else
            {
                var achieveList = HomeManager.Instance().isMissionApiData.achieveLists;
                for (int i = 0; i < achieveList.Count; i++)
                {
                    GameObject item = Instantiate(m_missionCellPrefab);
                    item.transform.SetParent(m_content.transform, false);
                    item.GetComponent<MissionCell>().SetupAchievementData(achieveList[i]);

                    m_achieveObjectList.Add(item);
                }
            }
            // Hides the daily cells once the achievement set is shown.
            for (int i = 0; i < m_dailyObjectList.Count; i++)
            {
                m_dailyObjectList[i].SetActive(false);
            }
        }
    }
}
