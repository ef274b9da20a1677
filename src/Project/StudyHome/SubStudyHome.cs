/*
 * Runs before the Home scene and prepares what it needs. A ChromeBook goes straight on, the
 * Solvitra flag adds a letterbox, and when voice text is enabled the voice database is loaded once
 * per run behind a fade. Every path ends with SceneChanger loading Home.
 */
namespace Project.StudyHome
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using Project.Common;
	using Project.Home;

	/// <summary>
	/// 宿題Home
	/// </summary>
	public class SubStudyHome : MonoBehaviour
	{
		/// <summary>
		/// レターボックス
		/// </summary>
		void CreateLetterBox()
		{
			// A Filter object sized to the canvas scaler's reference resolution is centred on
			// uGuiCanvas. The letterbox prefab inside it gets zero offsets so that its edges sit
			// on its anchors.
			GameObject filterObj = new GameObject();
			GameObject canvasObj = GameObject.Find("uGuiCanvas");
			filterObj.transform.SetParent(canvasObj.transform, false);
			filterObj.transform.localPosition = Vector3.zero;
			filterObj.AddComponent<RectTransform>().sizeDelta = canvasObj.GetComponent<CanvasScaler>().referenceResolution;
			filterObj.name = "Filter";

			GameObject LetterPrefabObject = UnityEngine.GameObject.Instantiate(DataManager.Instance.GetLeterBoxSolvitraVersatility());
			LetterPrefabObject.transform.SetParent(filterObj.transform, false);
			LetterPrefabObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			LetterPrefabObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			LetterPrefabObject.name = "LetterBox";
		}

		/// <summary>スタート</summary>
		IEnumerator Start()
		{

			// Waits one frame before deciding where to go.
			yield return null;

			//ChromeBookはそのままHomeへ
			if (PlayData.IsChromeBook())
			{
				SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
				yield break;
			}

			//Solvitra
			if (PlayData.Instance.IsSolvitraFlag)
			{
				//レターボックス生成
				CreateLetterBox();
			}

			//音声DBフラグ
			if (PlayData.Instance.isVoiceText)
			{
				// The static VoiccTextInitStartText flag makes this load happen only once. It is
				// set after the attempt whether or not loading succeeded, so a failure is not
				// retried and is recorded only in ErrorMessage.
				if (!VoiceText.VoiccTextInitStartText)
				{
					// The screen fades out, and the code waits for the fade to finish before
					// freeing memory and loading.
					FadeManager.FadeOut();
					while (FadeManager.IsFade()) yield return null;

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
					yield return null;

					if (VoiceText.LoadVoiceDB())
					{
						VoiceText.VoiccTextInitStartTextStatus = true;
					}
					else
					{
						VoiceText.ErrorMessage = "音声DBのロードに失敗しました。";
					}

					VoiceText.VoiccTextInitStartText = true;

					FadeManager.FadeIn();
					while (FadeManager.IsFade()) yield return null;
				}
			}
			SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Loading);
		}
	}
}
