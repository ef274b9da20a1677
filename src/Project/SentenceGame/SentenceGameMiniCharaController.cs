/*
 * Spawns a small decorated character under a UI parent. Create builds a child UI object, attaches
 * this controller and calls Init. Init sizes that object, instantiates the layout prefab for the
 * chosen character, sets up its texture UV data and starts UpdateLoad. UpdateLoad pastes the
 * textures, moves the layout instance under this object, loops the wait animation and gives the
 * character one random skin, eye and hair color by playing numbered animations on named parts.
 * ChangeFace later plays a numbered face animation. Both steps find parts by hierarchy path, so
 * the instance must already be a child of this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.SentenceGame
{
	public class SentenceGameMiniCharaController : MonoBehaviour
	{
		//キャラタイプ
		public enum Chara
		{
			Char1,
			Char2,
			Char3,
			Char4,
			/// <summary>
			/// Alicia gets its own layout prefab, but both the color switch in UpdateLoad and
			/// ChangeFace leave it untouched.
			/// </summary>
			Alicia,
		}

		//肌色
		enum SkinColor
		{
			/// <summary>
			/// Each value's ordinal is formatted as a two-digit animation name by
			/// SetCharaSkinColor, so White plays "00" and Black plays "03". Reordering or inserting
			/// values changes which animation plays.
			/// </summary>
			White,      //白
			Yellow1,    //黄1
			Yellow2,    //黄2
			Black       //黒
		}

		//目の色
		enum EyeColor
		{
			/// <summary>
			/// The ordinal becomes the animation name in SetCharaEyeColor, so Brown plays "00",
			/// Hazel "01" and Blue "02".
			/// </summary>
			Brown, //茶
			Hazel, //ヘーゼル
			Blue   //青

		}

		//髪の色
		enum HairColor
		{
			/// <summary>
			/// The ordinal becomes the animation name in SetCharaHairColor, so Brown plays "00",
			/// Black "01" and Gold "02".
			/// </summary>
			Brown,  //茶
			Black,  //黒
			Gold,   //金
		}


		/// <summary>
		/// Init overwrites this with the RectTransform of the object this controller sits on, which
		/// is also the parent the layout instance is moved under.
		/// </summary>
		public RectTransform isChara;
		/// <summary>
		/// Holds the single UV manager built from texUVListPack and handed to runtime.Initialize.
		/// </summary>
		private TexUVListManager[] texUVManagerList;
		/// <summary>
		/// The layout runtime on the instantiated prefab. It drives readiness, texture pasting and
		/// every animation call.
		/// </summary>
		private LayoutUGUIRuntime runtime;

		/// <summary>
		/// Used twice: once to build the UV manager in Init and again in UpdateLoad to collect the
		/// texture sets to paste, so both must refer to the same pack.
		/// </summary>
		private TexUVFilePack texUVListPack;
		/// <summary>
		/// Selects the prefab path in Init and the hierarchy paths used in UpdateLoad and
		/// ChangeFace.
		/// </summary>
		private Chara isType;

		/// <summary>
		/// The only way shown to set up the controller: it creates the UI object, attaches the
		/// component and runs Init, so callers get a controller whose load coroutine is already
		/// started.
		/// </summary>
		public static SentenceGameMiniCharaController Create(RectTransform inParent,Chara chara)
		{
			// The new UI object is named after the enum value, for example "Char3", and is placed
			// under inParent.
			GameObject obj = InterfaceUI.CreateUI(inParent,chara.ToString()).gameObject;

			SentenceGameMiniCharaController scr = obj.AddComponent<SentenceGameMiniCharaController>();
			// Init must run after AddComponent, because it reads this object's RectTransform and
			// starts a coroutine on this component.
			scr.Init(chara);

			return scr;
		}

		//面の種類
		//0～7　通常時
		//8～9  会話中のまばたき
		//10    にっこり
		//11    怒り
		//12    驚き
		//13    ためいき
		//14~15 こまった１、２
		//16 まばたき
		//17 決定キーいれた目(1pならつぶり、2pなら左右同時押し顔)
		//18 左右押した目
		//19 決定キー変更後
		public enum FaceType
		{
			/// <summary>
			/// ChangeFace formats the ordinal with two digits, so ID00 plays "00" and ID13 plays
			/// "13". The values must stay in this order to match the face animations.
			/// </summary>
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
			ID19
		}


		/// <summary>
		/// Sizes this object, loads the character's layout prefab, prepares its textures and hands
		/// the rest to UpdateLoad. Only isType is stored for later switches.
		/// </summary>
		private void Init(Chara chara)
		{
			isType = chara;

			RectTransform isChara = gameObject.GetComponent<RectTransform>();

			// Both axes give 125 / 2 = 62.5 per cell times 3 cells = 187.5, so the object becomes
			// a 187.5 × 187.5 rect centered on its parent.
			Vector2Int charaSize = new Vector2Int(3, 3);
			var intervalX = 125f / 2f;
			var intervalY = 125f / 2f;
			var materialX = intervalX * charaSize.x;
			var materialY = intervalY * charaSize.y;
			// Both factors are zero, so the start position is (0, 0), the exact middle of the
			// parent.
			var InitPos = new Vector2(materialX*0f ,materialY*0f);

			InterfaceRectTransform.SetType(isChara, InterfaceRectTransformType.MiddleCenter, InitPos,
				new Vector2(materialX, materialY));

			this.isChara = isChara;
			string path;
			// Each path names the prefab whose instance name, plus "(Clone)", must match the head
			// string used in UpdateLoad and ChangeFace.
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
				// Any value outside the listed cases falls back to the Char1 prefab.
				default:
					path = "Prefabs/040_Home/miniChara/root_00_01_00_layout_root";
					break;
			}

			// Instantiate gives the copy its prefab name plus "(Clone)", which is why later Find
			// paths start with "..._layout_root(Clone)/". If the resource is missing, the cast
			// yields null and Instantiate fails.
			GameObject obj = Instantiate(Resources.Load(path) as GameObject);
			runtime = obj.GetComponent<LayoutUGUIRuntime>();
			texUVListPack = Resources.Load<TexUVFilePack>("Prefabs/040_Home/miniChara/TexUVFilePack");
			// The runtime is initialized with one UV manager only, built from the pack loaded on
			// the line above.
			texUVManagerList = new TexUVListManager[] { texUVListPack.CreateUvManager() };
			runtime.Initialize(texUVManagerList);

			// The coroutine runs synchronously up to its first yield. If the runtime is already
			// ready, the whole setup finishes inside Init; otherwise it resumes on the next frame.
			StartCoroutine(UpdateLoad(isChara));

		}


		//ロード処理
		private IEnumerator UpdateLoad(RectTransform inParent)
		{
			//ロード未完了なら1フレーム待つ
			if (runtime.IsReady == false)
			{
				// The coroutine yields a single frame, and the readiness check is not repeated
				// afterward.
				yield return null;
			}


			//テクスチャをセットして更新可能状態に
			LayoutUGUIRuntime.TextureSet[] useTexSet = runtime.CollectUseTextureSet(new TexUVFilePack[] { texUVListPack });
			// The textures are pasted before IsUpdate is set, so the runtime only starts updating
			// once its textures are in place.
			runtime.PasteTexture(useTexSet);
			runtime.IsUpdate = true;

			// Passing false keeps the instance's local values instead of preserving its world
			// position. The color lookups below depend on this reparenting, because Transform.Find
			// only searches under this object.
			runtime.transform.SetParent(inParent, false);

			Vector2Int charaSize = new Vector2Int(3, 3);
			var intervalX = 125f / 2f;
			var intervalY = 125f / 2f;
			var materialX = intervalX * charaSize.x;
			var materialY = intervalY * charaSize.y;
			var plusX = intervalX * 0.5f;
			// This gives plusPos = (62.5 × 0.5, 187.5 × 0.5) = (31.25, 93.75), which shifts the
			// layout right and up from the center of this 187.5 × 187.5 rect.
			var plusPos = new Vector2(plusX ,materialY * 0.5f);

			InterfaceRectTransform.SetType(runtime.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, plusPos,
				new Vector2(materialX, materialY));


			//待機アニメをループ再生
			AbsoluteLayout r = runtime.Layout.Root;
			int max = r.viewCount;
			// Only the root's direct children that are AbsoluteLayout start the looping
			// "st_wait_right" animation; other child types are skipped.
			for (int i = 0; i < max; i++)
			{
				var data = r[i];
				if (data is AbsoluteLayout)
				{
					data.StartAnimLoop("st_wait_right");
				}
			}



			//肌・目・髪の色をランダムに設定
			switch (isType)
			{

				//キャラ1
				case Chara.Char1:
					{
						string head;
						// This matches the Char1 prefab instance name from Init; changing either
						// one breaks every Find below.
						head = "root_00_01_00_layout_root(Clone)/";

						string[] body =
						 {
							"00_01_body_1_00sit (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
							"00_01_body_1_00_back (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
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
							"00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)"
						};


						// Random.Range with int bounds excludes the maximum, so this picks an
						// index from 0 to 3. One color is drawn per character and applied to every
						// body part in the list.
						SkinColor color = randSkinColor[Random.Range(0, randSkinColor.Length)];

						for (int i = 0; i < body.Length; i++)
						{
							// Transform.Find returns null for a path that isn't in the hierarchy,
							// so any renamed part makes the .gameObject access throw and stops the
							// rest of the coloring.
							UguiInfoComponent info = gameObject.transform.Find(head + body[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaSkinColor(info, color);
						}


						string[] eye =
						{
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
						};
						// One eye color is shared by the right and left eye on both head variants.
						EyeColor eyeRandColor = randEyeColor[Random.Range(0, randEyeColor.Length)];

						for (int i = 0; i < eye.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + eye[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaEyeColor(info, eyeRandColor);
						}



						string[] hair =
						{
							 "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
							 "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
							 "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
						};
						// One hair color covers the hair part of all three head variants.
						HairColor color3 = randHairColor[Random.Range(0, randHairColor.Length)];

						for (int i = 0; i < hair.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + hair[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaHairColor(info, color3);
						}

						break;
					}

				//キャラ2
				case Chara.Char2:
					{

						string head;
						// This matches the Char2 prefab. The part list differs from Char1 only in
						// its body and arm variant names.
						head = "root_00_01_01_layout_root(Clone)/";

						string[] body =
						 {
							"00_01_body_1_01sit (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
							"00_01_body_1_01_back (AbsoluteLayout)/tbl_00_00_body_1 (AbsoluteLayout)",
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
							"00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_ear_2_l (AbsoluteLayout)"
						};


						// Skin color is drawn independently for each character created, from the
						// same four values.
						SkinColor color = randSkinColor[Random.Range(0, randSkinColor.Length)];

						for (int i = 0; i < body.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + body[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaSkinColor(info, color);
						}


						string[] eye =
						{
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
						};
						EyeColor eyeRandColor = randEyeColor[Random.Range(0, randEyeColor.Length)];

						for (int i = 0; i < eye.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + eye[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaEyeColor(info, eyeRandColor);
						}



						string[] hair =
						{
							 "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
							 "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
							 "00_01_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
						};
						HairColor color3 = randHairColor[Random.Range(0, randHairColor.Length)];

						for (int i = 0; i < hair.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + hair[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaHairColor(info, color3);
						}

						break;
					}


				//キャラ3
				case Chara.Char3:
					{
						string head;
						// This matches the Char3 prefab, whose body list also includes the foot
						// parts.
						head = "root_00_02_00_layout_root(Clone)/";

						string[] body =
						 {
							"00_02_foot_3_00r (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
							"00_02_foot_3_00l (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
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


						SkinColor color = randSkinColor[Random.Range(0, randSkinColor.Length)];

						for (int i = 0; i < body.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + body[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaSkinColor(info, color);
						}


						string[] eye =
						{
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
						};
						EyeColor eyeRandColor = randEyeColor[Random.Range(0, randEyeColor.Length)];

						for (int i = 0; i < eye.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + eye[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaEyeColor(info, eyeRandColor);
						}



						// Char3 has three extra hair pieces besides the head hair, so the hair
						// list has six paths.
						string[] hair =
						{
							 "00_02_head_hair2_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
							 "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
							 "00_02_head_hair1_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
							 "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
							 "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
							 "00_02_head_hair3_00 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)"
						};
						// This color is applied to all six hair paths above.
						HairColor color3 = randHairColor[Random.Range(0, randHairColor.Length)];

						for (int i = 0; i < hair.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + hair[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaHairColor(info, color3);
						}

						break;

					}
				//キャラ4
				case Chara.Char4:
					{
						string head;
						// This matches the Char4 prefab. Its foot, ear and face paths are shared
						// with Char3, while the body, arm and extra hair names differ.
						head = "root_00_02_01_layout_root(Clone)/";

						string[] body =
						 {
							"00_02_foot_3_00r (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
							"00_02_foot_3_00l (AbsoluteLayout)/tbl_00_00_foot_3 (AbsoluteLayout)",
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


						SkinColor color = randSkinColor[Random.Range(0, randSkinColor.Length)];

						for (int i = 0; i < body.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + body[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaSkinColor(info, color);
						}


						string[] eye =
						{
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyer (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)/tbl_00_00_f_eyel (AbsoluteLayout)"
						};
						EyeColor eyeRandColor = randEyeColor[Random.Range(0, randEyeColor.Length)];

						for (int i = 0; i < eye.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + eye[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaEyeColor(info, eyeRandColor);
						}



						string[] hair =
						{
							 "00_02_head_hair2_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
							 "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_hair_00 (AbsoluteLayout)",
							 "00_02_head_hair1_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)",
							 "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_hair_01 (AbsoluteLayout)",
							 "00_02_head_3_00 (AbsoluteLayout)/tbl_00_00_hair_02 (AbsoluteLayout)",
							 "00_02_head_hair3_01 (AbsoluteLayout)/tbl_00_00_hair_03 (AbsoluteLayout)"
						};
						// One hair color is drawn and applied to all six Char4 hair paths.
						HairColor color3 = randHairColor[Random.Range(0, randHairColor.Length)];

						for (int i = 0; i < hair.Length; i++)
						{
							UguiInfoComponent info = gameObject.transform.Find(head + hair[i]).gameObject
							 .GetComponent<UguiInfoComponent>();

							SetCharaHairColor(info, color3);
						}
						break;
					}

				//キャラ5
				case Chara.Alicia:
					{
						// Alicia keeps the prefab's default colors; no random color is drawn for
						// it.
						break;
					}
			}
		}


		//色を設定する
		private void SetCharaSkinColor(UguiInfoComponent uguiInfoComponent, SkinColor color)
		{
			// If the part's View is not an AbsoluteLayout, the as cast yields null and reading
			// viewCount throws.
			AbsoluteLayout charaLayout = (uguiInfoComponent.View as AbsoluteLayout);
			var index = (int)color;
			var max = charaLayout.viewCount;
			for (int i = 0; i < max; i++)
			{
				var data = charaLayout[i];
				if (data is AbsoluteLayout)
				{
					// Every AbsoluteLayout child of the part plays the same one-shot animation,
					// named by the color's ordinal in two digits, for example Yellow2 → "02".
					data.StartAnimGoStop(index.ToString("00"));
				}
			}
		}
		//色を設定する
		private void SetCharaEyeColor(UguiInfoComponent uguiInfoComponent, EyeColor color)
		{
			// This does the same work as SetCharaSkinColor, but for an eye part and an EyeColor
			// value.
			AbsoluteLayout charaLayout = (uguiInfoComponent.View as AbsoluteLayout);
			var index = (int)color;
			var max = charaLayout.viewCount;
			for (int i = 0; i < max; i++)
			{
				var data = charaLayout[i];
				if (data is AbsoluteLayout)
				{
					// For example, Hazel has ordinal 1, so this plays "01" on every AbsoluteLayout
					// child.
					data.StartAnimGoStop(index.ToString("00"));
				}
			}
		}

		//色を設定する
		private void SetCharaHairColor(UguiInfoComponent uguiInfoComponent, HairColor color)
		{
			// This does the same work for a hair part and a HairColor value.
			AbsoluteLayout charaLayout = (uguiInfoComponent.View as AbsoluteLayout);
			var index = (int)color;
			var max = charaLayout.viewCount;
			for (int i = 0; i < max; i++)
			{
				var data = charaLayout[i];
				if (data is AbsoluteLayout)
				{
					// For example, Gold has ordinal 2, so this plays "02" on each AbsoluteLayout
					// child.
					data.StartAnimGoStop(index.ToString("00"));
				}
			}
		}


		/// <summary>
		/// Plays a face animation on the character's two face sets. It depends on UpdateLoad having
		/// already moved the layout instance under this object, otherwise Find returns null and the
		/// call throws.
		/// </summary>
		public void ChangeFace(FaceType type)
		{
			switch (isType)
			{
				//キャラ1
				case Chara.Char1:
					{
						string head;
						head = "root_00_01_00_layout_root(Clone)/";

						string[] eye =
						{
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)"
						};
						// The face ordinal becomes the animation name, for example ID17 → "17",
						// and is played on each AbsoluteLayout child of both face sets.
						int index = (int)type;
						for (int i = 0; i < eye.Length; i++)
						{
							// Only the face sets under head_2 and head_1 are changed; the head_3
							// variant has no face set in this list.
							var eyeInfo = gameObject.transform.Find(head + eye[i]).gameObject.
							   GetComponent<UguiInfoComponent>();
							
							AbsoluteLayout eyeLayout = (eyeInfo.View as AbsoluteLayout);
							var max = eyeLayout.viewCount;
							for (int j = 0; j < max; j++)
							{
								var data = eyeLayout[j];
								if (data is AbsoluteLayout)
								{
									data.StartAnimGoStop(index.ToString("00"));
								}
							}
						}

						break;
					}
				//キャラ2
				case Chara.Char2:
					{
						string head;
						// The head string must match the Char2 prefab instance name; the face set
						// paths are the same as Char1's.
						head = "root_00_01_01_layout_root(Clone)/";

						string[] eye =
						{
							   "00_01_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
							   "00_01_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)"
						};
						int index = (int)type;
						for (int i = 0; i < eye.Length; i++)
						{
							var eyeInfo = gameObject.transform.Find(head + eye[i]).gameObject.
							   GetComponent<UguiInfoComponent>();

							AbsoluteLayout eyeLayout = (eyeInfo.View as AbsoluteLayout);
							var max = eyeLayout.viewCount;
							for (int j = 0; j < max; j++)
							{
								var data = eyeLayout[j];
								if (data is AbsoluteLayout)
								{
									data.StartAnimGoStop(index.ToString("00"));
								}
							}
						}
						break;
					}


				//キャラ3
				case Chara.Char3:
					{
						string head;
						// Char3 and Char4 share the same face set paths and differ only in the
						// head string.
						head = "root_00_02_00_layout_root(Clone)/";

						string[] eye =
						{
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)"
						};
						int index = (int)type;
						for (int i = 0; i < eye.Length; i++)
						{
							var eyeInfo = gameObject.transform.Find(head + eye[i]).gameObject.
							   GetComponent<UguiInfoComponent>();

							AbsoluteLayout eyeLayout = (eyeInfo.View as AbsoluteLayout);
							var max = eyeLayout.viewCount;
							for (int j = 0; j < max; j++)
							{
								var data = eyeLayout[j];
								if (data is AbsoluteLayout)
								{
									data.StartAnimGoStop(index.ToString("00"));
								}
							}
						}
						break;

					}
				//キャラ4
				case Chara.Char4:
					{
						string head;
						// This matches the Char4 prefab instance name that Init creates.
						head = "root_00_02_01_layout_root(Clone)/";

						string[] eye =
						{
							   "00_02_head_2_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)",
							   "00_02_head_1_00 (AbsoluteLayout)/tbl_00_00_faceset_00 (AbsoluteLayout)"
						};
						int index = (int)type;
						for (int i = 0; i < eye.Length; i++)
						{
							var eyeInfo = gameObject.transform.Find(head + eye[i]).gameObject.
							   GetComponent<UguiInfoComponent>();

							AbsoluteLayout eyeLayout = (eyeInfo.View as AbsoluteLayout);
							var max = eyeLayout.viewCount;
							for (int j = 0; j < max; j++)
							{
								var data = eyeLayout[j];
								if (data is AbsoluteLayout)
								{
									data.StartAnimGoStop(index.ToString("00"));
								}
							}
						}
						break;
					}

				//キャラ5
				case Chara.Alicia:
					{
						// Alicia has no face sets listed, so a face change does nothing.
						break;
					}

				// Values outside Chara also leave the face unchanged, unlike Init, which falls
				// back to the Char1 prefab.
				default:
					break;

			}
		}








		//カラーランダムセット
		private SkinColor[] randSkinColor = new SkinColor[4]
		{
			SkinColor.White,
			SkinColor.Yellow1,
			SkinColor.Yellow2,
			SkinColor.Black,

		};

		/// <summary>
		/// The color picker indexes this array, so its length sets the range of random eye colors:
		/// three values, indices 0 to 2.
		/// </summary>
		private EyeColor[] randEyeColor = new EyeColor[3]
		{
			EyeColor.Brown,
			EyeColor.Hazel,
			EyeColor.Blue,

		};

		/// <summary>
		/// The three hair colors are drawn with equal chance by Random.Range(0, 3).
		/// </summary>
		private HairColor[] randHairColor = new HairColor[3]
		{
			HairColor.Brown,
			HairColor.Black,
			HairColor.Gold,

		};


		void Start()
		{

		}

		void Update()
		{

		}




	}
}
