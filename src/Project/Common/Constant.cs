/*
 * Holds string constants shared across screens: animation frame names played on layout views and
 * resource ids of list layout prefabs.
 */
namespace Project.Common
{
    /// <summary>
    /// レイアウトのアニメーション名とプレハブ名
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// The string values, not the constant names, are what the layout data must contain; for
        /// example STOP holds "st_stop".
        /// </summary>
        public static class AnimFrameName
        {
            public const string GO_IN = "go_in";
            public const string ST_WAIT_K01 = "st_wait_k01";
            public const string STOP = "st_stop";
            public const string GO_BOT_DECIDE_K01 = "go_bot_decide_k01";
            public const string ST_BOT_DECIDE_K01 = "st_bot_decide_k01";
            public const string GO_BOT_OFF_K01 = "go_bot_off_k01";
            public const string ST_BOT_OFF_K01 = "st_bot_off_k01";
        }

        /// <summary>
        /// Names for the edit list tab layout and the inventory item and icon list layouts.
        /// </summary>
        public static class ResourceId
        {
            public const string OTH_EDIT_LIST_TAB_LAYOUT_ROOT = "oth_edit_list_tab_layout_root";
            public const string OTH_INVENTORY_ITEM_LIST_LAYOUT_ROOT = "oth_inventory_item_list_layout_root";
            public const string OTH_INVENTORY_ICON_LIST_LAYOUT_ROOT = "oth_inventory_icon_list_layout_root";
        }
    }
}
