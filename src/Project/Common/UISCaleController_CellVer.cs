/*
 * Scales a cell's RectTransform once in Start, by its size relative to a default of 500 by 85.
 */
using UnityEngine;

namespace Project.Common
{
    public class UIScaleController_CellVer : MonoBehaviour
    {
        // リッチテキストのデフォルトheight
        float m_defaultHeight = 85;
        // リッチテキストのデフォルトwidth
        float m_defaultWidth = 500;

        void Start()
        {
            //自身のRectTransformから縦横幅を取得
            var myRectTransform = this.gameObject.GetComponent<RectTransform>();
            var fixSize = myRectTransform.sizeDelta;
            float SizeDate;
            // Widths above the default take 0.03 off the x scale. For example, width 600 and
            // height 85 give a scale of (1.17, 1, 1).
            if (fixSize.x > m_defaultWidth)
            {
                SizeDate = 0.03f;
            }
            else { SizeDate = 0; }
            myRectTransform.localScale = new Vector3(fixSize.x / m_defaultWidth - SizeDate, fixSize.y / m_defaultHeight, 1); //リッチテキストの見た目を残して最大

        }
    }
}
