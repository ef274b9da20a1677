/*
 * Scene entry that on Start creates the material-add layout under uGuiCanvas/Main and, when that
 * prefab carries a MaterialAddQRController, calls its SetQRCode.
 */
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.OrganizationRegist
{
    public class MaterialAddQR : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            var loginGroup = ResourceAccessor.GetPrefab("root_material_add_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            var proc = loginGroup.GetComponent<MaterialAddQRController>();
            // Without the controller component the layout is still created, but SetQRCode is not
            // called.
            if (proc != null)
            {
                proc.SetQRCode(); ;
            }
        }
    }
}
