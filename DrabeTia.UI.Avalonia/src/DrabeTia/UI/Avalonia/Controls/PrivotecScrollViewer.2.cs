/*
 * Scroll viewer styled and templated as a plain ScrollViewer, but its empty OnKeyDown skips
 * keyboard scrolling.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;
using System;

namespace DrabeTia.UI.Avalonia.Controls;
public class PrivotecScrollViewer : ScrollViewer, IStyleable
{
    Type IStyleable.StyleKey => typeof(ScrollViewer);

    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}
