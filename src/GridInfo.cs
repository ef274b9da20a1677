/*
 * One cell of the edit grid. It pins its own RectTransform to the top-left corner, and in Awake it
 * caches the layers below it, found by fixed child paths. The other methods drive those layers: a
 * furniture layer with put, enable and put-away animations, an end callback and an image; two
 * looping highlight layers; and a switch that hides the grid marks. Awake must run before any
 * other method, because every cached field starts out null.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

// ｢グリッドの情報提供Classクラス｣
public class GridInfo : MonoBehaviour
{
    /// <summary>
    /// レクトトランスフォーム
    /// </summary>
    private RectTransform m_rect;
    /// <summary>
    ///  配置NGレイヤー
    /// </summary>
    private UguiInfoComponent m_light_ng;
    /// <summary>
    /// 選択レイヤー
    /// </summary>
    private UguiInfoComponent m_light_ok;
    /// <summary>
    /// グリッドベース
    /// </summary>
    private UguiInfoComponent m_grid_png;
    /// <summary>
    /// 家具
    /// </summary>
    private UguiInfoComponent m_oku;
    /// <summary>
    /// イメージ
    /// </summary>
    private ImageEx m_image;

    /// <summary>
    /// レクトトランスフォーム
    /// </summary>
    public RectTransform rect
    {
        get
        {
            // The RectTransform is fetched on first use and cached, so repeated reads from Awake
            // or from callers make only one GetComponent call.
            if (m_rect == null)
            {
                m_rect = GetComponent<RectTransform>();
            }
            return m_rect;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake() {
        // RectTransformを左上基準にする
        rect.anchorMax = new Vector2(0.0f, 1.0f);
        rect.anchorMin = new Vector2(0.0f, 1.0f);
        rect.pivot = new Vector2(0.0f, 1.0f);
        rect.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        // もろもろ取得
        m_light_ng = transform.Find("grid_light_ng (AbsoluteLayout)/glid_light (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        m_light_ok = transform.Find("grid_light_ok (AbsoluteLayout)/glid_light (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        m_grid_png = transform.Find("oth_grid.png (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        m_oku = transform.Find("oth_oku (AbsoluteLayout)/oth_oku (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
        m_image = transform.Find("oth_oku (AbsoluteLayout)/oth_oku (AbsoluteLayout)/image (ImageView)").GetComponent<ImageEx>();
    }

    /// <summary>
    /// アニメーション再生（置く）
    /// </summary>
    public void StartPutAnim() {
        m_oku.View.StartAnimGoStop("go_in", "st_stop");
    }

    /// <summary>
    /// アニメーション再生（Enable）
    /// </summary>
    public void StartEnableAnim() {
        // This passes st_stop for both names, whereas put starts from go_in and put-away pairs
        // go_out with st_out.
        m_oku.View.StartAnimGoStop("st_stop", "st_stop");
    }

    /// <summary>
    /// アニメーション再生（しまう）
    /// </summary>
    public void StartPutAwayAnim() {
        m_oku.View.StartAnimGoStop("go_out", "st_out");
    }

    /// <summary>
    /// アニメーション再生（NGレイヤー）
    /// </summary>
    public void StartLightNGAnim() {
        // Both highlight layers use the same frame arguments, 0 and 24.
        m_light_ng.View.StartAnimLoopFrame(0, 24);
    }

    /// <summary>
    /// アニメーション停止（NGレイヤー）
    /// </summary>
    public void StopLightNGAnim() {
        m_light_ng.View.StopAnim();
    }

    /// <summary>
    /// アニメーション再生（選択レイヤー）
    /// </summary>
    public void StartLightOKAnim() {
        m_light_ok.View.StartAnimLoopFrame(0, 24);
    }

    /// <summary>
    /// アニメーション停止（選択レイヤー）
    /// </summary>
    public void StopLightOKAnim() {
        m_light_ok.View.StopAnim();
    }

    /// <summary>
    /// アニメーション終了時のイベント登録
    /// </summary>
    /// <param name="action">イベントに登録する動作</param>
    public void SetAnimationEndEvent(UnityEngine.Events.UnityAction action)
    {
        // The callback is registered on the furniture layer only, so it belongs to the put and
        // put-away animations and not to the highlight loops.
        m_oku.View.FrameAnimation.SetAnimEndAction(action);
    }

    /// <summary>
    /// 画像セット
    /// </summary>
    /// <param name="sprite">スプライト情報</param>
    /// <param name="sizeX">X軸サイズ</param>
    /// <param name="sizeY">Y軸サイズ</param>
    public void SetImage(Sprite sprite, int sizeX, int sizeY) {
        m_image.sprite = sprite;
        m_image.rectTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        // sizeDelta equals the width and height only when the image's anchors meet at one point;
        // in that case, 128 and 64 give a 128 by 64 image.
        m_image.rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
    }

    /// <summary>
    /// グリッドの表示非表示切替用
    /// </summary>
    public void LightViewDisable()
    {
        // The furniture layer stays enabled, so a placed image remains visible while the
        // highlights and the grid base are hidden.
        m_light_ng.View.enabled = false;
        m_light_ok.View.enabled = false;
        m_grid_png.View.enabled = false;
    }
}
