/*
 * Lists the favourite characters from the my-page controller and saves the one the user picks.
 * InMove builds one entry per character before the base move-in. A tap records the id and
 * deselects every other entry, and OutMove sends a changed choice to the server before the base
 * move-out. GameObjDestroy removes the created entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Project.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StudyHomeMyPageCharacterView : StudyHomeMyPageViewBase {
    /// <summary>
    /// ベースとなるコンテンツ
    /// </summary>
    [SerializeField]
    private StudyHomeMyPageCharacterContent _baseContent;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private Sprite[] _charaSprites;
    [SerializeField]
    private SutdyHomeMyPageController _sutdyHomeMyPageController;
    private List<StudyHomeMyPageCharacterContent> _contentList = new List<StudyHomeMyPageCharacterContent>();
    private int _selectId = -1;

    /// <summary>
    /// キャラクターデータ作成
    /// </summary>
    private void CreateCharacterData(string name ,int id) {
        // The sprite is taken at id - 1, so character ids start at 1 and may not exceed the sprite
        // count; the entry starts selected when its id matches the current character.
        var info = Instantiate(_baseContent, _scrollRect.content);
        info.SetInfo(name,_charaSprites[id-1], id, id == PlayData.Instance.MyCharacterId, (int selectedId, StudyHomeMyPageCharacterContent selectContent) => {
            _selectId = selectedId;
            foreach (var content in _contentList.Where(x => x != selectContent)) {
                content.ChangeNoSelect();
            }
        });

        info.gameObject.SetActive(true);
        _contentList.Add(info);
    }

    public override IEnumerator InMove() {
        // Clearing drops only the references; the entries stay under the scroll content until
        // GameObjDestroy.
        _contentList.Clear();
        foreach(var charactor in _sutdyHomeMyPageController._favoriteCharaDataList.CharaList) {
            CreateCharacterData(charactor.CharacterNameJp, charactor.CharacterId);
        }
        yield return StartCoroutine(base.InMove());
    }

    public override IEnumerator OutMove() {
        // -1 means nothing was tapped, so only a tapped id that differs from the current one is
        // sent. PlayData is updated after the request whatever its result, since both callbacks
        // are empty.
        if (_selectId >0&&PlayData.Instance.MyCharacterId != _selectId) {
            yield return WebApiManager.Instance.FavoriteCharacterUpdate(_selectId, (response, connect) => {},(error)=> { });
            PlayData.Instance.MyCharacterId = _selectId;
        }
        
        yield return StartCoroutine(base.OutMove());
    }

    public override void GameObjDestroy() {
        foreach (Transform child in _scrollRect.content) {
            Destroy(child.gameObject);
        }

        base.GameObjDestroy();
    }
}
