using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Button whose RawImage switches between an enabled and a disabled texture.
/// </summary>
public class SoundButtonScript : MonoBehaviour
{
    //********************************************************************/
    //! フィールド
    [SerializeField] private List<Texture> Textures;    //!< 画像配列

    //=========================================================================
    //! @defgroup Unityコールバック関数群
    //! @{
    //!
    /// <summary>
    /// 開始時コールバック
    /// </summary>
    void Start() {}

    /// <summary>
    /// 実行時コールバック
    /// </summary>
    void Update() {}
    //!
    //! @}//defgroup Unityコールバック関数群
    
    /// <summary>
    /// ボタンをクリックした際の呼び出すコールバック関数を追加
    /// </summary>
    /// <param name="call">関数</param>
    public void AddClickEvent(UnityAction call)
    {
        transform.GetComponent<Button>().onClick.AddListener(call);
    }

    /// <summary>
    ///  ボタンの有効化
    /// </summary>
    /// <param name="enable">true..有効化/false..無効化</param>
    public void SetEnable(bool enable)
    {
        // Disabling the Button component stops clicks; texture 0 shows enabled and 1 disabled, so
        // both must exist.
        transform.GetComponent<Button>().enabled = enable;
        transform.GetComponent<RawImage>().texture = Textures[enable ? 0 : 1];
    }

}
