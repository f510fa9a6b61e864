/*
 * Stands in for the publisher SDK's native vending library, which obrario.Vending
 * (src/obrario/Vending.cs) reads through [DllImport("__Internal")] Vending_Functions();
 * built as lib__Internal.so. It answers as an unpaid user: nothing is unlocked or subscribed,
 * the store has no products, purchases do not start and the paywall closes as cancelled.
 * Only a test's own call of NativeStub_SetFullGameUnlocked sets the full game unlocked.
 *
 * Vending's delegates return and take plain C# bools, which marshal as 4-byte ints (int32_t).
 */
#include <stdbool.h>
#include <stddef.h>
#include <stdint.h>

/* One extra paywall parameter as Vending's CPayWallParam (Pack = 1, two char*). */
#pragma pack(push, 1)
typedef struct
{
    const char *name;
    const char *value;
} PayWallParam;
#pragma pack(pop)

typedef void (*ClosedCallback)(int32_t cancelled, void *param);
typedef void (*InAppPurchaseEventHandler)(const void *evt, void *param);
typedef void (*ShouldAddStorePaymentHandler)(void *payment, void *param);
typedef void (*ProductsRequestCallback)(const void *products, uint32_t size, int32_t result, void *param);

/* obrario.ErrorCode values. */
#define ERROR_CODE_NO_ERROR 0
#define ERROR_CODE_FULL_GAME_UNLOCKED 7

static bool fullGameUnlocked;

/* For tests only: nothing in the game, the start, a setting or the environment calls this. */
void NativeStub_SetFullGameUnlocked(bool unlocked)
{
    fullGameUnlocked = unlocked;
}

static void initialize(void)
{
}

/* No purchase ever happens, so no purchase event is sent and the handler is not kept. */
static void setInAppPurchaseEventHandler(InAppPurchaseEventHandler handler, void *param)
{
    (void)handler;
    (void)param;
}

static void setPromotingInAppPurchaseHandler(ShouldAddStorePaymentHandler handler, void *param)
{
    (void)handler;
    (void)param;
}

static int32_t continuePromotedInAppPurchaseTransaction(void *payment)
{
    (void)payment;
    return false;
}

static int32_t isFullGameUnlocked(void)
{
    return fullGameUnlocked;
}

static int32_t isUserSubscribed(void)
{
    return false;
}

static int32_t getNumberOfFreeLevels(void)
{
    return 0;
}

static void restorePurchases(void)
{
}

/* The paywall is not shown to an unlocked game; otherwise the player closes it without buying. */
static int32_t showPayWall(const PayWallParam *extraParams, int32_t numParams,
                           ClosedCallback callback, void *callbackParam, int32_t *errorCode)
{
    (void)extraParams;
    (void)numParams;
    if (fullGameUnlocked)
    {
        *errorCode = ERROR_CODE_FULL_GAME_UNLOCKED;
        return false;
    }
    *errorCode = ERROR_CODE_NO_ERROR;
    if (callback != NULL)
    {
        callback(true, callbackParam);
    }
    return true;
}

static int32_t setAppPurchasedPreviously(const char *purchaseId)
{
    (void)purchaseId;
    return false;
}

static int32_t getInAppPurchaseProducts(ProductsRequestCallback callback, void *callbackParam, int32_t *errorCode)
{
    *errorCode = ERROR_CODE_NO_ERROR;
    if (callback != NULL)
    {
        callback(NULL, 0, false, callbackParam);
    }
    return true;
}

static int32_t startPurchaseRequest(const char *purchaseId)
{
    (void)purchaseId;
    return false;
}

/* Same order as Vending's CVendingFuncs (Pack = 1, one function pointer each). */
#pragma pack(push, 1)
typedef struct
{
    void (*initialize)(void);
    void (*setInAppPurchaseEventHandler)(InAppPurchaseEventHandler, void *);
    void (*setPromotingInAppPurchaseHandler)(ShouldAddStorePaymentHandler, void *);
    int32_t (*continuePromotedInAppPurchaseTransaction)(void *);
    int32_t (*isFullGameUnlocked)(void);
    int32_t (*isUserSubscribed)(void);
    int32_t (*getNumberOfFreeLevels)(void);
    void (*restorePurchases)(void);
    int32_t (*showPayWall)(const PayWallParam *, int32_t, ClosedCallback, void *, int32_t *);
    int32_t (*setAppPurchasedPreviously)(const char *);
    int32_t (*getInAppPurchaseProducts)(ProductsRequestCallback, void *, int32_t *);
    int32_t (*startPurchaseRequest)(const char *);
} VendingFuncs;
#pragma pack(pop)

static const VendingFuncs functions =
{
    initialize,
    setInAppPurchaseEventHandler,
    setPromotingInAppPurchaseHandler,
    continuePromotedInAppPurchaseTransaction,
    isFullGameUnlocked,
    isUserSubscribed,
    getNumberOfFreeLevels,
    restorePurchases,
    showPayWall,
    setAppPurchasedPreviously,
    getInAppPurchaseProducts,
    startPurchaseRequest
};

const VendingFuncs *Vending_Functions(void)
{
    return &functions;
}
