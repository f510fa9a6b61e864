// Placeholders for namespaces that the game's files import and that nothing declares, so that
// the namespaces exist: `Unity` (PellaNoPublishingManager.cs; in Unity the engine's packages
// declare it) and the project's own `Extensions` (AchievementsRectScroller.cs,
// ScenePreviewRectScroller.cs) and `Zenmetor` (C.cs). Nothing is used from them.
namespace Unity
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Zenmetor
{
    internal static class NamespacePlaceholder
    {
    }
}
