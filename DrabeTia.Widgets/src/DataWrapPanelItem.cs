/*
 * Avalonia control that loads its XAML layout, exposes styled properties for items, per-item
 * enabled flags, padding and margin, and passes refresh requests on to a command along with the
 * current Security. It finds a DataStackPanel named "dataStack" inside an ItemsControl named
 * "itemsControl" during measure and keeps that reference. IsMax and both width queries first force
 * a measure with unbounded size if the panel has not been found yet, so they can be called before
 * normal layout has run.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Privotec.Core.Protocols;
using Privotec.Util;
using DrabeTia.UI.Avalonia.Controls;
using System.Collections;
using System.Collections.Generic;

namespace DrabeTia.Widgets
{
    public class DataWrapPanelItem : PrivotecControl
    {
        public static readonly StyledProperty<Thickness> ItemControlPaddingProperty =
            AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemControlPadding));

        public Thickness ItemControlPadding
        {
            get => GetValue(ItemControlPaddingProperty);
            set => SetValue(ItemControlPaddingProperty, value);
        }

        public static readonly StyledProperty<IEnumerable> ItemsProperty =
            AvaloniaProperty.Register<DataWrapPanelItem, IEnumerable>(nameof(Items));

        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly StyledProperty<List<bool>> EnabledListProperty =
            AvaloniaProperty.Register<DataWrapPanelItem, List<bool>>(nameof(EnabledList));

        public List<bool> EnabledList
        {
            get => GetValue(EnabledListProperty);
            set => SetValue(EnabledListProperty, value);
        }

        public static readonly StyledProperty<Thickness> ItemMarginProperty =
            AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemMargin), new Thickness(3));

        public Thickness ItemMargin
        {
            get => GetValue(ItemMarginProperty);
            set => SetValue(ItemMarginProperty, value);
        }

        private DataStackPanel dataStack;

        /// <summary>
        /// Reads and writes go straight to the inner panel; the forced Measure runs first so that
        /// MeasureOverride can find and store dataStack.
        /// </summary>
        public bool IsMax
        {
            get
            {
                if (dataStack == null)
                    Measure(new Size(double.MaxValue, double.MaxValue));
                return dataStack.IsMax;
            }
            set
            {
                if (dataStack == null)
                    Measure(new Size(double.MaxValue, double.MaxValue));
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
            // The command runs only when Security is set, and any exception it throws is logged
            // with its message and stack trace instead of being passed on.
            try
            {
                if (Security != null)
                    StartRefreshDataCommand?.Execute(Security);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace, true);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = base.MeasureOverride(availableSize);
            // The search runs only while dataStack is unset, so once the panel is found, later
            // measures reuse it without searching again.
            if (dataStack == null)
            {
                var itemsControl = this.FindControl<ItemsControl>("itemsControl");
                dataStack = itemsControl.GetVisualChild<DataStackPanel>("dataStack");
            }
            return size;
        }

        public double GetMaxWidth()
        {
            if (dataStack == null)
                Measure(new Size(double.MaxValue, double.MaxValue));
            var itemsControl = this.FindControl<ItemsControl>("itemsControl");
            // Adds the ItemsControl's horizontal padding to the panel's own width, e.g. 120 + 4 +
            // 4 = 128.
            return dataStack.GetMaxWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
        }

        public double GetMinWidth()
        {
            if (dataStack == null)
                Measure(new Size(double.MaxValue, double.MaxValue));
            var itemsControl = this.FindControl<ItemsControl>("itemsControl");
            // Same sum as GetMaxWidth, but based on the panel's minimum width.
            return dataStack.GetMinWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
        }
    }
}
