/*
 * Code-behind for the quote detail panel that loads the markup, binds each named slot border to a
 * field and drives a pointer-following tooltip. ShowTip only stores text and sets a flag; the next
 * pointer move measures, places and reveals the tip.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using System;
using Avalonia;
using Avalonia.LogicalTree;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 個股報價部分窗口
    /// </summary>
    public class QuoteDetailLayout : BaseLayout, IToolTipCanvas
    {
        private readonly Border tipBorder = null!;
        private readonly TextBlock tipText = null!;
        private bool isShowTip = false;

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            slotSecurityInfo = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotSecurityInfo"))!;
            slotOneBidAskBoard = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotOneBidAskBoard"))!;
            slotBidAskBoard = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotBidAskBoard"))!;
            slotWatchBoard = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotWatchBoard"))!;
            slotTradingHistory = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotTradingHistory"))!;
            slotMainFunds = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotMainFunds"))!;
            slotFinancePanel = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotFinancePanel"))!;
            slotStockGene = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("slotStockGene"))!;

            tooltip = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<Border>("tooltip"))!;
            tipStr = (NameScopeExtensions.FindNameScope((ILogical)this)?.Find<TextBlock>("tipStr"))!;
        }

        public QuoteDetailLayout()
        {
            InitializeComponent(true);
            Focusable = true;

            tipBorder = this.FindControl<Border>("tooltip");
            tipText = this.FindControl<TextBlock>("tipStr");

        }

        public void ShowTip(string text)
        {
            tipText.Text = text;
            // The tip stays hidden until the next pointer move, which knows where the pointer is.
            isShowTip = true;
        }

        public void HideTip()
        {
            isShowTip = false;
            tipBorder.IsVisible = false;
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            if (isShowTip)
            {
                // Clearing the flag means only the first move after ShowTip places the tip; later
                // moves leave it where it is.
                isShowTip = false;
                var p = e.GetPosition(this);
                tipBorder.IsVisible = true;
                // Measuring with unbounded space fills DesiredSize before layout has run, and
                // MaxWidth still caps the width.
                tipBorder.Measure(new Size(double.MaxValue, double.MaxValue));
                // Keeps the right edge 5 px inside: panel 400 wide, tip 100 wide, pointer at 350
                // gives x 295.
                double x = Math.Min(p.X, Math.Max(0, Bounds.Width - tipBorder.DesiredSize.Width - 5)),
				y = 0;

                // Flips the tip above the pointer when below would overflow: height 300, tip 40,
                // pointer at 260 gives 315, so y is 205.
                if (p.Y + 15 + tipBorder.DesiredSize.Height > Bounds.Height)
                {
                    y = p.Y - tipBorder.DesiredSize.Height - 15;
                }
                else
                {
                    y = p.Y + 15;
                }
                Canvas.SetLeft(tipBorder, x);
                Canvas.SetTop(tipBorder, y);
            }

            base.OnPointerMoved(e);
        }

        internal Border slotSecurityInfo;
        internal Border slotOneBidAskBoard;
        internal Border slotBidAskBoard;
        internal Border slotWatchBoard;
        internal Border slotTradingHistory;
        internal Border slotMainFunds;
        internal Border slotFinancePanel;
        internal Border slotStockGene;
        internal Border tooltip;
        internal TextBlock tipStr;
    }
}
