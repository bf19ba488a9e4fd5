/*
 * Code-behind for the market overview page. It routes pointer, double-tap and tag-click events
 * from the two chart grids and three tag panels to ICommand properties, which the constructor
 * binds one-way to commands on the page's DataContext. Handlers read the clicked tag's Tag and
 * Content, build a Block, a Security argument or a grid name, and execute the matching command.
 * Most of them then record the click through PrivotecCbas. The commands stay null until a
 * DataContext supplies them, so every call uses ?.Execute and does nothing before then.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.Widgets;
using System;
using System.Reactive;
using System.Windows.Input;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core;
using Privotec.Cbas;
using Avalonia.Data;
using DrabeTia.Glue;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class HsPanoramaPage : PrivotecControl
    {
        /// <summary>
        /// These must equal the x:Name values of the two ChartGroupGrid elements in the markup,
        /// because FindControl looks controls up by name and returns null for any other name.
        /// </summary>
        private const string LEFTCHARTGRID = "LeftChartGrid";
        private const string RIGHTCHARTGRID = "RightChartGrid";

        /// <summary>
        /// Each command below is a styled property so that it can be the target of a constructor
        /// binding. The page only executes these commands and never assigns them itself.
        /// </summary>
        public ICommand ChartGridPointerLeaveHandler
        {
            get => GetValue(ChartGridPointerLeaveProperty);
            set => SetValue(ChartGridPointerLeaveProperty, value);
        }

        public static readonly StyledProperty<ICommand> ChartGridPointerLeaveProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(ChartGridPointerLeaveHandler));

        public ICommand ChartGridPointerEnterHandler
        {
            get => GetValue(ChartGridPointerEnterProperty);
            set => SetValue(ChartGridPointerEnterProperty, value);
        }

        public static readonly StyledProperty<ICommand> ChartGridPointerEnterProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(ChartGridPointerEnterHandler));

        public ICommand ChartGridDoubleTappedHandler
        {
            get => GetValue(ChartGridDoubleTappedProperty);
            set => SetValue(ChartGridDoubleTappedProperty, value);
        }

        public static readonly StyledProperty<ICommand> ChartGridDoubleTappedProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(ChartGridDoubleTappedHandler));

        public ICommand ChartPrivotecTagButtonClick
        {
            get => GetValue(ChartPrivotecTagButtonClickProperty);
            set => SetValue(ChartPrivotecTagButtonClickProperty, value);
        }

        public static readonly StyledProperty<ICommand> ChartPrivotecTagButtonClickProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(ChartPrivotecTagButtonClick));

        public ICommand SetZtzbSelectedIndexHandler
        {
            get => GetValue(SetZtzbSelectedIndexProperty);
            set => SetValue(SetZtzbSelectedIndexProperty, value);
        }

        public static readonly StyledProperty<ICommand> SetZtzbSelectedIndexProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(SetZtzbSelectedIndexHandler));

        public ICommand SetZtzbCurrentBlockHandler
        {
            get => GetValue(SetZtzbCurrentBlockProperty);
            set => SetValue(SetZtzbCurrentBlockProperty, value);
        }

        public static readonly StyledProperty<ICommand> SetZtzbCurrentBlockProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(SetZtzbCurrentBlockHandler));

        public ICommand SetShszCurrentBlockHandler
        {
            get => GetValue(SetShszCurrentBlockProperty);
            set => SetValue(SetShszCurrentBlockProperty, value);
        }

        public static readonly StyledProperty<ICommand> SetShszCurrentBlockProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(SetShszCurrentBlockHandler));


        public ICommand StartRefreshDataHandle
        {
            get => GetValue(StartRefreshDataProperty);
            set => SetValue(StartRefreshDataProperty, value);
        }

        public static readonly StyledProperty<ICommand> StartRefreshDataProperty = AvaloniaProperty.Register<HsPanoramaPage, ICommand>(
            nameof(StartRefreshDataHandle));

        public HsPanoramaPage()
        {
            // InitializeComponent must run first, because InitUIEvent looks up grids that exist
            // only after the markup is loaded.
            InitializeComponent();
            InitUIEvent();

            // These bindings name no source, so they resolve against DataContext and pick up the
            // view model's commands whenever it is assigned or replaced. Binding names such as
            // SelfRefershDataCommand must match the view model's property names exactly, or the
            // command stays null.
            this.Bind(ChartGridPointerLeaveProperty, new Binding("ChartGridPointerLeaveCommand", BindingMode.OneWay));
            this.Bind(ChartGridPointerEnterProperty, new Binding("ChartGridPointerEnterCommand", BindingMode.OneWay));
            this.Bind(ChartGridDoubleTappedProperty, new Binding("ChartGridDoubleTappedCommand", BindingMode.OneWay));
            this.Bind(ChartPrivotecTagButtonClickProperty, new Binding("ChartPrivotecTagButtonClickCommand", BindingMode.OneWay));

            this.Bind(SetZtzbSelectedIndexProperty, new Binding("SetZtzbSelectedIndexCommand", BindingMode.OneWay));
            this.Bind(SetZtzbCurrentBlockProperty, new Binding("SetZtzbCurrentBlockCommand", BindingMode.OneWay));

            this.Bind(SetShszCurrentBlockProperty, new Binding("SetShszCurrentBlockCommand", BindingMode.OneWay));

            this.Bind(StartRefreshDataProperty, new Binding("SelfRefershDataCommand", BindingMode.OneWay));

            // Appends two rules under the page's status name, each with a function that returns a
            // fixed index name.
            CbasData.StatusFuncRules.AddRange(new System.Collections.Generic.List<GlobalStatus>
            {
                new GlobalStatus
                {
                    StatusNameList=new System.Collections.Generic.List<string>{ "沪深全景页" },
                    Func=()=> "上证指数"
                },
                new GlobalStatus
                {
                    StatusNameList=new System.Collections.Generic.List<string>{ "沪深全景页" },
                    Func=()=> "深圳成指"
                },
            });
        }

        private void InitUIEvent()
        {
            // If either lookup returns null, the += that follows throws a NullReferenceException
            // during construction.
            var leftGrid = this.FindControl<Grid>(LEFTCHARTGRID);
            leftGrid.PointerEntered += ChartGridPointerEnter;
            leftGrid.PointerExited += ChartGridPointerLeave;
            // Both grids share the same three handlers, and each handler tells them apart only by
            // grid.Name.
            leftGrid.DoubleTapped += ChartGridDoubleTapped;

            var rightGrid = this.FindControl<Grid>(RIGHTCHARTGRID);
            rightGrid.PointerEntered += ChartGridPointerEnter;
            rightGrid.PointerExited += ChartGridPointerLeave;
            rightGrid.DoubleTapped += ChartGridDoubleTapped;
        }

        private void ZtzbPrivotecTagClickHandler(object sender, RoutedEventArgs args)
        {

            // Here sender is the FatStackPanel that owns the handler and args.Source is the tag
            // that raised the click, so clicks on anything else in the panel are ignored.
            if (sender is StackPanel panel && args.Source is PrivotecTag tag)
            {
                // The Tag holds decimal text such as "-19". Text that is not numeric throws a
                // FormatException, and a null Tag throws at ToString.
                var id = Convert.ToInt32(tag.Tag.ToString());
                var name = tag.Content.ToString();

                SetZtzbCurrentBlockHandler?.Execute(new Block(id, name));

                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "沪深全景页", name });

                // The tag's position among the panel's children becomes the tab index: the first
                // tag selects tab 0 and the second selects tab 1. This works only while the tag
                // order matches the TabItem order in the NoHeaderTabControl.
                SetZtzbSelectedIndexHandler?.Execute(panel.Children.IndexOf(tag));
            }
        }

        private void ShszPrivotecTagClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PrivotecTag tag)
            {
                // With base 16, Convert.ToInt32 accepts an optional "0x" prefix, so tags written
                // as "0x..." parse directly. Text that is not hexadecimal throws a
                // FormatException.
                var id = Convert.ToInt32(tag.Tag.ToString(), 16);
                var name = tag.Content.ToString();

                SetShszCurrentBlockHandler?.Execute(new Block(id, name));

                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "沪深全景页", name });
            }
        }

        private void ChartPrivotecTagButtonClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PrivotecTag tag)
            {
                // Only FatStackPanel senders execute the command and record the action. PanelName
                // tells the view model which chart's panel, left or right, was clicked.
                if (sender is FatStackPanel panel)
                {
                    // The cast with as yields null when Tag is not a string, and that null goes
                    // straight into the Security constructor.
                    var arg = new PrivotecTagButtonClickHandlerArgs
                    {
                        PanelName = panel.Name,
                        Security = new Privotec.Core.Security(tag.Tag as string)
                    };
                    ChartPrivotecTagButtonClick?.Execute(arg);
                }
                else
                {
                    return;
                }

                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "沪深全景页", tag.Content as string });
            }
        }

        private void ChartGridDoubleTapped(object sender, TappedEventArgs args)
        {
            if (sender is Grid grid)
            {
                // The argument is "LeftChartGrid" or "RightChartGrid", so the view model can
                // decide which chart the double-tap belongs to.
                ChartGridDoubleTappedHandler?.Execute(grid.Name);
            }
        }

        private void ChartGridPointerEnter(object sender, PointerEventArgs e)
        {
            if (sender is Grid grid)
            {
                // Enter and leave each send the grid name, so the view model can track which chart
                // the pointer is over.
                ChartGridPointerEnterHandler?.Execute(grid.Name);
            }
        }

        private void ChartGridPointerLeave(object sender, PointerEventArgs e)
        {
            if (sender is Grid grid)
            {
                ChartGridPointerLeaveHandler?.Execute(grid.Name);
            }
        }

        public override void StartRefreshData()
        {
            // The command receives Unit.Default because it carries no data. It runs only if the
            // view model has already supplied SelfRefershDataCommand.
            StartRefreshDataHandle?.Execute(System.Reactive.Unit.Default);
        }
    }
}
