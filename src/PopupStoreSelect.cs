/*
 * Lets the player pick one of up to five numbered stores, either to move to a friend's store or to
 * choose which of their own stores to reform. Start wires the buttons and begins the UpdateLoad
 * coroutine. That coroutine waits until SetupReformRequest or SetupFriendStoreChoice sets isLoad,
 * then fetches the shop list for m_userID and shows the matching icons and prompt. A store click
 * stores the 1-based number in m_selectStoreNo and enables OK. OK then sends one request for the
 * chosen mode, plays the exit animation and releases the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

public class PopupStoreSelect : PopupBase {
	#region SerializeField
	[SerializeField]
	public List<UguiInfoComponent> m_storeButtonList = new List<UguiInfoComponent>();
	[SerializeField]
	public List<UguiInfoComponent> m_storeChoiceList = new List<UguiInfoComponent>();
	[SerializeField]
	public LayoutUGUIButton m_cancelButton = null;
	[SerializeField]
	public LayoutUGUIButton m_okButton = null;
	[SerializeField]
	public Text m_storeNameText = null;
	[SerializeField]
	public Text m_explainText = null;
	[SerializeField]
	public UguiInfoComponent m_storeIconTable = null;

	#endregion
	private enum PopupType {
		ReformRequest,
		FriendStoreChoice
	};

	private HomeManager m_homeManager= null;
	/// <summary>
	/// Holds -1 until a store is clicked, so StoreChoiceIconChange highlights nothing at first.
	/// </summary>
	private int m_selectStoreNo = -1;
	private int m_userID = 0;
	private int m_itemuUniqueId = 0;

	private PopupType m_popupType = PopupType.FriendStoreChoice;
	/// <summary>
	/// Set to false on the first OK press and never reset, so each popup sends at most one request.
	/// </summary>
	private bool isFirstClick = true;
	private bool isLoad = false;

	UnityEngine.Events.UnityAction m_closeAction;
	// -------------------------------------------------
	void Start() {

		m_homeManager = HomeManager.Instance();

		for (int i = 0; i < m_storeButtonList.Count; i++) {
			// Declared inside the loop so each listener keeps its own store number (index 0 gives
			// store 1) instead of the final loop value.
			int storeNo = i + 1;
			m_storeButtonList[i].GetComponent<LayoutUGUIButton>().onClick.AddListener(delegate () { StoreButton_OnClick(storeNo); });
		}

		m_cancelButton.onClick.AddListener(delegate () { CancelButton_OnClick(); });
		m_okButton.onClick.AddListener(delegate () { OkButton_OnClick(); });
		// OK stays disabled until StoreButton_OnClick runs, so no request can go out with
		// m_selectStoreNo still at -1.
		m_okButton.SetValid(false);
		StartCoroutine(UpdateLoad());
	}
	// -------------------------------------------------
	private IEnumerator UpdateLoad() {
		LayoutUGUIRuntime runtime = GetComponent<LayoutUGUIRuntime>();
		while (!runtime.IsReady) {
			yield return null;
		}
		AbsoluteLayout root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
		for (int i = 0; i < root.viewCount; i++) {
			ViewBase viewBase = root[i];
			if (viewBase is AbsoluteLayout) {
				viewBase.StartAnimGoStop("st_wait_k01");
			}
		}
		StoreChoiceIconChange();

		// Blocks here until a Setup method has set the mode and user ID that the shop request
		// below needs.
		while (!isLoad) { yield return null; }

		string storeNum = null;
		AbsoluteLayout root2;


		yield return m_homeManager.isHomeApiControer.HomeShopList(m_userID);

		// Turns the shop count into a two-digit animation name, so 3 shops plays "03" on the icon
		// table.
		storeNum = string.Format("{0:00}", m_homeManager.isHomeApiControer.shopDataList.Count);

		root2 = m_storeIconTable.View as AbsoluteLayout;
		for (int i = 0; i < root2.viewCount; i++) {
			ViewBase viewBase = root2[i];
			if (viewBase is AbsoluteLayout) {
				viewBase.StartAnimGoStop(storeNum);
			}
		}

		if (m_popupType == PopupType.ReformRequest) {
			m_explainText.text = "リフォームする店舗を選択してください。";
			m_storeNameText.text = string.Empty;
		}
		else if (m_popupType == PopupType.FriendStoreChoice) {
			m_explainText.text = "移動する店舗を選んでください。";
			m_storeNameText.text = string.Empty;
		}


		// Once the texts are set, the wait animation is played on to its stop state.
		root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
		for (int i = 0; i < root.viewCount; i++) {
			ViewBase viewBase = root[i];
			if (viewBase is AbsoluteLayout) {
				viewBase.StartAnimGoStop("st_wait_k01"	,"st_stop");
			}
		}
	}
	// -------------------------------------------------
	public void SetupReformRequest(int itemUniqueID, UnityEngine.Events.UnityAction closeAction) {
		m_popupType = PopupType.ReformRequest;
		m_itemuUniqueId = itemUniqueID;
		// Reform always works on the local player's own stores, so their user ID is used.
		m_userID = PlayData.Instance.UserID;
		m_closeAction = closeAction;
		isLoad = true;
	}

	// -------------------------------------------------
	public void SetupFriendStoreChoice(int userID) {
		m_popupType = PopupType.FriendStoreChoice;
		m_userID = userID;
		isLoad = true;
	}

	// -------------------------------------------------
	private void StoreChoiceIconChange() {
		// Walks exactly five entries, so m_storeChoiceList must hold at least five. If store 2 is
		// selected, index 1 loops frames 0–47 and the others play "non".
		for (int i = 0; i < 5; i++) {

			if (i == m_selectStoreNo - 1) {
				m_storeChoiceList[i].View.StartAnimLoopFrame(0,47);
			}else {
				m_storeChoiceList[i].View.StartAnimLoop("non");
			}
		}
	}

	// -------------------------------------------------
	private IEnumerator UseReformRequest() {

		yield return m_homeManager.isInventoryApiData.InventroryExpand(m_itemuUniqueId	,m_selectStoreNo);

		yield return this.ExitAnimation();

	}

	// -------------------------------------------------
	private IEnumerator GoFriendStore() {

		yield return m_homeManager.isHomeApiControer.HomeViewMode(m_userID, m_selectStoreNo);
		yield return this.ExitAnimation();
		// If the popup was opened from the guild member page, the flag is set and the fade-out
		// action is cleared before jumping to the friend view.
		if(m_homeManager.GetNowPage() == HomeManager.PageType.GuildMember) {
			PlayData.Instance.isGuildMemberView = true;
			m_homeManager.SetFadeOutAction(null);
		}
		m_homeManager.PageJump(HomeManager.PageType.FriendView);
	}

	// -------------------------------------------------
	private IEnumerator ExitAnimation() {
		
		AbsoluteLayout root = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;
		for (int i = 0; i < root.viewCount; i++) {
			ViewBase viewBase = root[i];
			if (viewBase is AbsoluteLayout) {
				viewBase.StartAnimGoStop("go_out","st_out");
			}
		}

		// Gives the out animation 0.2 seconds before the popup is released.
		yield return new WaitForSeconds(0.2f);
		PopupManager.ReleasePopupStoreSelect();
	}

	// -------------------------------------------------
	private void StoreButton_OnClick(int storeNo) {

		SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

		m_okButton.SetValid(true);
		// Clicking the already-selected store only plays the sound and re-enables OK.
		if (m_selectStoreNo != storeNo) {
			m_selectStoreNo = storeNo;

			StoreChoiceIconChange();
			if (m_popupType == PopupType.FriendStoreChoice) {
				// Indexes the fetched shop list by storeNo - 1, so the clicked button's number
				// must not exceed the shop count.
				string shopName = m_homeManager.isHomeApiControer.shopDataList[m_selectStoreNo - 1].shopName;
				m_storeNameText.text = string.Format("【{0}】\nに移動しますか？", shopName);
			}
			else if (m_popupType == PopupType.ReformRequest) {
				string shopName = m_homeManager.isHomeApiControer.shopDataList[m_selectStoreNo - 1].shopName;
				m_storeNameText.text = string.Format("【{0}】\nをリフォームしますか？", shopName);
			}
		}
	}

	// -------------------------------------------------
	private void CancelButton_OnClick() {
		// se
		SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
		if (m_popupType == PopupType.ReformRequest) {
			// Only reform mode receives a close action; friend mode never sets m_closeAction.
			m_closeAction();
		}
		StartCoroutine(ExitAnimation());
	}

	// -------------------------------------------------
	private void OkButton_OnClick() {

		// se
		SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

		if (isFirstClick) {
			isFirstClick = false;

			if (m_popupType == PopupType.ReformRequest) {
				StartCoroutine(UseReformRequest());
			}
			else if (m_popupType == PopupType.FriendStoreChoice) {
				StartCoroutine(GoFriendStore());
			}

		}

	}

}
