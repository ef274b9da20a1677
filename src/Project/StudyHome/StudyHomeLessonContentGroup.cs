/*
 * Fills one lesson group panel from content entries that share a content case, taking the case
 * from the first entry. The case sets the group icon, the label and which of two name objects is
 * visible. For practice and roleplaying groups, entries are first reduced to one per contentID.
 * The panel then builds one row per entry, and each row's SetInfo coroutine is awaited before the
 * next row starts. After a frame the root height is recomputed. The collected rows later let
 * GetNextPos work out a scroll offset for a chosen row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using static Project.Common.WebApiManager;

namespace Project.StudyHome
{
    public class StudyHomeLessonContentGroup : MonoBehaviour
    {
        /// <summary>
        /// The first row reuses this instance; every later row is a copy of it, parented to
        /// _contentRoot.
        /// </summary>
        [SerializeField] private StudyHomeLessonListContent _baseContent;

        [SerializeField] private Image _icon;
        [SerializeField] private Text _itemText;

        /// <summary>
        /// ChangeIcon reads indices 0 to 4, so at least five sprites are needed.
        /// </summary>
        [SerializeField] private Sprite[] _iconSprites;

        /// <summary>
        /// Index 0 is shown for every case except AI talk, and index 1 only for AI talk, so two
        /// objects are required.
        /// </summary>
        [SerializeField] private GameObject[] _names;

        [SerializeField] private RectTransform _root;
        [SerializeField] private RectTransform _contentRoot;
        [SerializeField] private VerticalLayoutGroup _verticalLayoutGroup;

        /// <summary>
        /// contentLists must hold at least one entry, since entry 0 is read at once. Rows are
        /// numbered from number upward: number 5 with three rows gives contentNo 5, 6 and 7. The
        /// method runs as a coroutine, so callers must yield it or start it.
        /// </summary>
        public IEnumerator SetInfo(List<OrganizationLessonListResponse.ContentList> contentLists, List<OrganizationLessonListResponse.MedalHistoryList> medalhist, Action<string, List<OrganizationLessonListResponse.VariationContentList>, List<OrganizationLessonListResponse.MedalHistoryList>> onVariation, int number)
        {
            // Only the tracking list used by GetNextPos is reset here.
            _contentList.Clear();

            ChangeIcon(contentLists[0].contentCase);
            ChangeName(contentLists[0].contentCase);
            _names[0].SetActive(contentLists[0].contentCase != (int)OrganizationLessonListResponse.ContentCase.AITALK);
            _names[1].SetActive(contentLists[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.AITALK);

            List<OrganizationLessonListResponse.ContentList> contentLists2 = new List<OrganizationLessonListResponse.ContentList>();
            // Keeps the first entry for each contentID in its original order. For example, IDs [7,
            // 7, 9] become [7, 9].
            if (contentLists[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.PRACTICE || contentLists[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING)
            {
                for (int i = 0; i < contentLists.Count; i++)
                {
                    if (!contentLists2.Any(x => x.contentID == contentLists[i].contentID))
                    {
                        contentLists2.Add((contentLists[i]));
                    }
                }
            }

            // Every other case passes all entries through, duplicates included.
            List<OrganizationLessonListResponse.ContentList> listLists = contentLists[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.PRACTICE || contentLists[0].contentCase == (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING ? contentLists2 : contentLists;

            for (int i = 0; i < listLists.Count; i++)
            {
                //2回目以降のコンテンツはPrefabからコピー
                StudyHomeLessonListContent content = i > 0 ? Instantiate(_baseContent, _contentRoot) : _baseContent;
                // Rows are added in index order, and GetNextPos relies on a row's index in this
                // list matching its position in the layout.
                _contentList.Add(content);
                // The flag is true only when a positive continuation ID is stored and it equals
                // this row's contentID.
                bool isContinuation = PlayData.Instance.continuationContentsId > 0
                    ? PlayData.Instance.continuationContentsId == listLists[i].contentID : false;
                // This writes into the shared entry object, so the caller's list sees the new
                // contentNo.
                listLists[i].contentNo = number + i;
                // The cleared flag checks the full, undeduplicated list. A row counts as cleared
                // if any entry with its contentID has clearCnt above zero.
                yield return content.SetInfo(listLists[i], medalhist, i, (title, id, medal) =>
                {
                    onVariation?.Invoke(title, id, medal);
                }, isContinuation,  contentLists.Where(x => x.contentID == listLists[i].contentID).Any(x => x.clearCnt > 0)  );
            }

            // The resize is started but not awaited, so SetInfo finishes before the height is
            // updated.
            StartCoroutine(ChangeSize());
        }
        private List<OrganizationLessonListResponse.ContentList> GetContentLists(List<OrganizationLessonListResponse.ContentList> contentLists)
        {
            List<OrganizationLessonListResponse.ContentList> ret = new List<OrganizationLessonListResponse.ContentList>();
            foreach (var group in contentLists.GroupBy(x => x.contentID))
            {
                var first = group.FirstOrDefault();
                ret.Add(first);
            }
            return ret;
        }
        private void ChangeIcon(int contentCase)
        {
            Sprite sprite = contentCase switch
            {
                (int)OrganizationLessonListResponse.ContentCase.AITALK => _iconSprites[3],
                (int)OrganizationLessonListResponse.ContentCase.LIGHTNING => _iconSprites[0],
                (int)OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => _iconSprites[1],
                (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING => _iconSprites[2],
                (int)OrganizationLessonListResponse.ContentCase.VARIATION => _iconSprites[4],
                (int)OrganizationLessonListResponse.ContentCase.PRACTICE => _iconSprites[2],
                _ => _iconSprites[0]
            };
            _icon.sprite = sprite;
        }

        private void ChangeName(int contentCase)
        {
           string text = contentCase switch
            {
                (int)OrganizationLessonListResponse.ContentCase.AITALK => "AI Conversation",
                (int)OrganizationLessonListResponse.ContentCase.LIGHTNING => "Vocabulary",
                (int)OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE => "Grammar",
                (int)OrganizationLessonListResponse.ContentCase.ROLEPLAYING => "ROLEPLAYING",
                (int)OrganizationLessonListResponse.ContentCase.VARIATION => "Variation",
                (int)OrganizationLessonListResponse.ContentCase.PRACTICE => "Practice",
                _ => ""
            };
            _itemText.text = text;
        }
        private IEnumerator ChangeSize()
        {
            // Waiting one frame gives the layout a chance to update _contentRoot's size before it
            // is read.
            yield return null;
            // The height is the content root's offset from the top plus its own height plus a 16
            // margin. For example, y = -80 and height 300 give 396.
            float height = Mathf.Abs(_contentRoot.anchoredPosition.y);
            height += _contentRoot.sizeDelta.y;
            
            Vector2 size = _root.sizeDelta;
            size.y = height + 16.0f;
            _root.sizeDelta = size;
        }

        private List<StudyHomeLessonListContent> _contentList = new List<StudyHomeLessonListContent>();

        
        /// <summary>
        /// With contentsId 0, the first row whose IsNext is true is chosen; otherwise the row with
        /// that ID is chosen. If no row matches, the method returns -1.
        /// </summary>
        public float GetNextPos(int contentsId = 0)
        {
            for (int i = 0; i < _contentList.Count; i++)
            {
                if (contentsId == 0 ? _contentList[i].IsNext() : _contentList[i].GetContentsId == contentsId)
                {
                    float height = _contentList[i].GetHeight();

                    // Rows are assumed to share one height, taken from the matched row. For
                    // example, offset 80, height 120, spacing 10 and i = 2 give 80 + 240 + 20 -
                    // 140 = 200.
                    return Mathf.Abs(_contentRoot.anchoredPosition.y) + (height * i) + (_verticalLayoutGroup.spacing * i) - 140.0f;
                }
            }

            return -1;
        }
    }
}
