/*
 * Scene entry that on Start creates the group login layout under uGuiCanvas/Main and, if that
 * layout has an OrganizationRegistController, calls its SetConfirmation.
 */
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.OrganizationRegist
{
    public class OrganizationRegistConfStart : MonoBehaviour
    {
        void Start()
        {
            // GameObject.Find returns null when uGuiCanvas/Main is absent, and reading transform
            // then throws, so the canvas must exist before this Start runs.
            var loginGroup = ResourceAccessor.GetPrefab("root_group_login_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            var controll = loginGroup.GetComponent<OrganizationRegistController>();
            if (controll != null)
            {
                controll.SetConfirmation();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
