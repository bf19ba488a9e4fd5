/*
 * Draws the owning PrivotecText's text as a visual child, reading every value from the parent at
 * render time instead of caching it. Each Render refreshes one reused FormattedText from the
 * parent's text, font, alignment and padding, limits it to the padded area, and positions it
 * vertically from its measured height. Plot requests a redraw, running the invalidation directly
 * on the UI thread or posting it there from any other thread.
 */
using System;
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;

namespace DrabeTia.UI.Avalonia.Series
{
    /// <summary>
    /// ??????????????
    /// </summary>
    internal class TextSeries : Visual
    {
        #region ???
        /// <summary>
        /// Back-reference used for all property values and for Bounds.
        /// </summary>
        private readonly PrivotecText _parent;
        /// <summary>
        /// Created on the first render and then reused, with its fields overwritten on every
        /// render.
        /// </summary>
        private FormattedText _formattedText;
        #endregion

        #region ????
        public TextSeries(PrivotecText watchListControl)
        {
            this._parent = watchListControl;
        }
        #endregion

        #region ????
        public override void Render(DrawingContext context)
        {
            if (this._formattedText == null)
            {
                this._formattedText = new FormattedText();
            }
            // The drawable width is the parent's width minus both side paddings, for example 200 -
            // 10 - 10 = 180.
            double realWidth = this._parent.Bounds.Width - this._parent.Padding.Left - this._parent.Padding.Right;
            double realHeitht = this._parent.Bounds.Height - this._parent.Padding.Top - this._parent.Padding.Bottom;
            var textAlignment = this._parent.HorizontalContentAlignment switch
            {
                HorizontalAlignment.Center => TextAlignment.Center,
                HorizontalAlignment.Right => TextAlignment.Right,
                HorizontalAlignment.Left => TextAlignment.Left,
                //HorizontalAlignment.Stretch???
                HorizontalAlignment.Stretch => TextAlignment.Left,
                _ => TextAlignment.Left,
            };
            this._formattedText.Text = this._parent.Text;
            this._formattedText.FontSize = this._parent.FontSize;
            this._formattedText.Typeface = new Typeface(FontKeys.DefaultFamily, this._parent.FontStyle, this._parent.FontWeight);
            this._formattedText.TextAlignment = textAlignment;
            // The padded area limits the formatted text's size, so long text is laid out within
            // it.
            this._formattedText.Constraint = new Size(realWidth, realHeitht);
            // Center example: top padding 4, area height 100 and text height 20 give 4 + (100 -
            // 20) / 2 = 44; Bottom gives 4 + 80 = 84.
            double realY = this._parent.VerticalContentAlignment switch
            {
                VerticalAlignment.Center => this._parent.Padding.Top + (realHeitht - this._formattedText.Bounds.Height) / 2,
                VerticalAlignment.Bottom => this._parent.Padding.Top + (realHeitht - this._formattedText.Bounds.Height),
                VerticalAlignment.Top => this._parent.Padding.Top,
                //VerticalAlignment.Stretch???
                VerticalAlignment.Stretch => this._parent.Padding.Top,
                _ => this._parent.Padding.Top,
            };
            // The horizontal start is always the left padding; horizontal placement within the
            // width comes from the text alignment.
            Point startPoint = new Point(this._parent.Padding.Left, realY);
            context.DrawText(this._parent.Foreground, startPoint, this._formattedText);
        }

        public void Plot()
        {
            // Invalidation marks the visual for re-rendering, so Render runs again on the next
            // frame.
            BeginInvoke(InvalidateVisual);
        }

        void BeginInvoke(Action action)
        {
            // Calls from other threads are posted at Loaded priority instead of run inline,
            // because visual invalidation must happen on the UI thread.
            if (!Dispatcher.UIThread.CheckAccess())
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Loaded);
            else
                action?.Invoke();
        }
        #endregion
    }
}
