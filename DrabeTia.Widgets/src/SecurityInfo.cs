/*
 * Displays a security's header, including a mark area that shows custom mark text, a tag icon, or
 * nothing. Hovering the mark area opens a 300-wide popup with the latest tag date and content, and
 * leaving the area closes it. The mark, colour and tag values arrive as styled properties, while
 * the watch, text, highlight and command values are direct properties notified through ReactiveUI.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI;
using ReactiveUI;
using System.Reactive;

namespace DrabeTia.Widgets
{
    public partial class SecurityInfo : PrivotecControl
    {
        /// <summary>
        /// Container whose child SecurityMarkChanged swaps between a text block, an icon and
        /// nothing; the popup is anchored to it.
        /// </summary>
        Border _securityInfoMarkBorder;

        /// <summary>
        /// The popup currently shown, or the last one opened; a new instance is created on each
        /// hover.
        /// </summary>
        PopupWindow _tagPopupWindow;

        WatchSecurity watchSecurity;

        string deleteOrAddWatchText;

        string _highLight;

        ReactiveCommand<Security, Unit> addOrDeleteStockCommand;

        public WatchSecurity WatchSecurity
        {
            get { return watchSecurity; }
            set
            {
                this.RaiseAndSetIfChanged(ref watchSecurity, value);
            }
        }

        /// <summary>
        /// Registered under the literal name "WatchSecurityProperty", which is the name bindings
        /// must use; the same pattern holds for the other direct properties below.
        /// </summary>
        public static readonly DirectProperty<SecurityInfo, WatchSecurity> WatchSecurityProperty =
        AvaloniaProperty.RegisterDirect<SecurityInfo, WatchSecurity>("WatchSecurityProperty",
            component => component.WatchSecurity,
            (component, data) => component.WatchSecurity = data, enableDataValidation: true);

        public string DeleteOrAddWatchText
        {
            get { return deleteOrAddWatchText; }
            set { this.RaiseAndSetIfChanged(ref deleteOrAddWatchText, value); }
        }


        public static readonly DirectProperty<SecurityInfo, string> DeleteOrAddWatchTextProperty =
       AvaloniaProperty.RegisterDirect<SecurityInfo, string>("DeleteOrAddWatchTextProperty",
           component => component.DeleteOrAddWatchText,
           (component, data) => component.DeleteOrAddWatchText = data, enableDataValidation: true);

        public ReactiveCommand<Security, Unit> AddOrDeleteStockCommand
        {
            get { return addOrDeleteStockCommand; }
            set { this.RaiseAndSetIfChanged(ref addOrDeleteStockCommand, value); }
        }

        public static readonly DirectProperty<SecurityInfo, ReactiveCommand<Security, Unit>> AddOrDeleteStockCommandProperty =
        AvaloniaProperty.RegisterDirect<SecurityInfo, ReactiveCommand<Security, Unit>>("AddOrDeleteStockCommandProperty",
            component => component.AddOrDeleteStockCommand,
            (component, data) => component.AddOrDeleteStockCommand = data, enableDataValidation: true);


        public string HighLight
        {
            get => _highLight;
            set => this.RaiseAndSetIfChanged(ref _highLight, value);
        }

        public static readonly DirectProperty<SecurityInfo, string> HighLightProperty =
AvaloniaProperty.RegisterDirect<SecurityInfo, string>("HighLightProperty",
    component => component.HighLight,
    (component, data) => component.HighLight = data, enableDataValidation: true);

        public string Mark
        {
            get { return GetValue<string>(MarkProperty); }
            set { SetValue(MarkProperty, value); }
        }

        public static readonly StyledProperty<string> MarkProperty =
            AvaloniaProperty.Register<SecurityInfo, string>(nameof(Mark));

        public string MarkColor
        {
            get { return GetValue<string>(MarkColorProperty); }
            set { SetValue(MarkColorProperty, value); }
        }

        public static readonly StyledProperty<string> MarkColorProperty =
            AvaloniaProperty.Register<SecurityInfo, string>(nameof(MarkColor));


        public string LastestTagDate
        {
            get { return GetValue<string>(LastestTagDateProperty); }
            set { SetValue(LastestTagDateProperty, value); }
        }

        public static readonly StyledProperty<string> LastestTagDateProperty =
            AvaloniaProperty.Register<SecurityInfo, string>(nameof(LastestTagDate));
        public string LastestTagContent
        {
            get { return GetValue<string>(LastestTagContentProperty); }
            set { SetValue(LastestTagContentProperty, value); }
        }

        public static readonly StyledProperty<string> LastestTagContentProperty =
            AvaloniaProperty.Register<SecurityInfo, string>(nameof(LastestTagContent));

      
        /// <summary>
        /// Reports a mouse-move action to the Cbas service, tagged with three category labels.
        /// </summary>
        private void HighLight_PointerEnter(object sender, PointerEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseMove }, "个股", "盘口", "亮点");
        }

        /// <summary>
        /// Closes only a popup that is still visible, so repeated leave events do nothing.
        /// </summary>
        private void SecurityInfoMarkBorder_PointerLeave(object sender, PointerEventArgs e)
        {
            if (_tagPopupWindow != null && _tagPopupWindow.IsVisible)
            {
                _tagPopupWindow.Close();
            }
            return;
        }

        /// <summary>
        /// An already visible popup is kept, so moving within the border does not stack popups.
        /// </summary>
        private void SecurityInfoMarkBorder_PointerEnter(object sender, PointerEventArgs e)
        {
            if (_tagPopupWindow != null && _tagPopupWindow.IsVisible)
            {
                return;
            }
            // Without a tag date there is nothing to show, so no popup opens.
            if (LastestTagDate == null)
            {
                return;
            }
            _tagPopupWindow = CreateContextMenu(LastestTagDate?.ToString(), LastestTagContent);
            // The offset Bounds.Width - 300 lines the 300-wide popup's right edge up with the
            // border's, e.g. a 420-wide border gives 120. A border narrower than 300 gives a
            // negative offset.
            _tagPopupWindow.Open(_securityInfoMarkBorder, PlacementMode.Bottom, Convert.ToInt32(_securityInfoMarkBorder.Bounds.Width - 300), 0);
        }

        /// <summary>
        /// Routes a property-change callback to the instance; senders that are not SecurityInfo are
        /// ignored.
        /// </summary>
        static void MarkChanged(AvaloniaPropertyChangedEventArgs args)
        {
            SecurityInfo control = args.Sender as SecurityInfo;
            if (control != null)
            {
                control.SecurityMarkChanged();
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Priority is mark text first, then the tag icon when only a tag date exists, and
        /// otherwise an empty border. It relies on _securityInfoMarkBorder being assigned.
        /// </summary>
        void SecurityMarkChanged()
        {
            if (!string.IsNullOrEmpty(Mark))
            {
                TextBlock textBlock = null;
                // Reuses an existing text block so repeated mark changes only update its text and
                // colour.
                if (_securityInfoMarkBorder.Child is TextBlock visualChild)
                {
                    textBlock = visualChild;
                }
                else
                {
                    textBlock = new TextBlock()
                    {
                        HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left,
                        VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        FontSize = 12
                    };
                    _securityInfoMarkBorder.Child = textBlock;
                }
                // An empty colour is replaced with "Brush.Cyan7" and written back to MarkColor, so
                // later reads see the default.
                MarkColor = string.IsNullOrEmpty(MarkColor) ? "Brush.Cyan7" : MarkColor;
                // Bound as a dynamic resource, so the foreground follows theme changes to that
                // resource key.
                textBlock[!TextBlock.ForegroundProperty] = new DynamicResourceExtension(MarkColor); 
                textBlock.Text = Mark;
                return;
            }
            if (!string.IsNullOrEmpty(LastestTagDate))
            {
                // An icon that is already shown is left in place rather than rebuilt.
                if (_securityInfoMarkBorder.Child is Image)
                {
                    return;
                }
               var flag=  new Image
                {
                    Width = 16,
                    Height = 16,
                    VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
                };
                flag[!Image.SourceProperty] = new DynamicResourceExtension("DrawingGroup.MarkerT");
                _securityInfoMarkBorder.Child = flag;
                return;
            }
            // No mark and no tag date leave the border empty.
            _securityInfoMarkBorder.Child = null;

        }

        /// <summary>
        /// Builds the hover popup with a date line above the content text; the content wraps and is
        /// trimmed once it exceeds the 300 maximum height.
        /// </summary>
        PopupWindow CreateContextMenu(string date,string content)
        {
            var popupWindow = new PopupWindow();
            var contextNav = new Grid() ;
            contextNav.Margin = new Avalonia.Thickness(1, 0, 1, 0);
            // This width matches the 300 subtracted in the popup's placement offset.
            contextNav.Width = 300;
            contextNav.MaxHeight = 300;
            contextNav[!(Panel.BackgroundProperty)] = new DynamicResourceExtension("Brush.F2");

            var panel = new StackPanel();

            var textBlockInfoDate = new TextBlock() { Text = date };
            var textBlockInfoContent = new TextBlock() { TextWrapping = TextWrapping.Wrap,TextTrimming=TextTrimming.CharacterEllipsis, Text = content};
            panel.Children.Add(textBlockInfoDate);
            panel.Children.Add(textBlockInfoContent);            
            
            contextNav.Children.Add(panel);
            
            popupWindow.Child = contextNav;



            return popupWindow;
        }
    }
}
