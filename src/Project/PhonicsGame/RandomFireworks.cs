/*
 * Plays a burst of fireworks at random spots inside this object's rectangle. Fire starts a
 * coroutine that spawns one, four or seven fireworks, depending on the pattern, with a sound and a
 * short delay before each one. The coroutine collects them, waits until the last one's layout
 * stops playing, and then destroys them all. Each firework is a random prefab from the serialized
 * list, placed at a random anchored position; prefab indexes 1 and 2 also get a random numbered
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.PhonicsGame
{
    /// <summary>
    /// 花火演出
    /// </summary>
    [DisallowMultipleComponent]
    public class RandomFireworks : MonoBehaviour
    {
        /// <summary>
        /// Candidate firework prefabs, indexed by CreateFireworks; each needs a LayoutUGUIRuntime
        /// and a RectTransform.
        /// </summary>
        [SerializeField]
        private List<GameObject> randomFireworksPrefab = new List<GameObject>();

        private void Start()
        {
        }

        // 花火エフェクト生成.
        public void Fire(PhonicsGameButtonController.FireworksPattern pattern)
        {
            // Runs as a coroutine on this component, so disabling or destroying this object stops
            // the sequence.
            this.StartCoroutine(this.CoFire(pattern));
        }

        // 花火エフェクト生成.
        private IEnumerator CoFire(PhonicsGameButtonController.FireworksPattern pattern)
        {
            // 演出レイヤー.
            List<GameObject> objList = new List<GameObject>();
            switch (pattern)
            {
                case PhonicsGameButtonController.FireworksPattern.Low:

                    yield return new WaitForSeconds(0.2f);

                    SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion1, false);

                    objList.Add(this.CreateFireworks());

                    break;
                case PhonicsGameButtonController.FireworksPattern.Middle:
                    // Four fireworks, 0.2 seconds apart, so the last one is created after 0.8
                    // seconds.
                    for (int i = 0; i < 4; i++)
                    {
                        yield return new WaitForSeconds(0.2f);

                        SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion1, false);

                        objList.Add(this.CreateFireworks());
                    }

                    break;
                case PhonicsGameButtonController.FireworksPattern.High:
                    // Seven fireworks, 0.15 seconds apart, so the last one is created after 1.05
                    // seconds.
                    for (int i = 0; i < 7; i++)
                    {
                        yield return new WaitForSeconds(0.15f);

                        SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion1, false);

                        objList.Add(this.CreateFireworks());
                    }

                    break;
                default:
                    break;
            }

            // Only the last firework created is polled, once per frame, before all the fireworks
            // are removed together.
            var abs = objList.Last().GetComponent<LayoutUGUIRuntime>().Layout.Root;

            while (abs.IsPlayingAll() == true)
            {
                yield return null;
            }

            for (int i = 0; i < objList.Count; i++)
            {
                GameObject.Destroy(objList[i]);
            }
        }

        // 花火演出の生成.
        private GameObject CreateFireworks()
        {
            // ルートレイヤー.
            AbsoluteLayout root = null;

            // 領域のサイズ取得.
            Vector2 size = (this.transform as RectTransform).sizeDelta;

            // オブジェクトプレハブの数を取得.
            int ebjPrefabMax = this.randomFireworksPrefab.Count;

            // 座標情報.
            float posX = 0;
            // Each coordinate lies within half the rect size on either side of its centre, so a
            // width of 800 gives x from -400 to 400. The integer Range excludes its maximum, so
            // with three prefabs the index is 0, 1 or 2.
            float posY = 0;

            // オブジェクトプレハブのランダム番号.
            int randomPattern = 0;

            // 領域内の座標をランダムで取得.
            posX = Random.Range(-(size.x / 2), size.x / 2);

            posY = Random.Range(-(size.y / 2), size.y / 2);

            // オブジェクトプレハブの数でランダム.
            randomPattern = Random.Range(0, ebjPrefabMax);

            // 生成.
            GameObject fireworks = GameObject.Instantiate(this.randomFireworksPrefab[randomPattern]);
            // The firework is attached under this object before its anchoredPosition is set, so
            // the random position is relative to this rectangle.
            fireworks.SetParent(this.gameObject, false);
            (fireworks.transform as RectTransform).anchoredPosition = new Vector2(posX, posY);
            root = fireworks.GetComponent<LayoutUGUIRuntime>().Layout.Root;

            // アニメーション プレハブごとに
            root.StartAllAnimGoStop("go_in");
            // Index 1 picks animation "00" to "02", because the integer Range excludes 3, and
            // returns early so the index 2 branch is skipped.
            if (randomPattern == 1) // アレンジ花火
            {
                // アニメションを選択
                root.StartAllAnimGoStop("0" + Random.Range(0, 3));
                return fireworks;
            }

            // 通常花火
            if (randomPattern == 2)

            {
                // アニメションを選択
                root.StartAllAnimGoStop("0" + Random.Range(0, 6));
            }

            // Index 2 picked animation "00" to "05"; any other index plays only "go_in".
            return fireworks;
        }
    }
}
