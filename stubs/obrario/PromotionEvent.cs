// Stands in for the publisher SDK's PromotionEvent binding: the game events a promotion may
// follow.
namespace obrario
{
    /// <summary>
    /// A game event passed to Promotion.enforce, made by one factory per event.
    /// </summary>
    public class PromotionEvent
    {
        internal readonly string name;
        private readonly Level level;

        private PromotionEvent(string name, Level level)
        {
            this.name = name;
            this.level = level;
        }

        public static PromotionEvent MainMenu()
        {
            return new PromotionEvent("MainMenu", null);
        }

        public static PromotionEvent GameEndPreCredits()
        {
            return new PromotionEvent("GameEndPreCredits", null);
        }

        public static PromotionEvent GameEndPostCredits()
        {
            return new PromotionEvent("GameEndPostCredits", null);
        }

        public static PromotionEvent LevelEndWon(Level level)
        {
            return new PromotionEvent("LevelEndWon", level);
        }

        public static PromotionEvent LevelEndLost(Level level)
        {
            return new PromotionEvent("LevelEndLost", level);
        }

        public static PromotionEvent PayWallCancel()
        {
            return new PromotionEvent("PayWallCancel", null);
        }
    }
}
