/*
 * Helpers for placing a RectTransform in world space. GetWorldRect builds a scaled axis-aligned
 * Rect from its corners, and both visibility checks count how many of its four world corners fall
 * inside a given Rect.
 */
using UnityEngine;

public static class RectTransformExtension
{
    public static Rect GetWorldRect(this RectTransform rt, Vector2 scale)
    {
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners); // ワールド空間でのRectTransformの４隅の座標を取得

        Vector3 bottomLeft = corners[0];
        Vector3 topRight = corners[2];
        float w = Mathf.Abs(topRight.x - bottomLeft.x);
        float h = Mathf.Abs(bottomLeft.y - topRight.y);
        // Origin and size are both multiplied by scale: corners (10,20) and (60,70) with scale
        // (2,2) give Rect(20,40,100,100).
        return new Rect(bottomLeft.x * scale.x, bottomLeft.y * scale.y, w * scale.x, h * scale.y);
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Rect windowRect)
    {
        return CountCornersVisibleFrom(rectTransform, windowRect) == 4; // all 4 corners are visible
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Rect windowRect)
    {       
        return CountCornersVisibleFrom(rectTransform, windowRect) > 0; // at least one corner is visible
    }

    private static int CountCornersVisibleFrom(RectTransform rectTransform, Rect windowRect)
    {

        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners); // ワールド空間でのRectTransformの４隅の座標を取得

        int visibleCorners = 0;
        for (var i = 0; i < objectCorners.Length; i++) // for each corner of rectTransform
        {
            Vector3 tempScreenPoint = objectCorners[i];
            // Rect.Contains tests only x and y, so each corner's z is ignored, and windowRect is
            // compared directly with world coordinates.
            if (windowRect.Contains(tempScreenPoint)) // if the Rect contains the corner, add one to the count
            {
                visibleCorners++;
            }
        }
        return visibleCorners;
    }
}
