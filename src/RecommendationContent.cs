using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecommendationContent : MonoBehaviour {
    [SerializeField] private Image _icon = default;
    [SerializeField] private Text _title = default;
    [SerializeField] private Text _subTitle = default;
    [SerializeField] private Button _btn = default;

    /// <summary>
    /// Replaces the click listener on every call, so reusing this content keeps one click handler;
    /// a null click is ignored.
    /// </summary>
    public void SetInfo(Sprite iconImg, string title, string subTitle, Action click) {
        _icon.sprite = iconImg;
        _title.text = title;
        _subTitle.text = subTitle;
        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(() => {
            click?.Invoke();
        });
    }
}
