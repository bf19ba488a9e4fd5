/*
 * A focusable layout that draws a floating tooltip border inside its own bounds. ShowTip only
 * stores the text and sets a pending flag. The next pointer move makes the border visible and
 * places it near the pointer, flipping it above the pointer when it would run past the bottom
 * edge. HideTip just hides the border.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using System;

namespace DrabeTia.Widgets
{
    public class QuoteDetailLayout : BaseLayout, IToolTipCanvas
    {
        private readonly Border tipBorder;
        private readonly TextBlock tipText;
        /// <summary>
        /// Set by ShowTip and consumed by the first following pointer move, so the tip is placed
        /// once per ShowTip and does not follow the pointer afterwards.
        /// </summary>
        private bool isShowTip;

        public QuoteDetailLayout()
        {
            AvaloniaXamlLoader.Load(this);
            Focusable = true;
            tipBorder = this.FindControl<Border>("tooltip");
            tipText = this.FindControl<TextBlock>("tipStr");
        }

        public void ShowTip(string text)
        {
            tipText.Text = text;
            isShowTip = true;
        }

        public void HideTip()
        {
            tipBorder.IsVisible = false;
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            if (isShowTip)
            {
                isShowTip = false;
                var mousePosition = e.GetPosition(this);
                tipBorder.IsVisible = true;
                // The border is measured with unbounded space so DesiredSize holds its natural
                // size before positioning.
                tipBorder.Measure(new Size(double.MaxValue, double.MaxValue));
                // This clamps the tip so its right edge stays 5 units inside the layout. For
                // example, with a width of 400, a tip width of 100 and pointer X 350, left becomes
                // min(350, 295) = 295.
                var left = Math.Min(mousePosition.X, Math.Max(0, Bounds.Width - tipBorder.DesiredSize.Width - 5));
                double top = 0;
                // The tip goes 15 below the pointer unless that would overflow. For example, with
                // a height of 300, a tip height of 40 and pointer Y 280, 280+15+40 = 335 > 300, so
                // top = 280-40-15 = 225.
                if ((mousePosition.Y + 15 + tipBorder.DesiredSize.Height) > Bounds.Height)
                {
                    top = mousePosition.Y - tipBorder.DesiredSize.Height - 15;
                }
                else
                {
                    top = mousePosition.Y + 15;
                }
                Canvas.SetLeft(tipBorder, left);
                Canvas.SetTop(tipBorder, top);
            }
            base.OnPointerMoved(e);
        }
    }
}
