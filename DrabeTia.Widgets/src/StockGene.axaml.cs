/*
 * Code-behind for a panel whose markup reaches Gene through an ancestor lookup, so setting Gene
 * refreshes every statistic and the row table at once. Tapping a row converts that row's Tag,
 * which is bound to its Date, into a DateTime and passes it with Security to SelectKLineCommand.
 * The info icon shows and hides a fixed notice on a tooltip canvas found from this control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;
using System;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public partial class StockGene : DrabeTia.UI.Avalonia.Controls.PrivotecControl
    {
        /// <summary>
        /// Registered as a one-way direct property, so the markup's bindings read it but never
        /// write back into it.
        /// </summary>
        public static readonly DirectProperty<StockGene, StockGeneData> GeneProperty =
           AvaloniaProperty.RegisterDirect<StockGene, StockGeneData>(nameof(Gene),
                component => component.Gene,
                (component, data) => component.Gene = data,
                null, BindingMode.OneWay, true);

        private StockGeneData _gene;
        public StockGeneData Gene
        {
            get => _gene;
            set => SetAndRaise(GeneProperty, ref _gene, value);
        }

        public static readonly DirectProperty<StockGene, ICommand> SelectKLineCommandProperty =
           AvaloniaProperty.RegisterDirect<StockGene, ICommand>(
               nameof(SelectKLineCommandProperty),
               control => control.SelectKLineCommand,
               (control, command) => control.SelectKLineCommand = command,
               null, BindingMode.OneWay, true);

        private ICommand _selectKLineCommand;
        public ICommand SelectKLineCommand
        {
            get => _selectKLineCommand;
            set => SetAndRaise(SelectKLineCommandProperty, ref _selectKLineCommand, value);
        }
        private DrabeTia.UI.Avalonia.Controls.PrivotecIcon icon;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            icon = this.FindControl<DrabeTia.UI.Avalonia.Controls.PrivotecIcon>(nameof(icon));
        }

        public StockGene()
        {
            InitializeComponent();
            // The canvas is looked up again on every hover, and a missing canvas simply means no
            // tip is shown.
            icon.PointerEntered += (_, _) =>
            {
                DrabeTia.UI.Avalonia.Controls.IToolTipCanvas canvas = DrabeTia.UI.Avalonia.Controls.IToolTipCanvas.GetCanvas(this);
                if (canvas == null) return;
                canvas.ShowTip("数据来源互联网，本页面内容概不构成任何投资建议，投资者需独立判断、自控风险。");
            };
            icon.PointerExited += (_, _) =>
            {
                DrabeTia.UI.Avalonia.Controls.IToolTipCanvas canvas = DrabeTia.UI.Avalonia.Controls.IToolTipCanvas.GetCanvas(this);
                if (canvas == null) return;
                canvas.HideTip();
            };
            // The tap handler calls Focus(), which only takes effect when the control is
            // focusable.
            Focusable = true;
        }

        /// <summary>
        /// Rows with an empty Tag do nothing, and a Tag that cannot be parsed as a date makes
        /// Convert.ToDateTime throw.
        /// </summary>
        private void UniformGrid_Tapped(object sender, TappedEventArgs e)
        {
            Focus();
            var tag = (sender as UniformGrid)?.Tag as string;
            if(!string.IsNullOrEmpty(tag))
            {
                SelectKLineCommand?.Execute(new KLineSelectEventArgs { Security = Security, SelectDate = Convert.ToDateTime(tag) });
            }            
        }
    }
}
