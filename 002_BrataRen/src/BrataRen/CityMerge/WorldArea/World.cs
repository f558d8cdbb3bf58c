namespace BrataRen.CityMerge.WorldArea
{
    public delegate void WorldChangeEvent(WorldType oldType);

    /// <summary>
    /// One land of the game. The static part is the switch between the lands.
    /// </summary>
    public class World
    {
        /// <summary>
        /// The real level of the first land at which the second one opens.
        /// </summary>
        public static int SunsetWorldActivationLevel = 5;

        public static event WorldChangeEvent WorldChangeEventHandler;

        private static WorldType activeWorld = WorldType.First;

        /// <summary>
        /// Setting another land raises WorldChangeEventHandler with the land left.
        /// </summary>
        public static WorldType ActiveWorld
        {
            get { return activeWorld; }
            set
            {
                WorldType oldType = activeWorld;
                activeWorld = value;
                if (oldType != value && WorldChangeEventHandler != null)
                {
                    WorldChangeEventHandler(oldType);
                }
            }
        }

        /// <summary>
        /// The suffix of the active land's names: empty for the first land, else the separator and
        /// the land's name, as in "_second".
        /// </summary>
        public static string GetWorldTypeString(string separator)
        {
            return activeWorld == WorldType.First ? string.Empty : separator + activeWorld.ToString().ToLower();
        }
    }
}
