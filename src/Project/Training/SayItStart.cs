/*
 * Loads the "root_sayit_layout_root" prefab under the child named "Main" when the scene starts,
 * but only if the selected training type is SayIt; otherwise it builds nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Training
{
    /// <summary>
    /// 話してみようトレーニング モード[Start]
    /// </summary>
    public class SayItStart : MonoBehaviour
    {
        #region MonoBehaviour functions

        void Start()
        {
            if( PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt ){
                ResourceAccessor.GetPrefab( "root_sayit_layout_root", this.transform.Find( "Main" ) );
            }
        }

        #endregion
    }
}
