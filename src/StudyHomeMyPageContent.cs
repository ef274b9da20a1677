/*
 * A my-page menu button that reports its inspector-set type to the handler given to SetEvent, so
 * one handler can tell the buttons apart.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPageContent : MonoBehaviour {
    [SerializeField]
    private Button _button;
    [SerializeField]
    private MyPageButtonType _buttonType;

    public void SetEvent(Action<MyPageButtonType> onClick) {
        _button.onClick.AddListener(() => onClick?.Invoke(_buttonType));
    }

    public enum MyPageButtonType {
        Sound,
        Mic,
        Voice,
        News,
        Password,
        Question,
        Rule,
        Privacy,
        Send,
        Inquiry,
        License,
        LogOut,
        UserDataChange,
        Character
    }
}
