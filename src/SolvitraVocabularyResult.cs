/*
 * On start, adds one VocabularySolvitraResultPanel row under the scroll content for each entry in
 * PlayData's orgPlayError, and fills each row from its entry.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SolvitraVocabularyResult : MonoBehaviour {
    [SerializeField] private Button _next = default;
    [SerializeField] private ScrollRect _scrollRect = default;
    [SerializeField] VocabularySolvitraResultPanel _baseContent = default;

    void Start() {
        SetInfo(null);
    }

    public void SetInfo(Action onClick) {
        // Each SetInfo call adds one more listener to Next, and a null action makes the click do
        // nothing.
        _next.onClick.AddListener(() => {
            onClick?.Invoke();
        });

        foreach(var org in PlayData.Instance.GameResult.orgPlayError) {
            var content = Instantiate(_baseContent, _scrollRect.content);
            content.SetInfo(org);
        }
    }
}
