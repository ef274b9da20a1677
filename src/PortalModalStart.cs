/*
 * Chooses a portal modal prefab from the current item's content case and puts it under the
 * "uGuiCanvas/Main" object when the scene starts. Several cases share one prefab, and any case not
 * listed gets the general modal.
 */
using UnityEngine;
using Project.Common;
using static Project.Common.WebApiManager;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

public class PortalModalStart : MonoBehaviour
{
    [SerializeField]
    GameObject m_VocabularyPortalModalPrefab;
    [SerializeField]
    GameObject m_GrammarPortalModalPrefab;
    [SerializeField]
    GameObject m_PracticePortalModalPrefab;
    [SerializeField]
    GameObject m_AIConversationPortalModalPrefab;

    [SerializeField]
    GameObject m_GeneralPortalModalPrefab;


    void Start()
    {
        GameObject portalPrefab;
        var myCaseType = PlayData.Instance.PlayGameInfo.isOrgCase;
        switch (myCaseType)
        {
            // Each case assigns portalPrefab, and the default branch covers the rest, so the
            // variable is always set before Instantiate.
            case ContentCase.LIGHTNING:
                //単語系
                portalPrefab = m_VocabularyPortalModalPrefab;
                break;
            case ContentCase.SENTENCESCRAMBLE:
                //文法系
                portalPrefab = m_GrammarPortalModalPrefab;
                break;
            // Role-play content uses the general modal, the same one the default branch uses.
            case ContentCase.ROLEPLAYING:
                //会話系
                portalPrefab = m_GeneralPortalModalPrefab;
                break;

            case ContentCase.PRACTICE:
                //その他 -> 発音系
                portalPrefab = m_PracticePortalModalPrefab;
                break;
            // Variation content shares the practice prefab with PRACTICE.
            case ContentCase.VARIATION:
                //その他 -> 発音系
                portalPrefab = m_PracticePortalModalPrefab;
                break;

            case ContentCase.AITALK:
                // AI会話系
                portalPrefab = m_AIConversationPortalModalPrefab;
                break;
            default:
                //その他
                portalPrefab = m_GeneralPortalModalPrefab;
                break;
        }   
        // If "uGuiCanvas/Main" is not in the scene, Find returns null and reading its transform
        // throws. Passing false keeps the prefab's local layout relative to that parent.
        Instantiate(portalPrefab, GameObject.Find("uGuiCanvas/Main").transform, false);
    }
}
