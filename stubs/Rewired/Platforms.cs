// Stand-in for Rewired's Platforms, Utils and Utils.Interfaces namespaces: the platform enums
// and the external tools that InputManager.cs uses; and placeholders for the namespaces that the
// game's files only import (Rewired.Data.Mapping, Rewired.Utils.Platforms.Windows). Rewired.UI
// needs none: the game's Rewired.UI.ControlMapper declares it.
namespace Rewired.Platforms
{
    public enum EditorPlatform
    {
        None = 0
    }

    public enum Platform
    {
        Unknown = 0,
        Windows = 1
    }

    public enum WebplayerPlatform
    {
        None = 0
    }
}

namespace Rewired.Utils.Interfaces
{
    public interface IExternalTools
    {
    }
}

namespace Rewired.Utils
{
    public class ExternalTools : Rewired.Utils.Interfaces.IExternalTools
    {
    }
}

namespace Rewired.Data.Mapping
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rewired.Utils.Platforms.Windows
{
    internal static class NamespacePlaceholder
    {
    }
}
