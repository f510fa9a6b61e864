// Stands in for the publisher SDK's PellaNoSdk binding: the game names only its global id
// listener delegate.
namespace obrario
{
    /// <summary>
    /// The publisher SDK's entry point; the game uses only its listener type.
    /// </summary>
    public static class PellaNoSdk
    {
        public delegate void GlobalIdListener(string globalId);
    }
}
