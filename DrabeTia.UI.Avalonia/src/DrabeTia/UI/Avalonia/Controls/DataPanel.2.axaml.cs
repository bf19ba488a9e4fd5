/*
 * An Avalonia control that loads its layout from XAML and exposes styled properties for title,
 * columns, item height, items and title visibility, which the markup can bind to. The one plain
 * property, IsVisibleLine, acts directly on the Border found by name after loading.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Collections;

namespace DrabeTia.UI.Avalonia.Controls {
    public class DataPanel : PrivotecControl {
        public static readonly StyledProperty<bool> IsVisibleTitleProperty =
            AvaloniaProperty.Register<DataPanel, bool>(nameof(IsVisibleTitle));

        public bool IsVisibleTitle {
            get { return GetValue(IsVisibleTitleProperty); }
            set { SetValue(IsVisibleTitleProperty, value); }
        }

        public static readonly StyledProperty<string> TitleProperty =
            AvaloniaProperty.Register<DataPanel, string>(nameof(Title));

        public String Title {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly StyledProperty<int> ColumnsProperty =
            AvaloniaProperty.Register<DataPanel, int>(nameof(Columns));

        public int Columns {
            get { return GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public static readonly StyledProperty<double> ItemHeightProperty =
            AvaloniaProperty.Register<DataPanel, double>(nameof(ItemHeight));

        public double ItemHeight {
            get { return GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public static readonly StyledProperty<IEnumerable> ItemsProperty =
            AvaloniaProperty.Register<DataPanel, IEnumerable>(nameof(Items));

        public IEnumerable Items {
            get { return GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to true, while IsVisibleTitle takes the bool default of false.
        /// </summary>
        public static readonly StyledProperty<bool> IsVisibleItemTitleProperty =
            AvaloniaProperty.Register<DataPanel, bool>(nameof(IsVisibleItemTitle), true);

        public bool IsVisibleItemTitle {
            get { return GetValue(IsVisibleItemTitleProperty); }
            set { SetValue(IsVisibleItemTitleProperty, value); }
        }

        private readonly Border border;

        /// <summary>
        /// Starts true without touching the border, so until the setter runs the border keeps
        /// whatever thickness the XAML gives it.
        /// </summary>
        private bool _isVisibleLine = true;

        /// <summary>
        /// A plain CLR property, so styles and bindings cannot target it; changes reach the view
        /// only through this setter.
        /// </summary>
        public bool IsVisibleLine {
            get { return _isVisibleLine; }
            set {
                _isVisibleLine = value;
                // Thickness order is left, top, right, bottom, so true draws only a 1-unit top
                // line.
                border.BorderThickness = value ? new Thickness(0, 1, 0, 0) : new Thickness(0);
            }
        }

        public DataPanel() {
            InitializeComponent();
            // Must follow InitializeComponent, because the name lookup searches the loaded XAML;
            // IsVisibleLine needs this Border to exist.
            border = this.FindControl<Border>("border");
        }

        private void InitializeComponent() {
            AvaloniaXamlLoader.Load(this);
        }

    }
}
