/*
 * Builds in code the visual for one row of the security list: a four-column grid whose cells are
 * bound to properties of the row's data item. The method only creates controls and bindings.
 * Values arrive later from whatever item becomes the grid's DataContext. Brushes and the icon
 * geometry are looked up from resources visible to this window when the row is built.
 */
using Avalonia.Controls;
using Privotec.CefNet;
using System;

using System.Reactive;
using ReactiveUI;

using Privotec.Core;
using Privotec.Core.Interfaces;
using DrabeTia.UI.Avalonia.Extensions;
using DrabeTia.UI.Avalonia.Input;
using Privotec.Cbas;
using Privotec.SdkApi;
using CefNet;
using DrabeTia.Util;
using Avalonia.Interactivity;
using DrabeTia.Glue;
using Avalonia.Styling;
using Avalonia;
using Privotec.CefNet.Avalonia;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Data.Converters;
using Control = Avalonia.Controls.Control;
using UserControl = Avalonia.Controls.UserControl;
using Path = Avalonia.Controls.Shapes.Path;
using Privotec.SdkApi.DataManager;
using DrabeTia.UI.Avalonia.ViewModels;
using DrabeTia.UI.ViewBase;
using static DrabeTia.Resources.SvgPathData;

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
    }
}
