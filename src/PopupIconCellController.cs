/*
 * One selectable or display-only cell in the icon list popup. SetUp must run before Unity calls
 * Start, because Start reads the item's count and id to set up the stack display and the initial
 * selection. Cells coordinate through their shared parent transform and through
 * PlayData.Instance.isUserIcon. A click on a Profile cell selects it, deselects its siblings,
 * writes the chosen item into PlayData, and enables the large popup's OK button only when the
 * choice differs from the icon saved at Start.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupIconCellController : PrefabObjectBase
{
    public enum CellType
    {
        Profile, //アイコンセレクトタイプ。iconが１個しかない場合はストック表示なしに
        Inventory,//在庫管理タイプ。選択できないようにして、ストック数表示はかならず。
    }

    [SerializeField]
    private UguiInfoComponent m_button;
    //アイコン
    [SerializeField]
    private ImageEx m_userIconImage;
    //スタック
    [SerializeField]
    private UguiInfoComponent m_stack;
    //スタック数
    [SerializeField]
    private LayoutUGUINumber m_stackNum;
    //選択判定用
    [SerializeField]
    private UguiInfoComponent m_selectFrame;

    private CellType m_celltype;//いれもの種類
    private Item m_iconInfo;
    /// <summary>
    /// Snapshot of PlayData.Instance.isUserIcon taken in Start; a click compares against it to
    /// decide whether anything changed.
    /// </summary>
    private Item m_bkiconInfo;
    private int m_buttonIndex;



    private void Start()
    {
        m_button.GetComponent<LayoutUGUIButton>().onClick.AddListener(CellButton_OnClick);

        // A count of one or less hides every stack view, so a single copy shows no stock number.
        // For example, num 3 shows the number 3.
        if(m_iconInfo.num <=1)
        {
            AbsoluteLayout stackLayout = m_stack.View as AbsoluteLayout;
            for( int i = 0; i < stackLayout.viewCount; i++)
            { 
                stackLayout[i].StartAnimGoStop("non");
            }
            
        }
        else
        {
            m_stackNum.SetNumber(m_iconInfo.num);
        }

        // Taken before any click on this cell, so it holds the icon that was current when the cell
        // started.
        m_bkiconInfo = PlayData.Instance.isUserIcon;

        //プロフィールなら現在のプロフィール情報と照合
        if(m_iconInfo.itemId == PlayData.Instance.isUserIcon.itemId)
        {
            //選ばれている。情報更新しない。
            gameObject.transform.Find("bt_icon_list (AbsoluteLayout)/oth_list_sele_l_symbol (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop("go_bot_on_k01");
            ButtonSelect(true);
        }
        else
        {
            ButtonSelect(false);
        }

        //在庫タイプの場合は全部選択できないようにする。
        if(m_celltype == CellType.Inventory)
        {
            m_button.GetComponent<LayoutUGUIButton>().SetValid(false);
        }
        
    }

    public void SetUp(int index, Item item, CellType type)
    {
        m_iconInfo = item;
        m_buttonIndex = index;
        m_celltype = type;
        // The item id is zero-padded to four digits for the icon lookup, so id 7 becomes "0007".
        m_userIconImage.sprite = DataManager.Instance.GetIcon("0000",item.itemId.ToString("0000"));
        
    }

    public void CellButton_OnClick()
    {
        //選択できないタイプならリターン
        if(m_celltype == CellType.Inventory)
        {
            // Inventory cells never change the selection or the OK button.
            return;
        }
        
        
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        ButtonSelect(true);
        //他のボタンの選択を解除
        foreach (Transform childTransform in this.transform.parent)
        {
            // Every sibling under the parent must carry this component, or GetComponent returns
            // null and this call throws. Siblings are matched by index, so duplicate indices would
            // stay selected.
            if (childTransform.gameObject.GetComponent<PopupIconCellController>().GetIndex() != m_buttonIndex)
            {
                childTransform.gameObject.GetComponent<PopupIconCellController>().ButtonSelect(false);
            }
        }

        //変更した時にOKボタンを押せるようにします
        if(m_bkiconInfo.itemId != m_iconInfo.itemId)
        {
            // The OK button is enabled only when the chosen item id differs from the snapshot.
            // Choosing the original icon again disables it and restores the snapshot into
            // PlayData.
            PopupManager.GetPopupLarge().GetComponent<PopupL_Controller>().SetValidOkButton(true);
            PlayData.Instance.isUserIcon = m_iconInfo;
        }
        else
        {
            PopupManager.GetPopupLarge().GetComponent<PopupL_Controller>().SetValidOkButton(false);
            PlayData.Instance.isUserIcon = m_bkiconInfo;
        }
        
    }

    public int GetIndex()
    {
        return m_buttonIndex;
    }

    public void ButtonSelect(bool value)
    {
        //在庫タイプは効果なし
        if (m_celltype == CellType.Inventory) return;

        if(value)
            m_selectFrame.View.StartAnimLoopFrame(0, 47);
        else
            m_selectFrame.View.StartAnimGoStop("non");
    }
}
