/*
 * Stands in for the publisher SDK's native ad plugin (libplugin.so), which obrario.AdManager
 * (src/obrario/AdManager.cs) reads through [DllImport("plugin")] AdManager_Functions().
 * It answers as a machine with no ads ready: nothing is ever shown and no network is used.
 */
#include <stdbool.h>
#include <stddef.h>
#include <stdint.h>

/* One key/value pair as AdManager's CKeyValueParam (Pack = 1, two char*). */
#pragma pack(push, 1)
typedef struct
{
    const char *key;
    const char *value;
} KeyValueParam;
#pragma pack(pop)

typedef void (*InitCompleteCallback)(void *param);
typedef void (*PresentationResultCallback)(void *param, uint8_t state);

/* AdResult.NotLoadedYet in AdManager.cs. */
#define AD_RESULT_NOT_LOADED_YET 1

static bool adsEnabled = true;
static bool initialized;

static void setLoggingStatus(bool enabled)
{
    (void)enabled;
}

static void setDefaultConfigFromJson(const char *jsonConfigString)
{
    (void)jsonConfigString;
}

static void initialize(void *adParent, InitCompleteCallback callback, void *callbackData, const char *admobAppId)
{
    (void)adParent;
    (void)admobAppId;
    initialized = true;
    if (callback != NULL)
    {
        callback(callbackData);
    }
}

static bool getAdsEnabled(void)
{
    return adsEnabled;
}

static void setAdsEnabled(bool isEnabled)
{
    adsEnabled = isEnabled;
}

static bool isInterstitialReady(void)
{
    return false;
}

static bool isRewardedVideoReady(void)
{
    return false;
}

static bool isCapReached(void)
{
    return false;
}

static bool isInitialized(void)
{
    return initialized;
}

/* No ad is loaded, so none is presented and the presentation callback is never called. */
static uint8_t showInterstitial(const KeyValueParam *trackingDataParams, uint32_t trackingDataParamsSize,
                                PresentationResultCallback callback, void *callbackData)
{
    (void)trackingDataParams;
    (void)trackingDataParamsSize;
    (void)callback;
    (void)callbackData;
    return AD_RESULT_NOT_LOADED_YET;
}

static uint8_t showRewardedVideo(const KeyValueParam *trackingDataParams, uint32_t trackingDataParamsSize,
                                 PresentationResultCallback callback, void *callbackData)
{
    (void)trackingDataParams;
    (void)trackingDataParamsSize;
    (void)callback;
    (void)callbackData;
    return AD_RESULT_NOT_LOADED_YET;
}

static uint32_t remainingTimeToUnlockInSeconds(void)
{
    return 0;
}

static const KeyValueParam *paywallParameters(uint32_t *size)
{
    *size = 0;
    return NULL;
}

static uint32_t maxAdsPerSession(void)
{
    return 0;
}

static uint32_t remainingAdsInCurrentSession(void)
{
    return 0;
}

static bool canPlayWithNoFill(void)
{
    return false;
}

static bool incrementViewCount(void)
{
    return false;
}

/* Same order as AdManager's CAdManagerFuncs (Pack = 1, one function pointer each). */
#pragma pack(push, 1)
typedef struct
{
    void (*setLoggingStatus)(bool);
    void (*setDefaultConfigFromJson)(const char *);
    void (*initialize)(void *, InitCompleteCallback, void *, const char *);
    bool (*getAdsEnabled)(void);
    void (*setAdsEnabled)(bool);
    bool (*isInterstitialReady)(void);
    bool (*isRewardedVideoReady)(void);
    bool (*isCapReached)(void);
    bool (*isInitialized)(void);
    uint8_t (*showInterstitial)(const KeyValueParam *, uint32_t, PresentationResultCallback, void *);
    uint8_t (*showRewardedVideo)(const KeyValueParam *, uint32_t, PresentationResultCallback, void *);
    uint32_t (*remainingTimeToUnlockInSeconds)(void);
    const KeyValueParam *(*paywallParameters)(uint32_t *);
    uint32_t (*maxAdsPerSession)(void);
    uint32_t (*remainingAdsInCurrentSession)(void);
    bool (*canPlayWithNoFill)(void);
    bool (*incrementViewCount)(void);
} AdManagerFuncs;
#pragma pack(pop)

static const AdManagerFuncs functions =
{
    setLoggingStatus,
    setDefaultConfigFromJson,
    initialize,
    getAdsEnabled,
    setAdsEnabled,
    isInterstitialReady,
    isRewardedVideoReady,
    isCapReached,
    isInitialized,
    showInterstitial,
    showRewardedVideo,
    remainingTimeToUnlockInSeconds,
    paywallParameters,
    maxAdsPerSession,
    remainingAdsInCurrentSession,
    canPlayWithNoFill,
    incrementViewCount
};

const AdManagerFuncs *AdManager_Functions(void)
{
    return &functions;
}
