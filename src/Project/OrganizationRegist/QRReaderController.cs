/*
 * Turns a camera frame or a gallery image into QR text, sorts it by format and sends it to server
 * checks, then reports results through readSuccess or readMaterialHashSuccess. Start opens a
 * WebCamTexture, and CameraSetup sizes the RawImage and sets isScan. Update then launches one
 * decode at a time and clears isScan, so no second decode starts until a handler sets it again.
 * Decoding runs on a worker thread over a pixel snapshot, and the coroutine polls a completion
 * flag before passing the text to CheckReadText. The gallery path sets isPhot so Update does not
 * scan while a picked PNG or JPEG is read, sized from its header and decoded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZXing;
using ZXing.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;

namespace Project.OrganizationRegist
{
	/// <summary>
	/// QRリーダーコントローラー
	/// </summary>
	public class QRReaderController : MonoBehaviour
	{
		/// <summary>
		/// Raised with the codes and names of a read the server accepted, or with codes only for an
		/// old-format code that skips the server.
		/// </summary>
		public class ReadSuccessEvent : UnityEvent<ReadResult>{}
 
		public class ReadResult {
			public string organizationCode;
			public string organizationName;
			public string affiliationCode;
			public string affiliationName;
			public string loginId;
			/// <summary>
			/// Set true only by SendOrganizationConfirm2, for codes of the valtavo/new/... form.
			/// </summary>
			public bool isNewQR = false;
			/// <summary>
			/// Set true only when an old-format code is reported without any server call; the names
			/// are then empty.
			/// </summary>
			public bool isCheckQR = false;
		}
 
		public ReadSuccessEvent readSuccess = new ReadSuccessEvent();

		public class ReadMaterialHashSuccessEvent : UnityEvent<string>{}
		/// <summary>
		/// Receives the third segment of a studyassist_classroom/x/hash code read in the
		/// MaterialAddQR scene.
		/// </summary>
		public ReadMaterialHashSuccessEvent readMaterialHashSuccess = new ReadMaterialHashSuccessEvent();

		[SerializeField] private RawImage m_rawImage;
		private WebCamTexture webCam;
		private RuntimePermissionController isRuntimePermissionController;
		private GalleryHelper galleryHelper;

		private string readText = "";
		public string ReadText {
			get { return readText; }
		}
		[SerializeField] private Button m_imageChoiceButton;

		/// <summary>
		/// Cleared by CheckReadText for old-format codes that skip the server, and set back to true
		/// after each old-format read.
		/// </summary>
		public bool isSend = true;
		/// <summary>
		/// Gate for Update: true lets one camera decode start, and the handler of a finished read
		/// sets it again when scanning should resume.
		/// </summary>
		private bool isScan = false;
		/// <summary>
		/// True while the gallery flow is starting, which stops Update from scanning the camera.
		/// </summary>
		private bool isPhot = false;
		[SerializeField] private Animator loadingAnim;
		private InputField inputQrganizationCode;
		private InputField inputQrganizationName;
		private InputField inputAffiliationCode;
		private InputField inputAffiliationName;
		private InputField inputloginId;
		private readonly float scanWaitTime = 0.5f;
		/// <summary>
		/// Start loads this with scanWaitTime, so Update waits 0.5 seconds before the first scan.
		/// </summary>
		private float scanWaitTimer = 0.0f;
		/// <summary>
		/// Resumes camera scanning, for example after a readSuccess listener has handled a result,
		/// since a successful server confirmation leaves isScan false.
		/// </summary>
		public void ReStartScan()
		{
			isScan = true;
		}
		/// <summary>
		/// カメラセットアップ
		/// </summary>
		private IEnumerator CameraSetup () {
			// Size of this panel, used to scale the preview.
			Vector2 size = ( transform as RectTransform ).sizeDelta;

			// WebCamTexture reports a 16-pixel width until the camera delivers its first frame, so
			// real dimensions are read only after this loop.
			while ( webCam.width == 16 ) {
				yield return null;
			}
			Debug.Log (
				"CameraInfo" + 
				"\nwidth : " + webCam.width +
				"\nheight : " + webCam.height + "\n");

			float min = Mathf.Min ( webCam.width, webCam.height );
			float max = Mathf.Max ( webCam.width, webCam.height );
			float ratio = min / max;

			// Scales the frame so its shorter side matches the panel height; e.g., a 1280×720
			// frame in an 800×600 panel gives a factor of 600/720 ≈ 0.833 and a rect of
			// 1066.7×600.
			Vector2 rect = new Vector2 ( webCam.width, webCam.height ) * ( size.y / min );

			//cameraの幅が画面に収まりきらない場合幅に合わせて縮小する。
			if ( rect.y < size.x ) {
				// Continuing the example, 600 < 800, so rect becomes 450×800: its height is set to
				// the panel width and its width to that height × ratio (800 × 0.5625).
				rect.y = size.x;
				rect.x = rect.y * ratio;
			}
			m_rawImage.rectTransform.sizeDelta = rect;
			m_rawImage.texture = webCam;

			Debug.Log ( "size : " + m_rawImage.rectTransform.sizeDelta );
			// Only from here may Update start decoding.
			isScan = true;
		}
		public WebCamDevice[] Devices;
		/// <summary>
		/// Set through SetDeviceName before Start to pick a camera by name; Start overwrites it
		/// with the camera actually opened.
		/// </summary>
		public string _deviceName = "";

		public void SetDeviceName(string name){ _deviceName = name; }

		public void WebCamStop()
		{
			if (webCam != null) {
				webCam.Stop();
			}
		}

		private IEnumerator ImageChoiceButtonOnClick()
		{
			// Set first so Update launches no new camera decode while permission is requested.
			isPhot = true;

			//Androidの写真・メティアからの読み取りの権限を取りに行く
			bool isBreak = false;
			// The gallery flow is abandoned if the permission check invokes this callback.
			yield return isRuntimePermissionController.CheckPermissionReadStorage(() => {
				isBreak = true;
			});

			if (isBreak) {
				isPhot = false;
				yield break;
			}

			//isScanがTrueになるまでwait
			while (isScan == false)
			{
			    // Waits for any camera decode in flight to finish, since Update clears isScan
			    // while one runs.
			    yield return null;
			}

			//写真・メディアからの読み込みの処理を呼び出す
			//UnityAndroidPermissions.PermissionAndroidで写真・メディアの権限の許諾が得られている必要がある。
			galleryHelper.OpenGallery();
			//写真・メディアから読み込んだQRコードを読む
			StartCoroutine(QrCodeReadAsync(CheckReadText));
		}

		/// <summary>
		/// カメラの設定を開始
		/// </summary>
		private void Start () {
			//パーミッションチェック用インスタンス代入
			isRuntimePermissionController = this.gameObject.AddComponent<RuntimePermissionController>();
			galleryHelper = this.gameObject.AddComponent<GalleryHelper>();
			//AppleのデスクトップQRコード取り込みボタン
			m_imageChoiceButton.onClick.AddListener(() => StartCoroutine(ImageChoiceButtonOnClick()));
			if (PlayData.IsChromeBook()) {
				m_imageChoiceButton.gameObject.SetActive (false);
			}
			//使用可能なカメラ使えない場合エラーを吐いて止める
			WebCamDevice[] devices = WebCamTexture.devices;
			//カメラの写真読み込みボタンは初期非表示
			m_imageChoiceButton.gameObject.SetActive(false);
			// Index of the camera whose name equals _deviceName; if none matches, the loop leaves
			// it at devices.Length and it is reset to 0 below.
			int w = 0;
			Devices = devices;
			//インプッドカメラ検出・指定
			if ( !string.IsNullOrEmpty(_deviceName) ) {
				foreach ( WebCamDevice dev in devices ) {
					if (dev.name == _deviceName) {
						break;
					}
					w++;
				}
			}
			scanWaitTimer = scanWaitTime;
			if ( devices == null || devices.Length == 0 ) {
				// With no camera, both popup buttons release the popup and return to the Title
				// scene, and no texture is created.
				PopupManager.GetPopupEmptyMidium().GetComponent<Solvitra_PopupController>().DataRepair(null, null, "カメラが見つかりませんでした"
					, () => {
						PopupManager.ReleasePopup();
						SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
					}, () => {
						PopupManager.ReleasePopup();
						SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
					}, null, null);
				return;
			}

			//バックカメラ設定
			if(w>=devices.Length){ w = 0; }
			_deviceName = devices[w].name;
			// Requests screen-sized frames at 15 fps; the device may deliver another size, which
			// CameraSetup reads once it is known.
			webCam = new WebCamTexture(devices[w].name, Screen.width, Screen.height, 15);
			webCam.Play();

			StartCoroutine(CameraSetup());
		}

		/// <summary>
		/// Old-format codes sent to the server go only through CheckQR, which reports the read
		/// itself.
		/// </summary>
		private IEnumerator OrganizationConfirm(string organizationCode, string affiliationCode, string loginId) {

			yield return CheckQR(organizationCode, affiliationCode, loginId);
		}

		/// <summary>
		/// Asks the server to confirm the organization; a response produces a ReadResult with the
		/// returned names, and an error passes its code to isErrorAction.
		/// </summary>
		private IEnumerator SendOrganizationConfirm(string organizationCode, string affiliationCode, string loginId, UnityAction<string> isErrorAction) {
			WebApiManager.OrganizationConfirmResponse orgRes = null;
			WebApiManager.ApiConnection apiCon = null;
			WebApiManager.Error orgError = null;
			PlayData.GetAppVersion();
			PlayData.GetPushToken();
			yield return WebApiManager.Instance.OrganizationConfirm(organizationCode, affiliationCode, loginId, (WebApiManager.OrganizationConfirmResponse res, WebApiManager.ApiConnection apiRet) => {
				orgRes = res;
				apiCon = apiRet;
			}, (WebApiManager.Error error) => {
				orgError = error;
			});

			if (orgRes != null) {
				ReadResult ree = new ReadResult ();
				ree.organizationCode = organizationCode;
				ree.organizationName = orgRes.organizationName;
				ree.affiliationCode = affiliationCode;
				ree.affiliationName = orgRes.affiliationName;
				ree.loginId = loginId;
				readSuccess.Invoke (ree);
			}
			if (orgError != null) {
				isErrorAction.Invoke(orgError.errorCode);
			}
		}

		/// <summary>
		/// 二次元コードの組織が有効かチェックする
		/// </summary>
		private IEnumerator CheckQR(string organizationCode, string affiliationCode, string loginId, bool isNewQR = false)
		{
			// Only a code with a login id and neither organization nor affiliation is sent as
			// shared. Any other combination is sent as exclusive; the affiliation read from the
			// code is passed on unchanged.
			string accountType;
			if ((string.IsNullOrEmpty (organizationCode) && string.IsNullOrEmpty (affiliationCode) && !string.IsNullOrEmpty (loginId)))
			{
				accountType = "ACCOUNT_TYPE_SHARED_QR";
			}
			else
			{
				accountType = "ACCOUNT_TYPE_EXCLUSIVE";
			}
			// _isQR is shared with OrganizationConfirm2, which reads it after this coroutine ends;
			// clearing it first means a failed request also counts as invalid there.
			_isQR = false;
			bool isError = false;
			yield return WebApiManager.Instance.OrganizationCheckQRCode(loginId, accountType, (response, apiConnection) =>
				{
					_isQR = response.qrFlag == 1;
					// These PlayData values are stored whenever the check responds, even for a
					// code that is not valid.
					PlayData.Instance.SolvitraQRReaderOrganizationName = response.organizationName;
					PlayData.Instance.SolvitraQRReaderAffiliationName  = response.affiliationName;
					PlayData.Instance.IsSolvitraFlag = response.isSchoolFlag;
					// A new-format code reports its read from SendOrganizationConfirm2 alone.
					if (_isQR && !isNewQR) {
						var ret = new ReadResult();
						ret.organizationCode = organizationCode;
						ret.organizationName = response.organizationName;
						ret.affiliationCode = affiliationCode;
						ret.affiliationName = response.affiliationName;
						ret.loginId = loginId;
						ret.isNewQR = false;
						readSuccess.Invoke(ret);
					}
				}, (errorcode) => {
					isError = true;
				});

			// On a failed request scanning resumes after one second, and no invalid-code popup is
			// shown.
			if (isError) {
				yield return new WaitForSeconds (1.0f);
				isScan = true;
				yield break;
			}
			// A check that responds with a qrFlag other than 1 ends the flow on the Boot scene
			// once the popup is confirmed.
			if (!_isQR)
			{
				//後続処理なし そもそもQRが無効
				ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。" , () => {
					SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
				}, true);
			}
		}

		/// <summary>
		/// New-format codes run the same validity check first, then the second confirmation.
		/// </summary>
		private IEnumerator OrganizationConfirm2(string organizationCode, string affiliationCode, string loginId) {
			yield return CheckQR(organizationCode, affiliationCode, loginId, true);
			if (!_isQR) {
				yield break;
			}
			bool errorflg = false;
			bool isRetry = false;
			// Error code -232 on the first attempt triggers one retry; any other code, or any
			// error on the retry, sets errorflg.
			yield return StartCoroutine(SendOrganizationConfirm2(organizationCode, affiliationCode, loginId, (errorcode) => { if (errorcode.Equals("-232")) { isRetry = true; } else { errorflg = true; } }));
			if (isRetry) { //リトライ
				Debug.Log("ret SendOrganizationConfirm2");
				yield return StartCoroutine(SendOrganizationConfirm2(organizationCode, affiliationCode, loginId, (errorcode) => { errorflg = true; }));
			}

			// Only errors resume scanning; on success isScan stays false until ReStartScan is
			// called.
			if (errorflg) {
				yield return new WaitForSeconds (1.0f);
				isScan = true;
			}
		}

		/// <summary>
		/// Works like SendOrganizationConfirm but uses the second confirm call and marks the result
		/// isNewQR.
		/// </summary>
		private IEnumerator SendOrganizationConfirm2(string organizationCode, string affiliationCode, string loginId, UnityAction<string> isErrorAction) {
			WebApiManager.OrganizationConfirm2Response orgRes = null;
			WebApiManager.ApiConnection apiCon = null;
			WebApiManager.Error orgError = null;
			PlayData.GetAppVersion();
			PlayData.GetPushToken();
			yield return WebApiManager.Instance.OrganizationConfirm2(organizationCode, affiliationCode, loginId, (WebApiManager.OrganizationConfirm2Response res, WebApiManager.ApiConnection apiRet) => {
				orgRes = res;
				apiCon = apiRet;
			}, (WebApiManager.Error error) => {
				orgError = error;
			});

			if (orgRes != null) {
				ReadResult ree = new ReadResult ();
				ree.organizationCode = organizationCode;
				ree.organizationName = orgRes.organizationName;
				ree.affiliationCode = affiliationCode;
				ree.affiliationName = orgRes.affiliationName;
				ree.loginId = loginId;
				ree.isNewQR = true;
				readSuccess.Invoke (ree);
			}
			if (orgError != null) {
				isErrorAction.Invoke(orgError.errorCode);
			}
		}
			
		/// <summary>
		/// 指定したカメラ画像から二次元コードを読み取る
		/// 画像は正方形にクリッピングされる
		/// </summary>
		private void Update()
		{
			// Counts down the startup delay set in Start.
			if (this.scanWaitTimer > 0.0f) {
				this.scanWaitTimer -= Time.deltaTime;
				return;
			}
			//カメラが設定され、読み込み可能な場合
			if ( isScan && webCam != null && !isPhot) {
				//画像解析中は画像の読込処理を止める
				isScan = false;
				// Decoding continues in the coroutine, and CheckReadText decides whether to
				// re-enable scanning.
				StartCoroutine(QrCodeReadAsync(webCam, CheckReadText ));

				if( webCam.isPlaying ) {
					// Turns the preview by the negative of the camera's reported rotation angle.
					m_rawImage.transform.localEulerAngles = new Vector3(0, 0, -1 * webCam.videoRotationAngle );
				}
			}
		}

		private void CheckReadText( string readText ) {
			//読み取りにエラーがなく、テキストである場合保存
			if (!string.IsNullOrEmpty(readText)) {
				Debug.Log ("readText : " + readText);
				// Segments are positional; e.g., "valtavo/new/A/B/C" splits into 5 parts and
				// "valtavo/A/B/C" into 4.
				string[] data = readText.Split ('/');

				// In MaterialAddQR, a code like "studyassist_classroom/x/hash" sends data[2] to
				// readMaterialHashSuccess. Any other text shows a popup and is not read further.
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MaterialAddQR") {

					if (readText.StartsWith("studyassist_classroom/") && data.Length == 3) {
						readMaterialHashSuccess.Invoke (data [2]);
						return;
					} else {
	                    PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "教材の二次元コードではありません", () => {
							isScan = true;
							PopupManager.ReleasePopup ();
						}, null, null, null);
						return;
					}
				}

				//QR読み取り成功時処理
				//仕分け
				//新QR
				if (readText.StartsWith ("valtavo/") && data.Length == 5) {
					// A 5-part code must have "new" as its second segment; otherwise the flow ends
					// on the Boot scene.
					if (data[1] == "new") {
						StartCoroutine (OrganizationConfirm2 (data [2], data [3], data [4]));
					} else {
						ApiPopupController.Instance.ShowOkPopup("無効なQRコードです。" , () => {
							SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Base);
						}, true);
						return;
					}
				}
				//旧QR
				else if( readText.StartsWith( "valtavo/" ) && data.Length == 4 ) {

					Debug.Log ("" +
					"organizationCode : " + data [1] +
					"\naffiliationCode : " + data [2] +
					"\nloginId : " + data [3]
					);

					// An old code with empty organization and affiliation but a login id, or one
					// fixed pair of values, is reported without a server call; e.g.,
					// "valtavo///ID1" gives data[1]="", data[2]="", data[3]="ID1".
					if (string.IsNullOrEmpty (data [1]) && string.IsNullOrEmpty (data [2]) && !string.IsNullOrEmpty (data [3]) ||
						(data[1] == "xxxxxxxx" && string.IsNullOrEmpty (data [2]) && data[3] == "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx")){
						isSend = false;
					}
					if (isSend) {
						StartCoroutine (OrganizationConfirm (data [1], data [2], data [3]));
					} else {

						ReadResult ree = new ReadResult ();
						ree.organizationCode = data [1];
						ree.organizationName = "";
						ree.affiliationCode = data [2];
						ree.affiliationName = "";
						ree.loginId = data [3];
						ree.isCheckQR = true;
						readSuccess.Invoke (ree);
					}
					// Reset so the next old-format read defaults to the server path.
					isSend = true;
				}
				else {
					// Text that matches neither format shows a popup whose OK resumes scanning.
					PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "Study Assistの二次元コードでは\nございません", () => {
						isScan = true;
						PopupManager.ReleasePopup ();
					}, null, null, null);
				}
			}
			else
			{
				// An empty result means no code was found in the frame, so scanning resumes at
				// once.
				isScan = true;
			}
		}

		/// <summary>
		/// Result of the last CheckQR, read by OrganizationConfirm2 after CheckQR returns.
		/// </summary>
		private bool _isQR;

		/// <summary>
		/// QRコードを解読処理を実行し、コールバックに解読結果を返す
		/// </summary>
		private IEnumerator QrCodeReadAsync(WebCamTexture tex, UnityAction<string> act) {

			//解析完了フラグ
			bool readComplete = false;
			// Written by the worker task and read here only after readComplete turns true.
			string text = "";

			//カメラの情報を最後にカメラに設定された画素値
			Color32[] pixel32s = tex.GetPixels32();
			//幅と高さ
			var width = tex.width;
			var height = tex.height;

			//写真読込
			Debug.Log("ScanStart");

			//guard：pixels情報がない場合
			if (pixel32s == null || (pixel32s != null && pixel32s.Length == 0)) {
                // A frame with no pixels ends the scan on the Title scene.
                PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "カメラの取得に失敗しました。", () => {
					PopupManager.ReleasePopup();
					SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
				}, null, null, null);
				yield break;
			}

			//QRコードをスキャン
			//解析実行
			Action action = delegate {
				// The decode runs in a thread-pool task over the pixel snapshot taken above on the
				// main thread; any exception counts as no code found.
				try {
					BarcodeReader barcodeReader = new BarcodeReader();
					var result = barcodeReader.Decode(pixel32s, width, height);
					if (result != null) {
						text = result.Text;
					}

					// Set after text is written; the coroutine below polls this flag each frame.
					readComplete = true;

				}
				catch {
					readComplete = true;
					text = "";
				}
			};

			//非同期処理の場合
			System.Threading.Tasks.Task.Run(action);
			//待ち
			yield return new WaitForSeconds( 0.1f );

			//読み込み終わるまで待つ
			while (!readComplete) {
				yield return null;
			}
			//読み込み成功した場合
			if (!string.IsNullOrEmpty (text)) {
				// A found code shows the loading animation for one second before the handler runs,
				// while an empty result goes straight to the handler.
				loadingAnim.gameObject.SetActive (true);
				loadingAnim.Play ("NowLoadingAnimation_Loop");
				yield return new WaitForSeconds (1.0f);
			}
			loadingAnim.gameObject.SetActive (false);
			//指定された処理を行う
			act(text);

			Debug.Log("ScanEnd");
		}
			
		/// <summary>
		/// 写真・メディアから選択した画像の二次元コードを読み取る
		/// </summary>
		private IEnumerator QrCodeReadAsync( UnityAction<string> act ) {
			bool readComplete = false;

			string text = ""; //読み取られたQRコードの文字
			//iosの場合　保存パスのみ
			//androidの場合　保存パスとバイトデータ
			byte[] values = new byte[]{ };
			//GalleryHelperで読み取りに成功した場合　写真からからQRを読む
			//指定したファイル名のファイルが存在する場合
			bool isError = false;
			// Clears isScan so Update stays idle, and clears isPhot since the gallery is already
			// open.
			isScan = false;
			isPhot = false;

			// Waits each frame until galleryHelper.QRPath is non-null; Clear is called only after
			// the path has been copied.
			while( galleryHelper.QRPath == null ) { yield return null; }
			string path = galleryHelper.QRPath;
			//写真・メディアからのQRCodeのビットマップバイトデータを取得
			//Android用
			try {
				//バイトデータを取得
				galleryHelper.Clear();

				// The extension test looks for .png, .jpg or .jpeg anywhere in the path, ignoring
				// case.
				if(path.Contains(".png", StringComparison.OrdinalIgnoreCase) || path.Contains(".jpg", StringComparison.OrdinalIgnoreCase) || path.Contains(".jpeg", StringComparison.OrdinalIgnoreCase)){
					BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read));
	                values = br.ReadBytes((int)br.BaseStream.Length);
	                br.Close();

				}else if( !string.IsNullOrEmpty( path ) ) {
                    PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "写真からの二次元コードの読み込みは、" + Environment.NewLine + "PNG,JPG,JPEG画像に対応しております。" + Environment.NewLine + "PNG,JPG,JPEG形式の画像を選択してください。", () => {
						PopupManager.ReleasePopup();
						isScan = true;
					}, null, null, null);
					isError = true;
				} else {
					// An empty path resumes scanning without a popup.
					isScan = true;
					isError = true;
				}
			}
			catch(Exception ){
				//原因不明のエラーがでたので、とりあえず生存確認。
				isScan = true;
				isError = true;
			}

			//指定した写真の保存パスを開けなかった場合　写真・メディアからQRの読取は中止する
			if (isError) {
				// Waits until isScan is set, either at once above or by the popup's OK, before
				// clearing isPhot.
				while (!isScan) {
					yield return null;
				}
				isPhot = false;
				yield break;
			}
			//Render2暑とを幅取得
			//guard：pixels情報がない場合
			int w = 0;
			int h = 0;
			List<int> jpgW = new List<int>();
			List<int> jpgH = new List<int>();
			Color32[] pixel32s = null;
			if (path.Contains(".png", StringComparison.OrdinalIgnoreCase)) {

				// A PNG file stores its width at byte 16 and its height at byte 20, in the IHDR
				// chunk, each as four big-endian bytes; e.g., 00 00 01 F4 gives 500.
				int pos = 16; // 16バイトから開始
				for (int i = 0; i < 4; i++) {
					w = w * 256 + (int)values [pos++];
				}
				for (int i = 0; i < 4; i++) {
					h = h * 256 + (int)values [pos++];
				}
				//テクスチャを生成する
				Texture2D texture = new Texture2D(w, h);
				Debug.LogWarning(string.Format("テクスチャ2Dに変換 : {0} ✕ {1}", w, h));
				//テクスチャに表示
				texture.LoadImage(values);
				//保存しているピクセルの取得
				pixel32s = texture.GetPixels32();
				//写真・メディアからのQRの読込中        
				loadingAnim.gameObject.SetActive (true);
				loadingAnim.Play ("NowLoadingAnimation_Loop");
				yield return new WaitForSeconds (1.0f);
				loadingAnim.gameObject.SetActive (false);
			} else {
				//領域外
				bool isHumming = false;
				// Walks the JPEG markers: a 0xFF byte sets isHumming, and the next byte is read as
				// the marker code.
				int tmp = 0;
				int skp = 0;
				for (int i = 0; i < values.Length; ++i) {
					if (isHumming == false) {
						if (values [i] == 0xff) {
							isHumming = true;
						}
						continue;
					}
					// Reading stops at the second 0xDA start-of-scan marker, so every frame size
					// before it is collected.
					if (values [i] == 0xda) {//スキャンを見つけたら
						++skp;
						//2つ見つかったら、見つけたスキャン迄のサイズを返す
						if (skp >= 2)
						{
							break;
						}
					}

					//圧縮方式が、Baseline DCTあるいはプログレッシブ形式なら
					if (values [i] == 0xc0 || values [i] == 0xc2) {
						// An SOF0 or SOF2 header has a two-byte length and a one-byte precision
						// before height and width, so tmp skips three bytes; e.g., 02 D0 05 00
						// gives height 720 and width 1280.
						tmp = i + 1;//次のバイトへ
						//圧縮の種類を無視して、DHTマーカーまで進める
						tmp += 3;
						jpgH.Add((values [tmp] << 8 | values [tmp + 1]));
						jpgW.Add(values [tmp + 2] << 8 | values [tmp + 3]);
					}
					isHumming = false;
				}
			}
			Debug.Log("画像選択Start");
			if (path.Contains(".png", StringComparison.OrdinalIgnoreCase)) {
				//guard：NG
				if (pixel32s == null || (pixel32s != null && pixel32s.Length == 0)) { 
					Debug.LogWarning ("ピクセル情報の取得に失敗"); 
                    PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "画像の読み込みに失敗しました。", () => {
						PopupManager.ReleasePopup();
						SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
					}, null, null, null);
					yield break;
				}
				//解析実行
				Action action = delegate {
					try {
						BarcodeReader barcodeReader = new BarcodeReader();
						var result = barcodeReader.Decode(pixel32s, w, h);
						if (result != null) {
							text = result.Text;
						}

						readComplete = true;

					}
					catch {
						readComplete = true;
						text = "";
					}
				};

				//非同期処理の場合
				System.Threading.Tasks.Task.Run(action);

				//待ち
				yield return new WaitForSeconds( 0.1f );
			} else {
				// Tries each frame size found until one decodes; each attempt waits for its decode to end.
				for(int i = 0; i < jpgH.Count; i++){
					Texture2D texture;
					// LoadImage resizes the texture to the image's own size, whatever size it was
					// created with.
					texture = new Texture2D(jpgW[i], jpgH[i]);
					Debug.LogWarning(string.Format("テクスチャサイズ[{0}] : {1} ✕ {2}", i, jpgW[i], jpgH[i]));
					//テクスチャに表示
					texture.LoadImage(values);
					//保存しているピクセルの取得
					pixel32s = texture.GetPixels32();
					//写真・メディアからのQRの読込中
					if (pixel32s != null) {
						if (pixel32s != null && pixel32s.Length != 0) {
							Action action = delegate {
								try {
									BarcodeReader barcodeReader = new BarcodeReader();
									// Decodes with this entry's header size; the coroutine waits
									// before i advances, so the captured index still matches.
									var result = barcodeReader.Decode(pixel32s, jpgW[i], jpgH[i]);
									if (result != null) {
										text = result.Text;
									}

									readComplete = true;

								}
								catch {
									text = "";
									readComplete = true;
								}
							};
							//非同期処理の場合
							readComplete = false;
							System.Threading.Tasks.Task.Run(action);
							while (!readComplete) {
								yield return null;
							}
							if (!string.IsNullOrEmpty (text)) {
								break;
							}
						}
					}
				}
				// Marks the read as finished when no size was tried, so the wait below does not
				// hang.
				if (string.IsNullOrEmpty (text) && !readComplete) {
					readComplete = true;
				}
				// Shows the failure popup, whose OK returns to the Title scene.
				if (pixel32s == null || (pixel32s != null && pixel32s.Length == 0)) { 
                    PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "画像の読み込みに失敗しました。", () => {
						PopupManager.ReleasePopup();
						SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
					}, null, null, null);
				}
			}
			// For a PNG this waits for the single decode started above; for a JPEG the flag is
			// already true here.
			while( !readComplete ) {
				yield return null;
			}
			if (string.IsNullOrEmpty (text)) {
                // No code was found, so the popup's OK resumes camera scanning.
                PopupManager.GetPopupEmptyMidium ().GetComponent<Solvitra_PopupController> ().DataRepair (null, null, "二次元コードの画像を選択してください。", () => {
					PopupManager.ReleasePopup ();
					isScan = true;
				}, null, null, null);
			} else {
				// A found code goes through the same CheckReadText routing as a camera read.
				act (text);
			}
			Debug.Log("画像選択End");
		}
			

		/// <summary>
		/// Stops the camera if it is still playing when the component is destroyed.
		/// </summary>
		private void OnDestroy () {
			if ( webCam != null && webCam.isPlaying ) {
				webCam.Stop();
			}
		}
	}
}
