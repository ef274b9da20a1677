/*
 * Drives the collection screen. Start builds a vertical recycling scroll list of six-cell rows and
 * fills it with every collection entry from the inventory data. Choosing a dropdown option plays
 * the exit animation and waits for it to end. It then rebuilds the rows from the filtered list,
 * scrolls to the top and plays the entry animation. Fade callbacks registered with the home
 * manager play the same entry and exit animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem.Gfx;
using System.Linq;

namespace Project.Home {
	public class CollectionController : PrefabObjectBase {
        [SerializeField]
        public UguiInfoComponent m_base;
        
		[SerializeField]
		public ScrollRectEx m_scrollArea;

        [SerializeField]
        private Dropdown m_sortDropDown;

        /// <summary>
        /// The values must follow the dropdown option indices, because the selected index is cast
        /// straight to this enum.
        /// </summary>
        private enum FilterType {
            All,
            Furnitures,
            Sundries,
            Walls,
            Rugs,
        }
		
		private ReuseScrollRect isReuseScrollRect;

        /// <summary>
        /// The full, unfiltered source list; every filter starts from it.
        /// </summary>
        private List<CollectionData> m_collectionDataLists = new List<CollectionData>();

        /// <summary>
        /// The rows built by the last LoadData call and handed to the scroll list.
        /// </summary>
        private List<CollectionColumnData> m_collectionColumnLists = new List<CollectionColumnData>();

		private void Start()
		{
			HomeManager.Instance().SetFadeInAction(()=>{
                this.ScrollAnimation(true);
            });

            HomeManager.Instance().SetFadeOutAction(()=>{
                this.ScrollAnimation(false);
            });

            m_sortDropDown.onValueChanged.AddListener(this.SortDropdown_OnValueChanged);

            this.m_base.View.StartAnimGoStop("st_wait_k01");

            {
				GameObject obj = DataManager.Instance.GetCollectionsColumn();
                
                // ReuseScrollRect is only added here at runtime, so LoadData must not run before
                // this block.
                isReuseScrollRect = base.gameObject.AddComponent<ReuseScrollRect>();
                
                isReuseScrollRect.SetScrollRect(
                    this.m_scrollArea, 
                    obj, 
                    Project.Common.ReuseScrollRect.Direction.Vertical
                );

                // Twelve row objects are instantiated and reused as the list scrolls.
                isReuseScrollRect.SetInstantiatedItemCount(12);
            }

            this.m_collectionDataLists = HomeManager.Instance().isInventoryApiData.isCollectionDatas;
            this.LoadData(this.m_collectionDataLists);

            this.isReady = true;
		}

        public void ScrollAnimation(bool isEntry) {
            if(isEntry) {
                this.m_base.View.StartAnimGoStop("go_in", "st_in");
            } else {
                this.m_base.View.StartAnimGoStop("go_out", "st_out");
            }
        }

        private void SortDropdown_OnValueChanged(int value) {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            FilterType type = (FilterType)value;

            StartCoroutine(this.ChangeCollectionType(type));
        }

        private IEnumerator ChangeCollectionType(FilterType type) {
            // The dropdown stays disabled until the rebuild ends, so a second choice cannot start
            // an overlapping run.
            this.m_sortDropDown.interactable = false;

            yield return new WaitForSeconds(0.1f);

            this.ScrollAnimation(false);

            // Waits until the exit animation stops, then one more frame, before swapping the data.
            while(this.m_base.View.IsPlaying()) {
                yield return null;
            }
            yield return null;

            InteriorData.Category category = InteriorData.Category.NewItem;
            List<CollectionData> dataList = new List<CollectionData>();
            switch(type) {
                case FilterType.All:
                    // All reuses the source list in its original order, while each other filter
                    // keeps one category sorted by index. The initial NewItem value of category is
                    // only left in place for All, where it is not read.
                    dataList = this.m_collectionDataLists;
                    break;
                case FilterType.Furnitures:
                    category = InteriorData.Category.Furniture;
                    dataList = this.m_collectionDataLists.Where<CollectionData>(a => a.category == category).OrderBy(a => a.index).ToList();
                    break;
                case FilterType.Sundries:
                    category = InteriorData.Category.Sundries;
                    dataList = this.m_collectionDataLists.Where<CollectionData>(a => a.category == category).OrderBy(a => a.index).ToList();
                    break;
                case FilterType.Walls:
                    category = InteriorData.Category.Wall;
                    dataList = this.m_collectionDataLists.Where<CollectionData>(a => a.category == category).OrderBy(a => a.index).ToList();
                    break;
                case FilterType.Rugs:
                    category = InteriorData.Category.Rug;
                    dataList = this.m_collectionDataLists.Where<CollectionData>(a => a.category == category).OrderBy(a => a.index).ToList();
                    break;
            }

            this.LoadData(dataList);

            // A value of 1 is the top of a vertical scroll rect.
            this.m_scrollArea.verticalNormalizedPosition = 1f;

            this.ScrollAnimation(true);
            this.m_sortDropDown.interactable = true;
        }

        private void LoadData(List<CollectionData> dataList) {
            // Both the scroll list's items and the row list are cleared before rebuilding.
            isReuseScrollRect.ClearItemData();

            this.m_collectionColumnLists.Clear();
            int slot = 0;

            // With 14 entries, slots fill two rows of 6, and the remaining 2 form a third row that
            // is added at the last index. With 12 entries, slot is 0 at the end, so only two rows
            // are added. An empty list adds no rows.
            CollectionColumnData columnData = new CollectionColumnData();
            for(int i = 0; i < dataList.Count; i++) {
                CollectionCellData data = new CollectionCellData();
                data.m_id = dataList[i].id;
                data.isOpenFlg = dataList[i].isOpen;

                columnData.m_columnDataList[slot] = data;
                
                slot++;

                if(slot >= 6) {
                    this.m_collectionColumnLists.Add(columnData);
                    slot = 0;
					
                    columnData = new CollectionColumnData();
                }

                // Adds the partial last row. When the count is a multiple of six, slot is 0 here,
                // so no empty row is added.
                if((i + 1) >= dataList.Count && slot != 0) {
                    this.m_collectionColumnLists.Add(columnData);
                }
            }

            for(int i = 0; i < this.m_collectionColumnLists.Count; i++) {
                isReuseScrollRect.AddItemDataOnly(this.m_collectionColumnLists[i]);
            }
            // Rows are queued with AddItemDataOnly, and the list is refreshed once here.
            isReuseScrollRect.AddItemUpData();
        }
	}
}
