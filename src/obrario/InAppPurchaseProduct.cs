/*
 * Product record laid out sequentially with 1-byte packing so native code can fill it; both flags
 * marshal as single bytes.
 */
using System.Runtime.InteropServices;

namespace obrario
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct InAppPurchaseProduct
	{
		public string id;
		public string title;
		public string description;
		public double price;
		public string localizedPrice;
		public string currencySymbol;
		public string currencyCode;
		
		[MarshalAs(UnmanagedType.I1)]
		public bool isPurchased;
		
		[MarshalAs(UnmanagedType.I1)]
		public bool isSubscription;
	}
}
