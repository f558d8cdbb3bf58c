/*
 * Pairs an audio event id with a file name.
 */
namespace BrataRen.CityMerge
{
    public class AudioEvent
    {
        public string eventId;

        public string filename;
    }
}
