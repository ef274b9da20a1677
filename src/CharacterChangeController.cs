/*
 * Builds the character-selection list and records which character is chosen. CreatePanel waits one
 * frame, then, unless panels already exist, makes one panel per entry in PlayData's selected name
 * and ID lists, giving each a name, an icon and a toggle in the parent's ToggleGroup. Each toggle
 * reports through SetCharID, which shows that panel's "selected" marker and writes the chosen ID
 * to PlayData. back rebinds the back button to an action the caller supplies.
 */
using System;
using System.Collections;
using Project.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterChangeController : MonoBehaviour
{
    #region EditorField
    [SerializeField]
    private Button m_back = null;

    [SerializeField]
    private GameObject m_charPanel = null;
    [SerializeField]
    private GameObject m_panelParent = null;
    [SerializeField]
    private GameObject m_selectPanel = null;

    [SerializeField]
    private Toggle m_toggle1 = null;
    [SerializeField]
    private Toggle m_toggle2 = null;

    [SerializeField]
    private GameObject m_toggle1Select = null;
   
    [SerializeField]
    private GameObject m_toggle2Select = null;

    [SerializeField]
    private Image[] m_charImg;
    [SerializeField]
    private Sprite[] m_charImgList;
    [SerializeField]
    private Text[] m_charText;
    #endregion

    #region Field
    SolvitraScenarioManager _scenarioManager = null;
    #endregion

    #region UnityMethod
    private void Start()
    {
    }

    //初回キャラ名表示用
    public IEnumerator CreatePanel()
    {
        yield return null;

        // Returning early when the parent already has children keeps repeated CreatePanel calls
        // from adding duplicate panels.
        if (m_panelParent.transform.childCount > 0)
            yield break;

        // The same index i reads both m_selectCharacterName and m_selectCharacterID, so the ID
        // list must be at least as long as the name list.
        for (int i = 0; i < PlayData.Instance.m_selectCharacterName.Count; i++)
        {
            GameObject panel = Instantiate(m_charPanel, m_panelParent.transform);
            panel.GetComponentInChildren<Text>().text = PlayData.GetCharName(PlayData.Instance.m_selectCharacterName[i]);

            Image img = panel.transform.Find("Chara").GetComponent<Image>();

            SetCharacterIcon(img, PlayData.Instance.m_selectCharacterID[i]);

            ToggleGroup g = m_panelParent.GetComponent<ToggleGroup>();

            Toggle toggle = panel.transform.Find("Toggle").GetComponent<Toggle>();
            toggle.group = g;

            int id = PlayData.Instance.m_selectCharacterID[i];

            // Only a panel whose ID equals the current play ID starts switched on; if none
            // matches, all start off and the play ID stays as it was.
            toggle.isOn = PlayData.Instance.m_playCharacterID == id;

            SetCharID(panel, toggle.isOn, id);

            // panel, toggle and id are locals of this loop pass, so each closure keeps its own.
            // When the group switches selection, the toggle turning on writes its ID.
            toggle.onValueChanged.AddListener((a) =>
            {
                SetCharID(panel, toggle.isOn, id);
            });
        }
    }

    private void Update()
    {
    }
    #endregion

    #region PublicMethod
    /// <summary>
    /// Only the "on" branch writes PlayData; switching off just hides the marker, so the play ID
    /// keeps the last ID that was switched on.
    /// </summary>
    public void SetCharID(GameObject panel, bool toggle, int charID)
    {
        GameObject selected = panel.transform.Find("selected").gameObject;

        if (toggle)
        {
            selected.SetActive(true);
            PlayData.Instance.m_playCharacterID = charID;
            Debug.Log("選択されたキャラID : " + charID);

        }
        else
        {
            selected.SetActive(false);
        }
    }

    /// <summary>
    /// IDs 1 to 14 map to sprite index ID minus 1, so ID 5 gives index 4; any other ID falls back
    /// to index 0. IDs up to 14 need 14 sprites in the array.
    /// </summary>
    private void SetCharacterIcon(Image img, int charID)
    {
        switch (charID)
        {
            case 1:
                img.sprite = m_charImgList[0];
                break;

            case 2:
                img.sprite = m_charImgList[1];
                break;

            case 3:
                img.sprite = m_charImgList[2];
                break;

            case 4:
                img.sprite = m_charImgList[3];
                break;

            case 5:
                img.sprite = m_charImgList[4];
                break;

            case 6:
                img.sprite = m_charImgList[5];
                break;

            case 7:
                img.sprite = m_charImgList[6];
                break;

            case 8:
                img.sprite = m_charImgList[7];
                break;

            case 9:
                img.sprite = m_charImgList[8];
                break;

            case 10:
                img.sprite = m_charImgList[9];
                break;

            case 11:
                img.sprite = m_charImgList[10];
                break;

            case 12:
                img.sprite = m_charImgList[11];
                break;

            case 13:
                img.sprite = m_charImgList[12];
                break;

            case 14:
                img.sprite = m_charImgList[13];
                break;
            default:
                img.sprite = m_charImgList[0];
                break;

        }
    }

    /// <summary>
    /// Clearing the listeners first means a click runs only the latest action; a null action leaves
    /// a button that does nothing.
    /// </summary>
    public void back(Action action)
    {
        m_back.onClick.RemoveAllListeners();
        m_back.onClick.AddListener(() =>
        {
            action?.Invoke();
        });
    }

    #endregion
}
