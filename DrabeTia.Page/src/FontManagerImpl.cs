/*
 * Hands Avalonia 11's font manager, through FontManagerOptions, the simplified-Chinese CJK family
 * that every typeface the code names (FontKeys.DefaultFamily) is drawn with: the platform's font
 * manager resolves the families, this family is tried first for a character the default font lacks,
 * and the system font manager gives the fallback after it.
 */
using Avalonia.Media;
using DrabeTia.UI;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Page
{
    public class FontManagerImpl
    {
        private readonly Typeface[] _customTypefaces;
        private readonly Typeface _defaultTypeface = new Typeface(FontKeys.DefaultFamily);
        private readonly string _defaultFamilyName;

        /// <summary>The family of the bundled font (NotoSansCJKsc-Regular), found among the installed fonts.</summary>
        public const string CjkFamily = "Noto Sans CJK SC";

        public FontManagerImpl()
        {
            _customTypefaces = new[] { _defaultTypeface };
            _defaultFamilyName = _defaultTypeface.FontFamily.FamilyNames.PrimaryFamilyName;
        }

        public string GetDefaultFontFamilyName()
        {
            return _defaultFamilyName;
        }

        public IEnumerable<string> GetInstalledFontFamilyNames(bool checkForUpdates = false)
        {
            return _customTypefaces.Select(t => t.FontFamily.Name);
        }

        /// <summary>The options for AppBuilder.With: the CJK family first among the fallbacks.</summary>
        public FontManagerOptions Options => new FontManagerOptions
        {
            FontFallbacks = new[] { new FontFallback { FontFamily = new FontFamily(CjkFamily) } }
        };
    }
}
