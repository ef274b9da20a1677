/*
 * Builds and drives one small animated character in the Home UI. Create or Init sizes a square
 * cell on a 62.5-unit grid and gives it its own sorting Canvas. Init then clones the layout prefab
 * chosen by the Chara value and starts the layout runtime loading with a shared UV pack. The
 * UpdateLoad coroutine waits for the runtime to be ready, pastes textures, moves the clone under
 * this object and starts the left-facing wait animation. For the four non-Alicia characters it
 * also picks one random skin, eye and hair colour and applies each to a fixed list of part nodes.
 * StartAnim, StartAnimGoStop and StopAnim push animation keys to the layout root's top-level
 * AbsoluteLayouts, ChangeFace plays a numbered face key, and colours and faces reach the layout
 * only as two-digit keys built from enum values.
 */
using System;
using System.Collections;
using UnityEngine;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    /// <summary>
    /// Component added to a freshly created UI object by Create. Init stores the character type,
    /// the layout runtime and the texture pack in fields, and every later call reads them. Most
    /// part lookups search from this object's transform, so they can only succeed once UpdateLoad
    /// has moved the clone under it.
    /// </summary>
    public class MiniCharaMoveController : MonoBehaviour
    {
        /// <summary>
        /// Init sets this to this object's own RectTransform. The loaded layout clone is parented
        /// under it, and DestroyView destroys its GameObject, which takes the clone along.
        /// </summary>
        public RectTransform isChara;

        /// <summary>
        /// Single-element array built from texUVListPack in Init and handed to runtime.Initialize.
        /// </summary>
        private ToolSystem.Gfx.TexUVListManager[] texUVManagerList;
        /// <summary>
        /// LayoutUGUIRuntime found on the instantiated prefab clone. UpdateLoad waits on its
        /// IsReady flag, and StartAnim, StartAnimGoStop and StopAnim dispatch animations through
        /// its Layout.Root.
        /// </summary>
        private ToolSystem.Gfx.LayoutUGUIRuntime runtime;
        /// <summary>
        /// Loaded from Resources in Init and used twice: once to create the UV manager, and again
        /// after loading to collect the texture sets that get pasted.
        /// </summary>
        private ToolSystem.Gfx.TexUVFilePack texUVListPack;
        /// <summary>
        /// Created in Init, receiving the prefab clone's transform rather than this object's, in
        /// both Create and Init.
        /// </summary>
        public MiniCharaBalloonController isMiniCharaBalloonController;

        /// <summary>
        /// Init adds this Canvas with overrideSorting on, so the character's draw order follows its
        /// own sortingOrder (0 at start) instead of the enclosing canvas. The field is public, so
        /// other code can change the order to layer characters.
        /// </summary>
        public Canvas isCanvas;

        /// <summary>
        /// Each value except STOP has a case in StartAnim and StartAnimGoStop that maps it to a key
        /// named from action and facing. The walk, sit-in and sit-out values also carry a second
        /// key, which only StartAnim uses.
        /// </summary>
        public enum AnimState
        {
            WAIT_LEFT,
            WALK_LEFT,
            WAIT_RIGHT,
            WALK_RIGHT,
            WAIT_FRONT,
            WALK_FRONT,
            WAIT_BACK,
            WALK_BACK,
            SitInLeft,
            SitWaitLeft,
            SitOutLeft,
            SitInRight,
            SitWaitRight,
            SitOutRight,
            SitInFront,
            SitWaitFront,
            SitOutFront,
            SitInBack,
            SitWaitBack,
            SitOutBack,
            STOP,
        };

        /// <summary>
        /// Selects the prefab path in Init and the node-path prefix in UpdateLoad and ChangeFace.
        /// Alicia loads its own prefab but has no cases for recolouring or face changes.
        /// </summary>
        public enum Chara
        {
            Char1, //レバ男
            Char2, // レバ美（前髪付き）
            Char3, // クソガキ
            Char4, //クソガキ(前髪付き)
            Alicia,
        }

        /// <summary>
        /// Kept from Init so UpdateLoad and ChangeFace choose node paths that match the prefab that
        /// was actually loaded.
        /// </summary>
        private Chara isType;

        /// <summary>
        /// Last state requested through StartAnim, StartAnimGoStop or StopAnim.
        /// </summary>
        private AnimState m_animState;

        /// <summary>
        /// Pool for the random skin pick, listing every SkinColor value. The chosen value's number
        /// becomes the animation key: Yellow2 is 2 and is played as "02".
        /// </summary>
        private SkinColor[] randSkinColor = new SkinColor[] { SkinColor.White, SkinColor.Yellow1, SkinColor.Yellow2, SkinColor.Black };
        /// <summary>
        /// Pool for the random eye pick. Hazel is 1, so choosing it plays "01" on each eye node.
        /// </summary>
        private EyeColor[] randEyeColor = new EyeColor[] { EyeColor.Brown, EyeColor.Hazel, EyeColor.Blue };
        /// <summary>
        /// Pool for the random hair pick. Array order only decides which index Random.Range lands
        /// on; the key comes from the enum's numeric value, so Gold still plays "02".
        /// </summary>
        private HairColor[] randHairColor = new HairColor[] { HairColor.Brown, HairColor.Black, HairColor.Gold };

        /// <summary>
        /// ChangeFace casts the value to int and formats it with two digits, so ID00 through ID19
        /// play keys "00" through "19". Only the numeric value reaches the layout, so the
        /// declaration order has to match the face animations in the prefab.
        /// </summary>
        public enum FaceType
        {
            ID00,
            ID01,
            ID02,
            ID03,
            ID04,
            ID05,
            ID06,
            ID07,
            ID08,
            ID09,
            ID10,
            ID11,
            ID12,
            ID13,
            ID14,
            ID15,
            ID16,
            ID17,
            ID18,
            ID19,
        }

        /// <summary>
        /// Factory method. InterfaceUI.CreateUI makes a UI object under inParent, receiving the
        /// character's enum name as its second argument; this component is then added to that
        /// object and Init runs. inCntY and inCntX are grid cell counts, not pixels.
        /// </summary>
        public static MiniCharaMoveController Create(RectTransform inParent, int inCntY, int inCntX, Chara chara)
        {
            MiniCharaMoveController mini = Project.Common.InterfaceUI.CreateUI(inParent, chara.ToString()).gameObject.AddComponent<MiniCharaMoveController>();
            mini.Init(inCntY, inCntX, chara);
            return mini;
        }

        /// <summary>
        /// Must run once before any animation or face call. It fixes size and position, loads the
        /// prefab and starts UpdateLoad, which completes setup on later frames. Calls made in the
        /// same frame as Init can therefore run before the clone is textured or parented here.
        /// </summary>
        public void Init(int inCntY, int inCntX, Chara chara)
        {
            this.isType = chara;
            var t = gameObject.GetComponent<RectTransform>();

            // The footprint is 3 by 3 cells of 62.5 units, giving a 187.5 by 187.5 rect.
            Vector2Int inSize = new Vector2Int(3, 3);
            Vector2 size = new Vector2(62.5f * inSize.x, 62.5f * inSize.y);
            // Grid counts scale by the same 62.5-unit cell. For example, inCntX 2 and inCntY -1
            // give (125, -62.5), which goes to SetType with the MiddleCenter type.
            Vector2 pos = new Vector2(62.5f * inCntX, 62.5f * inCntY - 0.0f);
            Project.Common.InterfaceRectTransform.SetType(t, Project.Common.InterfaceRectTransformType.MiddleCenter, new Vector2(pos.x, pos.y), size);

            // Per-character Canvas; the settings below are read in the field description above.
            this.isCanvas = t.gameObject.AddComponent<Canvas>();
            this.isCanvas.overrideSorting = true;
            this.isCanvas.sortingOrder = 0;

            // Stored before loading because UpdateLoad is started with it as the parent for the
            // clone.
            this.isChara = t;
            // The default equals the Char1 prefab path, so a Chara value with no case still loads
            // a prefab.
            string path = "Prefabs/040_Home/miniChara/root_00_01_00_layout_root";
            switch (chara)
            {
                case Chara.Char1:
                    path = "Prefabs/040_Home/miniChara/root_00_01_00_layout_root";
                    break;
                case Chara.Char2:
                    path = "Prefabs/040_Home/miniChara/root_00_01_01_layout_root";
                    break;
                case Chara.Char3:
                    path = "Prefabs/040_Home/miniChara/root_00_02_00_layout_root";
                    break;
                case Chara.Char4:
                    path = "Prefabs/040_Home/miniChara/root_00_02_01_layout_root";
                    break;
                case Chara.Alicia:
                    path = "Prefabs/040_Home/miniChara/root_01_01_00_layout_root";
                    break;
            }

            // Instantiate without a parent places the clone at the scene root, named after the
            // prefab with "(Clone)" appended. The rootKey strings in UpdateLoad and ChangeFace
            // rely on that suffix once the clone is reparented under this object.
            GameObject prefab = Instantiate(Resources.Load(path) as GameObject);
            // The prefab must carry a LayoutUGUIRuntime; every animation method goes through this
            // reference.
            runtime = prefab.GetComponent<LayoutUGUIRuntime>();
            isMiniCharaBalloonController = MiniCharaBalloonController.Create(prefab.transform);
            isMiniCharaBalloonController.Init(prefab.transform);
            // One UV manager is created from the shared pack and passed to runtime.Initialize.
            // UpdateLoad then polls the runtime's IsReady flag before touching any views.
            texUVListPack = Resources.Load<TexUVFilePack>("Prefabs/040_Home/miniChara/TexUVFilePack");
            texUVManagerList = new TexUVListManager[] { texUVListPack.CreateUvManager() };
            runtime.Initialize(texUVManagerList);

            // Setup finishes in this coroutine. Because it runs on this MonoBehaviour,
            // deactivating or destroying the object stops it partway.
            StartCoroutine(UpdateLoad(isChara));
        }

        /// <summary>
        /// Destroys the object held in isChara, which Init sets to this component's own object. The
        /// component, its Canvas and the reparented layout clone go with it.
        /// </summary>
        public void DestroyView()
        {
            Destroy(this.isChara.gameObject);
        }

        /// <summary>
        /// Second half of setup, run across frames. It waits for the runtime, pastes textures,
        /// moves the clone under inParent (this object's RectTransform as passed by Init), starts
        /// the idle animation and applies random colours. Everything after the wait runs in a
        /// single frame.
        /// </summary>
        IEnumerator UpdateLoad(RectTransform inParent)
        {
            // load中なら待つ
            while (!runtime.IsReady)
            {
                // Yields one frame at a time until loading completes. Nothing below may touch the
                // layout's views earlier.
                yield return null;
            }

            {
                // Gathers only the texture sets the layout uses, taken from the same pack the UV
                // manager came from, then pastes them into the runtime.
                var textureSets = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVListPack });
                runtime.PasteTexture(textureSets);

                // Runtime updating is switched on only after textures are pasted, and before the
                // first animation is started.
                runtime.IsUpdate = true;
                // worldPositionStays false keeps the clone's local values, which the next call
                // then overwrites. From here on the clone can be found from this object under its
                // "(Clone)" name.
                runtime.transform.SetParent(inParent, false);
                // The offset is half a cell right and one and a half cells up (31.25 = 62.5 / 2,
                // 93.75 = 62.5 × 1.5). The size matches the 187.5-unit cell set in Init.
                InterfaceRectTransform.SetType(runtime.gameObject.GetComponent<RectTransform>(), Project.Common.InterfaceRectTransformType.MiddleCenter, new Vector2(31.25f, 93.75f), new Vector2(187.5f, 187.5f));

                // The character starts facing left in its wait pose; colours are applied
                // afterwards in the same frame.
                StartAnim(AnimState.WAIT_LEFT);

                // Each character has its own node paths because the prefabs name their parts
                // differently. One random value per category is shared by all listed nodes, so
                // every part of the body gets the same colour.
                switch (isType)
                {
                    case Chara.Char1:
                        {
                            // The prefix must be the cloned prefab's name plus "(Clone)" and a
                            // slash for Find to resolve the relative paths below.
                            var rootKey = "root_00_01_00_layout_root(Clone)/";
                            // Seventeen nodes recoloured with the skin pick: body and arm pieces,
                            // plus ear and face nodes under the three head variants. Each path
                            // must end at an object that has a UguiInfoComponent.
                            string[] skinKeyList = new string[]
                            {
                                "00_01_body_1_00sit (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_body_1_00_back (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)" ,
                                "00_01_arm_1_00r (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_01_arm_2_00r (AbsoluteLayout)/tbl_00_00_arm_2 (AbsoluteLayout)",
                                "00_01_body_2_00 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_01_arm_1_00l (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_01_arm_2_00l (AbsoluteLayout)/tbl_00_00_arm_2 (AbsoluteLayout)",
                                "00_01_body_1_00_front (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_body_3sit_00 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_r (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_l (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_face_b (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_ear_1 (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_r (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)",
                            };

                            // Random.Range with int bounds excludes the upper bound, so indices 0
                            // to 3 are possible and each of the four skin values is equally
                            // likely.
                            SkinColor selectSkin = randSkinColor[UnityEngine.Random.Range(0, randSkinColor.Length)];

                            // Every skin node gets the same selectSkin value.
                            for (int i = 0; i < skinKeyList.Length; i++)
                            {
                                // Find returns null for a path that is missing from the clone. The
                                // following .gameObject access then throws, which ends the
                                // coroutine and leaves the remaining parts uncoloured.
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + skinKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaSkinColor(uguiInfoComponent, selectSkin);
                            }

                            // Right and left eye nodes inside the faceset of two head variants,
                            // head_2 and head_1.
                            string[] eyeKeyList = new string[]
                            { 
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
                            };

                            // Indexes 0 to 2 of the three eye colours.
                            EyeColor selecteye = randEyeColor[UnityEngine.Random.Range(0, randEyeColor.Length)];

                            for (int i = 0; i < eyeKeyList.Length; i++)
                            {
                                // Same lookup pattern as the skin loop, under the same prefix.
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + eyeKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaEyeColor(uguiInfoComponent, selecteye);
                            }

                            // One hair node for each of the three head variants.
                            string[] hairKeyList = new string[]
                            {
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
                            };

                            // Indexes 0 to 2 of the three hair colours; the pick is independent of
                            // the skin and eye picks.
                            HairColor selectedHair = randHairColor[UnityEngine.Random.Range(0, randHairColor.Length)];

                            for (int i = 0; i < hairKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + hairKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaHairColor(uguiInfoComponent, selectedHair);
                            }
                        }
                        break;
                    // Uses its own prefab prefix and _01 variants of the body and arm_1 nodes. Its
                    // head, eye and hair paths are the same as Char1's.
                    case Chara.Char2:
                        {
                            // Prefix for the root_00_01_01 prefab loaded in Init for this
                            // character.
                            var rootKey = "root_00_01_01_layout_root(Clone)/";
                            string[] skinKeyList = new string[]
                            {
                                "00_01_body_1_01sit (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_body_1_01_back (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)" ,
                                "00_01_arm_1_01r (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_01_arm_2_00r (AbsoluteLayout)/tbl_00_00_arm_2 (AbsoluteLayout)",
                                "00_01_body_2_01 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_01_arm_1_01l (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_01_arm_2_00l (AbsoluteLayout)/tbl_00_00_arm_2 (AbsoluteLayout)",
                                "00_01_body_1_01_front (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_body_3sit_01 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_r (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_l (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_face_b (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_ear_1 (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_r (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)",
                            };

                            // Independent random skin pick, so two Char2 instances can differ.
                            SkinColor selectSkin = randSkinColor[UnityEngine.Random.Range(0, randSkinColor.Length)];

                            for (int i = 0; i < skinKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + skinKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaSkinColor(uguiInfoComponent, selectSkin);
                            }

                            string[] eyeKeyList = new string[]
                            {
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
                            };

                            EyeColor selecteye = randEyeColor[UnityEngine.Random.Range(0, randEyeColor.Length)];

                            for (int i = 0; i < eyeKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + eyeKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaEyeColor(uguiInfoComponent, selecteye);
                            }

                            string[] hairKeyList = new string[]
                            {
                                "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
                                "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
                                "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
                            };

                            HairColor selectedHair = randHairColor[UnityEngine.Random.Range(0, randHairColor.Length)];
                            for (int i = 0; i < hairKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + hairKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaHairColor(uguiInfoComponent, selectedHair);
                            }
                        }
                        break;
                    // The 00_02 prefab adds foot nodes and extra sitting body nodes to the skin
                    // list and separate hair layers, giving 24 skin nodes and 6 hair nodes.
                    case Chara.Char3:
                        {
                            // Prefix for the root_00_02_00 prefab loaded in Init for this
                            // character.
                            var rootKey = "root_00_02_00_layout_root(Clone)/";
                            string[] skinKeyList = new string[]
                            {
                                "00_02_foot_3_00r (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
                                "00_02_foot_3_00l (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)" ,
                                "00_02_foot_2_00r (AbsoluteLayout)/tbl_00_00_foot_2 (AbsoluteLayout)",
                                "00_02_foot_2_00l (AbsoluteLayout)/tbl_00_00_foot_2 (AbsoluteLayout)",
                                "00_02_foot_1_00r (AbsoluteLayout)/tbl_00_00_foot_1 (AbsoluteLayout)",
                                "00_02_foot_1_00l (AbsoluteLayout)/tbl_00_00_foot_1 (AbsoluteLayout)",
                                "00_02_body_1sit_00 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_arm_1_00r (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_02_arm_2_00r (AbsoluteLayout)/tbl_00_02_arm_2 (AbsoluteLayout)",
                                "00_02_body_2_00 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_02_body_2sit_00 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_02_arm_1_00l (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_02_arm_2_00l (AbsoluteLayout)/tbl_00_02_arm_2 (AbsoluteLayout)",
                                "00_02_body_1_00 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_body_3_00 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_body_3sit_00 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_r (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_l (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_face_b (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_ear_1 (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_r (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)",
                            };

                            // Same four-way skin pick as above, applied to all 24 nodes.
                            SkinColor selectSkin = randSkinColor[UnityEngine.Random.Range(0, randSkinColor.Length)];

                            for (int i = 0; i < skinKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + skinKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaSkinColor(uguiInfoComponent, selectSkin);
                            }

                            string[] eyeKeyList = new string[]
                            {
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
                            };

                            EyeColor selecteye = randEyeColor[UnityEngine.Random.Range(0, randEyeColor.Length)];

                            for (int i = 0; i < eyeKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + eyeKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaEyeColor(uguiInfoComponent, selecteye);
                            }

                            // Three of these six nodes are separate hair-layer objects, one per
                            // head variant. Each ends in tbl_00_00_hair_03, and all get the same
                            // hair pick as the head hair nodes.
                            string[] hairKeyList = new string[]
                            {
                               "00_02_head_hair2_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
                               "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
                               "00_02_head_hair1_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
                               "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
                               "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
                               "00_02_head_hair3_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)"
                            };

                            HairColor selectedHair = randHairColor[UnityEngine.Random.Range(0, randHairColor.Length)];
                            for (int i = 0; i < hairKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + hairKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaHairColor(uguiInfoComponent, selectedHair);
                            }
                        }
                        break;
                    // Same structure as Char3, but with _01 body, arm_1 and hair-layer nodes under
                    // its own prefab prefix. The eye paths are the same as Char3's.
                    case Chara.Char4:
                        {
                            // Prefix for the root_00_02_01 prefab loaded in Init for this
                            // character.
                            var rootKey = "root_00_02_01_layout_root(Clone)/";
                            string[] skinKeyList = new string[]
                            {
                                "00_02_foot_3_00r (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
                                "00_02_foot_3_00l (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)" ,
                                "00_02_foot_2_00r (AbsoluteLayout)/tbl_00_00_foot_2 (AbsoluteLayout)",
                                "00_02_foot_2_00l (AbsoluteLayout)/tbl_00_00_foot_2 (AbsoluteLayout)",
                                "00_02_foot_1_00r (AbsoluteLayout)/tbl_00_00_foot_1 (AbsoluteLayout)",
                                "00_02_foot_1_00l (AbsoluteLayout)/tbl_00_00_foot_1 (AbsoluteLayout)",
                                "00_02_body_1sit_01 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_arm_1_01r (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_02_arm_2_00r (AbsoluteLayout)/tbl_00_02_arm_2 (AbsoluteLayout)",
                                "00_02_body_2_01 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_02_body_2sit_01 (AbsoluteLayout)/tbl_00_00_body_2 (AbsoluteLayout)",
                                "00_02_arm_1_01l (AbsoluteLayout)/tbl_00_00_arm_1 (AbsoluteLayout)",
                                "00_02_arm_2_00l (AbsoluteLayout)/tbl_00_02_arm_2 (AbsoluteLayout)",
                                "00_02_body_1_01 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_body_3_01 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_body_3sit_01 (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_r (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_ear_1_l (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_face_b (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_ear_1 (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_face_a (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_r (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)",
                            };

                            SkinColor selectSkin = randSkinColor[UnityEngine.Random.Range(0, randSkinColor.Length)];

                            for (int i = 0; i < skinKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + skinKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaSkinColor(uguiInfoComponent, selectSkin);
                            }

                            string[] eyeKeyList = new string[]
                            {
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
                            };

                            EyeColor selecteye = randEyeColor[UnityEngine.Random.Range(0, randEyeColor.Length)];

                            for (int i = 0; i < eyeKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + eyeKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaEyeColor(uguiInfoComponent, selecteye);
                            }

                            // The hair-layer nodes use the _01 variants; the head hair nodes keep
                            // their _00 paths.
                            string[] hairKeyList = new string[]
                            {
                                "00_02_head_hair2_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
                                "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
                                "00_02_head_hair1_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
                                "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
                                "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
                                "00_02_head_hair3_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)"
                            };

                            HairColor selectedHair = randHairColor[UnityEngine.Random.Range(0, randHairColor.Length)];
                            for (int i = 0; i < hairKeyList.Length; i++)
                            {
                                UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + hairKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                                SetCharaHairColor(uguiInfoComponent, selectedHair);
                            }
                        }
                        break;
                    // Alicia gets no random colour animations; only the idle animation started
                    // above is applied.
                    case Chara.Alicia:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Declaration order sets the number that becomes the two-digit animation key. Inserting or
        /// reordering values changes which colour each pick plays.
        /// </summary>
        private enum SkinColor
        {
            White,
            Yellow1,
            Yellow2,
            Black,
        }
        /// <summary>
        /// Numbered 0 to 2, played as "00", "01" and "02" on the eye nodes.
        /// </summary>
        private enum EyeColor
        {
            Brown,
            Hazel,
            Blue,
        }

        /// <summary>
        /// Numbered 0 to 2, played as "00", "01" and "02" on the hair nodes.
        /// </summary>
        private enum HairColor
        {
            Brown,
            Black,
            Gold,
        }

        /// <summary>
        /// Translates a state into a first key and an optional second key and sends them to each
        /// direct AbsoluteLayout child of the layout root. It needs the runtime created in Init,
        /// and it only touches views one level below the root.
        /// </summary>
        public void StartAnim(AnimState state)
        {
            // The wait and sit-wait states leave the second key empty, which sends them down the
            // single-key branch below.
            string animKey = string.Empty;
            string isLoopAnimKey = string.Empty;

            switch (state)
            {
                case AnimState.WAIT_LEFT:
                    animKey = "st_wait_left";
                    isLoopAnimKey = string.Empty;
                    break;
                // The walk states pair a go_ key with a lo_ key of the same direction.
                case AnimState.WALK_LEFT:
                    animKey = "go_walk_left";
                    isLoopAnimKey = "lo_walk_left";
                    break;
                case AnimState.WAIT_RIGHT:
                    animKey = "st_wait_right";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.WALK_RIGHT:
                    animKey = "go_walk_right";
                    isLoopAnimKey = "lo_walk_right";
                    break;
                case AnimState.WAIT_FRONT:
                    animKey = "st_wait_front";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.WALK_FRONT:
                    animKey = "go_walk_front";
                    isLoopAnimKey = "lo_walk_front";
                    break;
                case AnimState.WAIT_BACK:
                    animKey = "st_wait_back";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.WALK_BACK:
                    animKey = "go_walk_back";
                    isLoopAnimKey = "lo_walk_back";
                    break;
                // For sit-in and sit-out, the second key is an st_ key, passed in the same slot
                // the walk states use for their lo_ key.
                case AnimState.SitInLeft:
                    animKey = "go_sit-in_left";
                    isLoopAnimKey = "st_sit-in_left";
                    break;
                case AnimState.SitWaitLeft:
                    animKey = "st_wait_sit_left";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.SitOutLeft:
                    animKey = "go_sit-out_left";
                    isLoopAnimKey = "st_sit-out_left";
                    break;
                case AnimState.SitInRight:
                    animKey = "go_sit-in_right";
                    isLoopAnimKey = "st_sit-in_right";
                    break;
                case AnimState.SitWaitRight:
                    animKey = "st_wait_sit_right";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.SitOutRight:
                    animKey = "go_sit-out_right";
                    isLoopAnimKey = "st_sit-out_right";
                    break;
                case AnimState.SitInFront:
                    animKey = "go_sit-in_front";
                    isLoopAnimKey = "st_sit-in_front";
                    break;
                case AnimState.SitWaitFront:
                    animKey = "st_wait_sit_front";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.SitOutFront:
                    animKey = "go_sit-out_front";
                    isLoopAnimKey = "st_sit-out_front";
                    break;
                case AnimState.SitInBack:
                    animKey = "go_sit-in_back";
                    isLoopAnimKey = "st_sit-in_back";
                    break;
                case AnimState.SitWaitBack:
                    animKey = "st_wait_sit_back";
                    isLoopAnimKey = string.Empty;
                    break;
                case AnimState.SitOutBack:
                    animKey = "go_sit-out_back";
                    isLoopAnimKey = "st_sit-out_back";
                    break;
            }

            // The state is recorded before any view receives the keys.
            this.m_animState = state;

            // Only the root's direct children are visited, by index up to viewCount.
            AbsoluteLayout absolute = this.runtime.Layout.Root;
            int numChild = absolute.viewCount;
            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                // Children of other view types are skipped.
                if (view is AbsoluteLayout)
                {
                    // An empty second key plays the first key alone. Otherwise both keys go to
                    // StartAnimLoop in the order first key, second key.
                    if (isLoopAnimKey == string.Empty)
                    {
                        view.StartAnimGoStop(animKey);
                    }
                    else
                    {
                        view.StartAnimLoop(animKey, isLoopAnimKey);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same state-to-key table as StartAnim's first key, but every state, walking
        /// included, goes to StartAnimGoStop with no second key. For example, WALK_LEFT plays only
        /// "go_walk_left".
        /// </summary>
        public void StartAnimGoStop(AnimState state)
        {
            string animKey = string.Empty;

            switch (state)
            {
                case AnimState.WAIT_LEFT:
                    animKey = "st_wait_left";
                    break;
                case AnimState.WALK_LEFT:
                    animKey = "go_walk_left";
                    break;
                case AnimState.WAIT_RIGHT:
                    animKey = "st_wait_right";
                    break;
                case AnimState.WALK_RIGHT:
                    animKey = "go_walk_right";
                    break;
                case AnimState.WAIT_FRONT:
                    animKey = "st_wait_front";
                    break;
                case AnimState.WALK_FRONT:
                    animKey = "go_walk_front";
                    break;
                case AnimState.WAIT_BACK:
                    animKey = "st_wait_back";
                    break;
                case AnimState.WALK_BACK:
                    animKey = "go_walk_back";
                    break;
                case AnimState.SitInLeft:
                    animKey = "go_sit-in_left";
                    break;
                case AnimState.SitWaitLeft:
                    animKey = "st_wait_sit_left";
                    break;
                case AnimState.SitOutLeft:
                    animKey = "go_sit-out_left";
                    break;
                case AnimState.SitInRight:
                    animKey = "go_sit-in_right";
                    break;
                case AnimState.SitWaitRight:
                    animKey = "st_wait_sit_right";
                    break;
                case AnimState.SitOutRight:
                    animKey = "go_sit-out_right";
                    break;
                case AnimState.SitInFront:
                    animKey = "go_sit-in_front";
                    break;
                case AnimState.SitWaitFront:
                    animKey = "st_wait_sit_front";
                    break;
                case AnimState.SitOutFront:
                    animKey = "go_sit-out_front";
                    break;
                case AnimState.SitInBack:
                    animKey = "go_sit-in_back";
                    break;
                case AnimState.SitWaitBack:
                    animKey = "st_wait_sit_back";
                    break;
                case AnimState.SitOutBack:
                    animKey = "go_sit-out_back";
                    break;
            }

            // The state is recorded the same way StartAnim records it.
            this.m_animState = state;

            AbsoluteLayout absolute = this.runtime.Layout.Root;
            int numChild = absolute.viewCount;
            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                if (view is AbsoluteLayout)
                {
                    // Each direct AbsoluteLayout child receives the single key.
                    view.StartAnimGoStop(animKey);
                }
            }
        }

        /// <summary>
        /// Marks the state as STOP and asks each direct AbsoluteLayout child of the layout root to
        /// stop its animation.
        /// </summary>
        private void StopAnim()
        {
            this.m_animState = AnimState.STOP;

            AbsoluteLayout absolute = this.runtime.Layout.Root;
            int numChild = absolute.viewCount;
            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                if (view is AbsoluteLayout)
                {
                    view.StopAnim();
                }
            }
        }

        /// <summary>
        /// Plays the colour's two-digit key on every direct AbsoluteLayout child of the node's
        /// view; for example, Black is 3, so each child plays "03". The node's View must be an
        /// AbsoluteLayout, or the viewCount read fails.
        /// </summary>
        private void SetCharaSkinColor(ToolSystem.Gfx.UguiInfoComponent uguiInfoComponent, SkinColor color)
        {
            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
            int numChild = absolute.viewCount;

            // The enum's numeric value is the only link to the layout's animation names.
            int anim = (int)color;

            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                if (view is AbsoluteLayout)
                {
                    // The "00" format pads single digits, so 0 becomes "00" rather than "0".
                    view.StartAnimGoStop(anim.ToString("00"));
                }
            }
        }

        /// <summary>
        /// Same mechanism as the skin method, applied to eye nodes; Blue is 2 and plays "02".
        /// </summary>
        private void SetCharaEyeColor(ToolSystem.Gfx.UguiInfoComponent uguiInfoComponent, EyeColor color)
        {
            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
            int numChild = absolute.viewCount;

            int anim = (int)color;

            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop(anim.ToString("00"));
                }
            }
        }

        /// <summary>
        /// Same mechanism for hair nodes: Brown plays "00", Black "01" and Gold "02".
        /// </summary>
        private void SetCharaHairColor(ToolSystem.Gfx.UguiInfoComponent uguiInfoComponent, HairColor color)
        {
            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
            int numChild = absolute.viewCount;

            int anim = (int)color;

            for (int i = 0; i < numChild; i++)
            {
                ViewBase view = absolute[i];

                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop(anim.ToString("00"));
                }
            }
        }

        /// <summary>
        /// Plays the two-digit face key on the faceset nodes of two head variants for Char1 through
        /// Char4; Alicia and other values change nothing. Lookups use Find from this object, so
        /// this only succeeds after UpdateLoad has reparented the clone. Called earlier, Find
        /// returns null and the call throws.
        /// </summary>
        public void ChangeFace(FaceType type)
        {
            switch (this.isType)
            {
                case Chara.Char1:
                    {
                        var rootKey = "root_00_01_00_layout_root(Clone)/";
                        // Faceset nodes under head_2 and head_1; head_3 is not listed, so it
                        // receives no face key.
                        string[] killKeyList = new string[]
                        {
                            "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                            "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                        };

                        // For example, ID12 becomes 12 and plays "12", and ID03 plays "03" because
                        // of the "00" format.
                        int anim = (int)type;

                        for (int i = 0; i < killKeyList.Length; i++)
                        {
                            UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + killKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
                            int numChild = absolute.viewCount;

                            for (int j = 0; j < numChild; j++)
                            {
                                ViewBase view = absolute[j];

                                if (view is AbsoluteLayout)
                                {
                                    // Every AbsoluteLayout child of the faceset gets the same key,
                                    // so all face parts switch together.
                                    view.StartAnimGoStop(anim.ToString("00"));
                                }
                            }
                        }
                    }
                    break;
                // The same node paths as Char1, under Char2's prefab prefix.
                case Chara.Char2:
                    {
                        var rootKey = "root_00_01_01_layout_root(Clone)/";
                        string[] killKeyList = new string[]
                        {
                            "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                            "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                        };

                        int anim = (int)type;
                        for (int i = 0; i < killKeyList.Length; i++)
                        {
                            UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + killKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
                            int numChild = absolute.viewCount;

                            for (int j = 0; j < numChild; j++)
                            {
                                ViewBase view = absolute[j];

                                if (view is AbsoluteLayout)
                                {
                                    view.StartAnimGoStop(anim.ToString("00"));
                                }
                            }
                        }
                    }
                    break;
                // The same two faceset nodes, using the 00_02 part prefix from this prefab.
                case Chara.Char3:
                    {
                        var rootKey = "root_00_02_00_layout_root(Clone)/";
                        string[] killKeyList = new string[]
                        {
                            "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                            "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                        };

                        int anim = (int)type;
                        for (int i = 0; i < killKeyList.Length; i++)
                        {
                            UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + killKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
                            int numChild = absolute.viewCount;

                            for (int j = 0; j < numChild; j++)
                            {
                                ViewBase view = absolute[j];

                                if (view is AbsoluteLayout)
                                {
                                    view.StartAnimGoStop(anim.ToString("00"));
                                }
                            }
                        }
                    }
                    break;
                // The same paths as Char3, under Char4's prefab prefix.
                case Chara.Char4:
                    {
                        var rootKey = "root_00_02_01_layout_root(Clone)/";
                        string[] killKeyList = new string[]
                        {
                            "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                            "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
                        };

                        int anim = (int)type;
                        for (int i = 0; i < killKeyList.Length; i++)
                        {
                            UguiInfoComponent uguiInfoComponent = this.gameObject.transform.Find(rootKey + killKeyList[i]).gameObject.GetComponent<UguiInfoComponent>();
                            AbsoluteLayout absolute = uguiInfoComponent.View as AbsoluteLayout;
                            int numChild = absolute.viewCount;

                            for (int j = 0; j < numChild; j++)
                            {
                                ViewBase view = absolute[j];

                                if (view is AbsoluteLayout)
                                {
                                    view.StartAnimGoStop(anim.ToString("00"));
                                }
                            }
                        }
                    }
                    break;
                // No face change for Alicia.
                case Chara.Alicia:
                    break;
                default:
                    break;
            }
        }
    }
}
