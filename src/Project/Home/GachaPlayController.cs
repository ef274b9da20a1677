/*
 * Plays the gacha draw animation over a dimmed backdrop, then replaces itself with the result
 * screen. Start hooks up the skip button and launches UpdateLoad. UpdateLoad waits for the layout
 * runtime, takes the highest rarity from the draw results held by HomeManager, and runs
 * AnimationTransition. AnimationTransition drives the layout views in stages and waits on playback
 * between stages. It stops early once the shared isSkip flag is set. The type, item and price
 * given to Setup must be stored before AnimationTransition reads them, and they are passed on
 * unchanged to GachaResultController.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using System.Collections;

namespace Project.Home
{
    public class GachaPlayController : Project.Common.PrefabObjectBase
    {
        [SerializeField] public LayoutUGUIButton m_skipButton;
        /// <summary>
        /// Layout tables wired in the prefab; AnimationTransition casts each View to AbsoluteLayout
        /// and animates that layout's child views.
        /// </summary>
        [SerializeField] public UguiInfoComponent m_iconTable = null;
        [SerializeField] public UguiInfoComponent m_machineIconTable = null;
        [SerializeField] public UguiInfoComponent m_presentBackTable = null;
        [SerializeField] public UguiInfoComponent m_presentFrontTable = null;
        [SerializeField] public UguiInfoComponent m_addEffectFlashAnim = null;
        [SerializeField] public UguiInfoComponent[] m_particleEffect = null;
        [SerializeField] public UguiInfoComponent[] m_hanabi = null;

        /// <summary>
        /// Rarity band of the current draw; UpdateLoad maps one digit of each result ID onto these
        /// values through its itemTypes table.
        /// </summary>
        enum RarityType
        {
            Non,
            Rank1,
            Rank2,
            Rank3,
        }
        /// <summary>
        /// Stays Non until UpdateLoad computes it, and must be set before AnimationTransition runs
        /// because every rarity switch there reads it.
        /// </summary>
        RarityType m_maxRarity = RarityType.Non;
        /// <summary>
        /// Set by the skip button and never cleared. AnimationTransition's wait loops, UpdateLoad's
        /// one-second pause and GachaPlaySoundController all poll it.
        /// </summary>
        private bool isSkip = false;
        public bool GetSkip() { return isSkip; }
        /// <summary>
        /// Filled by Setup. Type and price are only passed through to the result controller, while
        /// the item number also selects icon and machine clips.
        /// </summary>
        private int m_gachaType;
        private int m_gachaItem;
        private int m_itemPrice;

        public override void OptionSetting()
        {
            base.OptionSetting();
            // Adds a black Image at 50% alpha and makes it the first sibling, so uGUI draws it
            // beneath every other child and it dims whatever lies behind this screen.
            GameObject blackFilter = new GameObject();
            blackFilter.SetParent(this.gameObject);
            blackFilter.transform.SetAsFirstSibling();
            blackFilter.name = "blackFilter";
            blackFilter.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            // The RectTransform comes with the Image, since uGUI graphics require one; anchors
            // from zero to one with zero offsets make it fill its parent exactly.
            RectTransform blackFilterRect = blackFilter.GetComponent<RectTransform>();
            blackFilterRect.anchorMin = Vector2.zero;
            blackFilterRect.anchorMax = Vector2.one;
            blackFilterRect.offsetMin = Vector2.zero;
            blackFilterRect.offsetMax = Vector2.zero;
        }
        private void Start()
        {
            m_skipButton.onClick.AddListener(SkipButton_OnClick);
            StartCoroutine(UpdateLoad());
        }
        private IEnumerator UpdateLoad()
        {
            // Views cannot be animated until the layout runtime reports ready, so this polls once
            // per frame.
            LayoutUGUIRuntime runtime = GetComponent<LayoutUGUIRuntime>();
            while (!runtime.IsReady) yield return null;
            
            // Starts at 0 and only grows, so it never goes negative; with no results it stays 0,
            // which maps to Non.
            int maxType = 0;
            foreach (WebApiManager.GachaPlayResponse.Item gachaPlay in HomeManager.Instance().isGachaApiData.isGachaPlays)
            {
                // Takes the ten-thousands digit of the ID with integer arithmetic, e.g. ID 123456
                // gives 123456 / 10000 = 12, and 12 % 10 = 2.
                int gachaRarity = Mathf.FloorToInt((gachaPlay.ID / 10000) % 10);
                if (maxType < gachaRarity)
                {
                    maxType = gachaRarity;
                }
            }

            // Maps that digit to a RarityType value by index: 0 gives Non, 1 to 3 give Rank1, 4
            // gives Rank2 and 5 gives Rank3. The clamp below also sends 6 to 9 to Rank3. In the
            // example above, digit 2 becomes Rank1.
            int[] itemTypes = new int[] { 0, 1, 1, 1, 2, 3 };
            if (itemTypes.Length <= maxType)
            {
                maxType = itemTypes.Length - 1;
            }
            m_maxRarity = (RarityType)itemTypes[maxType];

            // Runs the whole animation in step; when a skip ends it early, control returns here at
            // once.
            yield return StartCoroutine(AnimationTransition());
            // Without a skip, the final effect stays on screen one more second before the result
            // appears; a skip goes straight on.
            if (!isSkip)
            {
                yield return new WaitForSeconds(1f);
            }
            // The stored values are copied before Destroy so the new result controller gets the
            // same type, item and price.
            // The result prefab is parented under the object found at "uGuiCanvas/Main", so that
            // object has to exist in the scene.
            var result = ResourceAccessor.GetPrefab("root_factory_play_res_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            result.GetComponent<GachaResultController>().Setup(m_gachaType, m_gachaItem, m_itemPrice);
            // Destroying the GameObject also ends its coroutines and those of the sound
            // controller, which has to sit on this same object.
            Destroy(this.gameObject);
        }
        /// <summary>
        /// Stages run in a fixed order. The icon and flash clips start first, and the first face
        /// segment must finish before the particle, m_hanabi, present and machine clips start. Then
        /// the monitor and face are awaited before the machine loop and the final effect. Every
        /// wait returns at once when isSkip is set and leaves started clips running.
        /// </summary>
        private IEnumerator AnimationTransition()
        {
            {//アイコンアニメーション
                // m_gachaItem values 1 to 3 select "00" to "02"; any other value leaves the
                // attribute name empty.
                string animAttValue = string.Empty;//アニメ属性名
                switch(m_gachaItem)
                {
                    case 1: animAttValue = "00"; break;
                    case 2: animAttValue = "01"; break;
                    case 3: animAttValue = "02"; break;
                }
                AbsoluteLayout iconTable = m_iconTable.View as AbsoluteLayout;
                for (int i = 0; i < iconTable.viewCount; i++)
                {
                    iconTable[i].StartAnimGoStop(animAttValue);
                }
            }

            {//エフェクト点滅アニメーション
                AbsoluteLayout addEffect = m_addEffectFlashAnim.View as AbsoluteLayout;
                // Non matches no case, so the flash views are left untouched; Rank2 and Rank3
                // share the same clip pair.
                switch (m_maxRarity)
                {
                    case RarityType.Rank1:
                        for (int i = 0; i < addEffect.viewCount; i++)
                        {
                            addEffect[i].StartAnimGoStop("non", "non");
                        }
                        break;
                    case RarityType.Rank2:
                    case RarityType.Rank3:
                        for (int i = 0; i < addEffect.viewCount; i++)
                        {
                            addEffect[i].StartAnimGoStop("go_in", "st_in");
                        }
                        break;
                }
            }

            // Found by exact child name, so the prefab object must keep this name.
            AbsoluteLayout faceAbs = gameObject.transform.Find("factory_play_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            AbsoluteLayout machineTable = m_machineIconTable.View as AbsoluteLayout;

            for (int i = 0; i < faceAbs.viewCount; i++)
            {
                faceAbs[i].StartAnimGoStop("go_in", "go_monitor");
            }
            // Only the first face view is polled to see whether playback has finished.
            while (faceAbs[0].IsPlaying())
            {
                if (isSkip) yield break;
                yield return null;
            }
         
            // Particles start only after the first face segment, looping with frame arguments 0
            // and 7.
            for (int i = 0; i < m_particleEffect.Length; i++)
            {
                AbsoluteLayout particleAbs = m_particleEffect[i].View as AbsoluteLayout;
                for (int j = 0; j < particleAbs.viewCount; j++)
                {
                    particleAbs[j].StartAnimLoopFrame(0, 7);
                }
            }

            string attName1 = string.Empty;
            string attName2 = string.Empty;
            // Non, Rank1 and Rank2 all give the k01 pair; only Rank3 picks k02.
            switch (m_maxRarity)
            {
                case RarityType.Non:
                case RarityType.Rank1:
                default://エラー回避:初期値"go_in_k01", "st_in_k01"
                    attName1 = "go_in_k01";
                    attName2 = "st_in_k01";
                    break;
                case RarityType.Rank2:
                    attName1 = "go_in_k01";
                    attName2 = "st_in_k01";
                    break;
                case RarityType.Rank3:
                    attName1 = "go_in_k02";
                    attName2 = "st_in_k02";
                    break;
            }
            for (int i = 0; i < m_hanabi.Length; i++)
            {
                AbsoluteLayout hanabiAbs = m_hanabi[i].View as AbsoluteLayout;
                for (int j = 0; j < hanabiAbs.viewCount; j++)
                {
                    hanabiAbs[j].StartAnimGoStop(attName1, attName2);
                }
            }

          
            string animValue = string.Empty;

            // Rarity picks the present variant: Non and Rank1 give "00", Rank2 gives "01" and
            // Rank3 gives "02". The same value drives both the back and front tables.
            switch (m_maxRarity)
            {
                case RarityType.Non:
                case RarityType.Rank1:
                    animValue = "00";
                    break;
                case RarityType.Rank2:
                    animValue = "01";
                    break;
                case RarityType.Rank3:
                    animValue = "02";
                    break;
                default://エラー回避:初期値"00"
                    animValue = "00";
                    break;
            }

            AbsoluteLayout presentBackTable = m_presentBackTable.View as AbsoluteLayout;
            for (int i = 0; i < presentBackTable.viewCount; i++)
            {
                presentBackTable[i].StartAnimGoStop(animValue);
            }

            AbsoluteLayout presentFrontTable = m_presentFrontTable.View as AbsoluteLayout;
            for (int i = 0; i < presentFrontTable.viewCount; i++)
            {
                presentFrontTable[i].StartAnimGoStop(animValue);
            }

            // The gear is searched for anywhere below the machine table's object, not only among
            // its direct children.
            var gear = machineTable.UguiInfo.gameObject.FindDeep("f_p_anim_gear_anim (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            AbsoluteLayout gearIcon = gear.View as AbsoluteLayout;
            for (int j = 0; j < gearIcon.viewCount; j++)
            {
                gearIcon[j].StartAnimLoopFrame(0, 95);
            }

            // Two-digit label from the item number, e.g. item 3 becomes "03", so the machine plays
            // "go_in_k03" and then "st_in_k03".
            string labelName = m_gachaItem.ToString("00");
            for (int i = 0; i < machineTable.viewCount; i++)
            {
                var viewbase = machineTable[i];
                // Only children that are themselves AbsoluteLayouts get the clip; other view types
                // are skipped.
                if (viewbase is AbsoluteLayout)
                {
                    viewbase.StartAnimGoStop("go_in_k" + labelName, "st_in_k" + labelName);
                }
            }
            // While the machine plays, the face moves from the monitor segment into the first
            // effect segment.
            for (int i = 0; i < faceAbs.viewCount; i++)
            {
                faceAbs[i].StartAnimGoStop("go_monitor", "go_ef_k01");
            }

            var monitorAnim = machineTable.UguiInfo.gameObject.FindDeep("f_p_anim_monitorb (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            AbsoluteLayout monitorAbs = monitorAnim.View as AbsoluteLayout;
            // Waits on the monitor layout, not on the face, so the machine's looping clip starts
            // once the monitor has finished.
            while (monitorAbs.IsPlaying())
            {
                if (isSkip) yield break;
                yield return null;
            }

            // The looping clip uses the same item label, e.g. "logo_k03" and "loen_k03" for item
            // 3.
            for (int i = 0; i < machineTable.viewCount; i++)
            {
                machineTable[i].StartAnimLoop("logo_k" + labelName, "loen_k" + labelName);
            }

            while (faceAbs[0].IsPlaying())
            {
                if (isSkip) yield break;
                yield return null;
            }

            string effectLabel = string.Empty;
            // The effect label follows rarity: Rank1 gives "01", Rank2 "02" and Rank3 "03", and
            // Non falls back to "01".
            switch(m_maxRarity)
            {
                case RarityType.Rank1:
                    effectLabel = "01"; break;
                case RarityType.Rank2:
                    effectLabel = "02"; break;
                case RarityType.Rank3:
                    effectLabel = "03"; break;
                default:
                    effectLabel = "01"; break;
            }
            for (int i = 0; i < faceAbs.viewCount; i++)
            {
                faceAbs[i].StartAnimGoStop("go_ef_k" + effectLabel, "st_ef_k" + effectLabel);
            }

            // This last wait keeps UpdateLoad from moving on until the final effect finishes or
            // skip is pressed.
            while (faceAbs[0].IsPlaying())
            {
                if (isSkip) yield break;
                yield return null;
            }
        }

        /// <summary>
        /// Only stores the values without checking them; AnimationTransition and UpdateLoad read
        /// them later.
        /// </summary>
        public void Setup(int type, int itemType, int itemPrice)
        {
            m_gachaType = type;
            m_gachaItem = itemType;
            m_itemPrice = itemPrice;
        }

        //スキップボタン押下
        private void SkipButton_OnClick()
        {
            // Setting the flag does not stop any animation directly; the polling loops notice it
            // on their next frame.
            Debug.Log("スキップボタン押下");
            isSkip = true;
        }
    }
}
