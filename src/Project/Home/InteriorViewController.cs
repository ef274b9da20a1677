/*
 * Builds a view-only interior display on this object from an encoded layout string. If the string
 * is empty or MapData rejects it, a built-in default layout is used instead. Destroy tears the
 * view down again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
	public class InteriorViewController : MonoBehaviour
	{
		private MapData isMapData = new MapData();
		public InteriorView isInteriorView;
		public void Create(string inBase)
        {
            if (string.IsNullOrEmpty(inBase))
            {
                // An empty input is replaced by the Base64 form of a default V1 layout with zero
                // expansions. The same default is reloaded below if SetMapData returns false, for
                // example when the version tag is unknown.
                inBase = MapData.InteriorDataEncode("V1,0,330020425,420020411");
            }
            if (isMapData.SetMapData(inBase) == false)
            {
                isMapData.SetMapData(MapData.InteriorDataEncode("V1,0,330020425,420020411"));
            }

            isInteriorView = this.gameObject.AddComponent<InteriorView>();
            // Init receives the map and this object's RectTransform, so the object must carry one.
            isInteriorView.Init(isMapData, this.gameObject.GetComponent<RectTransform>());
            isInteriorView.SetUpView(InteriorView.Edit.View);
        }

        public void Destroy()
        {
            if (isInteriorView != null)
            {
                // The view's isSelf object is destroyed before the component itself. Clearing the
                // field turns a second Destroy call into a no-op.
                Destroy(isInteriorView.isSelf.gameObject);
                Destroy(isInteriorView);
                isInteriorView = null;
            }
        }
    }
}
