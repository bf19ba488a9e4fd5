/*
 * Hosts an ItemsControl loaded from XAML and exposes styled properties for its items, per-item
 * enabled flags, item margin and padding. The inner DataStackPanel is found lazily: the first
 * MeasureOverride looks up the "itemsControl" child and the "dataStack" panel inside it. IsMax,
 * GetMaxWidth and GetMinWidth force an unbounded measure when that panel has not been found yet,
 * then delegate to it. Market changes are passed on to MarketChangedCommand.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeTia.Glue;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;


namespace DrabeTia.UI.Avalonia.Controls
{
    public class DataWrapPanelItem : PrivotecControl
    {
        public static readonly StyledProperty<Thickness> ItemControlPaddingProperty = AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemControlPadding));

        public Thickness ItemControlPadding
        {
            get {
                return GetValue(ItemControlPaddingProperty);
            }
            set {
                SetValue(ItemControlPaddingProperty, value);
            }
        }

        public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<DataWrapPanelItem, IEnumerable>(nameof(Items));

        public IEnumerable Items
        {
            get {
                return GetValue(ItemsProperty);
            }
            set {
                SetValue(ItemsProperty, value);
            }
        }

        public static readonly StyledProperty<List<bool>> EnabledListProperty = AvaloniaProperty.Register<DataWrapPanelItem, List<bool>>(nameof(EnabledList));

        public List<bool> EnabledList
        {
            get {
                return GetValue(EnabledListProperty);
            }
            set {
                SetValue(EnabledListProperty, value);
            }
        }

        /// <summary>
        /// Defaults to a uniform margin of 3 on every side.
        /// </summary>
        public static readonly StyledProperty<Thickness> ItemMarginProperty = AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemMargin), new Thickness(3));

        public Thickness ItemMargin
        {
            get {
                return GetValue(ItemMarginProperty);
            }
            set {
                SetValue(ItemMarginProperty, value);
            }
        }
        /// <summary>
        /// Null until MeasureOverride finds the panel; every member that reads it first forces a
        /// measure so the lookup can run.
        /// </summary>
        private DataStackPanel dataStack;
        /// <summary>
        /// Reading or writing before the first layout pass triggers a measure with max-value size,
        /// so dataStack is set before it is used.
        /// </summary>
        public bool IsMax
        {
            get {
                if (dataStack == null) {
                    this.Measure(new Size(double.MaxValue, double.MaxValue));
                }
                return dataStack.IsMax;
            }
            set {
                if (dataStack == null) {
                    this.Measure(new Size(double.MaxValue, double.MaxValue));
                }
                dataStack.IsMax = value;
            }
        }
        public DataWrapPanelItem()
        {

            InitializeComponent();
        }
        private void InitializeComponent()
        {
           
            AvaloniaXamlLoader.Load(this);
        }

        public override void StartRefreshData()
        {
            // Replaces Security with a new SecurityBase that carries over the current Security's
            // inner Security value.
            this.Security = new SecurityBase() { Security = Security.Security };
        }

        public override void StopRefreshData()
        {
            
        }

        public override void MarketChanged(string market)
        {
            // Does nothing when no command is bound.
            MarketChangedCommand?.Execute(market);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = base.MeasureOverride(availableSize);
            // The lookup runs after the base measure, and only while dataStack is null; if it
            // comes back null, it is tried again on the next measure.
            if (dataStack == null) {
                var itemsControl = this.FindControl<ItemsControl>("itemsControl");
                dataStack = itemsControl.GetVisualChild<DataStackPanel>("dataStack");
            }

            return size;
        }

        public double GetMaxWidth()
        {
            if (dataStack == null) {
                this.Measure(new Size(double.MaxValue, double.MaxValue));
            }
            var itemsControl = this.FindControl<ItemsControl>("itemsControl");
            // Adds the items control's horizontal padding: a panel max width of 200 with left and
            // right padding of 5 gives 210.
            return dataStack.GetMaxWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
        }

        public double GetMinWidth()
        {
            if (dataStack == null) {
                this.Measure(new Size(double.MaxValue, double.MaxValue));
            }
            var itemsControl = this.FindControl<ItemsControl>("itemsControl");
            // Same as GetMaxWidth, using the panel's minimum width, so both results include the
            // same padding.
            return dataStack.GetMinWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
        }
    }
}
