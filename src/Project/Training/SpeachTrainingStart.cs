/*
 * At Start, and only when the selected training type is SpeachTraining, requests the
 * root_sayit_layout_root prefab from ResourceAccessor with this object's Main child as parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Training
{
    /// <summary>
    /// 組織版 発話練習ゲーム開始シーン
    /// Prefabのroot_sayit_layout_rootを読み込み、フォーカスを当てる
    /// </summary>
    public class SpeachTrainingStart : MonoBehaviour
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
