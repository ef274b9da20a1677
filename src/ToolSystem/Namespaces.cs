// Namespaces of the framework that callers name and use nothing from.
namespace ToolSystem.Asset
{
    /// <summary>PhonicsDataManager imports its members with using static; it calls none.</summary>
    public static class AssetBundleManager
    {
    }
}

namespace ToolSystem.Base { }
namespace ToolSystem.Component { }
namespace ToolSystem.File { }
namespace ToolSystem.Gfx.Param { }
namespace ToolSystem.Lib { }
namespace ToolSystem.Net { }
namespace ToolSystem.Network { }
namespace ToolSystem.Sound { }
namespace ToolSystem.Util { }
