/*
 * Instantiates one of two mini-game prefabs and parents it under the uGuiCanvas/Main object. Start
 * picks the B prefab only when both PlayData flags are true. QuickStart instead fills PlayData
 * with fixed values, initializes asset bundles, waits one second and chooses the prefab by the
 * createB toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Common;

namespace Project.LightningGame
{
    public class LightningGameStart : MonoBehaviour
    {
        [SerializeField]
        private GameObject miniGamePrefab = null;

        [SerializeField]
        private GameObject miniGamePrefabB = null;

        [SerializeField]
        private bool createB = false;

        GameObject miniGameObject = null;

        /// <summary>
        /// The B prefab is used only when both the organization and solvitra flags are set in the
        /// session data; otherwise the default prefab is used.
        /// </summary>
        private void Start()
        {
            if (PlayData.Instance.isOrganization == true && PlayData.Instance.IsSolvitraFlag == true)
            {
                miniGameObject = Instantiate(miniGamePrefabB);
            }
            else
            {
                miniGameObject = Instantiate(miniGamePrefab);

            }
            // Passing false keeps the prefab's local position, scale and anchors relative to the
            // canvas instead of preserving its world placement. If the path is not found, Find
            // returns null and this line throws.
            miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
        }

        IEnumerator QuickStart()
        {
            Application.targetFrameRate = 30;
            AssetBundleManager.Instance.Initialize();
            PlayData.Instance.isOrganization = true;
            PlayData.Instance.isTeachingMaterialsID = 90010036;
            PlayData.Instance.PlayGameInfo.smallItem.id = 71610072;

            yield return new WaitForSeconds(1f);

            miniGameObject = Instantiate(createB ? miniGamePrefabB : miniGamePrefab);
            miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
        }
    }
}
