/*
 * Implements a vertically scrolling list that creates cell objects only while CheckVisible reports
 * the content shorter than the visible window, then recycles them as the user scrolls.
 * VerticalViewController keeps the rows in m_tableData and the live cells in m_cells, ordered top
 * to bottom. UpdateContents builds the first cells and adds the height of rows left without a cell
 * to ContentHeight. OnScrollPosChanged moves a cell from one end of m_cells to the other and
 * rebinds it to the neighbouring row. TableViewCell is the per-row base whose Top, Bottom, Left
 * and Right properties read and place edges in anchored-position space, with y decreasing
 * downward.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;



#region VerticalViewController

//くるくる縦並びviewのクラス
public class VerticalViewController<T> : LayoutUGUIScrollSupport
{
    /// <summary>
    /// Source rows; each cell's m_dataIndex indexes into this list.
    /// </summary>
    protected List<T> m_tableData = new List<T>();
    /// <summary>
    /// Live cells in on-screen order, first is topmost; ReuseCells depends on this order when it
    /// moves cells between the ends.
    /// </summary>
    protected List<TableViewCell<T>> m_cells = new List<TableViewCell<T>>();

    RectTransform m_cashedRect;
    public RectTransform CashedRect
    {
        get
        {
            // Looks up the RectTransform once and reuses it afterwards.
            if (m_cashedRect == null)
            {
                m_cashedRect = GetComponent<RectTransform>();
            }
            return m_cashedRect;
        }
    }

    /// <summary>
    /// Visible window in content coordinates: y is its top edge and, since y decreases downward,
    /// its bottom edge is y - height.
    /// </summary>
    protected Rect m_visibleRect;
    public Rect VisibleRect
    {
        get { return m_visibleRect; }
    }

    [SerializeField]
    protected RectOffset m_visibleRectPadding;
    [SerializeField]
    protected GameObject m_cellBase;
    /// <summary>
    /// Size passed to AddViewV when a cell is added; the cell's own Height comes from
    /// CellHeightAtIndex instead.
    /// </summary>
    [SerializeField]
    protected float m_cellHeight = 110f;
    [SerializeField]
    protected float m_cellWidth = 350f;
    [SerializeField]
    protected TexUVFilePack m_texUVFilePackList;

    private LayoutUGUIRuntime m_runTime;
    private TexUVListManager[] m_uvManagerList;

    [SerializeField]
    protected Vector3 m_position = Vector3.zero;
    [SerializeField]
    protected Vector3 m_scale = Vector3.one;

    /// <summary>
    /// When true, ResetData destroys cells and UpdateContents creates new ones; when false, cells
    /// are hidden on reset and later repositioned and rebound by ResetCells.
    /// </summary>
    [SerializeField]
    protected bool m_isCreated = true;

    //------------------------
    protected Vector2 m_prevScrollPos;



    protected virtual void Start()
    {
        // Without this subscription, scrolling never recycles cells.
        ScrollRect.onValueChanged.AddListener(OnScrollPosChanged);
    }

    protected virtual float CellHeightAtIndex(int index)
    {
        // A subclass that does not override this gives every cell height 0 and adds nothing to
        // ContentHeight for rows without a cell.
        return 0f;
    }
    
    protected virtual TableViewCell<T> CreateCellForIndex(int index)
    {
        var cell = Object.Instantiate(m_cellBase);

        var viewCell = cell.GetComponent<TableViewCell<T>>();


        // With a texture pack, the cell is placed later by the UpdateLoad coroutine;
        // StartCoroutine runs it up to its first yield at once, so it copies m_runTime before the
        // next created cell overwrites the field.
        if (m_texUVFilePackList != null)
        {
            m_runTime = cell.GetComponent<LayoutUGUIRuntime>();
            // m_uvManagerList is built in UpdateContents, which therefore has to run before cells
            // are created on this path.
            m_runTime.Initialize(m_uvManagerList);
            StartCoroutine("UpdateLoad");
        }
        else
        {
            AddViewV(cell, m_cellWidth, m_cellHeight);
            UpdateVisibleRect();
        }
        // Binding happens before the cell joins m_cells, so an index past the end of the data
        // still leaves an inactive cell in the list.
        UpdateCellForIndex(viewCell, index);
        m_cells.Add(viewCell);

        return viewCell;
    }


    protected virtual void UpdateCellForIndex(TableViewCell<T> cell, int index)
    {

        cell.m_dataIndex = index;

        // An index from 0 to Count-1 shows and fills the cell; anything else, such as -1 or Count,
        // hides it but keeps the index.
        if ( cell.m_dataIndex >= 0 && ( cell.m_dataIndex <= m_tableData.Count - 1))
        {
            cell.gameObject.SetActive(true);

            cell.UpdateContent(m_tableData[index]);

            cell.Height = CellHeightAtIndex(index);
            cell.Width = m_cellWidth;
        }
        else
        {
            cell.gameObject.SetActive(false);
        }
    }

    private void FillVisibleRectWithCells()
    {
        // There is nothing to extend from without cells; the first cells come from UpdateContents.
        if (m_cells.Count < 1)
        {
            return;
        }
        var lastCell = m_cells[m_cells.Count - 1];
        int nextIndex = lastCell.m_dataIndex + 1;
        Vector2 nextPos = lastCell.Bottom;

        BeginAddView();
        // rect(y)がCellより大きい間　
        while (nextIndex < m_tableData.Count && nextPos.y >= m_visibleRect.y - m_visibleRect.height)
        {
            var cell = CreateCellForIndex(nextIndex);

            cell.Top = nextPos;

            ContentHeight -= CellHeightAtIndex(nextIndex);

            nextIndex = cell.m_dataIndex + 1;
            nextPos = cell.Bottom;
        }
        EndAddView();
    }

    public void UpdateVisibleRect()
    {
        m_visibleRect.x = ScrollContent.anchoredPosition.x + m_visibleRectPadding.left;
        // Content moves up as the list scrolls down, so negating its y gives the window top in
        // cell coordinates; content at y 250 with top padding 10 gives -240.
        m_visibleRect.y = -ScrollContent.anchoredPosition.y + m_visibleRectPadding.top;
        // Padding on both sides widens and heightens the window, so cells just outside the view
        // still count as visible.
        m_visibleRect.width = CashedRect.rect.width + m_visibleRectPadding.left + m_visibleRectPadding.right;
        m_visibleRect.height = CashedRect.rect.height + m_visibleRectPadding.top + m_visibleRectPadding.bottom;
    }

    public void OnScrollPosChanged(Vector2 scrollPos)
    {
        // With no data the scroll position is not recorded and no cell moves.
        if (m_tableData.Count > 0)
        {
            UpdateVisibleRect();
            // A drop in normalized y means scrolling toward the end of the list (direction 1); any
            // other change, including an equal value, is treated as -1.
            ReuseCells(scrollPos.y < m_prevScrollPos.y ? 1 : -1);
            m_prevScrollPos = scrollPos;
        }
    }

    private void ReuseCells(int scrollDir)
    {
        if (scrollDir > 0)
        {
            var topCell = m_cells[0];
            // When the top cell's bottom edge lies above the window top, it has scrolled fully
            // out; it is rebound to the row after the last cell and placed beneath it. Only one
            // cell moves per event, and FillVisibleRectWithCells then fills any gap left below.
            if (topCell.Bottom.y > m_visibleRect.y)
            {
                var lastCell = m_cells[m_cells.Count - 1];
                UpdateCellForIndex(topCell, lastCell.m_dataIndex + 1);
                topCell.Top = lastCell.Bottom;

                // Inserting at the end and then removing index 0 rotates the list so m_cells stays
                // in top-to-bottom order.
                m_cells.Insert(m_cells.Count, topCell);
                m_cells.RemoveAt(0);
                topCell = m_cells[0];
            }
            FillVisibleRectWithCells();
        }
        else if (scrollDir < 0)
        {
            var bottomCell = m_cells[m_cells.Count - 1];

            // Mirror case: a bottom cell whose top edge is below the window's bottom edge is moved
            // above the current top cell.
            if (bottomCell.Top.y < m_visibleRect.y - m_visibleRect.height)
            {

                var topCell = m_cells[0];
                // A top edge at or above 0 means the first cell already sits at the content
                // origin, so no cell is moved above it.
                if (topCell.Top.y >= 0f)
                {
                    return;
                }
                UpdateCellForIndex(bottomCell, topCell.m_dataIndex - 1);
                bottomCell.Bottom = topCell.Top;

                m_cells.Insert(0, bottomCell);
                m_cells.RemoveAt(m_cells.Count - 1);
                bottomCell = m_cells[m_cells.Count - 1];
            }
        }
    }

    protected void UpdateContents()
    {
        UpdateVisibleRect();

        // The UV manager is created once and kept for later calls.
        if (m_texUVFilePackList != null && m_uvManagerList == null)
        {
            m_uvManagerList = new TexUVListManager[] { m_texUVFilePackList.CreateUvManager() };
        }

        BeginAddView();

        // Each row either gets a new cell while CheckVisible holds or only adds its height to
        // ContentHeight.
        if (m_isCreated)
        {
            for (int i = 0; i < m_tableData.Count; i++)
            {
                if (CheckVisible())
                {
                    CreateCellForIndex(i);
                }
                else
                {
                    ContentHeight += CellHeightAtIndex(i);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_tableData.Count; i++)
            {
                // Rows that already have a cell keep it; ResetCells positions and rebinds it, and
                // its height is added here.
                if (m_cells.Count > i)
                {
                    ResetCells(i);
                    ContentHeight += CellHeightAtIndex(i);
                }
                else if (CheckVisible())
                {
                    CreateCellForIndex(i);
                }
                else
                {
                    ContentHeight += CellHeightAtIndex(i);
                }
            }
        }

        EndAddView();

        // Returns the view to the top after a rebuild.
        ScrollRect.verticalNormalizedPosition = 1f;
    }

    public void UpdateCells()
    {
        var cellCount = m_cells.Count;
        for (int i = 0; i < cellCount; i++)
        {
            // Rebinds each cell to its own row, picking up changes to m_tableData without moving
            // cells.
            UpdateCellForIndex(m_cells[i], m_cells[i].m_dataIndex);
        }
    }

    private IEnumerator UpdateLoad()
    {
        var runTime = m_runTime;

        // Waits one frame when the runtime is not ready, then continues without checking again.
        if (!runTime.IsReady)
        {
            yield return null;
        }

        var sets = runTime.CollectUseTextureSet(new TexUVFilePack[] { m_texUVFilePackList });

        runTime.PasteTexture(sets);
        runTime.IsUpdate = true;

        // Passing false keeps the local position and scale set next relative to the scroll
        // content.
        runTime.transform.SetParent(ScrollContent, false);
        runTime.transform.localPosition = m_position;
        runTime.transform.localScale = m_scale;

        AddViewV(runTime.gameObject, m_cellWidth, m_cellHeight);

        UpdateVisibleRect();
    }

    public bool CheckVisible()
    {
        // Once accumulated content reaches the visible height, later rows are counted but not
        // created.
        return m_visibleRect.height > ContentHeight;
    }

    public void ResetData()
    {
        if (m_isCreated)
        {
            m_tableData.Clear();

            int count = m_cells.Count;
            for (int i = 0; i < count; i++)
            {
                Destroy(m_cells[i].gameObject);
            }
            m_cells.Clear();
        }
        else
        {
            m_tableData.Clear();

            int count = m_cells.Count;
            for (int i = 0; i < count; i++)
            {
                m_cells[i].gameObject.SetActive(false);
            }

        }

        // Cleared so the next UpdateContents counts heights from zero.
        ContentHeight = 0;
    }

    private void ResetCells(int index)
    {
        Vector2 pos;

        // The first cell starts at the content origin and each later cell goes under the previous
        // one's bottom edge, so cells must be reset in index order.
        if (index == 0)
        {
            pos = new Vector2(0f, 0f);
        }
        else
        {
            pos = m_cells[index - 1].Bottom;
        }

        m_cells[index].Top = pos;

        UpdateCellForIndex(m_cells[index], index);
    }
}
#endregion


#region TableViewCell

/// <summary>
/// Base for row views; subclasses override UpdateContent to show one data item.
/// </summary>
public class TableViewCell<T> : MonoBehaviour
{
    // よくわからない変数なのでカプセル化する
    public int m_dataIndex { get; set; }

    // この上のかっこ内を埋める関数
    public virtual void UpdateContent(T data)
    {
    }

    RectTransform m_cashedRect;
    public RectTransform CashedRect { get { if (m_cashedRect == null) { m_cashedRect = GetComponent<RectTransform>(); } return m_cashedRect; } }

    /// <summary>
    /// Height and Width edit sizeDelta, which equals the rect size only when the anchors coincide.
    /// </summary>
    public float Height { get { return CashedRect.sizeDelta.y; } set { var newVal = CashedRect.sizeDelta; newVal.y = value; CashedRect.sizeDelta = newVal; } }
    public float Width { get { return CashedRect.sizeDelta.x; } set { var newVal = CashedRect.sizeDelta; newVal.x = value; CashedRect.sizeDelta = newVal; } }

    /// <summary>
    /// Top and Bottom add the y of local corner 1 (top-left) or corner 3 (bottom-right) to
    /// anchoredPosition, so the pivot is accounted for; height 110 with pivot y 0.5 puts Top 55
    /// above anchoredPosition.
    /// </summary>
    public Vector2 Top { get { var offsetY = new Vector3[4]; CashedRect.GetLocalCorners(offsetY); return CashedRect.anchoredPosition + new Vector2(0f, offsetY[1].y); } set { var offsetY = new Vector3[4]; CashedRect.GetLocalCorners(offsetY); CashedRect.anchoredPosition = value - new Vector2(0f, offsetY[1].y); } }
    public Vector2 Bottom { get { var offsetY = new Vector3[4]; CashedRect.GetLocalCorners(offsetY); return CashedRect.anchoredPosition + new Vector2(0f, offsetY[3].y); } set { var offsetY = new Vector3[4]; CashedRect.GetLocalCorners(offsetY); CashedRect.anchoredPosition = value - new Vector2(0f, offsetY[3].y); } }

    /// <summary>
    /// Right and Left use the x of corners 3 and 1 in the same way, so setting either edge moves
    /// the whole rect.
    /// </summary>
    public Vector2 Right { get { var offsetX = new Vector3[4]; CashedRect.GetLocalCorners(offsetX); return CashedRect.anchoredPosition + new Vector2(offsetX[3].x, 0f); } set { var offsetX = new Vector3[4]; CashedRect.GetLocalCorners(offsetX); CashedRect.anchoredPosition = value - new Vector2(offsetX[3].x, 0f); } }
    public Vector2 Left { get { var offsetX = new Vector3[4]; CashedRect.GetLocalCorners(offsetX); return CashedRect.anchoredPosition + new Vector2(offsetX[1].x, 0f); } set { var offsetX = new Vector3[4]; CashedRect.GetLocalCorners(offsetX); CashedRect.anchoredPosition = value - new Vector2(offsetX[1].x, 0f); } }

}
#endregion
