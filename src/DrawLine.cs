/*
 * Plays a stroke-order sample for a character by drawing its lines point by point. DataManager
 * supplies a prefab whose children are strokes, and each stroke's own children are its nodes in
 * order. Each stroke gets a new LineRenderer child. Interpolated points are appended to it every
 * 0.03 s, with a 0.5 s pause between strokes. OnClickButton clears the earlier drawing before
 * replaying, and Clear only removes the drawn strokes.
 */
using Cysharp.Threading.Tasks;
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// お手本を表示してそれをなぞる処理
/// </summary>
public class DrawLine : MonoBehaviour {
    [SerializeField] Material lineMaterial;
    [SerializeField] Color lineColor;
    [SerializeField,Range(0.1f, 1)] public float LineWidth;//線の太さ

    /// <summary>
    /// Holds every renderer created so far. The last entry is always the stroke being drawn.
    /// </summary>
    List<LineRenderer> lineRenderers = new List<LineRenderer>();
    List<Transform> strokeList = new List<Transform>();

    public IEnumerator OnClickButton(char word) {
        // Destroy is deferred to the end of the frame, so the old strokes are gone well before the
        // 0.5 s wait ends.
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
        yield return new WaitForSeconds(0.5f);
        yield return ExampleWrite(word);

    }

    public void Clear() {
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
    }

    IEnumerator ExampleWrite(char word) {

        GameObject prefab = DataManager.Instance.GetWriteWordsSampleAnimation(word);
        if(prefab == null) {
            // A character with no sample prefab draws nothing.
            yield break;
        }

        strokeList.Clear();
        foreach(Transform child in prefab.transform) {
            strokeList.Add(child);
        }

        // Strokes are drawn in the prefab's child order, one after another.
        foreach(var stroke in strokeList) {
            AddLineObject();
            List<Transform> nodeList = new List<Transform>();
            foreach(Transform child in stroke.transform) {
                nodeList.Add(child);
            }

            List<Vector3> posList = new List<Vector3>();

            // Steps of 0.5 units: nodes 2 units apart give sec 4 and points at 0, 0.5, 1 and 1.5,
            // then the end node. At 1.2 units, sec is 2.4 and the points are 0, 0.5 and 1, then
            // the end point. A stroke with a single node adds no points but still waits 0.5 s.
            for(int i = 0; i < nodeList.Count - 1; i++) {
                Vector3 vec = nodeList[i + 1].position - nodeList[i].position;
                float dis = vec.magnitude;
                float speed = 0.5f;
                float sec = dis / speed;
                Vector3 dir = vec / sec;
                for(int j = 0; j < sec; j++) {
                    posList.Add(nodeList[i].position + (dir * j));
                }
                posList.Add(nodeList[i + 1].position);
            }
            foreach(var data in posList) {
                AddPositionDataToLineRendererList(data);
                yield return new WaitForSeconds(0.03f);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Creates a "Stroke" child with a LineRenderer, adds it to the list, and sets it up as the
    /// current target.
    /// </summary>
    void AddLineObject() {
        void _initRenderers() {
            //座標リストの初期化
            lineRenderers.Last().positionCount = 0;
            //分かりやすいようにマテリアル変更と線の太さを変更
            lineRenderers.Last().material = lineMaterial;
            lineRenderers.Last().material.color = Color.white;
            lineRenderers.Last().startWidth = LineWidth;
            lineRenderers.Last().endWidth = LineWidth;
            lineRenderers.Last().numCapVertices = 10;
            lineRenderers.Last().numCornerVertices = 10;
            lineRenderers.Last().gameObject.layer = 6;
        }

        GameObject newLineObj = new GameObject();
        newLineObj.name = "Stroke";
        newLineObj.AddComponent<LineRenderer>();
        lineRenderers.Add(newLineObj.GetComponent<LineRenderer>());
        newLineObj.transform.SetParent(transform);
        _initRenderers();
    }

    /// <summary>
    /// Appends one world point to the newest renderer.
    /// </summary>
    void AddPositionDataToLineRendererList(Vector3 position) {
        //LineRendererのPositionをuGUIの座標系に合わせて保存する処理
        Vector3 p = transform.InverseTransformPoint(position.x, position.y, -1);
        lineRenderers.Last().transform.localPosition = p;

        //LineRendererのpositionCountを増やす
        lineRenderers.Last().positionCount++;

        //LineRendererにPositionを追加
        lineRenderers.Last().SetPosition(lineRenderers.Last().positionCount - 1, position);
        // Later strokes get higher sorting orders, so within the layer each new stroke draws above
        // the earlier ones.
        lineRenderers.Last().sortingOrder = lineRenderers.Count;
    }
}
