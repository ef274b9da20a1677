/*
 * Shows one friend entry (icon, icon count, level and nickname) with buttons to send a friend
 * request, remove the friend, or open the store choice for that user. SetupInfo fills the display
 * and stores the user id and code that the buttons later use. The request and remove handlers
 * start coroutines that open an OK/Cancel popup through HomeManager, poll until it closes, and
 * read the isOk flag that OK sets. When the friend API call succeeds, the friend list is reloaded
 * through a FriendButtonControl found by scene path. Start caches the HomeManager that every
 * handler uses, so it must run before any click.
 */
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
	public class FriendDataCell : PrefabObjectBase
	{
		[SerializeField]
		private ImageEx m_userIcon = null;

		[SerializeField]
		private LayoutUGUINumber m_levelNum = null;

		[SerializeField]
		private LayoutUGUINumber m_iconNum = null;

		[SerializeField]
		private Text m_userNameText = null;

		[SerializeField]
		private UguiInfoComponent m_randomFriendButton = null;

		[SerializeField]
		private UguiInfoComponent m_releaseFriendButton = null;

		[SerializeField]
		private LayoutUGUIButton m_GoToStoreButton = null;

		private int m_userId;

		private string m_userCode = "";

		/// <summary>
		/// Code of the last user this cell successfully sent a request to; SetupInfo hides the
		/// request button when a reused cell shows that same user again.
		/// </summary>
		private string m_bkUserCode = "";

		/// <summary>
		/// Set by OK and read by the coroutines after the popup closes; it is reset before the API
		/// call so the next popup starts from false.
		/// </summary>
		private bool isOk;

		private HomeManager m_homeManager;

		private void Start()
		{
			m_homeManager = HomeManager.Instance();
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localRotation.z);

			m_randomFriendButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(RandomFriendButton_OnClick);
			m_releaseFriendButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(ReleaseFriendButton_OnClick);
			m_GoToStoreButton.onClick.AddListener(GoToShopButton_OnClick);
		}

		public void SetupInfo(FriendData friendData, Rect rect)
		{
			m_userIcon.sprite = DataManager.Instance.GetIcon("0000", friendData.userIconId.ToString("0000"));
			// A count of 0 or 1 hides the number's parent view; a count of 3 shows "3".
			if (friendData.userIconNum <= 1)
			{
				m_iconNum.transform.parent.GetComponent<UguiInfoComponent>().View.enabled = false;
			}
			else
			{
				m_iconNum.SetNumber(friendData.userIconNum);
			}
			m_levelNum.SetNumber(friendData.level);
			m_userNameText.text = friendData.nickName;
			// The info type's integer value, padded to two digits, picks the animation, so a value
			// of 1 plays "01".
			m_randomFriendButton.View.StartAnimGoStop(((int)friendData.infotype).ToString("00"));
			m_releaseFriendButton.View.StartAnimGoStop(((int)friendData.infotype).ToString("00"));
			if (friendData.infotype == FriendData.InfoType.Picup)
			{
				m_GoToStoreButton.GetComponent<UguiInfoComponent>().View.enabled = false;
			}
			m_userId = friendData.friendUserId;
			m_userCode = friendData.encUserId;
			// The request button stays visible only when this user differs from the one last
			// requested from this cell.
			m_randomFriendButton.View.enabled = !m_bkUserCode.Equals(m_userCode);
			VisibleCheck(rect);
		}

		public void RandomFriendButton_OnClick()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			Debug.Log("フレンド申請ボタン");
			StartCoroutine(JoinRandomFriend());
		}

		private IEnumerator JoinRandomFriend()
		{
			m_homeManager.ShowOkCancelPopup(m_userNameText.text + " さんを\nフレンド登録しますか？", OK, Close);
			// Waits one frame at a time until OK or Close releases the popup; isOk then tells
			// which was pressed.
			while (m_homeManager.IsExistPopUp())
			{
				yield return null;
			}
			if (isOk)
			{
				isOk = false;
				// Waits for JoinFriend to finish before isSuccess is read from the shared API data
				// object.
				yield return StartCoroutine(m_homeManager.isFriendApiData.JoinFriend(m_userCode));
				if (m_homeManager.isFriendApiData.isSuccess)
				{
					// Found by a fixed hierarchy path, so renaming or moving that object breaks
					// this lookup.
					FriendButtonControl friendButtonControl = GameObject.Find("uGuiCanvas/Main/root_friend_layout_root(Clone)").GetComponent<FriendButtonControl>();
					StartCoroutine(friendButtonControl.ReloadFriendList(m_userNameText.text + " さんを\nフレンド登録しました。"));
					// Remembering the code keeps the request button hidden if this cell is set up
					// with the same user again.
					m_bkUserCode = m_userCode;
					m_randomFriendButton.View.enabled = false;
				}
			}
		}

		public void ReleaseFriendButton_OnClick()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			Debug.Log("フレンド解除ボタン " + m_userId.ToString());
			StartCoroutine(ReleaseFriend());
		}

		private IEnumerator ReleaseFriend()
		{
			m_homeManager.ShowOkCancelPopup(m_userNameText.text + " さんを\nフレンドから解除しますか？", OK, Close);
			while (m_homeManager.IsExistPopUp())
			{
				yield return null;
			}
			if (isOk)
			{
				isOk = false;
				// Removal is keyed by the numeric user id, whereas a request uses the encoded user
				// code.
				yield return StartCoroutine(m_homeManager.isFriendApiData.ReleaseFriend(m_userId));
				if (m_homeManager.isFriendApiData.isSuccess)
				{
					FriendButtonControl friendButtonControl = GameObject.Find("uGuiCanvas/Main/root_friend_layout_root(Clone)").GetComponent<FriendButtonControl>();
					StartCoroutine(friendButtonControl.ReloadFriendList(m_userNameText.text + " さんを\nフレンドから解除しました。"));
				}
			}
		}

		private void OK()
		{
			// The flag is set before Close releases the popup, so the waiting loop sees it as soon
			// as IsExistPopUp turns false.
			isOk = true;
			Close();
		}

		private void Close()
		{
			m_homeManager.ReleasePopup();
		}

		public void GoToShopButton_OnClick()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			PopupManager.GetPopupStoreSelect(null).GetComponent<PopupStoreSelect>().SetupFriendStoreChoice(m_userId);
		}
	}
}
