/*
 * Test harness for the interior editor. On Start it loads a fixed map string into the
 * InteriorController, then builds debug buttons on the given canvas. Each button is wired to one
 * controller call: switching edit mode, adding, clearing, confirming or rotating furniture, or
 * logging or converting the map data. The buttons are 100 by 100 squares placed from the canvas
 * middle at 100-unit steps, in rows at -300, -400 and -500.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Project.Common;

using static Project.Common.InteriorData;

namespace Project.Home {
    public class TestShopEdit : MonoBehaviour {
		/// <summary>
		/// Must be assigned in the Inspector; every button calls into it.
		/// </summary>
		[SerializeField] public InteriorController controller;
        /// <summary>
        /// Parent for all created buttons, which are attached keeping their local values.
        /// </summary>
        [SerializeField] public RectTransform canvasTransform;

        private void Start () {
			// The map string is encoded into interior data before init, so the controller starts
			// with that fixed layout.
			controller.init(MapData.InteriorDataEncode("V1,0,330020425,420020411"));

			var buttonEditor = InterfaceButton.Make("Editor", InterfaceRectTransformType.MiddleCenter, new Vector2(0.0f, -300.0f), new Vector2(100.0f, 100.0f), "Editor");
			buttonEditor.SetParent(canvasTransform, false);
			buttonEditor.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.SetChangeEditEdit();
			});

			var buttonBase = InterfaceButton.Make("Base", InterfaceRectTransformType.MiddleCenter, new Vector2(100.0f, -300.0f), new Vector2(100.0f, 100.0f), "Base");
			buttonBase.SetParent(canvasTransform, false);
			buttonBase.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.SetChangeEditBase();
			});

			var buttonAdd = InterfaceButton.Make("Add", InterfaceRectTransformType.MiddleCenter, new Vector2(-100.0f, -300.0f), new Vector2(100.0f, 100.0f), "Add");
			buttonAdd.SetParent(canvasTransform, false);
			buttonAdd.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// 全家具リスト
				var interiorList = InteriorManager.Instance.GetList();
				// Collects the item id of every interior entry; one of them is then added at
				// random.
				List<string> furnitureNameList = new List<string>();
				foreach (var interiorFormat in interiorList) {
					furnitureNameList.Add(interiorFormat.itemId);
				}
				// Random.Range with int bounds excludes the upper bound, so the index runs from 0
				// to Count minus 1. With an empty list the index is 0, and the lookup throws.
				controller.AddNewFurniture(furnitureNameList[Random.Range(0, furnitureNameList.Count)]);
			});
			var buttonAddOrnament = InterfaceButton.Make("LAdd", InterfaceRectTransformType.MiddleCenter, new Vector2(-100.0f, -400.0f), new Vector2(100.0f, 100.0f), "LAdd");
			buttonAddOrnament.SetParent(canvasTransform, false);
			buttonAddOrnament.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// 全家具リスト
				var interiorList	= InteriorManager.Instance.GetList();
				List<string>		furnitureNameList = new List<string>();
				foreach( var interiorFormat in interiorList ){
					// Only entries with isOrnament equal to 1 qualify; if none match, the lookup
					// below throws as above.
					if(interiorFormat.isOrnament == 1) {
						furnitureNameList.Add(interiorFormat.itemId);
					}
				}
				controller.AddNewFurniture(furnitureNameList[Random.Range(0, furnitureNameList.Count)]);
			});

			var buttonAddPedestal = InterfaceButton.Make("TAdd", InterfaceRectTransformType.MiddleCenter, new Vector2(-200.0f, -400.0f), new Vector2(100.0f, 100.0f), "TAdd");
			buttonAddPedestal.SetParent( canvasTransform, false );
			buttonAddPedestal.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// 全家具リスト
				var interiorList	= InteriorManager.Instance.GetList();
				List<string>		furnitureNameList = new List<string>();
				foreach( var interiorFormat in interiorList ){
					// Same random pick, limited to entries with isPedestal equal to 1.
					if(interiorFormat.isPedestal == 1) {
						furnitureNameList.Add(interiorFormat.itemId);
					}
				}
				controller.AddNewFurniture(furnitureNameList[Random.Range(0, furnitureNameList.Count)]);
			});

			var buttonAllDel = InterfaceButton.Make("AllDel", InterfaceRectTransformType.MiddleCenter, new Vector2(-200.0f, -300.0f), new Vector2(100.0f, 100.0f), "AllDel");
			buttonAllDel.SetParent(canvasTransform, false);
			buttonAllDel.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.ClearFurniture();
			});

			var buttonADDConfirm = InterfaceButton.Make("ADD確定", InterfaceRectTransformType.MiddleCenter, new Vector2(-300.0f, -300.0f), new Vector2(100.0f, 100.0f), "ADD確定");
			buttonADDConfirm.SetParent(canvasTransform, false);
			buttonADDConfirm.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.AddConfirmFurniture();
			});

			var buttonRotation = InterfaceButton.Make("回転", InterfaceRectTransformType.MiddleCenter, new Vector2(200.0f, -300.0f), new Vector2(100.0f, 100.0f), "回転");
			buttonRotation.SetParent(canvasTransform, false);
			buttonRotation.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.RotationFurniture();
			});

			var buttonDebug = InterfaceButton.Make("デバックログ", InterfaceRectTransformType.MiddleCenter, new Vector2(300.0f, -300.0f), new Vector2(100.0f, 100.0f), "デバックログ");
			buttonDebug.SetParent(canvasTransform, false);
			buttonDebug.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				controller.DebugView();
			});

			var buttonADDTest = InterfaceButton.Make("ADDTest", InterfaceRectTransformType.MiddleCenter, new Vector2(300.0f, -400.0f), new Vector2(100.0f, 100.0f), "AddTest");
			buttonADDTest.SetParent(canvasTransform, false);
			buttonADDTest.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// Adds one fixed item id instead of a random one.
				controller.AddNewFurniture("120120082");
			});

			// MapData	
			var buttonADDMapData = InterfaceButton.Make("ADDTest", InterfaceRectTransformType.MiddleCenter, new Vector2(300.0f, -500.0f), new Vector2(100.0f, 100.0f), "MapData");
			buttonADDMapData.SetParent(canvasTransform, false);
			buttonADDMapData.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// A null map string is logged as empty text instead of a null message.
				Debug.Log(controller.isInteriorView.isMapData.GetMapData() ?? "");
			});

			var buttonViewToMap = InterfaceButton.Make("ViewToMap", InterfaceRectTransformType.MiddleCenter, new Vector2(200.0f, -500.0f), new Vector2(100.0f, 100.0f), "ViewToMap");
			buttonViewToMap.SetParent( canvasTransform, false );
			buttonViewToMap.gameObject.GetComponent<Button>().onClick.AddListener(() => {
				// Calls ViewToMaps on the controller's interior view.
				controller.isInteriorView.ViewToMaps();
			});
        }
    }
}
