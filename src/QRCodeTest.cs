/*
 * Provides a camera test screen that reads QR codes with ZXing. Start, run as a coroutine, asks
 * for webcam permission and opens the first camera device at screen size. It shows the feed in the
 * RawImage and turns scanning on. Update then decodes a frame each time it runs while isScan is
 * set. On a successful read, scanning pauses and an OK popup shows the text; its callback clears
 * the text and resumes scanning. OnDestroy stops and destroys the camera texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using Project.Common;

public class QRCodeTest : MonoBehaviour
{
    // 画面内ボタン一覧
    [SerializeField]
    private RawImage m_rawImage = null;         // カメラ画像表示
    [SerializeField]
    private Button m_backButton = null;         // Back ボタン
    [SerializeField]
    private Text m_deviceText = null;           // デバイス個数表示
    [SerializeField]
    private Text m_rotateText = null;           // カメラ回転表示
    [SerializeField]
    private Text m_cameraSizeText = null;       // カメラサイズ表示

	/// <summary>デバイス</summary>
	private WebCamTexture m_webCam;

    private bool isScan = false;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        m_backButton.onClick.AddListener(BackButton_OnClick);

		// Waits here until the permission request is answered. If it is refused, m_webCam stays
		// null and Update never scans.
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
		{
			Debug.LogFormat("no camera.");
			yield break;
		}
		Debug.LogFormat("camera ok.");

		var devices = WebCamTexture.devices;
		if (devices == null || devices.Length == 0)
		{
			Debug.LogFormat("no device");
			yield break;
		}
		// The screen size and 12 frames per second are only requested. The label below shows the
		// requested size, not what the device actually delivers.
		m_webCam = new WebCamTexture(devices[0].name, Screen.width, Screen.height, 12);
		m_rawImage.texture = m_webCam;
		m_webCam.Play();

        isScan = true;

        m_deviceText.text = "デバイスの数：" + WebCamTexture.devices.Length;
        m_rotateText.text = "カメラの回転：" + m_webCam.videoRotationAngle;
        m_cameraSizeText.text = "デバイスのサイズ x:" + m_webCam.requestedWidth + ", y:" + m_webCam.requestedHeight;
    }

    private string m_readText = "";

    // Update is called once per frame
    void Update()
    {
        if (isScan && m_webCam != null)
        {
            // qrコード読み込み
            m_readText = QrCodeRead(m_webCam);

            if (!string.IsNullOrEmpty(m_readText))
            {
                // Scanning is turned off before the popup opens so later frames cannot open
                // further popups for the same code.
                isScan = false;

                // ポップアップ表示
                PopupManager.GetOkPopupSmall("読み込みに成功しました！\n(" + m_readText + ")", () => {
                    Debug.Log("読み込みに成功しました！\n(" + m_readText + ")");
                    m_readText = "";
                    isScan = true;
                    PopupManager.ReleasePopup();
                });
            }

            if (m_webCam.isPlaying)
            {
                // カメラの向きに調整したい場合
                m_rawImage.transform.localEulerAngles = new Vector3(0, 0, -1.0f * m_webCam.videoRotationAngle);
            }
        }
    }

    /// <summary>
    /// QRコード読み込み
    /// </summary>
    /// <param name="tex"> WebCamTexture </param>
    /// <returns> 読み取り結果 </returns>
    public string QrCodeRead(WebCamTexture tex)
    {
        string readText = "";

        BarcodeReader br = new BarcodeReader();
        int camWidth = tex.width;
        int camHeight = tex.height;

        Color32[] pixels = tex.GetPixels32();
        // Decode returns null when no code is found in the frame, and the method then returns the
        // empty string, which Update treats as no result.
        Result r = br.Decode(pixels, camWidth, camHeight);
        if (r != null)
        {
            readText = r.Text;
        }

        return readText;
    }

    public void BackButton_OnClick()
    {
        SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
    }

    void OnDestroy()
    {
        if (m_webCam != null)
        {
            m_webCam.Stop();
            Destroy(m_webCam);
            m_webCam = null;
        }
    }
}
