/*
 * Code-behind for a one-security quote panel. The watched security, button text, add/remove
 * command and highlight text are direct properties that the markup reads through $parent. Mark,
 * MarkColor and the latest-tag date and content are styled properties, bound one way to same-named
 * DataContext members. Any change to those four rebuilds the marker border's child: coloured text
 * when Mark is set, a fixed icon when only a tag date exists, and nothing otherwise. Hovering the
 * marker opens a popup with the tag date and content, and leaving it closes the popup. Hovering
 * the highlight line sends a mouse-enter action to PrivotecCbas.Current.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Privotec.Cbas;
using Privotec.Core;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Reactive;
using ReactiveUI;
using DrabeTia.UI.Avalonia;
using Avalonia;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    public partial class SecurityInfo : PrivotecControl
    {

        #region property

        /// <summary>
        /// Raises change notification through ReactiveUI, so the markup's $parent bindings to Code,
        /// Name, Latest, Rise and RisePercentage refresh when a new security is assigned.
        /// </summary>
        public WatchSecurity WatchSecurity
        {
            get => watchSecurity;
            set => this.RaiseAndSetIfChanged(ref watchSecurity, value);
        }

        public string DeleteOrAddWatchText
        {
            get => deleteOrAddWatchText;
            set => this.RaiseAndSetIfChanged(ref deleteOrAddWatchText, value);
        }

        public string HighLight
        {
            get => _highLight;
            set => this.RaiseAndSetIfChanged(ref _highLight, value);
        }

        /// <summary>
        /// Text shown in the marker border. When it is non-empty it takes priority over the tag
        /// icon.
        /// </summary>
        public string? Mark
        {
            get => GetValue(MarkProperty);
            set => SetValue(MarkProperty, value);
        }
        /// <summary>
        /// A resource key, not a colour value. When it is empty at render time, SecurityMarkChanged
        /// replaces it with "Brush.Cyan7".
        /// </summary>
        public string? MarkColor
        {
            get => GetValue(MarkColorProperty);
            set => SetValue(MarkColorProperty, value);
        }
        /// <summary>
        /// Null means there is no tag, and hovering the marker then opens no popup.
        /// </summary>
        public string LastestTagDate
        {
            get => GetValue(LastestTagDateProperty);
            set => SetValue(LastestTagDateProperty, value);
        }
        public string LastestTagContent
        {
            get => GetValue(LastestTagContentProperty);
            set => SetValue(LastestTagContentProperty, value);
        }

        /// <summary>
        /// Bound to the panel's button, which passes the control's Security as the command
        /// parameter.
        /// </summary>
        public ReactiveCommand<Security, Unit> AddOrDeleteStockCommand
        {
            get => addOrDeleteStockCommand;
            set => this.RaiseAndSetIfChanged(ref addOrDeleteStockCommand, value);
        }

        #endregion

        #region private

        /// <summary>
        /// The marker container, found by name in the constructor. Its Child is swapped between a
        /// TextBlock, an Image and null.
        /// </summary>
        private Border _securityInfoMarkBorder;
        /// <summary>
        /// The last popup created. It stays null until the first hover with a tag date.
        /// </summary>
        private PopupWindow _tagPopupWindow;
        private WatchSecurity watchSecurity;
        private string deleteOrAddWatchText;
        private string _highLight;
        private ReactiveCommand<Security, Unit> addOrDeleteStockCommand;
        /// <summary>
        /// Each direct property reads and writes its backing field through the lambdas. It has no
        /// unset value, binds one way by default and has data validation enabled.
        /// </summary>
        public static readonly DirectProperty<SecurityInfo, WatchSecurity> WatchSecurityProperty = AvaloniaProperty.RegisterDirect<SecurityInfo, WatchSecurity>("WatchSecurityProperty", component => component.WatchSecurity, (component, data) => { component.WatchSecurity = data; }, null, BindingMode.OneWay, true);
        public static readonly DirectProperty<SecurityInfo, string> DeleteOrAddWatchTextProperty = AvaloniaProperty.RegisterDirect<SecurityInfo, string>("DeleteOrAddWatchTextProperty", component => component.DeleteOrAddWatchText, (component, data) => { component.DeleteOrAddWatchText = data; }, null, BindingMode.OneWay, true);
        public static readonly DirectProperty<SecurityInfo, ReactiveCommand<Security, Unit>> AddOrDeleteStockCommandProperty = AvaloniaProperty.RegisterDirect<SecurityInfo, ReactiveCommand<Security, Unit>>("AddOrDeleteStockCommandProperty", component => component.AddOrDeleteStockCommand, (component, data) => { component.AddOrDeleteStockCommand = data; }, null, BindingMode.OneWay, true);
        public static readonly DirectProperty<SecurityInfo, string?> HighLightProperty = AvaloniaProperty.RegisterDirect<SecurityInfo, string?>("HighLightProperty", component => component.HighLight, (component, data) => { component.HighLight = data; }, null, BindingMode.OneWay, true);

        /// <summary>
        /// Styled properties with a null default. Every change is routed to MarkChanged by the
        /// constructor's subscriptions.
        /// </summary>
        public static readonly StyledProperty<string?> MarkProperty = AvaloniaProperty.Register<SecurityInfo, string?>
                (nameof(Mark), null);
        public static readonly StyledProperty<string?> MarkColorProperty = AvaloniaProperty.Register<SecurityInfo, string?>
                (nameof(MarkColor), null);
        public static readonly StyledProperty<string?> LastestTagDateProperty = AvaloniaProperty.Register<SecurityInfo, string?>
                (nameof(LastestTagDate), null);
        public static readonly StyledProperty<string?> LastestTagContentProperty = AvaloniaProperty.Register<SecurityInfo, string?>
                (nameof(LastestTagContent), null);

        #endregion

        static SecurityInfo()
        {
            // Changed is a static, class-wide stream. Each subscription receives changes from
            // every SecurityInfo, and MarkChanged uses the sender to find the right control.
            MarkProperty.Changed.Subscribe(MarkChanged);
            MarkColorProperty.Changed.Subscribe(MarkChanged);
            LastestTagDateProperty.Changed.Subscribe(MarkChanged);
            LastestTagContentProperty.Changed.Subscribe(MarkChanged);
        }

        public SecurityInfo()
        {
            InitializeComponent();
            // The paths resolve against the DataContext, so the marker data comes from the view
            // model rather than from the markup.
            this.Bind(MarkProperty, new Binding("Mark", BindingMode.OneWay));
            this.Bind(MarkColorProperty, new Binding("MarkColor", BindingMode.OneWay));
            this.Bind(LastestTagDateProperty, new Binding("LastestTagDate", BindingMode.OneWay));
            this.Bind(LastestTagContentProperty, new Binding("LastestTagContent", BindingMode.OneWay));

            // SecurityMarkChanged and both hover handlers dereference this field, so the lookup
            // must succeed before any of them runs.
            _securityInfoMarkBorder = this.FindControl<Border>("securityInfoMarkBorder");
            _securityInfoMarkBorder.PointerEntered += SecurityInfoMarkBorder_PointerEnter;
            _securityInfoMarkBorder.PointerExited += SecurityInfoMarkBorder_PointerLeave;
            var highLight = this.FindControl<Border>("highLight");
            highLight.PointerEntered += HighLight_PointerEnter;
        }

        private void HighLight_PointerEnter(object? sender, PointerEventArgs e)
        {
            // Reports the hover as a mouse-enter input with no key, tagged with three fixed
            // labels.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.MouseEnter }, "个股", "盘口", "亮点");
        }

        private void SecurityInfoMarkBorder_PointerLeave(object? sender, PointerEventArgs e)
        {
            // Closes only a popup that is currently shown. Without the null check, leaving before
            // any popup exists would throw.
            if (_tagPopupWindow != null && _tagPopupWindow.IsVisible)
            {
                _tagPopupWindow.Close();
            }
        }

        private void SecurityInfoMarkBorder_PointerEnter(object? sender, PointerEventArgs e)
        {
            // Stops a second popup from opening while one is still visible.
            if (_tagPopupWindow != null && _tagPopupWindow.IsVisible) return;

            // With no tag date there is nothing to show. This matches SecurityMarkChanged, which
            // shows no icon in that case either.
            if (LastestTagDate is null) { return; }
            // A fresh popup is built on each hover, so it always shows the current tag date and
            // content.
            _tagPopupWindow = CreateContextMenu(LastestTagDate?.ToString(), LastestTagContent);
            // The offset is the border width minus the popup width. A border 80 wide gives -220,
            // shifting the 300-wide popup left so that it ends near the border's right edge.
            _tagPopupWindow.Open(_securityInfoMarkBorder, PlacementMode.Bottom, Convert.ToInt32(_securityInfoMarkBorder.Bounds.Width - 300), 0);
        }

        /// <summary>
        /// Static because it serves the class-wide Changed streams. A sender that is not a
        /// SecurityInfo is ignored.
        /// </summary>
        private static void MarkChanged(AvaloniaPropertyChangedEventArgs args)
        {
            (args.Sender as SecurityInfo)?.SecurityMarkChanged();
        }
        /// <summary>
        /// Chooses the marker by priority. For example, Mark "" with a tag date set leads to the
        /// icon, while both empty leads to an empty border.
        /// </summary>
        private void SecurityMarkChanged()
        {
            if (!string.IsNullOrEmpty(Mark))
            {
                TextBlock markTextBlock;
                // Reuses an existing TextBlock. If the border currently holds the icon, a new
                // TextBlock replaces it.
                if (_securityInfoMarkBorder.Child is TextBlock textBlock)
                {
                    markTextBlock = textBlock;
                }
                else
                {
                    markTextBlock = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        FontSize = 12
                    };
                    _securityInfoMarkBorder.Child = markTextBlock;
                }
                // Writing MarkColor raises its change again and re-enters this method once. That
                // pass sees a non-empty key and takes the same branch, and the repeated write is
                // unchanged, so the recursion stops.
                MarkColor = string.IsNullOrEmpty(MarkColor) ? "Brush.Cyan7" : MarkColor;
                // The colour key is resolved as a dynamic resource, so the text follows theme
                // resource changes.
                markTextBlock[!TextBlock.ForegroundProperty] = new DynamicResourceExtension(MarkColor);
                markTextBlock.Text = Mark;
            }
            else if (!string.IsNullOrEmpty(LastestTagDate))
            {
                // The icon never varies, so an existing Image needs no rebuilding.
                if (_securityInfoMarkBorder.Child is Image)
                {
                    return;
                }
                Image markImage = new Image
                {
                    Width = 16,
                    Height = 16,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // The icon source is the "DrawingGroup.MarkerT" resource, resolved dynamically.
                markImage[!Image.SourceProperty] = new DynamicResourceExtension("DrawingGroup.MarkerT");
                _securityInfoMarkBorder.Child = markImage;
            }
            else
            {
                _securityInfoMarkBorder.Child = null;
            }
        }

        /// <summary>
        /// Builds the popup content but does not open it. The popup holds a 300-wide grid, capped
        /// at 300 in height, with the date line above the content, which wraps and is trimmed with
        /// an ellipsis.
        /// </summary>
        private PopupWindow CreateContextMenu(string date, string content)
        {
            var contextMenu = new PopupWindow();
            var grid = new Grid
            {
                Margin = new Thickness(1, 0, 1, 0),
                Width = 300,
                MaxHeight = 300,
                [!Grid.BackgroundProperty] = new DynamicResourceExtension("Brush.F2")
            };
            var stackPanel = new StackPanel();
            var dateText = new TextBlock { Text = date };
            var contentText = new TextBlock { TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis, Text = content };
            stackPanel.Children.Add(dateText);
            stackPanel.Children.Add(contentText);
            grid.Children.Add(stackPanel);
            contextMenu.Child = grid;
            return contextMenu;
        }
    }
}
