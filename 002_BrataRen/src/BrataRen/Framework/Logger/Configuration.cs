/*
 * Shared logging settings that LogFormatter reads when it filters and builds messages.
 */
namespace BrataRen.Framework.Logger
{
    public class Configuration
    {
        public bool formatCategoryManually;
        public bool timestamp = true;
        public string timestampFormat = "[{0:yyyy-MM-dd HH:mm:ss}]";
        public bool enabled = true;

    }

}
