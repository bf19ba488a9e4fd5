/*
 * Builds in code the visual for one row of the security list: a four-column grid whose cells are
 * bound to properties of the row's data item. The method only creates controls and bindings.
 * Values arrive later from whatever item becomes the grid's DataContext. Brushes and the icon
 * geometry are looked up from resources visible to this window when the row is built.
 */
using Avalonia.Controls;
using System;

using System.Reactive;
using ReactiveUI;

using Privotec.Core;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;
using CefNet;
using DrabeTia.Util;
using Avalonia.Interactivity;
using DrabeTia.Glue;
using Avalonia.Styling;
using Avalonia;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Data.Converters;
using Control = Avalonia.Controls.Control;
using UserControl = Avalonia.Controls.UserControl;
using Path = Avalonia.Controls.Shapes.Path;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : WindowImplBase, IHotKey
    {
        private Control BuildBlockStockItem()
        {
            // The colour has alpha zero, so the row is invisible but still has a background, which
            // lets clicks land anywhere on the row and not only on its text.
            var grid = new Grid
            {
                Margin = new Thickness(3, 4, 3, 4),
                Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
            };
            // The path "." puts the whole data item into Tag, so code holding only the grid can
            // reach the row's item.
            grid.Bind(Control.TagProperty, new Avalonia.Data.Binding("."));
            // Code gets 70 px, name takes the remaining space up to 110, market gets 50 px, and
            // the label and icon share the last 50 px column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MaxWidth = 110 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Pixel) });

            var codeText = new TextBlock
            {
                Foreground = this.FindResource("Brush.SecurityName") as IBrush
            };
            codeText.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Code"));
            grid.Children.Add(codeText);

            var nameText = new TextBlock
            {
                Foreground = this.FindResource("Brush.SecurityName") as IBrush
            };
            nameText.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Name"));
            Grid.SetColumn(nameText, 1);
            grid.Children.Add(nameText);

            var marketText = new TextBlock
            {
                Foreground = this.FindResource("Brush.C4") as IBrush
            };
            marketText.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Market"));
            Grid.SetColumn(marketText, 2);
            grid.Children.Add(marketText);

            var addedText = new TextBlock
            {
                Text = "已添加 ",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetColumn(addedText, 3);
            addedText.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("IsAdded"));
            grid.Children.Add(addedText);

            var addIcon = new Path
            {
                Stretch = Stretch.UniformToFill,
                Height = 14,
                Width = 14,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Data = this.FindResource("DrawingGroup.EnlargeKLine") as Geometry,
                Fill = this.FindResource("Brush.C2") as IBrush
            };
            // The icon reads the same IsAdded value as the label but passes it through the
            // "reverseConverter" resource. If that lookup fails, the cast gives null and the value
            // binds unconverted.
            addIcon.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("IsAdded")
            {
                Converter = this.FindResource("reverseConverter") as IValueConverter
            });
            Grid.SetColumn(addIcon, 3);
            grid.Children.Add(addIcon);

            return grid;
        }

        // The named controls BuildLayout registers, looked up in InitializeComponent.
        internal Image titleImage;
        internal TextBlock title;
        internal ListBox block_list;
        internal NoneKeyListBox securityListBox;
        internal PrivotecCheckBox setting_top;
        internal PrivotecCheckBox setting_rise;
        internal TextBlock settingRiseComment;
        internal Button ok_button;
        internal Avalonia.Controls.Primitives.Popup popup_selector;
        internal TextBox input_text;
        internal ListBox securities_list;

        /// <summary>
        /// One group of the group list: its name, its security count and, while the pointer is over
        /// a group other than the default watch list, the to-top, rename and delete icons, each
        /// carrying the group in its Tag.
        /// </summary>
        private Control BuildBlockItem()
        {
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("80,*,85"), Margin = new Thickness(4, 2, 0, 2), Background = Brushes.Transparent };
            var name = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            name.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Name"));
            var count = new TextBlock();
            count.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Count") { StringFormat = "({0})" });
            Grid.SetColumn(count, 1);
            var icons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(icons, 2);
            icons.Bind(Visual.IsVisibleProperty, new Avalonia.Data.MultiBinding
            {
                Converter = this.FindResource("notSelfConverter") as IMultiValueConverter,
                Bindings = { new Avalonia.Data.Binding("IsPointerOver") { Source = grid }, new Avalonia.Data.Binding(".") },
            });
            icons.Children.Add(RowIcon("DrawingGroup.GoToTop.Small", 18, MoveBlockToTop));
            icons.Children.Add(RowIcon("DrawingGroup.Edit", 18, EditBlock));
            icons.Children.Add(RowIcon("DrawingGroup.Delete", 14, DeleteBlock));
            grid.Children.Add(name);
            grid.Children.Add(count);
            grid.Children.Add(icons);
            return grid;
        }

        /// <summary>
        /// One security of the selected group: code and name and, while the pointer is over it, the
        /// to-top and delete icons, each carrying the security in its Tag.
        /// </summary>
        private Control BuildSecurityItem()
        {
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("70,*,50"), Margin = new Thickness(4, 2, 0, 2), Background = Brushes.Transparent };
            var code = new TextBlock();
            code.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("code_display"));
            var name = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            name.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("name"));
            Grid.SetColumn(name, 1);
            var icons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(icons, 2);
            icons.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("IsPointerOver") { Source = grid });
            icons.Children.Add(RowIcon("DrawingGroup.GoToTop.Small", 18, MoveSecurityToTop));
            icons.Children.Add(RowIcon("DrawingGroup.Delete", 14, DeleteSecurity));
            grid.Children.Add(code);
            grid.Children.Add(name);
            grid.Children.Add(icons);
            return grid;
        }

        private PrivotecIcon RowIcon(string geometryKey, double size, EventHandler<RoutedEventArgs> click)
        {
            var icon = new PrivotecIcon { Width = size, Height = size, Margin = new Thickness(3, 0, 2, 0), Focusable = false, Stretch = Stretch.Uniform, IconHoverBack = Brushes.Transparent };
            icon.Bind(PrivotecIcon.IconGeometryProperty, new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(geometryKey));
            icon.Bind(PrivotecIcon.IconHoverFillProperty, new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("Brush.C4"));
            icon.Bind(Control.TagProperty, new Avalonia.Data.Binding("."));
            icon.Click += click;
            return icon;
        }
    }
}
