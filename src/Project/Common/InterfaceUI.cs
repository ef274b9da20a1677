/*
 * Builds uGUI objects from code. SetType maps a preset to anchorMin, anchorMax and pivot, then
 * applies position and size. The CreateUI, CreateImage and CreateText overloads build on the
 * simpler ones and call SetType when a preset is given. CreateScrollView assembles a vertical
 * ScrollRect from these helpers, and InterfaceButton makes a parentless button with a centred
 * black label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// RectTransform の基準位置（アンカーとピボット）
    /// </summary>
    public enum InterfaceRectTransformType
    {
        /// <summary>親いっぱいに伸ばす（位置・サイズは伸ばした状態からの差分）</summary>
        Free,
        /// <summary>横だけ親いっぱい、縦は中央</summary>
        FreeCenter,
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        /// <summary>
        /// MiddleCenter has no case in SetType; it falls to the default branch, which uses the same
        /// centre values.
        /// </summary>
        MiddleCenter,
        LowerLeft,
    }

    /// <summary>
    /// RectTransform の配置設定
    /// </summary>
    public static class InterfaceRectTransform
    {
        /// <summary>
        /// With Free, the anchors span the parent, so size is an offset: size (-20,-20) leaves a
        /// 10-unit margin on every side. With a single-point preset, size is the real width and
        /// height. Example: UpperRight with pos (-10,-10) puts the top-right corner 10 units in
        /// from the parent's corner.
        /// </summary>
        public static void SetType(RectTransform rect, InterfaceRectTransformType type, Vector2 pos, Vector2 size)
        {
            Vector2 min, max, pivot;
            switch (type)
            {
                case InterfaceRectTransformType.Free:
                    min = Vector2.zero; max = Vector2.one; pivot = new Vector2(0.5f, 0.5f);
                    break;
                case InterfaceRectTransformType.FreeCenter:
                    // The anchors stretch horizontally at mid-height, so size.x is an offset from
                    // the parent's width and size.y is an absolute height.
                    min = new Vector2(0f, 0.5f); max = new Vector2(1f, 0.5f); pivot = new Vector2(0.5f, 0.5f);
                    break;
                case InterfaceRectTransformType.UpperLeft:
                    min = max = pivot = new Vector2(0f, 1f);
                    break;
                case InterfaceRectTransformType.UpperCenter:
                    min = max = pivot = new Vector2(0.5f, 1f);
                    break;
                case InterfaceRectTransformType.UpperRight:
                    min = max = pivot = new Vector2(1f, 1f);
                    break;
                case InterfaceRectTransformType.MiddleLeft:
                    min = max = pivot = new Vector2(0f, 0.5f);
                    break;
                case InterfaceRectTransformType.LowerLeft:
                    min = max = pivot = new Vector2(0f, 0f);
                    break;
                default:
                    min = max = pivot = new Vector2(0.5f, 0.5f);
                    break;
            }
            // Anchors and pivot are set first because anchoredPosition and sizeDelta are measured
            // against them; setting them afterwards keeps exactly the values passed in.
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.pivot = pivot;
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
        }
    }

    /// <summary>
    /// 実行時に作る UI 部品（デバッグ画面や結果一覧など）
    /// </summary>
    public static class InterfaceUI
    {
        /// <summary>
        /// CreateText loads this Resources path again for every label it creates.
        /// </summary>
        const string FONT_PATH = "Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R";

        /// <summary>
        /// 空の UI オブジェクトを親の中央に作る
        /// </summary>
        public static RectTransform CreateUI(RectTransform parent, string name)
        {
            var rect = new GameObject(name).GetComponent<RectTransform>();
            // worldPositionStays false keeps the new object's local values, so it lands at the
            // parent's origin instead of keeping its world placement.
            rect.SetParent(parent, false);
            return rect;
        }

        public static RectTransform CreateUI(RectTransform parent, string name, InterfaceRectTransformType type, Vector2 pos, Vector2 size)
        {
            var rect = CreateUI(parent, name);
            InterfaceRectTransform.SetType(rect, type, pos, size);
            return rect;
        }

        /// <summary>
        /// 画像（Resources のパスからスプライトを読む）
        /// </summary>
        public static Image CreateImage(RectTransform parent, string name, string spritePath)
        {
            // Resources.Load returns null when nothing is at the path, which leaves the Image
            // without a sprite.
            return CreateImage(parent, name, Resources.Load<Sprite>(spritePath));
        }

        public static Image CreateImage(RectTransform parent, string name, Sprite sprite)
        {
            var image = CreateUI(parent, name).gameObject.AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        public static Image CreateImage(RectTransform parent, string name, Sprite sprite, InterfaceRectTransformType type, Vector2 pos, Vector2 size)
        {
            var image = CreateImage(parent, name, sprite);
            InterfaceRectTransform.SetType(image.rectTransform, type, pos, size);
            return image;
        }

        /// <summary>
        /// 文字
        /// </summary>
        public static Text CreateText(RectTransform parent, string name, string text)
        {
            var label = CreateUI(parent, name).gameObject.AddComponent<Text>();
            // A uGUI Text draws nothing without a font, so each label gets the fixed font here.
            label.font = Resources.Load<Font>(FONT_PATH);
            label.text = text;
            return label;
        }

        public static Text CreateText(RectTransform parent, string name, string text, InterfaceRectTransformType type, Vector2 pos, Vector2 size)
        {
            var label = CreateText(parent, name, text);
            InterfaceRectTransform.SetType(label.rectTransform, type, pos, size);
            return label;
        }

        public static Text CreateText(RectTransform parent, string name, string text, InterfaceRectTransformType type, Vector2 pos, Vector2 size, Color color)
        {
            // This overload builds through the positioned overload and only adds the colour.
            var label = CreateText(parent, name, text, type, pos, size);
            label.color = color;
            return label;
        }

        /// <summary>
        /// 親いっぱいの縦スクロール（name/Viewport/Content）。Content は VerticalLayoutGroup で並び、中身の高さに伸びる。
        /// isBackground なら全面に背景画像を置き、余白でもドラッグを受ける
        /// </summary>
        public static ScrollRect CreateScrollView(RectTransform parent, string name, bool isBackground = false)
        {
            // Free with zero position and zero size makes the scroll view exactly fill its parent.
            var rect = CreateUI(parent, name, InterfaceRectTransformType.Free, Vector2.zero, Vector2.zero);
            if (isBackground)
            {
                rect.gameObject.AddComponent<Image>();
            }
            var scroll = rect.gameObject.AddComponent<ScrollRect>();

            var viewport = CreateUI(rect, "Viewport", InterfaceRectTransformType.Free, Vector2.zero, Vector2.zero);
            // RectMask2D clips rows that scroll outside the viewport.
            viewport.gameObject.AddComponent<RectMask2D>();

            // Content is pinned to the viewport top, and its width is the parent's width read once
            // here, so later parent resizes don't change it. Its height starts at 0 and is driven
            // by the fitter.
            var content = CreateUI(viewport, "Content", InterfaceRectTransformType.UpperCenter, Vector2.zero, new Vector2(parent.rect.width, 0f));
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            var fitter = content.gameObject.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            scroll.content = content;
            scroll.horizontal = false;
            scroll.vertical = true;
            return scroll;
        }
    }

    /// <summary>
    /// 実行時に作るボタン（Image と Button、子に "Text"）
    /// </summary>
    public static class InterfaceButton
    {
        public static RectTransform Make(string name, InterfaceRectTransformType type, Vector2 pos, Vector2 size, string text)
        {
            // A null parent leaves the button at the scene root, outside any canvas, until it is
            // reparented.
            var rect = InterfaceUI.CreateUI(null, name, type, pos, size);
            rect.gameObject.AddComponent<Image>();
            rect.gameObject.AddComponent<Button>();

            // The label stretches over the whole button and draws black centred text.
            var label = InterfaceUI.CreateText(rect, "Text", text, InterfaceRectTransformType.Free, Vector2.zero, Vector2.zero, Color.black);
            label.alignment = TextAnchor.MiddleCenter;
            return rect;
        }
    }
}
