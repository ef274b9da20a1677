/*
 * Starts a standalone run of a vocabulary mini game: it sets the frame rate, initializes asset
 * bundles, fills PlayData with fixed ids, waits one second, then instantiates one of two prefabs
 * under the main canvas.
 */
using System.Collections;
using Project.Common;
using UnityEngine;


namespace Project.VocabularyGame
{
    public class VocabularyGameStart : MonoBehaviour
    {
        [SerializeField] GameObject miniGamePrefab;
        [SerializeField] GameObject miniGamePrefabB;
        [SerializeField] bool createB;

        GameObject miniGameObject;
        void Start()
        {
            StartCoroutine(QuickStart());
        }

        IEnumerator QuickStart()
        {

            Application.targetFrameRate = 30;

            Project.Common.AssetBundleManager.Instance.Initialize();
            Project.Common.PlayData.Instance.isOrganization = true;
            Project.Common.PlayData.Instance.isTeachingMaterialsID = 90010036;
            Project.Common.PlayData.Instance.PlayGameInfo.smallItem.id = 71610072;

            // OpenCVが起動するまで
            yield return new WaitForSeconds(1);
            // createB selects the B prefab; the lookup below needs an object at uGuiCanvas/Main,
            // and passing false keeps the prefab's local position, rotation and scale.
            miniGameObject = GameObject.Instantiate(createB ? miniGamePrefabB : miniGamePrefab);

            // ※ここからは母艦側でインスタンス化したprefabに対して実行する内容
            // ミニゲームの親オブジェクトに任意の親オブジェクト以下に配置
            miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
        }
    }
}
