/*
 * Shows a header with a check icon and an arrow; a click toggles selection on entries without
 * children, and hovering an entry with children opens a popup list of nested entries. The
 * constructor loads the XAML, looks up the named parts, hides both icons, and then subscribes to
 * this control's change streams of IsSelected and IsHaveChildren. In XAML the popup's list is bound to
 * Children and ItemTemplate. The default template builds one PrivotecMenuItem per MenuItemData, so
 * nesting repeats at every level.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 菜单项
    /// </summary>
    public partial class PrivotecMenuItem : UserControl
    {

        public static readonly StyledProperty<string> HeaderProperty = AvaloniaProperty.Register<PrivotecMenuItem, string>(nameof(Header), default);
        public static readonly StyledProperty<bool> IsSelectedProperty = AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsSelected));
        public static readonly StyledProperty<bool> IsHaveChildrenProperty = AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsHaveChildren));
        public static readonly StyledProperty<IList<MenuItemData>> ChildrenProperty = AvaloniaProperty.Register<PrivotecMenuItem, IList<MenuItemData>>(nameof(Children));
        public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty = AvaloniaProperty.Register<PrivotecMenuItem, IDataTemplate>(nameof(ItemTemplate));
        public string Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsSelected { get => GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool IsHaveChildren { get => GetValue(IsHaveChildrenProperty); set => SetValue(IsHaveChildrenProperty, value); }
        public IList<MenuItemData> Children { get => GetValue(ChildrenProperty); set => SetValue(ChildrenProperty, value); }
        public IDataTemplate ItemTemplate { get => GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        private readonly Path _headIcon;
        private readonly Path _tailIcon;
        private readonly Popup _popup;
        private readonly ListBox _lstItems;
        public PrivotecMenuItem()
        {
            this.InitializeComponent();
            _headIcon = this.FindControl<Path>("head_icon");
            _tailIcon = this.FindControl<Path>("tail_icon");
            _popup = this.FindControl<Popup>("popup");
            _lstItems = this.FindControl<ListBox>("lstItems");
            _headIcon.IsVisible = false;
            _tailIcon.IsVisible = false;

            // These streams belong to this control; each handler also checks that Sender
            // is this control.
            this.GetPropertyChangedObservable(IsSelectedProperty).Subscribe(arg =>
            {
                if (arg.Sender == this && IsHaveChildren == false)
                {
                    _headIcon.IsVisible = (bool)arg.NewValue;
                }
            });
            // Gaining children clears IsSelected, but the IsSelected handler then sees
            // IsHaveChildren already true and skips, so the head icon is hidden here explicitly.
            this.GetPropertyChangedObservable(IsHaveChildrenProperty).Subscribe(arg =>
            {
                if (arg.Sender == this)
                {
                    if ((bool)arg.NewValue)
                    {
                        _headIcon.IsVisible = false;
                        IsSelected = false;
                    }
                    else
                    {
                        // After losing children, the icon follows the current selection, which
                        // stays false if it was cleared when children were added.
                        _headIcon.IsVisible = IsSelected;
                    }
                }
            });


        }

        /// <summary>
        /// Only entries with children open the popup; nothing in this control closes it on pointer
        /// exit.
        /// </summary>
        protected override void OnPointerEntered(PointerEventArgs e)
        {
            if (IsHaveChildren)
            {
                _popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Each release flips the selection on a leaf, for example false to true, which shows the
        /// head icon; in the default template the TwoWay binding writes the new value back to the
        /// MenuItemData.
        /// </summary>
        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            if (!IsHaveChildren)
            {
                IsSelected = !IsSelected;
            }

            base.OnPointerReleased(e);
        }

        /// <summary>
        /// Closing here keeps the popup from staying open once the entry leaves the visual tree.
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _popup.IsOpen = false;
            base.OnDetachedFromVisualTree(e);
        }

    }
}
