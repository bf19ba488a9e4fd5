/*
 * A RadioButton subtype that ImageCarousel uses for its page index row.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls;

public class IndexSelectBar : RadioButton
{
}
