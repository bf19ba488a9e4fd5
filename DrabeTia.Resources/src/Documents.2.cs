/*
 * Exposes one help-tip text, reread from its embedded file on each access.
 */
namespace DrabeTia.Resources
{ 
    public static class Documents
    {
        public static string JetonTip => Resources.GetStringByPath("Documents/jeton_tip.txt");
    }
}
