/*
 * Loads Live2D models by name, either stepping through DataManager's entries with OnNextButton or
 * through a six-character toggle group. Both paths join the FaceText and MotionText labels into
 * one motion string for ModelManager.LoadLive2DModel, and isCount is the position they share.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Project.Common;

public class CharToggleManager : MonoBehaviour
{
	public Text isText;

	/// <summary>
	/// 更新数
	/// </summary>
	public int isCount = 0;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	/// <summary>
	/// バッチ処理ボタン
	/// </summary>
	public void OnNextButton()
	{
		var dataList = DataManager.Instance.GetLive2DDatas();
		// Keys and Values of one dictionary enumerate in matching order, so index i of both lists
		// is the same entry.
		var dataKeyList = new List<string>(dataList.Keys);
		var dataValueList = new List<string>(dataList.Values);
		if (isCount < dataList.Count)
		{
			isText.text = dataKeyList[isCount] +"/"+ dataValueList[isCount];
			var motionText = GameObject.Find("uGuiCanvas/GameObject/FaceText").GetComponent<Text>().text + GameObject.Find("uGuiCanvas/GameObject/MotionText").GetComponent<Text>().text;
			ModelManager.LoadLive2DModel(dataKeyList[isCount], motionText, true);
		}
		// With three entries, a press at 2 loads the third and wraps isCount to 0; with none,
		// nothing loads and it still ends at 0.
		isCount += 1;
		if(isCount >=  dataList.Count)
		{
			isCount = 0;
		}
	}	
	/// <summary>
	/// 現在表示中キャラクター名
	/// </summary>
	public string GetName()
	{
		var dataList = DataManager.Instance.GetLive2DDatas();
		var dataKeyList = new List<string>(dataList.Keys);
		// OnNextButton has already advanced isCount, so this is the key the next press will load;
		// an empty dictionary throws here.
		return dataKeyList[isCount];
	}

	/// <summary>
	/// キャラクター選択時
	/// </summary>
	/// <param name="value"></param>
	public void CharacterSelect(bool value)
	{
		// Calls with false are ignored, so only a toggle turning on loads a model.
		if (value)
		{
			var activeToggle = gameObject.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
			var motionText = GameObject.Find("uGuiCanvas/GameObject/FaceText").GetComponent<Text>().text + GameObject.Find("uGuiCanvas/GameObject/MotionText").GetComponent<Text>().text;
			Debug.Log(activeToggle.transform.Find("Label").GetComponent<Text>().text);
			// A label outside these six cases loads nothing.
			switch (activeToggle.transform.Find("Label").GetComponent<Text>().text)
			{
				case "Alicia":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Alicia.ToString(), motionText, true);
					break;
				case "Ralph":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Ralph.ToString(), motionText, true);
					break;
				case "Lindsey":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Lindsey.ToString(), motionText, true);
					break;
				case "Daniel":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Daniel.ToString(), motionText, true);
					break;
				case "Emmy":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Emmy.ToString(), motionText, true);
					break;
				case "Ted":
					ModelManager.LoadLive2DModel(ModelManager.CharacterName.Ted.ToString(), motionText, true);
					break;
			}
		}
	}
}
