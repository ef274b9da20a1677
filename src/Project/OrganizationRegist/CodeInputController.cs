/*
 * Input screen for organization login: on Start it writes an explanation asking the user to read a
 * two-dimensional code, and it exposes the QR button's click event for callers to subscribe to.
 */
using UnityEngine;
using ToolSystem.Gfx;
using UnityEngine.UI;
using Project.Common;

namespace Project.OrganizationRegist {
	public class CodeInputController : PrefabObjectBase {
	[SerializeField]
	private Text m_explain;
	
	[SerializeField]
	private LayoutUGUIButton m_QRcodeButton;
	public UnityEngine.Events.UnityEvent QRCodeOnClick { get { return m_QRcodeButton.onClick; } }
	
	// Use this for initialization
	void Start () {
		m_explain.text = "学校、企業などの団体アカウントで\n" +
			"ログインする場合は\n" +
			"二次元コードを読み込んでください。";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
}
