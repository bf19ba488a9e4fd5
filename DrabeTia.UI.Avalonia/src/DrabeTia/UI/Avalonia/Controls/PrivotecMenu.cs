/*
 * Provides a popup menu that closes when the pointer is released elsewhere in its own window or
 * when that window loses activation. It also provides menu entries that either toggle a head icon
 * or open a sub-list on hover. Popup_Opened adds a release handler and a deactivation handler, and
 * Popup_Closed removes both. Entries keep IsSelected and IsHaveChildren consistent, so an entry
 * with children is never left selected and never shows the head icon.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecMenu : UserControl
    {
        private readonly Popup _popup;
        private readonly ListBox _listBox;
        /// <summary>
        /// Holds the release-handler subscription only while the popup is open. Popup_Closed
        /// disposes it and resets it to null.
        /// </summary>
        private System.IDisposable _subscritpionOnOpen;

        /// <summary>
        /// The entries shown in the popup list.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<MenuItemData>> ItemsProperty =
            AvaloniaProperty.Register<PrivotecMenu, IEnumerable<MenuItemData>>(nameof(Items));
        public IEnumerable<MenuItemData> Items
        {
            get { return GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<PrivotecMenu, string>(nameof(Title));
        public string Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
            AvaloniaProperty.Register<PrivotecMenu, IDataTemplate>(nameof(ItemTemplate));
        public IDataTemplate ItemTemplate
        {
            get { return GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly StyledProperty<bool> IsDropDownOpenProperty =
            AvaloniaProperty.Register<PrivotecMenu, bool>(nameof(IsDropDownOpen));
        public bool IsDropDownOpen
        {
            get { return GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public static readonly StyledProperty<global::Avalonia.Media.StreamGeometry> IconProperty =
                AvaloniaProperty.Register<PrivotecMenu, global::Avalonia.Media.StreamGeometry>(nameof(Icon));
        public global::Avalonia.Media.StreamGeometry Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public PrivotecMenu()
        {
            InitializeComponent();
            _popup = this.FindControl<Popup>("popup");
            _listBox = this.FindControl<ListBox>("lstItems");
            _popup.Opened += Popup_Opened;
            _popup.Closed += Popup_Closed;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// The show and close buttons only set IsOpen. The Opened and Closed handlers do all
        /// subscribing and unsubscribing.
        /// </summary>
        private void BtnShowClick(object sender, RoutedEventArgs e)
        {
            _popup.IsOpen = true;
        }
        private void BtnCloseClick(object? sender, RoutedEventArgs e)
        {
            _popup.IsOpen = false;
        }
        /// <summary>
        /// Undoes Popup_Opened by detaching from window deactivation and disposing the release
        /// subscription. The null-conditional Dispose covers a close with no subscription, as when
        /// the visual root was not a TopLevel.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated -= Root_Deactivated;
            }
            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (this.GetVisualRoot() is TopLevel topLevel)
            {
                // Tunnel routing lets the top level see each release before the element under the
                // pointer does. Only a release whose source has this same top level as its visual
                // root closes the popup; a release under another visual root leaves it open.
                _subscritpionOnOpen = topLevel.AddDisposableHandler(InputElement.PointerReleasedEvent,
                    (s, e) =>
                    {
                        if (_popup.IsOpen == true && (e.Source as IVisual).GetVisualRoot() == topLevel)
                            _popup.IsOpen = false;
                    }, RoutingStrategies.Tunnel);
            }
            // Losing window activation also closes the popup, through Root_Deactivated.
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated += Root_Deactivated;
            }
        }
        private void Root_Deactivated(object sender, EventArgs e)
        {
            _popup.IsOpen = false;
        }
        /// <summary>
        /// Closes the popup so a menu removed from the tree leaves none open.
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _popup.IsOpen = false;
            base.OnDetachedFromVisualTree(e);
        }
    }

    /// <summary>
    /// A menu entry. Without children, a release toggles IsSelected and the head icon mirrors it.
    /// With children, hovering opens its popup sub-list instead and selection stays off.
    /// </summary>
    public class PrivotecMenuItem : UserControl
    {
        /// <summary>
        /// These four parts are looked up by name in the loaded XAML, so InitializeComponent must
        /// run before the lookups in the constructor.
        /// </summary>
        private readonly global::Avalonia.Controls.Shapes.Path _headIcon;
        private readonly global::Avalonia.Controls.Shapes.Path _tailIcon;
        private readonly Popup _popup;
        private readonly ListBox _lstItems;

        public static readonly StyledProperty<string> HeaderProperty =
                AvaloniaProperty.Register<PrivotecMenuItem, string>(nameof(Header));
        public string Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly StyledProperty<bool> IsSelectedProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsSelected));
        public bool IsSelected
        {
            get { return GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly StyledProperty<bool> IsHaveChildrenProperty =
                AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsHaveChildren));
        public bool IsHaveChildren
        {
            get { return GetValue(IsHaveChildrenProperty); }
            set { SetValue(IsHaveChildrenProperty, value); }
        }

        public static readonly StyledProperty<IList<MenuItemData>> ChildrenProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, IList<MenuItemData>>(nameof(Children));
        public IList<MenuItemData> Children
        {
            get { return GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, IDataTemplate>(nameof(ItemTemplate));
        public IDataTemplate ItemTemplate
        {
            get { return GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public PrivotecMenuItem()
        {
            this.InitializeComponent();
            _headIcon = this.FindControl<global::Avalonia.Controls.Shapes.Path>("head_icon");
            _tailIcon = this.FindControl<global::Avalonia.Controls.Shapes.Path>("tail_icon");
            _popup = this.FindControl<Popup>("popup");
            _lstItems = this.FindControl<ListBox>("lstItems");
            // Both icons start hidden, matching the default false values of IsSelected and
            // IsHaveChildren.
            _headIcon.IsVisible = false;
            _tailIcon.IsVisible = false;
            // Each handler observes only this instance's values. The head icon follows IsSelected
            // only for entries without children.
            this.GetObservable(IsSelectedProperty).Subscribe(value =>
           {
               if (IsHaveChildren == false)
                   _headIcon.IsVisible = value;
           });
            // Gaining children hides the icon and clears IsSelected. Losing them restores the icon
            // from IsSelected. So a selected leaf that gains and then loses children comes back
            // unselected, with the icon hidden.
            this.GetObservable(IsHaveChildrenProperty).Subscribe(value =>
            {
                {
                    if (value)
                    {
                        _headIcon.IsVisible = false;
                        IsSelected = false;
                    }
                    else
                        _headIcon.IsVisible = IsSelected;
                }
            });
        }

        void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        /// <summary>
        /// Hover only opens the sub-list; nothing here closes it except detaching.
        /// </summary>
        protected override void OnPointerEnter(global::Avalonia.Input.PointerEventArgs e)
        {
            if (IsHaveChildren)
                _popup.IsOpen = true;
        }

        /// <summary>
        /// A leaf entry flips IsSelected on release, for example from false to true, which shows
        /// the head icon through the constructor's subscription. A parent ignores the release but
        /// still passes it to the base.
        /// </summary>
        protected override void OnPointerReleased(global::Avalonia.Input.PointerReleasedEventArgs e)
        {
            if(IsHaveChildren == false)
                IsSelected = !IsSelected;
            base.OnPointerReleased(e);
        }

        /// <summary>
        /// Closes the sub-list when the entry leaves the visual tree.
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _popup.IsOpen = false;
            base.OnDetachedFromVisualTree(e);
        }
    }
}
