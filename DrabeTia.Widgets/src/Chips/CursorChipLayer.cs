/*
 * Draws a horizontal cursor line at the pointer's height with two label and percentage pairs
 * beside it. Above the line it shows the share not in profit and below it the winner share, which
 * ChipsProvider.CaculateWinner computes for PlotPrice and Security. Nothing gets drawn when the
 * line falls outside the plot area.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Privotec.Core.Protocols;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;
using Privotec.Sdk.Chips;

namespace DrabeTia.Widgets.Chips
{
    internal class CursorChipLayer : ChipLayer
    {
        private readonly Pen _pen = new Pen(Application.Current.FindResource(BrushKeys.DataUnchanged) as Brush, 1);
        /// <summary>
        /// Each of the four strings is laid out in a box a quarter of the width wide.
        /// </summary>
        private FormattedText Label(string text, TextAlignment alignment, IBrush brush) =>
            new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, 12, brush)
            { MaxTextWidth = 0.25 * _rect.Width, TextAlignment = alignment };

        public double PositionY { get; set; }

        public double Test { get; set; }

        public Privotec.Core.Security Security { get; set; }

        public override void Render(DrawingContext context)
        {
            try
            {
                var y = PositionY + PlotAreaOffsetY - 8;

                // Hides the cursor whenever the line would fall outside the plot area.
                if (y > PlotAreaOffsetY + PlotAreaHeight || y < PlotAreaOffsetY) return;

                var brush = Application.Current.FindResource(BrushKeys.DataUnchanged) as IBrush;

                var winner = ChipsProvider.CaculateWinner(ChipsCollection, PlotPrice, Security);

                //画横线
                context.DrawLine(
                    _pen,
                    new Point(0, y),
                    new Point(_rect.Width, y));


                context.DrawText(Label("套牢", TextAlignment.Left, brush), new Point(0.5 * _rect.Width, y - 21));

                // Shows the complement of the winner share with two decimals, padded to at least
                // five characters; a winner share of 0.3125 shows 0.6875 here.
                var loss = Label((1 - winner).ToString("P2").PadLeft(5, ' '), TextAlignment.Right, brush);

                // Labels start at mid-width, and values are right-aligned in a quarter-width box
                // ending 6 pixels from the right edge; y - 21 places them above the line and y + 3
                // below it.
                context.DrawText(loss, new Point(0.75 * _rect.Width - 6, y - 21));

                context.DrawText(Label("盈利", TextAlignment.Left, brush), new Point(0.5 * _rect.Width, y + 3));

                context.DrawText(Label(winner.ToString("P2"), TextAlignment.Right, brush), new Point(0.75 * _rect.Width - 6, y + 3));
            }
            catch (Exception e)
            {
                Logger.Warning("CursorChipLayerRender错误：" + e.GetMessageAndStackTrace(), true);
            }
        }
    }
}
