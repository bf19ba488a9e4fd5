/*
 * Returns the embedded token help text, reread from resources on every access.
 */
namespace DrabeTia.Resources
{
    public static class Documents
    {
        public static string JetonTip => Resources.GetStringByPath("Documents/jeton_tip.txt");
    }
}
