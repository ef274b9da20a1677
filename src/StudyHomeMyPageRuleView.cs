/*
 * Shows the terms text on entry, scrolls it back to the top, then plays the shared slide-in
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class StudyHomeMyPageRuleView : StudyHomeMyPageViewBase
{
    [SerializeField]
    private Text _text;

    public override IEnumerator InMove()
    {
        _text.text = Project.Common.DataManager.Instance.GetTermsStrings();
        // The ScrollRect is found three parents above the text, and a normalized position of 1 is
        // its top.
        _text.transform.parent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

        yield return StartCoroutine(base.InMove());
    }

    public override IEnumerator OutMove()
    {
        yield return StartCoroutine(base.OutMove());
    }
}
