/*
 * Runs the download scene. Unless the title chose general mode, it adds a letterbox and then runs
 * one of two coroutines; the Solvitra one runs when PlayData.IsSolvitraFlag is set. Each coroutine
 * builds a progress panel, waits for AssetBundleManager to report Success, asks the user to
 * confirm when there is data to fetch, and starts DownloadAll. Both then drive the same per-frame
 * state machine on isStatus: the download callbacks move it forward, an optional in-app purchase
 * step runs, and the end state loads the next scene. The purchase flag captured when the download
 * starts decides whether the Download scene is reloaded instead.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using ToolSystem.Gfx;

using Project.Common;



namespace Project.Download

{

	

	public class  DownloadStart : MonoBehaviour

	{

		/// <summary>
		/// Panel prefab used only by UpdateLoad; it must hold a LayoutUGUIRuntime and the named
		/// loading children that UpdateLoad looks up.
		/// </summary>
		[SerializeField]

		private GameObject	m_prefabMainPanel;



		/// <summary>
		/// Supplies both the UV manager handed to the layout and the texture set pasted onto it in
		/// UpdateLoad.
		/// </summary>
		[SerializeField]

		private TexUVFilePack	m_texUVFilePack;



		

		/// <summary>
		/// Added at runtime to the loading frame in UpdateLoad and driven by its progress callback,
		/// so it is set before DownloadAll starts.
		/// </summary>
		private GaugeController m_gauge;



		/// <summary>
		/// Progress label from the same panel; cleared at setup and rewritten on each progress
		/// callback.
		/// </summary>
		private Text isText;



		/// <summary>
		/// Steps of the post-check loop: non starts the download, boot idles while it runs, start
		/// handles the purchase step, and end switches scene. Next and error have no case, so the
		/// loop only keeps yielding.
		/// </summary>
		private enum Status : int{

			non     ,

			start   ,

			boot    ,

			end     ,

			next    ,

			error   ,

		}



		/// <summary>
		/// Starts as non, the enum's zero value; both the loop and the DownloadAll callbacks write
		/// it.
		/// </summary>
		private Status	isStatus;



		/// <summary>
		/// Purchase flag captured when the download starts and compared in the end state to detect
		/// a change made during this scene.
		/// </summary>
		private bool	isIAP;

		

		//--------------------------------------------

		// Solvitra版に必要なパラメータを追加
		//--------------------------------------------
		[SerializeField] private GameObject m_solvitra_prefabMainPanel;


		void Start()
		{
			// General mode leaves for SubStudyHome at once, with no letterbox and no download
			// check.
			if(PlayData.Instance.isTitleSelectedPlayMode == Project.Common.PlayData.TttleSelectedPlayMode.GeneralMode)
			{
				Project.Common.SceneChanger.LoadScene(
					Project.Common.SceneChanger.Scene.SubStudyHome,
					Project.Common.SceneChanger.TransType.Loading
				);
				return;
			}

			// The letterbox is created before either coroutine adds its panel.
			CreateLetterBox();
			if (PlayData.Instance.IsSolvitraFlag)
			{
				StartCoroutine(Solvitra_UpdateLoad());
			}
			else
			{
				StartCoroutine(UpdateLoad());
			}
		}



		private IEnumerator Solvitra_UpdateLoad()
		{
			// Parented directly to the object named uGuiCanvas; the prefab must carry a
			// Solvitra_Download component, whose fields the progress callback uses.
			var mainPanel = UnityEngine.GameObject.Instantiate(
				m_solvitra_prefabMainPanel,
				UnityEngine.GameObject.Find("uGuiCanvas").transform
			);

			var downloadComp = mainPanel.GetComponent<Solvitra_Download>();

			// Nothing is sized or downloaded until the manager reports Success; the loop yields
			// one frame per check.
			while(true){

				if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success){
					break;
				}
				yield return null;
			}
			// Stays 0 when there is no bundle info list, which skips the confirmation popup and
			// makes the end state fade in.
			long downloadMaxSize = 0;
			if(AssetBundleManager.Instance.isAssetBundleInfoList != null)
			{
				// The screen is faded out, and the fade awaited, before the download list is
				// built; the total size is then read from that list.
				FadeManager.FadeOut();
				while(FadeManager.IsFade()){
					yield return null;
				}
				yield return StartCoroutine(AssetBundleManager.Instance.isAssetBundleInfoList.MakeDownloardList());
				downloadMaxSize = AssetBundleManager.Instance.isAssetBundleInfoList.GetDownloadMaxSize();
			}

			if(downloadMaxSize != 0)
			{
				bool retButton = false;

				// Bytes are cut to whole megabytes by integer division and raised to at least 1,
				// so 500,000 bytes shows as 1MB and 157,286,400 bytes as 150MB.
				long filesize = downloadMaxSize / 1024 / 1024;
				if (filesize < 1)
				{
					filesize = 1;
				}

				PopupManager.GetSolvitra_DownloadStartPopup()
					.GetComponent<Solvitra_PopupController>()
					.DataRepair(
						null, null,
						"およそ " + filesize.ToString("N0") + "MB",
						() => {
							// The confirm handler sets the flag polled below and also releases the
							// popup.
							retButton = true;
							PopupManager.ReleasePopupSolvitra_DownloadStart();
						}, null, null, null
					);

				// Here the popup is created before fading in, so it is already on screen when the
				// fade ends.
				FadeManager.FadeIn();
				while (FadeManager.IsFade())
				{
					yield return null;
				}


				// Waits one frame at a time until the user confirms; this is the only way out of
				// the wait.
				do
				{
					yield return null;
				} while(retButton == false);
			}

			downloadComp.bg_animator.Play("DownLoadAnimation");

			// Runs one step per frame; only the state changes, and the coroutine never returns.
			while(true){

				yield return null;

				switch(isStatus){

				case Status.non:

					// Captured at the moment the download starts, before any purchase step can
					// change it.
					isIAP = PlayData.Instance.isIAP;

					if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success){

						Debug.Log("AssetBundleManager.Status.Success");



						// The three lambdas handle completion, error and progress. DownloadAll
						// runs in parallel while this loop waits in boot.
						StartCoroutine(AssetBundleManager.Instance.DownloadAll(

							() => {

								Debug.Log("download");



								if(isStatus != Status.error){

									// Organization users skip the purchase step and go straight to
									// the scene switch.
									if(PlayData.Instance.isOrganization){

										isStatus = Status.end;

									}else{

										isStatus = Status.start;

									}

								}



							},

							(AssetBundleManager.Error error) => {

								Debug.Log("error:" + error.ToString());



								// Once error is set, the completion handler no longer moves the
								// state on.
								if(isStatus != Status.error){

									isStatus = Status.error;

								}



							},

							(int cnt1, int max1, long cnt2, long max2) => {

								// Progress is shown in whole megabytes: 52,428,800 of 104,857,600
								// bytes gives "50MB / 100MB" and a ratio of 0.5. The maximum is
								// kept at least 1, so the division never uses 0.
								long filesizeCnt = cnt2 / 1024 / 1024;
								long filesizeMax = max2 / 1024 / 1024;
								if (filesizeMax < 1)
								{
									filesizeMax = 1;
								}

								if(downloadComp.downloading_text != null)
								{
									downloadComp.downloading_text.text = filesizeCnt.ToString("N0") + "MB / " + filesizeMax.ToString("N0") + "MB";
								}

								if (downloadComp.gage_bar != null)
								{
									float zeroToOne = (float)filesizeCnt / (float)filesizeMax;
									
									// The bar's start cap appears once a whole megabyte has
									// arrived, and its end cap once the ratio reaches 1.
									if (downloadComp.gage_start.activeSelf == false){

										if (zeroToOne > 0f){
											downloadComp.gage_start.SetActive(true);
										}
									}

									// The width is 448 times the ratio, capped at 434 (448 minus
									// 14): a ratio of 0.5 gives 224, and a ratio of 1 gives 448,
									// capped to 434.
									float gage_maxSize = 448f;
									float gage_minSize = 14f;
									float gage_bar_Size = gage_maxSize - gage_minSize;
									Vector2 size = downloadComp.gage_bar.sizeDelta;
									size.x = gage_maxSize * zeroToOne;
 
									if( size.x > gage_bar_Size){
										size.x = gage_bar_Size;
									}

									downloadComp.gage_bar.sizeDelta = size;
									

									if (downloadComp.gage_end.activeSelf == false)
									{
										if (zeroToOne >= 1f)
										{
											downloadComp.gage_end.SetActive(true);
										}
									}
								}

							}

						));

						// Set right after DownloadAll starts so this case runs once. Boot has no
						// case, so the loop idles until a callback writes a new state.
						isStatus = Status.boot;

					}

					break;

				case Status.start:

					// Only the Start and Server values of isIAPRun do work here; any other value
					// goes straight to end.
					switch(PlayData.Instance.isIAPRun){

					case PlayData.IAPRunStatus.Start:

						IAPManager.Instance.StartInit();

						// Polls each frame until initialization succeeds or fails; only success
						// sets isIAPInitRun.
						while(true){

							yield return null;

							if(IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.Initialize){

								PlayData.Instance.isIAPInitRun = true;

								break;

							}else if(IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.InitializeError){

								break;

							}

						}

						break;



					case PlayData.IAPRunStatus.Server:

						// The purchase is yielded as a nested routine, so the loop pauses until it
						// finishes.
						yield return IAPManager.Instance.isChargesApiData.Purchase(

							PlayData.Instance.isIAPPayload,

							PlayData.Instance.isIAPSignature

						);

						if(IAPManager.Instance.isChargesApiData.isSuccess){

							PlayData.Instance.isIAP = true;

						}

						// The pending purchase and its payload and signature are cleared whether
						// or not it succeeded.
						PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;

						PlayData.Instance.isIAPPayload = "";

						PlayData.Instance.isIAPSignature = "";

						break;

					}

					isStatus = Status.end;

					break;



				case Status.end:

					// When there is nothing to download, no fade-in has run since the size check,
					// so the screen is faded in here before the scene change.
					if(downloadMaxSize == 0){

						FadeManager.FadeIn();

						yield return null;

					}



					// If the purchase flag changed since the download started, the Download scene
					// is loaded again; otherwise each remaining branch loads SubStudyHome.
					if(isIAP != PlayData.Instance.isIAP){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.Download,

							Project.Common.SceneChanger.TransType.Loading

						);

					}else if(PlayData.Instance.isOrganization){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}
					else if(PlayData.Instance.isDebugBuild){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}else{

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}



					// Moving to next stops further scene loads, since next has no case.
					isStatus = Status.next;

					break;



				}

			}

		}





		/// <summary>
		/// Same flow as Solvitra_UpdateLoad, but the panel is a LayoutUGUIRuntime layout whose
		/// textures must be ready and pasted before use.
		/// </summary>
		private IEnumerator UpdateLoad(){

			var mainPanel = UnityEngine.GameObject.Instantiate(

				m_prefabMainPanel

			);
			var layoutUGUIRuntime = mainPanel.GetComponent<LayoutUGUIRuntime>();

			// The layout gets one UV manager from the pack and is then polled each frame until
			// IsReady.
			layoutUGUIRuntime.Initialize(new TexUVListManager[]{ m_texUVFilePack.CreateUvManager()});

			while(!layoutUGUIRuntime.IsReady)
			{
				yield return null;
			}

			var textureSetLesson = layoutUGUIRuntime.CollectUseTextureSet(new TexUVFilePack[]{ m_texUVFilePack});

			layoutUGUIRuntime.PasteTexture(textureSetLesson);
			layoutUGUIRuntime.IsUpdate = true;

			// Parented to the child named Main, keeping its local values, once its textures are
			// set.
			mainPanel.transform.SetParent(this.transform.Find("Main"), false);



			// Children are found by exact name, including the layout-type suffix in parentheses;
			// if a node is renamed, Find returns null and this line throws.
			var gaugeObject = (layoutUGUIRuntime.transform.Find("frm_loading (AbsoluteLayout)")).gameObject;

			m_gauge = gaugeObject.AddComponent<GaugeController>();

			m_gauge.SetupGauge(false);



			var textObj = (layoutUGUIRuntime.transform.Find("txt_loading_per (TextView)")).gameObject;

			isText = textObj.GetComponent<Text>();

			isText.text = string.Empty;



			//コメント系アニメ

			var abLayout = ((layoutUGUIRuntime.transform.Find("oth_loading_txt (AbsoluteLayout)")).gameObject.GetComponent<ToolSystem.Gfx.UguiInfoComponent>()).View as AbsoluteLayout;



			// Each direct child that is itself an AbsoluteLayout gets a looping animation over
			// frames 0 to 60.
			for (int i = 0; i < abLayout.viewCount; ++i) {

				var view = abLayout [i];



				if (view is AbsoluteLayout) {

					view.StartAnimLoopFrame (0, 60);

				}

			}





			while(true){

				if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success){

					break;

				}

				yield return null;

			}



			long downloadMaxSize = 0;



			if(AssetBundleManager.Instance.isAssetBundleInfoList != null){

				FadeManager.FadeOut();



				while(FadeManager.IsFade()){

					yield return null;

				}



				yield return StartCoroutine(AssetBundleManager.Instance.isAssetBundleInfoList.MakeDownloardList());

				downloadMaxSize = AssetBundleManager.Instance.isAssetBundleInfoList.GetDownloadMaxSize();

			}



			if(downloadMaxSize != 0){

				// Unlike the Solvitra path, the fade-in finishes before the popup appears.
				FadeManager.FadeIn();



				while(FadeManager.IsFade()){

					yield return null;

				}



				bool retButton = false;

				long filesize = downloadMaxSize / 1024 / 1024;
				if(filesize < 1){

					filesize = 1;

				}



				// The size is rounded as in the Solvitra path, and the OK handler only sets the
				// flag polled below.
				ApiPopupController.Instance.ShowOkPopup(

					"アプリに必要なデータの\nダウンロードを行います。" + filesize.ToString("N0") + "MB",

					() => {

						retButton = true;

					}, false

				);



				do{

					yield return null;

				}while(retButton == false);

			}



			while(true){

				yield return null;



				switch(isStatus){

				case Status.non:

					isIAP = PlayData.Instance.isIAP;



					if(AssetBundleManager.Instance.isStatus == AssetBundleManager.Status.Success){

						Debug.Log("AssetBundleManager.Status.Success");



						StartCoroutine(AssetBundleManager.Instance.DownloadAll(

							() => {

								Debug.Log("download");



								if(isStatus != Status.error){

									if(PlayData.Instance.isOrganization){

										isStatus = Status.end;

									}else{

										isStatus = Status.start;

									}

								}



							},

							(AssetBundleManager.Error error) => {

								Debug.Log("error:" + error.ToString());



								if(isStatus != Status.error){

									isStatus = Status.error;

								}



							},

							(int cnt1, int max1, long cnt2, long max2) => {

								long filesizeCnt = cnt2 / 1024 / 1024;

								long filesizeMax = max2 / 1024 / 1024;



								if(filesizeMax < 1){

									filesizeMax = 1;

								}



								// Uses the same megabyte rounding as the Solvitra path, but the
								// ratio goes to the gauge animation instead of resizing a bar.
								isText.text = filesizeCnt.ToString("N0") + "MB / " + filesizeMax.ToString("N0") + "MB";



								float per = (float)filesizeCnt / (float)filesizeMax;



								m_gauge.StartAnimExecute(per);



							}

						));



						isStatus = Status.boot;

					}

					break;



				case Status.start:

					switch(PlayData.Instance.isIAPRun){

					case PlayData.IAPRunStatus.Start:

						IAPManager.Instance.StartInit();

						while(true){

							yield return null;

							if(IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.Initialize){

								PlayData.Instance.isIAPInitRun = true;

								break;

							}else if(IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.InitializeError){

								break;

							}

						}

						break;



					case PlayData.IAPRunStatus.Server:

						yield return IAPManager.Instance.isChargesApiData.Purchase(

							PlayData.Instance.isIAPPayload,

							PlayData.Instance.isIAPSignature

						);

						if(IAPManager.Instance.isChargesApiData.isSuccess){

							PlayData.Instance.isIAP = true;

						}

						PlayData.Instance.isIAPRun = PlayData.IAPRunStatus.non;

						PlayData.Instance.isIAPPayload = "";

						PlayData.Instance.isIAPSignature = "";

						break;

					}

					isStatus = Status.end;

					break;



				case Status.end:

					if(downloadMaxSize == 0){

						FadeManager.FadeIn();

						yield return null;

					}



					if(isIAP != PlayData.Instance.isIAP){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.Download,

							Project.Common.SceneChanger.TransType.Loading

						);

					}else if(PlayData.Instance.isOrganization){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}
					else if(PlayData.Instance.isDebugBuild){

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}else{

						Project.Common.SceneChanger.LoadScene(

							Project.Common.SceneChanger.Scene.SubStudyHome,

							Project.Common.SceneChanger.TransType.Loading

						);
					}



					isStatus = Status.next;

					break;



				}

			}

		}

//---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|---|

		/// <summary>
		/// アスペクト比調整用に黒い帯を生成する。
		/// </summary>
		private void CreateLetterBox()
		{
			// Builds an empty panel under uGuiCanvas, sized to the CanvasScaler reference
			// resolution, so the letterbox covers that design area.
			GameObject panel = new GameObject();
			GameObject uGuiCanvas = GameObject.Find("uGuiCanvas");
			panel.transform.SetParent(uGuiCanvas.transform, false);
			panel.transform.localPosition = Vector3.zero;
			RectTransform rt = panel.AddComponent<RectTransform>();
			rt.sizeDelta = uGuiCanvas.GetComponent<CanvasScaler>().referenceResolution;
			panel.name = "Filter";

			// The letterbox prefab comes from DataManager, with a separate prefab chosen when the
			// Solvitra flag is set.
			GameObject letterBox = PlayData.Instance.IsSolvitraFlag ? Instantiate(DataManager.Instance.GetLeterBoxSolvitraVersatility()) : Instantiate(DataManager.Instance.GetLeterBox());
			letterBox.transform.SetParent(panel.transform, false);
			// Zero offsets make the letterbox edges match its anchors inside the Filter panel.
			letterBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			letterBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			letterBox.name = "LetterBox";
		}
	}
}
