/*
 * Supplies fonts to Avalonia through SkiaSharp, with one bundled simplified-Chinese CJK font
 * serving every requested typeface. The constructor makes the default family the only installed
 * family. Character matching tries that family first and then asks the system font manager for a
 * fallback.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Skia;
using DrabeTia.Util;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DrabeTia.Widgets;
using DrabeTia.UI;

namespace DrabeTia.Page
{
    public class FontManagerImpl : IFontManagerImpl
    {
        private readonly Typeface[] _customTypefaces;
        private readonly Typeface _defaultTypeface = new Typeface(FontKeys.DefaultFamily);
        private readonly string _defaultFamilyName;

        /// <summary>
        /// Language tags passed to Skia's MatchCharacter, three-letter first and then two-letter.
        /// They come from the culture current when the manager is constructed.
        /// </summary>
        private readonly string[] _bcp47 = new[]
        {
            CultureInfo.CurrentCulture.ThreeLetterISOLanguageName,
            CultureInfo.CurrentCulture.TwoLetterISOLanguageName
        };

        public FontManagerImpl()
        {
            _customTypefaces = new[] { _defaultTypeface };
            _defaultFamilyName = _defaultTypeface.FontFamily.FamilyNames.PrimaryFamilyName;
        }

        /// <summary>
        /// The typeface argument is not consulted. Each call opens the same embedded asset stream,
        /// so all text is drawn with that font.
        /// </summary>
        public IGlyphTypefaceImpl CreateGlyphTypeface(Typeface typeface)
        {
            var assetLoater = AvaloniaLocator.Current.GetService<IAssetLoader>();
            return new GlyphTypefaceImpl(SKTypeface.FromStream(assetLoater.Open(new Uri("avares://DrabeTia.Page/Assets/Fonts/NotoSansCJKsc-Regular.otf"))));
        }

        public string GetDefaultFontFamilyName()
        {
            return _defaultFamilyName;
        }

        public IEnumerable<string> GetInstalledFontFamilyNames(bool checkForUpdates = false)
        {
            return _customTypefaces.Select(t => t.FontFamily.Name);
        }

        /// <summary>
        /// Always returns true. A custom typeface with a nonzero glyph id for the codepoint wins.
        /// Otherwise weight and style are cast numerically onto Skia's enums for a system match,
        /// and when Skia finds nothing the default family name is used anyway.
        /// </summary>
        public bool TryMatchCharacter(int codepoint, FontStyle fontStyle, FontWeight fontWeight, FontFamily fontFamily, CultureInfo culture,
            out Typeface typeface)
        {
            foreach (var customTypeface in _customTypefaces)
            {
                if (customTypeface.GlyphTypeface.GetGlyph((uint)codepoint) != 0)
                {
                    typeface = new Typeface(customTypeface.FontFamily.Name, fontStyle, fontWeight);
                    return true;
                }
            }
            var sKTypeface = SKFontManager.Default.MatchCharacter(fontFamily?.Name,
                (SKFontStyleWeight)fontWeight,
                SKFontStyleWidth.Normal, (SKFontStyleSlant)fontStyle,  _bcp47, codepoint);

            typeface = new Typeface(sKTypeface?.FamilyName ?? _defaultFamilyName,
                fontStyle, fontWeight);

            return true;
        }
    }
}
