/*
 * One selectable character entry. SetInfo draws the name, icon and the selected or unselected
 * button sprite, and a tap marks the entry selected and reports its id and the entry itself.
 * ChangeNoSelect switches back to the unselected sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using static Project.Common.WebApiManager;
using Project.Common;
using Random = UnityEngine.Random;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class StudyHomeMyPageCharacterContent : MonoBehaviour {
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Image _btnImage;
    [SerializeField]
    private Button _btn;
    [SerializeField]
    private Text _name;
    [SerializeField]
    Sprite[] _btnSprites;

    public void SetInfo(string name, Sprite sprite, int id,bool isSelect,Action<int, StudyHomeMyPageCharacterContent> onClick) {
        _name.text = name;
        _icon.sprite = sprite;
        // Sprite 0 is the selected look and sprite 1 the unselected one.
        _btnImage.sprite = isSelect ? _btnSprites[0] : _btnSprites[1];
        _btn.onClick.AddListener(() => {
            _btnImage.sprite = _btnSprites[0];
            onClick?.Invoke(id, this);
        });
    }

    public void ChangeNoSelect() {
        _btnImage.sprite = _btnSprites[1];
    }
}
