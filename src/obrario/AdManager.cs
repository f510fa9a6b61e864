/*
 * Wraps a native ad library behind static methods. On first use of the class it asks the "plugin"
 * library for a table of function pointers and marshals it into a struct of delegates; each public
 * method then forwards to one entry. Initialization and ad display report back asynchronously: the
 * caller's delegate is kept in a static field, a static callback goes to native code, and that
 * callback invokes the stored delegate once and clears it. Tracking data goes out as an array of
 * key/value structs, and paywall parameters come back the same way and are rebuilt into a
 * dictionary. Each operation has one delegate slot, so a second call before the first reports
 * replaces the earlier delegate.
 */
using System;
using System.Runtime.InteropServices;
using AOT;

using System.Collections.Generic;

namespace obrario
{
    public static class AdManager
    {
        //exposed enums/structs
        public delegate void InitCompleteDelegate();

        //internal enums/structs
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private delegate void CSetLoggingStatus([MarshalAs(UnmanagedType.I1)] bool enabled);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void CSetDefaultConfigFromJson(string jsonConfigString);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void CInitialize(System.IntPtr adParent, CInitCompleteDelegate callback,
                                             System.IntPtr callbackData,
                                             string admobAppId);
        private delegate void CInitCompleteDelegate(System.IntPtr param);
        /// <summary>
        /// Native booleans cross as a single byte through I1, where zero is false and any other
        /// value is true; the same holds for the other bool-returning entries.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CGetAdsEnabled();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void CSetAdsEnabled([MarshalAs(UnmanagedType.I1)] bool isEnabled);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CIsInterstitialReady();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CIsRewardedVideoReady();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CIsCapReached();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CIsInitialized();
        /// <summary>
        /// The state arrives as one unsigned byte, which matches the byte-backed
        /// AdPresentationState enum below.
        /// </summary>
        private delegate void CPresentationResultDelegate(System.IntPtr param, [MarshalAs(UnmanagedType.U1)] AdPresentationState state);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)] private delegate AdResult CShowInterstitial(CKeyValueParam[] trackingDataParams, uint trackingDataParamsSize, CPresentationResultDelegate callback, System.IntPtr callbackData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)] private delegate AdResult CShowRewardedVideo(CKeyValueParam[] trackingDataParams, uint trackingDataParamsSize, CPresentationResultDelegate callback, System.IntPtr callbackData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint CRemainingTimeToUnlockInSeconds();
        /// <summary>
        /// Returns a pointer to a native array of key/value structs and writes the element count
        /// through size; arrayOfKeyValueToDict walks it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate System.IntPtr CPaywallParameters(ref uint size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint CMaxAdsPerSession();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint CRemainingAdsInCurrentSession();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CCanPlayWithNoFill();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool CIncrementViewCount();

        /// <summary>
        /// With Pack = 1 the struct is just the two string fields back to back, each marshalled as
        /// a pointer to a character string. Its marshalled size is therefore twice the pointer
        /// size, which arrayOfKeyValueToDict uses as its stride.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CKeyValueParam {
            public CKeyValueParam(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
            public string key;
            public string value;
        }

        /// <summary>
        /// Field order must match the layout of the native function table exactly, because
        /// PtrToStructure turns each pointer in sequence into the delegate at that position;
        /// inserting or reordering a field shifts every later entry onto the wrong function.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CAdManagerFuncs
        {
            public CSetLoggingStatus setLoggingStatus;
            public CSetDefaultConfigFromJson setDefaultConfigFromJson;
            public CInitialize initialize;
            public CGetAdsEnabled getAdsEnabled;
            public CSetAdsEnabled setAdsEnabled;
            public CIsInterstitialReady isInterstitialReady;
            public CIsRewardedVideoReady isRewardedVideoReady;
            public CIsCapReached isCapReached;
            public CIsInitialized isInitialized;
            public CShowInterstitial showInterstitial;
            public CShowRewardedVideo showRewardedVideo;
            public CRemainingTimeToUnlockInSeconds remainingTimeToUnlockInSeconds;
            public CPaywallParameters paywallParameters;
            public CMaxAdsPerSession maxAdsPerSession;
            public CRemainingAdsInCurrentSession remainingAdsInCurrentSession;
            public CCanPlayWithNoFill canPlayWithNoFill;
            public CIncrementViewCount incrementViewCount;
        };
        [DllImport("plugin")] private static extern System.IntPtr AdManager_Functions();
        /// <summary>
        /// The static initializer runs on the first access to AdManager. If the plugin cannot be
        /// loaded, the DllImport call throws, and the type becomes unusable for the rest of the
        /// process through a TypeInitializationException.
        /// </summary>
        private static CAdManagerFuncs AdManagerFuncs = (CAdManagerFuncs)Marshal.PtrToStructure(AdManager_Functions(), typeof(CAdManagerFuncs));

        public static void setLoggingStatus(bool enabled)
        {
            AdManagerFuncs.setLoggingStatus(enabled);
        }

        public static void setDefaultConfigFromJson(string jsonConfigString)
        {
            AdManagerFuncs.setDefaultConfigFromJson(jsonConfigString);
        }

        private static InitCompleteDelegate _externalInitializeDelegate = null;

        public static void initialize(InitCompleteDelegate initCompleteDelegate, string admobAppId)
        {
            internalInitialization();

            // The delegate is stored before the native call, so a callback fired synchronously
            // from inside initialize still finds it.
            _externalInitializeDelegate = initCompleteDelegate;
            // Both adParent and callbackData are passed as zero, and the callback ignores its
            // param argument.
            AdManagerFuncs.initialize(System.IntPtr.Zero, _internalInitializeDelegate, System.IntPtr.Zero, admobAppId);
        }

        /// <summary>
        /// The attribute marks this static method as a native-callable implementation of
        /// CInitCompleteDelegate, which ahead-of-time runtimes need because they cannot hand
        /// instance delegates or lambdas to native code.
        /// </summary>
        [MonoPInvokeCallback(typeof(CInitCompleteDelegate))]
        static void _internalInitializeDelegate(System.IntPtr param)
        {
            // The stored delegate is invoked at most once per initialize call; it is cleared only
            // after it returns, so a throwing handler leaves it set.
            if (_externalInitializeDelegate != null)
            {
                _externalInitializeDelegate();
                _externalInitializeDelegate = null;
            }
        }

        public static bool getAdsEnabled()
        {
            return AdManagerFuncs.getAdsEnabled();
        }

        public static void setAdsEnabled(bool isEnabled)
        {
            AdManagerFuncs.setAdsEnabled(isEnabled);
        }

        public static bool isInterstitialReady()
        {
            return AdManagerFuncs.isInterstitialReady();
        }

        public static bool isRewardedVideoReady()
        {
            return AdManagerFuncs.isRewardedVideoReady();
        }

        public static bool isCapReached()
        {
            return AdManagerFuncs.isCapReached();
        }

        public static bool isInitialized()
        {
            return AdManagerFuncs.isInitialized();
        }

        private static PresentationResultDelegate _externalShowInterstitialDelegate = null;

        public delegate void PresentationResultDelegate(AdPresentationState state);

        /// <summary>
        /// A null dictionary throws at dict.Count inside dictToArrayOfKeyValue before the delegate
        /// is stored.
        /// </summary>
        public static AdResult showInterstitial(Dictionary<string, string> trackingDataParams, PresentationResultDelegate presentationResultDelegate)
        {
            CKeyValueParam[] _trackingDataParams = dictToArrayOfKeyValue(trackingDataParams);
            _externalShowInterstitialDelegate = presentationResultDelegate;
            // The returned AdResult is the immediate outcome of the request; how the presentation
            // ended (Dismissed or CompletedWithReward) arrives later through the callback.
            return AdManagerFuncs.showInterstitial(_trackingDataParams, (uint)_trackingDataParams.Length, _internalShowInterstitialDelegate, System.IntPtr.Zero);
        }

        /// <summary>
        /// Native code calls this when an interstitial finishes; it forwards the state to the
        /// caller's delegate once and then clears the slot.
        /// </summary>
        [MonoPInvokeCallback(typeof(CPresentationResultDelegate))]
        static void _internalShowInterstitialDelegate(System.IntPtr param, AdPresentationState state)
        {
            if (_externalShowInterstitialDelegate != null)
            {
                _externalShowInterstitialDelegate(state);
                _externalShowInterstitialDelegate = null;
            }
        }

        /// <summary>
        /// Rewarded video keeps its own slot, separate from the interstitial slot, so one request
        /// of each kind can be pending without overwriting the other.
        /// </summary>
        private static PresentationResultDelegate _externalShowRewardedVideoDelegate = null;

        public static AdResult showRewardedVideo(Dictionary<string, string> trackingDataParams, PresentationResultDelegate presentationResultDelegate)
        {
            CKeyValueParam[] _trackingDataParams = dictToArrayOfKeyValue(trackingDataParams);
            _externalShowRewardedVideoDelegate = presentationResultDelegate;
            return AdManagerFuncs.showRewardedVideo(_trackingDataParams, (uint)_trackingDataParams.Length, _internalShowRewardedVideoDelegate, System.IntPtr.Zero);
        }

        [MonoPInvokeCallback(typeof(CPresentationResultDelegate))]
        static void _internalShowRewardedVideoDelegate(System.IntPtr param, AdPresentationState state)
        {
            if (_externalShowRewardedVideoDelegate != null)
            {
                _externalShowRewardedVideoDelegate(state);
                _externalShowRewardedVideoDelegate = null;
            }
        }

        public static uint remainingTimeToUnlockInSeconds()
        {
            return AdManagerFuncs.remainingTimeToUnlockInSeconds();
        }

        public static Dictionary<string, string> paywallParameters()
        {
            // size starts at zero, so if native code never writes it, no elements are read and an
            // empty dictionary is returned.
            uint size = 0;
            return arrayOfKeyValueToDict(AdManagerFuncs.paywallParameters(ref size), size);
        }

        public static uint maxAdsPerSession()
        {
            return AdManagerFuncs.maxAdsPerSession();
        }

        public static uint remainingAdsInCurrentSession()
        {
            return AdManagerFuncs.remainingAdsInCurrentSession();
        }

        public static bool canPlayWithNoFill()
        {
            return AdManagerFuncs.canPlayWithNoFill();
        }

        public static bool incrementViewCount()
        {
            return AdManagerFuncs.incrementViewCount();
        }

        //private helpers
        static void internalInitialization()
        {
        }

        /// <summary>
        /// Element order follows the dictionary's enumeration order. An empty dictionary yields a
        /// zero-length array, and showInterstitial then passes a size of 0.
        /// </summary>
        private static CKeyValueParam[] dictToArrayOfKeyValue(Dictionary<string, string> dict)
        {
            int i = 0;
            CKeyValueParam[] array = new CKeyValueParam[dict.Count];
            foreach (KeyValuePair<string, string> pair in dict)
            {
                array[i++] = new CKeyValueParam(pair.Key, pair.Value);
            }
            return array;
        }

        private static Dictionary<string, string> arrayOfKeyValueToDict(System.IntPtr paramsPtr, uint size)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // On a 64-bit process this is 16 (two 8-byte pointers, no padding under Pack = 1); on
            // 32-bit it is 8.
            int elementSize = Marshal.SizeOf(typeof(CKeyValueParam));
            for (uint i = 0; i < size; i++)
            {
                // Each element sits at base + i * elementSize, computed in 64 bits so large
                // addresses do not wrap; for example, on 64-bit the element with i = 2 is read at
                // base + 32.
                CKeyValueParam param = (CKeyValueParam)Marshal.PtrToStructure(new System.IntPtr(paramsPtr.ToInt64() + i * elementSize), typeof(CKeyValueParam));
                // Dictionary.Add throws ArgumentException on a duplicate key and
                // ArgumentNullException on a null key, so such native data aborts the whole
                // conversion.
                dict.Add(param.key, param.value);
            }
            return dict;
        }
    }

    /// <summary>
    /// Byte-backed to match the U1 marshalling of the presentation callback: Dismissed is 0 and
    /// CompletedWithReward is 1.
    /// </summary>
    public enum AdPresentationState : byte
    {
        Dismissed,
        CompletedWithReward
    }

    /// <summary>
    /// Values run from 0 (AdPresented) to 8 (UnknownError) in declaration order and are read from a
    /// single native byte, so reordering or inserting members changes how every native result code
    /// is read.
    /// </summary>
    public enum AdResult : byte
    {
        AdPresented,
        NotLoadedYet,
        NoFill,
        NetWorkError,
        NotInitialized,
        AdsDisabled,
        CapReached,
        AdPlacementUnavailable,
        UnknownError
    };
}
