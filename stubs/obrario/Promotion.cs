// Stands in for the publisher SDK's Promotion binding. No promotion is shown: enforce returns at
// once and reports the promotion closed.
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
            if (closedCallback != null)
            {
                closedCallback();
            }
        }
    }
}
