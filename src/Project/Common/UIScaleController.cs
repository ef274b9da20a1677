//全体の画面サイズ
using UnityEngine;
using UnityEngine.UI;
namespace Project.Common
{
	/// <summary>
	/// Scales this panel so its sizeDelta fills the parent CanvasScaler's reference resolution.
	/// </summary>
	public class UIScaleController : MonoBehaviour
	{
		// Start is called before the first frame update
		void Start()
		{
			//親であるCanvasからReferenceResolutionを取得
			var refReso = this.gameObject.GetComponentInParent<CanvasScaler>().referenceResolution;
			//自身のRectTransformから縦横幅を取得
			var myRectTransform = this.gameObject.GetComponent<RectTransform>();
			// A zero width or height here yields an infinite scale on that axis.
			var fixSize = myRectTransform.sizeDelta;
			//scaleを強制的にディスプレイサイズからはみ出さないように維持
			myRectTransform.localScale = new Vector3(refReso.x / fixSize.x, refReso.y / fixSize.y, 1);      //縦横アスペクトを固定して最大幅で表示
		}
	}
}
