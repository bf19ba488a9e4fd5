/*
 * Stand-in for the colour and thickness conversions of OxyPlot's Avalonia renderer, between
 * Avalonia's and OxyPlot.Core's types. Colours keep all four channels, so OxyPlot's "automatic"
 * colour (#00000001) survives a round trip through an Avalonia Color.
 */
using Avalonia;
using Avalonia.Media;

namespace OxyPlot.Avalonia;

public static class ConverterExtensions
{
    public static OxyColor ToOxyColor(this Color color) => OxyColor.FromArgb(color.A, color.R, color.G, color.B);

    public static Color ToColor(this OxyColor color) => Color.FromArgb(color.A, color.R, color.G, color.B);

    /// <summary>The colour of a solid brush; any other brush gives the default colour.</summary>
    public static Color ToColor(this IBrush brush) => brush is ISolidColorBrush solid ? solid.Color : default;

    public static OxyThickness ToOxyThickness(this Thickness t) => new OxyThickness(t.Left, t.Top, t.Right, t.Bottom);

    public static Thickness ToThickness(this OxyThickness t) => new Thickness(t.Left, t.Top, t.Right, t.Bottom);
}
