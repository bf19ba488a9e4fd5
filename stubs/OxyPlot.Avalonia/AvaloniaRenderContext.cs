/*
 * Stand-in for the render context of OxyPlot's Avalonia renderer: OxyPlot.Core's IRenderContext
 * drawn on an Avalonia DrawingContext (lines, line segments, polygons, rectangles, ellipses,
 * text with measuring, clipping). Images and tool tips are not drawn.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace OxyPlot.Avalonia;

public class AvaloniaRenderContext : RenderContextBase
{
    private readonly DrawingContext dc;
    private readonly Stack<DrawingContext.PushedState> clips = new Stack<DrawingContext.PushedState>();

    public AvaloniaRenderContext(DrawingContext dc)
    {
        this.dc = dc;
        RendersToScreen = true;
    }

    public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
    {
        var pen = Pen(stroke, thickness, dashArray, lineJoin);
        if (pen != null && points.Count > 1)
            dc.DrawGeometry(null, pen, Figure(points, false));
    }

    public override void DrawLineSegments(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
    {
        var pen = Pen(stroke, thickness, dashArray, lineJoin);
        if (pen == null)
            return;
        for (var i = 0; i + 1 < points.Count; i += 2)
            dc.DrawLine(pen, P(points[i]), P(points[i + 1]));
    }

    public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
    {
        if (points.Count > 1)
            dc.DrawGeometry(Brush(fill), Pen(stroke, thickness, dashArray, lineJoin), Figure(points, true));
    }

    public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
    {
        dc.DrawRectangle(Brush(fill), Pen(stroke, thickness, null, LineJoin.Miter), R(rect));
    }

    public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
    {
        dc.DrawEllipse(Brush(fill), Pen(stroke, thickness, null, LineJoin.Miter), R(rect));
    }

    /// <summary>
    /// Draws the text anchored at p by the two alignments, turned by rotate degrees around p;
    /// maxSize, when given, bounds the text box.
    /// </summary>
    public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
    {
        var brush = Brush(fill);
        if (string.IsNullOrEmpty(text) || brush == null)
            return;
        var ft = Text(text, fontFamily, fontSize, fontWeight, brush);
        if (maxSize != null)
        {
            ft.MaxTextWidth = maxSize.Value.Width;
            ft.MaxTextHeight = maxSize.Value.Height;
        }
        var dx = halign == HorizontalAlignment.Center ? -ft.Width / 2 : halign == HorizontalAlignment.Right ? -ft.Width : 0;
        var dy = valign == VerticalAlignment.Middle ? -ft.Height / 2 : valign == VerticalAlignment.Bottom ? -ft.Height : 0;
        using (dc.PushTransform(Matrix.CreateRotation(rotate * Math.PI / 180) * Matrix.CreateTranslation(p.X, p.Y)))
            dc.DrawText(ft, new Point(dx, dy));
    }

    public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
    {
        if (string.IsNullOrEmpty(text))
            return OxySize.Empty;
        var ft = Text(text, fontFamily, fontSize, fontWeight, null);
        return new OxySize(ft.Width, ft.Height);
    }

    public override bool SetClip(OxyRect clippingRectangle)
    {
        clips.Push(dc.PushClip(R(clippingRectangle)));
        return true;
    }

    public override void ResetClip()
    {
        if (clips.Count > 0)
            clips.Pop().Dispose();
    }

    private static FormattedText Text(string text, string fontFamily, double fontSize, double fontWeight, IBrush brush)
    {
        var family = string.IsNullOrEmpty(fontFamily) ? FontFamily.Default : new FontFamily(fontFamily);
        var typeface = new Typeface(family, FontStyle.Normal, (FontWeight)(int)fontWeight);
        return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, brush);
    }

    private static IBrush Brush(OxyColor color) => color.IsVisible() ? new ImmutableSolidColorBrush(color.ToColor()) : null;

    private static IPen Pen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
    {
        if (!stroke.IsVisible() || thickness <= 0)
            return null;
        var join = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter;
        var dashes = dashArray == null ? null : new DashStyle(dashArray, 0);
        return new Pen(Brush(stroke), thickness, dashes, PenLineCap.Flat, join);
    }

    private static Geometry Figure(IList<ScreenPoint> points, bool closed)
    {
        var geometry = new StreamGeometry();
        using (var ctx = geometry.Open())
        {
            ctx.BeginFigure(P(points[0]), closed);
            for (var i = 1; i < points.Count; i++)
                ctx.LineTo(P(points[i]));
            ctx.EndFigure(closed);
        }
        return geometry;
    }

    private static Point P(ScreenPoint p) => new Point(p.X, p.Y);

    private static Rect R(OxyRect r) => new Rect(r.Left, r.Top, r.Width, r.Height);
}
