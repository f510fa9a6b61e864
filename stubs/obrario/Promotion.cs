// Stands in for the publisher SDK's Promotion binding. No promotion is shown: enforce logs the
// game event, returns at once and reports the promotion closed.
using UnityEngine;

namespace obrario
{
    /// <summary>
    /// Shows the publisher's promotion for a game event, if any; here there is none.
    /// </summary>
    public static class Promotion
    {
        public delegate void ClosedCallbackDelegate();

        public static void enforce(PromotionEvent promotionEvent)
        {
            enforce(promotionEvent, null);
        }

        public static void enforce(PromotionEvent promotionEvent, ClosedCallbackDelegate closedCallback)
        {
            Debug.Log("Promotion: " + promotionEvent.name + ", none shown");
            if (closedCallback != null)
            {
                closedCallback();
            }
        }
    }
}
