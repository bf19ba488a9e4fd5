using System;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.VisualTree;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using Xunit;

namespace DrabeTia.Tests
{
    // The theme files the apps include load under Avalonia 11 and give the keys the code looks up.
    public class ThemeTests
    {
        private const string Ui = "avares://DrabeTia.UI.Avalonia/";

        private static ResourceDictionary Include(params string[] paths)
        {
            var dictionary = new ResourceDictionary();
            foreach (var path in paths)
                dictionary.MergedDictionaries.Add(new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + path) });
            return dictionary;
        }

        private static object Find(IResourceNode node, string key) =>
            node.TryGetResource(key, null, out var value) ? value : null;

        [AvaloniaFact]
        public void AppStyles_LoadOverSimpleTheme_AndColourWindowAndControls()
        {
            // The style list of the B2C App.axaml, in its order.
            var window = new Window();
            foreach (var path in new[] { "ColorSchemes/Default", "ColorSchemes/ColorsDark", "Styles/FocusAdorner", "Styles/TextBlock", "Styles/ItemsControl",
                "Styles/ListBox", "Styles/ListBoxItem", "Styles/Button", "Styles/Window", "Styles/TabItem", "Styles/TabControl",
                "Styles/ComboBoxItem", "Styles/TextBox", "Styles/ContextMenu", "Styles/MenuItem", "Styles/DataGrid", "Styles/ToolTip",
                "Styles/ScrollBar", "Styles/ScrollViewer", "Styles/RadioButton", "StylesEx/HeaderButton", "StylesEx/PrivotecTabControl", "StylesEx/PrivotecRadioButton",
                "StylesEx/PrivotecCheckBox", "StylesEx/PrivotecComboBox", "StylesEx/IconRadioButton", "StylesEx/TextCheckBox", "StylesEx/BlockRadio", "Styles/Icons/Icons" })
                window.Styles.Add(new StyleInclude(new Uri(Ui)) { Source = new Uri(Ui + "Theme/" + path + ".xaml") });
            var listBox = new ListBox { ItemsSource = new[] { "600000", "000001" } };
            var checkBox = new PrivotecCheckBox { Content = "盘口" };
            var button = new Button { Content = "OK" };
            window.Content = new StackPanel { Children = { button, listBox, checkBox, new TabControl(), new TextBox(), new RadioButton() } };
            window.Show();

            Assert.Equal(((ISolidColorBrush)window.FindResource("PalleteBrush.Background.F2")).Color, ((ISolidColorBrush)window.Background).Color);
            Assert.NotNull(window.FindResource("ThemeBorderMidBrush"));
            Assert.Equal("<", window.FindResource("ArrowToLeft"));
            // The base templates stay in place: the forked style files no longer empty them.
            Assert.All(new Control[] { button, listBox, checkBox }, c => Assert.NotEmpty(c.GetVisualChildren()));
            Assert.Equal(2, listBox.GetRealizedContainers().Count());
            Assert.Equal(((ISolidColorBrush)window.FindResource("PalleteBrush.Foreground.C2")).Color, ((ISolidColorBrush)checkBox.Foreground).Color);
        }

        [AvaloniaFact]
        public void AppResources_HoldEveryBrushKey_AndTheIconsFontsAndColoursCodeReads()
        {
            var keys = typeof(BrushKeys).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (string)p.GetValue(null)).ToList();
            Assert.Contains("Brush.F1", keys);
            foreach (var scheme in new[] { "Theme/ColorSchemes/NewColorsDark.xaml", "Theme/ColorSchemes/NewColorsLight.xaml" })
            {
                var colours = Include(scheme);
                Assert.All(keys, key => Assert.IsAssignableFrom<ISolidColorBrush>(Find(colours, key)));
            }

            var app = Include("Theme/ColorSchemes/NewColorsDark.xaml", "Theme/Svgs/DrawingGroup.xaml", "Theme/Svgs/DrawingImage.xaml",
                "Theme/Svgs/GeometryGroup.xaml", "Theme/Fonts.xaml");
            Assert.IsType<StreamGeometry>(Find(app, "DrawingGroup.Self.Add"));
            Assert.IsAssignableFrom<Geometry>(Find(app, "DrawingGroup.CloseBtn"));
            Assert.IsType<DrawingImage>(Find(app, "DrawingGroup.MarkerT"));
            Assert.IsType<DrawingImage>(Find(app, "DrawingGroup.VolumeMarkFall"));
            Assert.IsAssignableFrom<Geometry>(Find(app, "ChouMa"));
            Assert.IsType<FontFamily>(Find(app, FontKeys.DefaultFamily));
            Assert.IsType<Color>(Find(app, "Color.Gray6"));

            // Long mode lays the light tables over the dark one.
            var dark = ((ISolidColorBrush)Find(app, "Brush.F1")).Color;
            app.MergedDictionaries.Add(Include("Theme/NewStyles/Light/Base.axaml", "Theme/NewStyles/Light/Colors.axaml"));
            Assert.NotEqual(dark, ((ISolidColorBrush)Find(app, "Brush.F1")).Color);
            Assert.NotNull(Find(app, "PalleteBrush.Background.F1"));

            using var icon = AssetLoader.Open(new Uri(Ui + "PrivotecIcon.ico"));
            Assert.NotNull(new WindowIcon(icon));
        }
    }
}
