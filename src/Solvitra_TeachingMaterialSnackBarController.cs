/*
 * Plays the show animation, waits two seconds, then plays the hide animation. If the close button
 * was pressed during the wait, the hide is skipped because the button already played it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// エンビジョン教材登録スナックバーコントローラー
/// 40-1-5-11
/// </summary>
public class Solvitra_TeachingMaterialSnackBarController : MonoBehaviour
{
    [SerializeField] private Animator m_animator;
    [SerializeField] private Button m_closeButton;


    private bool isHide = false;


    // Start is called before the first frame update
    void Start()
    {
        m_closeButton.onClick.AddListener(() =>
        {
            isHide = true;
            m_animator.Play("SnackBarHideAnimation");
        });
    }


    /// <summary>
    /// 登録完了！を表示
    /// </summary>
    public IEnumerator Show()
    {
        m_animator.Play("SnackBarShowAnimation");

        yield return new WaitForSeconds(2);

        if(isHide == true)
        {
            // Resetting the flag lets the next Show hide itself again.
            isHide = false;
            yield break;
        }
        m_animator.Play("SnackBarHideAnimation");
    }
}
