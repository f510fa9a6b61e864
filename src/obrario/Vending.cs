/*
 * Managed wrapper over a native vending library linked into the app: on first use it fetches a
 * table of C function pointers and exposes each as a static method. Callers pass managed
 * delegates, which are kept in static fields while fixed static trampolines are handed to native
 * code as the actual callbacks; each trampoline looks up the stored delegate and forwards the
 * result. Paywall-closed and product-list callbacks fire once and are then cleared, while the
 * purchase-event and promoted-payment handlers stay registered until replaced. Each new request
 * overwrites the stored delegate of its kind, so only one of each can be pending.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using System.Collections.Generic;

#pragma warning disable 169, 414

namespace obrario
{
	public static class Vending
	{
		// delegate and hidden variable forwarding to c function pointers
		private delegate void CClosedCallbackDelegate(bool cancelled, System.IntPtr param);

		/// <summary>
		/// Native code passes a single event by pointer; SizeConst = 1 makes the marshaller build a
		/// one-element array, which the trampoline unwraps as evt[0].
		/// </summary>
		private delegate void CInAppPurchaseEventHandler(
			[MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] InAppPurchaseEvent[] evt, System.IntPtr param);
		
		private delegate void CInAppPurchaseShouldAddStorePaymentHandler(IntPtr payment, System.IntPtr param);
		
		/// <summary>
		/// SizeParamIndex = 1 tells the marshaller to take the array length from the size argument,
		/// so products holds exactly size entries.
		/// </summary>
		private delegate void CInAppPurchaseProductsRequestCallbackDelegate(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] InAppPurchaseProduct[] products, uint size,
			bool result,
			System.IntPtr param);

		/// <summary>
		/// One name/value pair of extra paywall parameters, packed to 1 byte to match the native
		/// array element.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct CPayWallParam
		{
			public string name;
			
			public string value;
			
			public CPayWallParam(string name, string value)
			{
				this.name = name;
				this.value = value;
			}
		};
		
		/// <summary>
		/// Mirror of the native function table; with sequential layout and 1-byte packing, field
		/// order and types must match the native struct exactly or every later pointer is read from
		/// the wrong offset. Each field is a Cdecl function pointer marshalled as a delegate.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct CVendingFuncs
		{
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void CInitialize();
			
			public CInitialize initialize;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void CSetInAppPurchaseEventHandler(CInAppPurchaseEventHandler handler,
				System.IntPtr param);
			
			public CSetInAppPurchaseEventHandler setInAppPurchaseEventHandler;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void CSetPromotingInAppPurchaseHandler(CInAppPurchaseShouldAddStorePaymentHandler handler, System.IntPtr param);
			
			public CSetPromotingInAppPurchaseHandler setPromotingInAppPurchaseHandler;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CContinuePromotedInAppPurchaseTransaction(IntPtr payment);
			
			public CContinuePromotedInAppPurchaseTransaction continuePromotedInAppPurchaseTransaction;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CIsFullGameUnlocked();

			public CIsFullGameUnlocked isFullGameUnlocked;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CIsUserSubscribed();

			public CIsUserSubscribed isUserSubscribed;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate int CGetNumberOfFreeLevels();

			public CGetNumberOfFreeLevels getNumberOfFreeLevels;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate void CRestorePurchases();
			
			public CRestorePurchases restorePurchases;
			
			/// <summary>
			/// extraParams may be null with numParams 0; errorCode is passed by reference so native
			/// code can write a code back.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CShowPayWal(
				CPayWallParam[] extraParams,
				int numParams,
				CClosedCallbackDelegate callback, System.IntPtr callbackParam,
				ref int errorCode);

			public CShowPayWal showPayWall;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CSetAppPurchasedPreviously(string purchaseId);

			public CSetAppPurchasedPreviously setAppPurchasedPreviously;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CGetInAppPurchaseProducts(
				CInAppPurchaseProductsRequestCallbackDelegate callback,
				System.IntPtr callbackParam,
				ref int errorCode);

			public CGetInAppPurchaseProducts getInAppPurchaseProducts;
			
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			public delegate bool CStartPurchaseRequest(string purchaseId);

			public CStartPurchaseRequest startPurchaseRequest;
		};

		public delegate void ClosedCallbackDelegate(bool cancelled);
		
		/// <summary>
		/// Runs before the first use of Vending: calls Vending_Functions and copies the struct it
		/// points to into managed delegates. If that native call fails, the exception surfaces as a
		/// TypeInitializationException on every later access to Vending.
		/// </summary>
		private static CVendingFuncs VendingFuncs =
			(CVendingFuncs) Marshal.PtrToStructure(Vending_Functions(), typeof(CVendingFuncs));
		
		/// <summary>
		/// Pending delegates set by the public methods and read by the trampolines below; being
		/// static, a new request replaces any still-pending one.
		/// </summary>
		private static ClosedCallbackDelegate _externalClosedCallbackDelegate = null;
		private static InAppPurchaseEventHandler _externalInAppPurchaseEventHandler = null;
		private static InAppPurchaseShouldAddStorePaymentHandler _externalInAppPurchaseShouldAddStorePaymentHandler = null;
		
		private static InAppPurchaseProductsRequestCallbackDelegate _externalInAppPurchaseProductsRequestCallbackDelegate =
			null;

		/// <summary>
		/// __Internal binds to a symbol linked statically into the app binary rather than to a
		/// separate library.
		/// </summary>
		[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)] private static extern System.IntPtr Vending_Functions();

		/// <summary>
		/// MonoPInvokeCallback lets this static method be handed to native code as a function
		/// pointer under AOT; it only forwards to the stored delegate.
		/// </summary>
		[MonoPInvokeCallback(typeof(CClosedCallbackDelegate))]
		private static void _internalClosedCallbackDelegate(bool cancelled, System.IntPtr param)
		{
			if (_externalClosedCallbackDelegate != null)
			{
				_externalClosedCallbackDelegate(cancelled);
				// Cleared after running, so a repeated native close notification for the same
				// paywall is ignored.
				_externalClosedCallbackDelegate = null;
			}
		}

		[MonoPInvokeCallback(typeof(CInAppPurchaseEventHandler))]
		private static void _internalInAppPurchaseEventHandler(InAppPurchaseEvent[] evt, System.IntPtr param)
		{
			// With no handler registered, events are dropped.
			if (_externalInAppPurchaseEventHandler != null)
			{
				_externalInAppPurchaseEventHandler(evt[0]);
			}
		}

		[MonoPInvokeCallback(typeof(CInAppPurchaseShouldAddStorePaymentHandler))]
		private static void _internalInAppPurchaseShouldAddStorePaymentHandler(IntPtr payment, System.IntPtr param)
		{
			if (_externalInAppPurchaseShouldAddStorePaymentHandler != null)
			{
				_externalInAppPurchaseShouldAddStorePaymentHandler(payment);
			}
		}

		[MonoPInvokeCallback(typeof(CInAppPurchaseProductsRequestCallbackDelegate))]
		private static void _internalInAppPurchaseProductsRequestCallbackDelegate(InAppPurchaseProduct[] products,
			uint size, bool result, System.IntPtr param)
		{
			if (_externalInAppPurchaseProductsRequestCallbackDelegate != null)
			{
				// size is dropped here because the marshalled array already has that length;
				// result passes through unchanged.
				_externalInAppPurchaseProductsRequestCallbackDelegate(products, result);
				// Cleared after the first response, so a later native call without a new request
				// is ignored.
				_externalInAppPurchaseProductsRequestCallbackDelegate = null;
			}
		}

		public static void initialize()
		{
			VendingFuncs.initialize();
		}

		public delegate void InAppPurchaseEventHandler(InAppPurchaseEvent evt);

		/// <summary>
		/// Stores the handler before registering the trampoline, so an event raised during
		/// registration already finds it; passing null silences events on the managed side while
		/// the native registration stays in place.
		/// </summary>
		public static void setInAppPurchaseEventHandler(InAppPurchaseEventHandler iapEvtHandler)
		{
			_externalInAppPurchaseEventHandler = iapEvtHandler;

			VendingFuncs.setInAppPurchaseEventHandler(_internalInAppPurchaseEventHandler, System.IntPtr.Zero);
		}

		public static bool isFullGameUnlocked()
		{
			return VendingFuncs.isFullGameUnlocked();
		}
		
		public static bool isUserSubscribed()
		{
			return VendingFuncs.isUserSubscribed();
		}
		
		public static int getNumberOfFreeLevels()
		{
			return VendingFuncs.getNumberOfFreeLevels();
		}
		
		public static void restorePurchases()
		{
			VendingFuncs.restorePurchases();
		}

		/// <summary>
		/// These convenience overloads start errorCode at -1 and discard whatever native code
		/// writes back, returning only the success flag.
		/// </summary>
		public static bool showPayWall()
		{
			var errorCode = -1;
			return showPayWall(null, ref errorCode);
		}

		public static bool showPayWall(ClosedCallbackDelegate callback)
		{
			var errorCode = -1;
			return showPayWall(callback, ref errorCode);
		}

		/// <summary>
		/// The callback is stored before the native call so that a close reported synchronously
		/// still reaches it; a null callback means the close is ignored, and calling again before
		/// the paywall closes overwrites the pending callback.
		/// </summary>
		public static bool showPayWall(ClosedCallbackDelegate callback, ref int errorCode)
		{
			_externalClosedCallbackDelegate = callback;
			return VendingFuncs.showPayWall(null, 0, _internalClosedCallbackDelegate, System.IntPtr.Zero,
				ref errorCode);
		}

		public static bool showPayWallWithExtraParams(Dictionary<string, string> extraParams)
		{
			var errorCode = -1;
			return showPayWallWithExtraParams(extraParams, null, ref errorCode);
		}

		public static bool showPayWallWithExtraParams(Dictionary<string, string> extraParams,
			ClosedCallbackDelegate callback)
		{
			var errorCode = -1;
			return showPayWallWithExtraParams(extraParams, callback, ref errorCode);
		}

		/// <summary>
		/// Copies the dictionary into a name/value array in its enumeration order; for example
		/// {"a":"1","b":"2"} becomes two CPayWallParam entries with numParams 2. An empty
		/// dictionary yields a zero-length array and numParams 0, and a null one throws
		/// NullReferenceException at Count before anything reaches native code.
		/// </summary>
		public static bool showPayWallWithExtraParams(Dictionary<string, string> extraParams,
			ClosedCallbackDelegate callback, ref int errorCode)
		{
			var i = 0;
			var numParams = extraParams.Count;
			var extraParamsArray = new CPayWallParam[numParams];

			foreach (KeyValuePair<string, string> entry in extraParams)
			{
				extraParamsArray[i++] = new CPayWallParam(entry.Key, entry.Value);
			}

			_externalClosedCallbackDelegate = callback;
			return VendingFuncs.showPayWall(extraParamsArray, numParams, _internalClosedCallbackDelegate,
				System.IntPtr.Zero, ref errorCode);
		}

		/// <summary>
		/// Forwards the id; the native bool result is not returned.
		/// </summary>
		public static void setAppPurchasedPreviously(string productId)
		{
			VendingFuncs.setAppPurchasedPreviously(productId);
		}

		public delegate void InAppPurchaseProductsRequestCallbackDelegate(InAppPurchaseProduct[] products, bool result);

		public static bool getInAppPurchaseProducts(InAppPurchaseProductsRequestCallbackDelegate callback)
		{
			var errorCode = -1;
			return getInAppPurchaseProducts(callback, ref errorCode);
		}

		/// <summary>
		/// Stores the callback first, as with the paywall; it fires once and is then cleared, and a
		/// second request before the first answer replaces the earlier callback.
		/// </summary>
		public static bool getInAppPurchaseProducts(InAppPurchaseProductsRequestCallbackDelegate callback,
			ref int errorCode)
		{
			_externalInAppPurchaseProductsRequestCallbackDelegate = callback;
			return VendingFuncs.getInAppPurchaseProducts(_internalInAppPurchaseProductsRequestCallbackDelegate,
				System.IntPtr.Zero, ref errorCode);
		}

		/// <summary>
		/// Returns only the native call's bool result.
		/// </summary>
		public static bool startPurchaseRequest(string purchaseId)
		{
			return VendingFuncs.startPurchaseRequest(purchaseId);
		}
		
		/// <summary>
		/// The int this handler returns never reaches native code, because the trampoline is void
		/// and discards it.
		/// </summary>
		public delegate int InAppPurchaseShouldAddStorePaymentHandler(IntPtr payment);

		/// <summary>
		/// Same store-then-register order as setInAppPurchaseEventHandler; the handler persists
		/// until replaced.
		/// </summary>
		public static void setPromotingInAppPurchaseHandler(InAppPurchaseShouldAddStorePaymentHandler handler)
		{
			_externalInAppPurchaseShouldAddStorePaymentHandler = handler;

			VendingFuncs.setPromotingInAppPurchaseHandler(
				_internalInAppPurchaseShouldAddStorePaymentHandler,
				System.IntPtr.Zero);
		}
		
		/// <summary>
		/// Passes the payment pointer straight through; the native bool result is dropped.
		/// </summary>
		public static void continuePromotedInAppPurchaseTransaction(IntPtr paymentId)
		{
			VendingFuncs.continuePromotedInAppPurchaseTransaction(paymentId);
		}
	}

#pragma warning restore 169, 414
}
