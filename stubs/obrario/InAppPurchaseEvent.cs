// Stands in for the publisher SDK's InAppPurchaseEvent: the struct that native vending code passes
// by pointer to Vending's purchase event handler (the stand-in in stubs/native sends none).
using System.Runtime.InteropServices;

namespace obrario
{
    /// <summary>
    /// One purchase event: the product and whether it was bought. Laid out like
    /// InAppPurchaseProduct (sequential, Pack = 1, one-byte bool) for the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InAppPurchaseEvent
    {
        public string productId;

        [MarshalAs(UnmanagedType.I1)]
        public bool isPurchased;
    }
}
