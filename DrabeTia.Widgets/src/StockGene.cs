/*
 * Displays a StockGeneData value from its loaded markup and turns taps on date-tagged grid cells
 * into K-line selection requests. Gene and SelectKLineCommand are direct properties: bindings read
 * the backing fields, and writes go through SetAndRaise, which notifies only when the value
 * changes. A tap reads the tapped UniformGrid's Tag as a date and passes it to SelectKLineCommand
 * together with the control's Security. Hovering the help link shows a fixed disclaimer tooltip on
 * the tooltip canvas found for this control, and leaving it hides the tooltip.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using ReactiveUI;

namespace DrabeTia.Widgets
{
    public class StockGene : PrivotecControl
    {
        public static readonly DirectProperty<StockGene, StockGeneData> GeneProperty =
            AvaloniaProperty.RegisterDirect<StockGene, StockGeneData>(
                nameof(Gene),
                component => component.Gene,
                (component, data) => component.Gene = data);

        public static readonly DirectProperty<StockGene, ICommand> SelectKLineCommandProperty =
            AvaloniaProperty.RegisterDirect<StockGene, ICommand>(nameof(SelectKLineCommandProperty),
                control => control.SelectKLineCommand,
                (control, command) => control.SelectKLineCommand = command);

        private StockGeneData _gene;

        private ICommand _selectKLineCommand;

        public StockGene()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public StockGeneData Gene
        {
            get => _gene;
            set => SetAndRaise(GeneProperty, ref _gene, value);
        }

        public ICommand SelectKLineCommand
        {
            get => _selectKLineCommand;
            set => SetAndRaise(SelectKLineCommandProperty, ref _selectKLineCommand, value);
        }


        /// <summary>
        /// Focus is taken on every tap, even when nothing is executed afterwards. The command runs
        /// only when the sender's Tag is a non-empty string and SelectKLineCommand is set.
        /// Convert.ToDateTime throws FormatException for a tag it cannot read as a date. The direct
        /// cast throws for a sender that is not a UniformGrid; the null-conditional operator only
        /// covers a null sender.
        /// </summary>
        private void UniformGrid_Tapped(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            Focus();
            if (((Avalonia.Controls.Primitives.UniformGrid) sender)?.Tag is string tag && !string.IsNullOrEmpty(tag))
            {
                SelectKLineCommand?.Execute(new KLineSelectEventArgs
                {
                    Security = this.Security, SelectDate = Convert.ToDateTime(tag)
                });
            }
        }


        private void HelpLink_OnPointerEnter(object c, Avalonia.Input.PointerEventArgs d)
        {
            // The text says the data comes from the internet and is not investment advice. If no
            // canvas is found, nothing is shown.
            IToolTipCanvas.GetCanvas(this)?.ShowTip("数据来源互联网，本页面内容概不构成任何投资建议，投资者需独立判断、自控风险。");
        }

        private void HelpLink_OnPointerLeave(object c, Avalonia.Input.PointerEventArgs d)
        {
            IToolTipCanvas.GetCanvas(this)?.HideTip();
        }
    }
}
