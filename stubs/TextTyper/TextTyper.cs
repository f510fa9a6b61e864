// Stand-in for RedBlueGames' TextTyper (namespace RedBlueGames.Tools.TextTyper): Operative.cs
// imports it and uses nothing from it, so the namespace only has to exist.
namespace RedBlueGames.Tools.TextTyper
{
    internal static class NamespacePlaceholder
    {
    }
}
