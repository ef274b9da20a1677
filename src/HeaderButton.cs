/*
 * Clicking creates one retire object under the given area. Further clicks do nothing while that
 * object exists; once it is destroyed, Unity's null comparison lets a click create it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HeaderButton : MonoBehaviour, IPointerClickHandler
{
    public GameObject solvitraStudyRetirePrefab;
    private GameObject solvitraStudyRetireObj;
    public GameObject solvitraStudyRetireArea;

    public void OnPointerClick(PointerEventData pointerData)
    {
        if(solvitraStudyRetireObj != null)
        {
            return;
        }

        solvitraStudyRetireObj = Instantiate(solvitraStudyRetirePrefab);
        solvitraStudyRetireObj.transform.SetParent(solvitraStudyRetireArea.transform, false);
    }
}
