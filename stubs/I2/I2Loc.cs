// Stand-in for I2 Localization (namespace I2.Loc): C.cs imports it and uses nothing from it, so
// the namespace only has to exist.
namespace I2.Loc
{
    internal static class NamespacePlaceholder
    {
    }
}
