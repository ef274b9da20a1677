/*
 * Builds an on-screen placement preview for one interior item on a grid, where each cell spans
 * 62.5 UI units, and keeps it in step as the item is moved, rotated or marked valid or invalid.
 * Create makes the grid rect, loads a layout prefab and starts UpdateLoad. That coroutine waits
 * for the layout, pastes textures and creates the tinted back image, the item sprite, any child
 * sprites and the put animation. Rotation, SetStatus and DestroyView use info, backImage and
 * isImageEx, which are null until UpdateLoad has run past its wait loop. Update pulses the back
 * image and the item image on a two-second cycle, and DestroyView tears everything down once the
 * put-away animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
    public class InteriorMoveController : MonoBehaviour
    {
        /// <summary>
        /// Root rect of the preview, created in Create and sized to the item's image in cells; the
        /// layout prefab and the back image are parented under it.
        /// </summary>
        public RectTransform isGrid;
        /// <summary>
        /// Holds the single UV manager built from texUVListPack; it is handed to
        /// runtime.Initialize.
        /// </summary>
        TexUVListManager[] texUVManagerList;
        LayoutUGUIRuntime runtime;
        TexUVFilePack texUVListPack;

        /// <summary>
        /// GridInfo taken from the layout prefab in UpdateLoad; it drives the put and put-away
        /// animations.
        /// </summary>
        GridInfo info;

        public InteriorView.Item isItem;

        /// <summary>
        /// Image found inside the layout prefab that shows the item's own sprite; Destroy is called
        /// on the sprites it holds, and on their textures, before each replacement.
        /// </summary>
        ImageEx isImageEx;
        /// <summary>
        /// Overlay image created by SetTurnPartsImage when both turn parts of a direction are
        /// present; MakeImage and DestroyView free it together with its sprite and texture.
        /// </summary>
        Image isSideImage;

        /// <summary>
        /// Added to isImageEx's object so that Update can pulse the item's alpha without touching
        /// its colour.
        /// </summary>
        CanvasGroup isImageCanvsGroup;

        List<InteriorImage> isChildImages = new List<InteriorImage>();
        /// <summary>
        /// Tinted highlight sized to the item's hit size; SetStatus sets its RGB and Update sets
        /// its alpha.
        /// </summary>
        Image backImage;

        public Status isStatus;

        /// <summary>
        /// Alpha pulse over two seconds: 0.3 at t=0, 0.8 at t=1 and back to 0.3 at t=2, so the
        /// value repeats cleanly when deltaTime wraps.
        /// </summary>
        AnimationCurve backCurve = new AnimationCurve(
                  new Keyframe(0.0f, 0.3f, 0f, 0f)
                , new Keyframe(1f, 0.8f, 0f, 0f)
                , new Keyframe(2f, 0.3f, 0f, 0f));

        /// <summary>
        /// Time in seconds within the current pulse cycle, kept in [0, 2) by Update.
        /// </summary>
        float deltaTime;

        public class InteriorImage
        {
            public Image isBase;
            public Image isSideImage;
        }

        public enum Status
        {
            OK,
            NG,
        }

        /// <summary>
        /// Creates the grid rect at the item's cell point and starts the asynchronous load; e.g. a
        /// 2x3 image at point (4,1) gives size (125, 187.5) and position (250, 62.5).
        /// </summary>
        public void Create(RectTransform inParent, InteriorView.Item inItem)
        {
            isItem = inItem;

            Vector2Int imageSize = isItem.isDataFormat.GetImage(isItem.isDirection);

            var baseRect = InterfaceUI.CreateUI(inParent, isItem.isDataFormat.itemId);

            var setImageSize = new Vector2(62.5f * imageSize.x, 62.5f * imageSize.y);
            var basePoint = new Vector2(62.5f * isItem.isPoint.x, 62.5f * isItem.isPoint.y);

            InterfaceRectTransform.SetType(baseRect, InterfaceRectTransformType.MiddleCenter, new Vector2(basePoint.x, basePoint.y), setImageSize);

            // An override-sorting canvas with order 1000 draws the preview above other UI that
            // uses lower sorting orders.
            var c = baseRect.gameObject.AddComponent<Canvas>();
            c.overrideSorting = true;
            c.sortingOrder = 1000;

            isGrid = baseRect;

            var prefab = Instantiate(Resources.Load("Prefabs/040_Home/grid/root_grid_light_layout_root") as GameObject);
            runtime = prefab.GetComponent<LayoutUGUIRuntime>();

            texUVListPack = Resources.Load<TexUVFilePack>("Prefabs/040_Home/grid/TexUVFilePack");
            texUVManagerList = new TexUVListManager[] { texUVListPack.CreateUvManager() };

            // Initializeメソッドを呼んでください。
            runtime.Initialize(texUVManagerList);

            // The grid rect and pixel size are passed on so the coroutine can parent and size the
            // layout once it is ready.
            StartCoroutine(UpdateLoad(isGrid, setImageSize));

            // A new preview starts as OK, matching the OK tint that UpdateLoad gives backImage.
            isStatus = Status.OK;
        }

        /// <summary>
        /// Repositions the grid to a cell given as (row, column); the size is recomputed from the
        /// current direction, so a rotated item keeps its rotated size.
        /// </summary>
        public void Move(int inCntY, int inCntX)
        {

            Vector2Int imageSize = isItem.isDataFormat.GetImage(isItem.isDirection);

            var setImageSize = new Vector2(62.5f * imageSize.x, 62.5f * imageSize.y);
            var basePoint = new Vector2(62.5f * inCntX, 62.5f * inCntY);

            InterfaceRectTransform.SetType(isGrid, InterfaceRectTransformType.MiddleCenter, new Vector2(basePoint.x, basePoint.y), setImageSize);
        }

        /// <summary>
        /// Rotation is applied only to items with no children and only in directions the data
        /// format allows; otherwise the call does nothing.
        /// </summary>
        public void Rotation(InteriorData.InteriorFormat.Direction direction)
        {
            if (isItem.isChilds.Count == 0)
            {
                if (isItem.isDataFormat.DirectionEnable(direction))
                {
                    isItem.isDirection = direction;

                    {
                        Vector2Int imageSize = isItem.isDataFormat.GetImage(isItem.isDirection);

                        var setImageSize = new Vector2(62.5f * imageSize.x, 62.5f * imageSize.y);

                        // The current anchored position is kept, so the item turns in place rather
                        // than snapping back to its stored point.
                        var a = isGrid.anchoredPosition;

                        InterfaceRectTransform.SetType(isGrid, InterfaceRectTransformType.MiddleCenter, new Vector2(a.x, a.y), setImageSize);
                    }
                    {
                        Vector2Int imageSize = isItem.isDataFormat.GetHitSize(isItem.isDirection);

                        var setImageSize = new Vector2(62.5f * imageSize.x, 62.5f * imageSize.y);

                        // The back image is offset by half its size, e.g. a 2x1 hit size gives
                        // size (125, 62.5) at (62.5, 31.25), with the same offset UpdateLoad uses.
                        InterfaceRectTransform.SetType(backImage.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(setImageSize.x / 2, setImageSize.y / 2), setImageSize);
                    }

                    {
                        Vector2Int imageSize = isItem.isDataFormat.GetImage(isItem.isDirection);

                        var setImageSize = new Vector2(62.5f * imageSize.x, 62.5f * imageSize.y);

                        // The layout is re-placed with the same x offset of one full width that
                        // UpdateLoad used, so it stays lined up with the resized grid.
                        InterfaceRectTransform.SetType(runtime.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(setImageSize.x, 0), setImageSize);
                    }

                    // Redraws the sprites for the new direction; MakeImage also removes any old
                    // side overlay.
                    MakeImage(isItem.interiorId, isItem.isDirection);
                }
            }
        }

        /// <summary>
        /// Reports whether the item has child items; Rotation ignores requests for such items.
        /// </summary>
        public bool Child()
        {
            bool b = false;
            if (isItem.isChilds.Count != 0)
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Starts the put-away animation and postpones all destruction to its end event, so the
        /// objects stay visible while it plays.
        /// </summary>
        public void DestroyView()
        {
            info.StartPutAwayAnim();

            void EndEvent()
            {
                Destroy(runtime.gameObject);
                runtime = null;

                // A texture is destroyed before its sprite, then the sprite reference is cleared,
                // so neither is left behind when the object goes.
                if (isImageEx.sprite != null)
                {
                    if (isImageEx.sprite.texture != null)
                    {
                        Destroy(isImageEx.sprite.texture);
                    }
                    Destroy(isImageEx.sprite);
                    isImageEx.sprite = null;
                }
                Destroy(isImageEx.gameObject);
                isImageEx = null;

                isImageCanvsGroup = null;

                Destroy(backImage.gameObject);
                backImage = null;

                if (isSideImage != null)
                {
                    if (isSideImage.sprite != null)
                    {
                        if (isSideImage.sprite.texture != null)
                        {
                            Destroy(isSideImage.sprite.texture);
                        }
                        Destroy(isSideImage.sprite);
                        isSideImage.sprite = null;
                    }
                    Destroy(isSideImage.gameObject);
                    isSideImage = null;
                }

                info = null;

                // Asks the engine to release assets that nothing references any more, then forces
                // a managed collection after the sprites have been destroyed.
                Resources.UnloadUnusedAssets();

                System.GC.Collect();

                // The grid goes last because it is the parent of the layout and the back image
                // destroyed above.
                Destroy(isGrid.gameObject);
                isGrid = null;


            }

            info.SetAnimationEndEvent(EndEvent);
        }

        /// <summary>
        /// Runs once per Create; the steps after the wait loop set info, isImageEx and backImage,
        /// which the public methods rely on.
        /// </summary>
        System.Collections.IEnumerator UpdateLoad(RectTransform inParent, Vector2 imageSize)
        {
            // Waits frame by frame while the layout is not yet ready, before textures are collected.
            while (false == runtime.IsReady)
            {
                // レイアウトデータ全体数等が揃うまで待機。
                yield return null;
            }

            // 画像の貼り込みを行っていなければここで使用テクスチャセットを採取します。
            var texSetArray = runtime.CollectUseTextureSet(new TexUVFilePack[1] { texUVListPack });
            // 採取した画像集合を貼り込みます、
            runtime.PasteTexture(texSetArray);

            // 描画管理を開始します。
            runtime.IsUpdate = true;

            // Parenting with worldPositionStays false keeps the layout's local values, so the
            // SetType call below places it inside the grid.
            runtime.transform.SetParent(inParent, false);
            info = runtime.transform.GetComponent<GridInfo>();
            info.LightViewDisable();

            InterfaceRectTransform.SetType(runtime.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(imageSize.x, 0), imageSize);

            // Hierarchy path of the item image inside the layout prefab; Find gives null if the
            // prefab's names change.
            var path = "oth_oku (AbsoluteLayout)/oth_oku (AbsoluteLayout)/image (ImageView)";

            isImageEx = runtime.gameObject.transform.Find(path).GetComponent<ImageEx>();
            isImageCanvsGroup = isImageEx.gameObject.AddComponent<CanvasGroup>();

            // The back image is created first in the sibling order, so it draws behind the item
            // image.
            backImage = InterfaceUI.CreateImage(isGrid, "backImage", "Textures/040_Home/oth_grd_light");
            backImage.rectTransform.SetAsFirstSibling();
            // Same RGB as the OK branch of SetStatus; its alpha is overwritten by Update every
            // frame.
            backImage.color = new Color(128f / 255f, 194f / 255f, 1f / 255f, 0.3f);

            {
                Vector2Int bImageSize = isItem.isDataFormat.GetHitSize(isItem.isDirection);

                var bSetImageSize = new Vector2(62.5f * bImageSize.x, 62.5f * bImageSize.y);

                InterfaceRectTransform.SetType(backImage.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(bSetImageSize.x / 2, bSetImageSize.y / 2), bSetImageSize);
            }

            MakeImage(isItem.interiorId, isItem.isDirection);

            // Children are sorted by descending y before their images are created, so the ones
            // with a higher y get earlier sibling indices under isImageEx.
            isItem.isChilds.Sort((a1, a2)=> { return a2.isPoint.y - a1.isPoint.y;});

            for (int i = 0; i < isItem.isChilds.Count; ++i)
            {
                // Child offsets are relative to the parent's point, e.g. parent (3,4) and child
                // (5,6) give (2,2) cells, or (125,125) units from the lower-left corner.
                Vector2Int childImageSize = isItem.isChilds[i].isPoint - isItem.isPoint;

                var childSetImageSize = new Vector2(62.5f * childImageSize.x, 62.5f * childImageSize.y);
                var childSize = new Vector2(62.5f * isItem.isChilds[i].isSize.x, 62.5f * isItem.isChilds[i].isSize.y);
                MakeImageChild(childSetImageSize, childSize, isItem.isChilds[i]);
            }

            // The put animation starts only after every image exists, so it shows the finished
            // preview.
            info.StartPutAnim();

            yield return null;

        }

        /// <summary>
        /// Shows the item's sprite for one direction: Front uses the whole-item sprite, Left, Back
        /// and Right each use a pair of turn parts, and FrontBack leaves the current sprite as it
        /// is.
        /// </summary>
        void MakeImage(string inInteriorId, InteriorData.InteriorFormat.Direction inDirection)
        {
            // Any side overlay from an earlier direction is removed first, whichever direction is
            // drawn next.
            if (isSideImage != null)
            {
                if (isSideImage.sprite != null)
                {
                    if (isSideImage.sprite.texture != null)
                    {
                        Destroy(isSideImage.sprite.texture);
                    }
                    Destroy(isSideImage.sprite);
                    isSideImage.sprite = null;
                }
                Destroy(isSideImage.gameObject);
                isSideImage = null;
            }

            switch (inDirection)
            {
                case InteriorData.InteriorFormat.Direction.Front :
                    {
                        var s = DataManager.Instance.GetInterior(inInteriorId);
                        // If no sprite is found for the id, the previous sprite is kept.
                        if (s != null)
                        {
                            if (isImageEx.sprite != null)
                            {
                                if (isImageEx.sprite.texture != null)
                                {
                                    Destroy(isImageEx.sprite.texture);
                                }
                                Destroy(isImageEx.sprite);
                                isImageEx.sprite = null;
                            }
                            isImageEx.sprite = s;
                            // The item image is resized to the grid's current size, so it follows
                            // a rotation.
                            InterfaceRectTransform.SetType(isImageEx.rectTransform, InterfaceRectTransformType.UpperLeft, isImageEx.rectTransform.anchoredPosition, isGrid.sizeDelta);
                        }
                    }
                    break;
                case InteriorData.InteriorFormat.Direction.Left :
                    SetTurnPartsImage(inInteriorId, InteriorData.InteriorFormat.TurnParts.a, InteriorData.InteriorFormat.TurnParts.b);
                    break;
                case InteriorData.InteriorFormat.Direction.Back :
                    SetTurnPartsImage(inInteriorId, InteriorData.InteriorFormat.TurnParts.c, InteriorData.InteriorFormat.TurnParts.d);
                    break;
                case InteriorData.InteriorFormat.Direction.Right :
                    SetTurnPartsImage(inInteriorId, InteriorData.InteriorFormat.TurnParts.e, InteriorData.InteriorFormat.TurnParts.f);
                    break;
                case InteriorData.InteriorFormat.Direction.FrontBack :
                    break;
            }
        }

        /// <summary>
        /// A turnParts entry of 1 marks a part as present. The first part fills isImageEx, and the
        /// second is added as an overlay when both exist. When only the second exists it fills
        /// isImageEx instead, and when neither exists the image is left with no sprite.
        /// </summary>
        void SetTurnPartsImage(string inInteriorId, InteriorData.InteriorFormat.TurnParts inTurnParts, InteriorData.InteriorFormat.TurnParts inTurnPartsNext)
        {
            int i1 = (int)inTurnParts;
            int i2 = (int)inTurnPartsNext;

            if (isItem.isDataFormat.turnParts[i1] == 1)
            {
                var s = DataManager.Instance.GetInteriorPart(inInteriorId, inTurnParts.ToString());
                if (s != null)
                {
                    if (isImageEx.sprite != null)
                    {
                        if (isImageEx.sprite.texture != null)
                        {
                            Destroy(isImageEx.sprite.texture);
                        }
                        Destroy(isImageEx.sprite);
                        isImageEx.sprite = null;
                    }
                    isImageEx.sprite = s;
                }
                else
                {
                    isImageEx.sprite = null;
                }
            }else
            {
                isImageEx.sprite = null;
            }
            InterfaceRectTransform.SetType(isImageEx.rectTransform, InterfaceRectTransformType.UpperLeft, isImageEx.rectTransform.anchoredPosition, isGrid.sizeDelta);

            if (isItem.isDataFormat.turnParts[i2] == 1)
            {
                // With both parts present, the second is placed as a child image on top of the
                // first, not in place of it.
                if (isItem.isDataFormat.turnParts[i1] == 1)
                {
                    var s = DataManager.Instance.GetInteriorPart(inInteriorId, inTurnPartsNext.ToString());
                    if (s != null)
                    {
                        var image = InterfaceUI.CreateImage(isImageEx.GetComponent<RectTransform>(), inInteriorId, s);
                        image.raycastTarget = false;

                        InterfaceRectTransform.SetType(image.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), isGrid.sizeDelta);

                        if (isSideImage != null)
                        {
                            if (isSideImage.sprite != null)
                            {
                                if (isSideImage.sprite.texture != null)
                                {
                                    Destroy(isSideImage.sprite.texture);
                                }
                                Destroy(isSideImage.sprite);
                                isSideImage.sprite = null;
                            }
                            Destroy(isSideImage.gameObject);
                            isSideImage = null;
                        }
                        // The new overlay replaces any earlier one, which has been freed by then,
                        // so at most one side image exists at a time.
                        isSideImage = image;
                    }
                }else
                {
                    var s = DataManager.Instance.GetInteriorPart(inInteriorId, inTurnPartsNext.ToString());
                    if (s != null)
                    {
                        if (isImageEx.sprite != null)
                        {
                            if (isImageEx.sprite.texture != null)
                            {
                                Destroy(isImageEx.sprite.texture);
                            }
                            Destroy(isImageEx.sprite);
                            isImageEx.sprite = null;
                        }
                        isImageEx.sprite = s;
                        InterfaceRectTransform.SetType(isImageEx.rectTransform, InterfaceRectTransformType.UpperLeft, isImageEx.rectTransform.anchoredPosition, isGrid.sizeDelta);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one child item's images under isImageEx in a zero-sized rect anchored at the
        /// child's lower-left offset; images are then centred on that rect using half of the
        /// child's size.
        /// </summary>
        void MakeImageChild(Vector2 inPoint, Vector2 inSize, InteriorView.Item inItem)
        {
            var rect = InterfaceUI.CreateUI(isImageEx.GetComponent<RectTransform>(), inItem.interiorId);
            InterfaceRectTransform.SetType(rect, InterfaceRectTransformType.LowerLeft, inPoint, Vector2.zero);

            InteriorData.InteriorFormat.Direction direction = inItem.isDirection;
            switch (direction)
            {
                case InteriorData.InteriorFormat.Direction.Front :
                    {
                        var s = DataManager.Instance.GetInterior(inItem.interiorId);
                        if (s != null)
                        {
                            var image = InterfaceUI.CreateImage(rect, inItem.interiorId, s);
                            image.raycastTarget = false;
                            InterfaceRectTransform.SetType(image.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(inSize.x / 2f, inSize.y / 2), inSize);
                        }
                    }
                    break;
                case InteriorData.InteriorFormat.Direction.Left :
                    SetTurnPartsImageChild(inItem, rect,inSize, InteriorData.InteriorFormat.TurnParts.a, InteriorData.InteriorFormat.TurnParts.b);
                    break;
                case InteriorData.InteriorFormat.Direction.Back :
                    SetTurnPartsImageChild(inItem, rect,inSize, InteriorData.InteriorFormat.TurnParts.c, InteriorData.InteriorFormat.TurnParts.d);
                    break;
                case InteriorData.InteriorFormat.Direction.Right :
                    SetTurnPartsImageChild(inItem, rect,inSize, InteriorData.InteriorFormat.TurnParts.e, InteriorData.InteriorFormat.TurnParts.f);
                    break;
                case InteriorData.InteriorFormat.Direction.FrontBack :
                    break;
            }
        }

        /// <summary>
        /// Unlike SetTurnPartsImage, each present part simply adds its own image, so with both
        /// parts there are two images stacked in part order.
        /// </summary>
        void SetTurnPartsImageChild(InteriorView.Item inItem, RectTransform rect, Vector2 inSize, InteriorData.InteriorFormat.TurnParts inTurnParts, InteriorData.InteriorFormat.TurnParts inTurnPartsNext)
        {
            int i1 = (int)inTurnParts;
            int i2 = (int)inTurnPartsNext;

            if (inItem.isDataFormat.turnParts[i1] == 1)
            {
                var s = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnParts.ToString());
                if (s != null)
                {
                    var image = InterfaceUI.CreateImage(rect, inItem.interiorId, s);
                    image.raycastTarget = false;
                    InterfaceRectTransform.SetType(image.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(inSize.x / 2f, inSize.y / 2), inSize);
                }
            }

            if (inItem.isDataFormat.turnParts[i2] == 1)
            {
                var s = DataManager.Instance.GetInteriorPart(inItem.interiorId, inTurnPartsNext.ToString());
                if (s != null)
                {
                    var image = InterfaceUI.CreateImage(rect, inItem.interiorId, s);
                    image.raycastTarget = false;
                    InterfaceRectTransform.SetType(image.rectTransform, InterfaceRectTransformType.MiddleCenter, new Vector2(inSize.x / 2f, inSize.y / 2), inSize);
                }
            }
        }

        /// <summary>
        /// Only the RGB changes; the current alpha is kept so the pulse started by Update does not
        /// jump.
        /// </summary>
        public void SetStatus(Status status)
        {
            isStatus = status;
            if (status == Status.OK)
            {
                backImage.color = new Color(128f / 255f, 194f / 255f, 1f / 255f, backImage.color.a);
            }
            else
            {
                backImage.color = new Color(1f, 72f / 255f, 3f / 255f, backImage.color.a);
            }
        }

        /// <summary>
        /// Does nothing until UpdateLoad has created backImage, and stops once DestroyView clears
        /// it.
        /// </summary>
        void Update()
        {
            if (backImage == null)
            {
                return;
            }

            deltaTime += Time.deltaTime;
            // Subtracting 2 rather than setting zero keeps the overshoot, e.g. 1.95 + 0.1 = 2.05
            // wraps to 0.05.
            if (deltaTime >= 2f)
            {
                deltaTime = deltaTime - 2f;
            }
            backImage.color = new Color(backImage.color.r, backImage.color.g, backImage.color.b, backCurve.Evaluate(deltaTime));

            if (isImageCanvsGroup == null)
            {
                return;
            }

            // The item image pulses in step with the back image, using the same curve value.
            isImageCanvsGroup.alpha = backCurve.Evaluate(deltaTime);
        }
    }
}
