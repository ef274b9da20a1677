/*
 * Shrinks a mask's width in proportion to the time left. Nothing moves while waitFlag is true,
 * which is the initial state. Reset starts a run at full width with the first sprite. When the
 * time drops below changeTime, both gauge images switch once to the second sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class Timebar : MonoBehaviour
{
    [SerializeField] float time;
    [SerializeField] GameObject maskObj;
    [SerializeField] Image gageImage1;
    [SerializeField] Image gageImage2;
    public Sprite gageSprite1;
    public Sprite gageSprite2;
    public int changeTime; // ゲージ（残りのゲージ部分）の色を変更する時間
    float resetTime;
    float resetMaskObjWidth;
    bool changedFlag;
    bool waitFlag = true;

    void Start()
    {
        // Keeps the inspector's time and the mask's full width as the values Reset restores.
        resetTime = time;
        resetMaskObjWidth = maskObj.GetComponent<RectTransform>().sizeDelta.x;
    }

    public void Update() //お題を言ってから呼び出されるのでwaitFlagによってお題を読み上げるまで止めている
    {
        if (waitFlag == true) return;
        time -= Time.deltaTime;
        // Width follows remaining time: with full width 400 and resetTime 10, a time of 2.5 gives
        // 100.
        maskObj.GetComponent<RectTransform>().sizeDelta = new Vector2(resetMaskObjWidth * (time / resetTime), maskObj.GetComponent<RectTransform>().sizeDelta.y);
        // changedFlag is set only by Reset, so the sprite switch happens at most once per run.
        if (changedFlag == true && time < changeTime)
        {
            changedFlag = false;
            gageImage1.sprite = gageSprite2;
            gageImage2.sprite = gageSprite2;
        }
    }

    public void Reset()
    {
        waitFlag = false;
        time = resetTime;
        maskObj.GetComponent<RectTransform>().sizeDelta = new Vector2(resetMaskObjWidth, maskObj.GetComponent<RectTransform>().sizeDelta.y);
        changedFlag = true;
        gageImage1.sprite = gageSprite1;
        gageImage2.sprite = gageSprite1;
    }

    /// <summary>
    /// Sets the duration for the current and later runs; it does not restore the mask's width.
    /// </summary>
    public void SetTime(float setTime)
    {
        resetTime = setTime;
        time = resetTime;
    }

    public void SetWaitFlag(bool setWaitFlag)
    {
        waitFlag = setWaitFlag;
    }

    public bool GetWaitFlag()
    {
        return waitFlag;
    }
}
