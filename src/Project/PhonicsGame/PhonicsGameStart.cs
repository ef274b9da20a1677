/*
 * When the component starts, instantiates the mini game prefab and places the copy under the
 * uGuiCanvas/Main object; Update does nothing.
 */
using UnityEngine;

namespace Project.PhonicsGame
{
    /// <summary>
    /// フォニックスゲームStartクラス.
    /// </summary>
    public class PhonicsGameStart : MonoBehaviour
    {
        // ミニゲームのプレハブ.
        [SerializeField]
        private GameObject miniGamePrefab;

        // ミニゲームのオブジェクト.
        private GameObject miniGameObject;

        // Start.
        private void Start()
        {
            // ミニゲームのオブジェクトを生成.
            miniGameObject = Instantiate(this.miniGamePrefab);
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent instead of preserving its world placement.
            miniGameObject.transform.SetParent(GameObject.Find("uGuiCanvas/Main").transform, false);
        }

        // Update.
        private void Update()
        {
        }
    }
}
