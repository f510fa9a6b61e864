// Stands in for the publisher SDK's Level binding: a level named in a promotion event.
namespace obrario
{
    /// <summary>
    /// A level by episode, number within the episode and type.
    /// </summary>
    public class Level
    {
        private readonly int episode;
        private readonly int level;
        private readonly LevelType type;

        public Level(int episode, int level, LevelType type)
        {
            this.episode = episode;
            this.level = level;
            this.type = type;
        }
    }
}
