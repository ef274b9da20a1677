/*
 * At Start, and only for the SpeachTraining type, requests the root_sayit_layout_root prefab from
 * ResourceAccessor with the Main child as parent.
 */
using UnityEngine;

namespace Project.Training
{
    /// <summary>
    /// 組織対応版 発話練習ゲーム開始シーン
    /// Prefabのroot_sayit_layout_rootを読み込み、フォーカスを当てる
    /// </summary>
    public class SpeachTrainingStartORG : MonoBehaviour
    {
        private void Start()
        {
            if (Common.PlayData.Instance.SelectedTrainingType == Common.PlayData.TrainingType.SpeachTraining)
            {
                //Training内に展開
                Common.ResourceAccessor.GetPrefab("root_sayit_layout_root", transform.Find("Main"));
            }
        }
    }
}
