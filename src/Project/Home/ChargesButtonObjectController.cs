/*
 * Controls one purchase row on the charge screen. Start wires the purchase, terms and privacy
 * buttons, disables purchasing when PlayData reports an active plan, and sizes the row to fit its
 * content. Setup fills in the fee and the explanation text. The token path runs from GetAzureToken
 * to AzureTokenResult, which either continues into the store purchase or removes the connect
 * overlay and unlocks the button. The Purchase coroutine waits on IAPManager's status and clears
 * the same busy flag when it finishes.
 */
using System;
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
	/// <summary>
	/// 課金ボタンオブジェクトの管理クラス
	/// </summary>
	public class ChargesButtonObjectController : PrefabObjectBase
	{
		/// <summary>購入ボタン</summary>
		[SerializeField]
		private LayoutUGUIButton m_purchaseButton = null;

		/// <summary>解説用文字列</summary>
		[SerializeField]
		private Text m_explainText = null;

		/// <summary>金額表記用文字列</summary>
		[SerializeField]
		private Text m_feeValueText = null;

		/// <summary>利用規約ボタン</summary>
		[SerializeField]
		private LayoutUGUIButton m_btnTerms = null;
		/// <summary>プライバシーポリシーボタン</summary>
		[SerializeField]
		private LayoutUGUIButton m_btnPolicy = null;

		//HomeManagerから受け取る
		ChargesApiData isChargesApiData;

		/// <summary>
		/// Row sizes are in UI units: a row is at least BUTTON_HEIGHT plus TEXT_MARGIN above and
		/// below, which gives 78 + 5 × 2 = 88.
		/// </summary>
		const float BUTTON_VERTICAL_MARGIN = 10.0f;
		const float BUTTON_HEIGHT = 78.0f;
		const float TEXT_MARGIN = 5.0f;

		/// <summary>
		/// Cool-down in seconds for the privacy policy button. It is set to 1 when the page opens
		/// and counted down in Update, and presses are ignored while it is above zero.
		/// </summary>
		float m_fPrivCnt = 0f;

		/// <summary>購入ボタンの押下制御用</summary>
		bool isPurchaseButtonStatus = false;


		private void Start()
		{
			isChargesApiData = HomeManager.Instance().isChargesApiData;

			m_purchaseButton.onClick.AddListener(PurchaseButton_OnClick);

			m_btnPolicy.onClick.AddListener(OpenPrivacyPolicy);
			m_btnTerms.onClick.AddListener(OpenTerms);
			//課金状態
			if (PlayData.Instance.isIAP)
			{
				// The purchase button is disabled when PlayData says a plan is already active.
				m_purchaseButton.SetValid(false);
			}

			float explainTextHeight = m_explainText.gameObject.GetComponent<RectTransform>().sizeDelta.y;
			float fixedButtonHeight = BUTTON_HEIGHT + (TEXT_MARGIN * 2.0f);
			float elementHeight = 0.0f;
			// The row height is the larger of the fixed button block and the explanation text. A
			// text 120 tall gives 120, and a text 60 tall gives 88.
			if (fixedButtonHeight > explainTextHeight)
			{
				elementHeight = fixedButtonHeight;
			}
			else
			{
				elementHeight = explainTextHeight;
			}

			// Only the height changes; the row keeps its current width.
			gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, elementHeight);
		}

		/// <summary>
		/// プライバシーポリシーボタンの連打防止カウント更新
		/// </summary>
		private void Update()
		{
			if(m_fPrivCnt > 0)
			{
				m_fPrivCnt -= Time.deltaTime;
			}
		}


		/// <summary>
		/// Methodチャージ結果
		/// </summary>
		private void BuyResult()
		{
		}

		/// <summary>
		/// Azure Adトークン取得結果
		/// </summary>
		/// <param name="token">トークン    nulllの場合は失敗</param>
		private void AzureTokenResult(string token)
		{
			// An empty or null token means GetAzureToken saw an error, so the connect overlay is
			// removed and the purchase button is unlocked instead of continuing.
			if(!string.IsNullOrEmpty(token))
			{
				// On success the token is exchanged together with the user code, and the resulting
				// store ID is handed to the store purchase coroutine.
				BillingMicrosoftStore.Current.MakeToken(token, PlayData.Instance.UserCode, microsoftStoreId =>
				{
					StartCoroutine(PurchaseMicrosoftStore(microsoftStoreId, () =>
					{
						return;
					}));
				});
			}
			else
			{
				FadeManager.ReleaseConnectObject();
				isPurchaseButtonStatus = false;
			}
		}

		/// <summary>
		/// HomeAPIからtokenを取得します。
		/// </summary>
		/// <param name="endAction">endActionの引数はエラー失敗もしくはtoken。</param>
		/// <returns></returns>
		private IEnumerator GetAzureToken(Action<string> endAction)
		{
			string token = "";
			WebApiManager.Error webApiManagerError = null;

			yield return WebApiManager.Instance.BillingAzureAdToken(
				(WebApiManager.BillingMicrosoftStoreTokenResponse response, WebApiManager.ApiConnection apiConnection) =>
				{
					if (response != null)
					{
						token = response.token;
					}
				},
				(WebApiManager.Error error) =>
				{
					webApiManagerError = error;
				}
			);

			// An error takes priority: if the error callback fired, the caller gets an empty
			// string even when a token was captured. A null response without an error leaves the
			// initial empty token.
			endAction?.Invoke(webApiManagerError == null ? token : "");
		}

		/// <summary>
		/// MicrosoftStore購入処理
		/// </summary>
		/// <param name="token"></param>
		/// <param name="endAction"></param>
		/// <returns></returns>
		private IEnumerator PurchaseMicrosoftStore(string token, Action endAction)
		{
			yield return null;
		}

		/// <summary>
		/// MicrosoftStore購入結果
		/// </summary>
		private void MicrosoftStorePurchaseResult()
		{
		}


		/// <summary>
		/// ボタンが押された場合の処理
		/// </summary>
		private void PurchaseButton_OnClick()
		{
			SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);
			Debug.Log("購入ボタン押下");

			// Presses are ignored while isPurchaseButtonStatus marks a purchase as in progress.
			if (isPurchaseButtonStatus)
			{
				return;
			}
		}

		/// <summary>
		/// 購入処理制御コルーチン
		/// </summary>
		/// <returns></returns>
		private IEnumerator Purchase()
		{
			yield return null;

			// Without network the coroutine ends here, before any of the overlay handling below.
			if (!WebApiManager.Instance.IsNetworkReachable())
			{
				yield break;
			}

			//購入ペンディング待ち
			do
			{
				// Polls once per frame until IAPManager reports the purchase as pending or as a
				// pending error; any other status keeps it waiting.
				yield return null;
			} while (IAPManager.Instance.isIPAStatus != IAPManager.IPAStatus.BuyPending &&
					 IAPManager.Instance.isIPAStatus != IAPManager.IPAStatus.BuyPendingError);

			FadeManager.ReleaseConnectObject();

			Debug.Log("isIPAStatus:" + IAPManager.Instance.isIPAStatus.ToString());

			if (IAPManager.Instance.isIPAStatus == IAPManager.IPAStatus.BuyPending)
			{
				yield return null;
			}

			// The connect overlay is shown for one frame and then removed, and the busy flag is
			// cleared so the button accepts presses again.
			FadeManager.CreateConnectObject();
			yield return null;

			FadeManager.ReleaseConnectObject();

			isPurchaseButtonStatus = false;
		}


		/// <summary>
		/// 表示文言セット処理
		/// </summary>
		/// <param name="info">表示用情報</param>
		public void Setup(PlanInfo info)
		{
			m_feeValueText.text = info.feeValue;

			// The explanation comes from DataManager's fixed area text rather than from the plan,
			// so every row set up here shows the same text.
			m_explainText.text = DataManager.Instance.GetIapDialogText(DataManager.IapDialogTextType.FixedAreaText).text;
		}


		private void OpenPrivacyPolicy()
		{
			// With the one-second cool-down at 60 frames per second, about 60 Update calls pass
			// before another press can open the page again.
			if (m_fPrivCnt <= 0)
			{
				SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);
				Application.OpenURL("https://www.school.example/priv/");
				m_fPrivCnt = 1f;
			}
		}
		private void OpenTerms()
		{
			SoundManager.Instance.PlaySE(Project.Common.SoundManager.AudioData.ButtonSelect, false);
			HomeManager.Instance().PageJump(HomeManager.PageType.Terms);
		}
	}
}
