/*
 * Menu entry that either toggles its own selection or, when it has children, opens a popup of
 * child items on hover. Two property-change subscriptions keep the head icon in step: it is shown
 * only for a selected entry without children, and marking an entry as having children clears its
 * selection. Both icons start hidden, and the popup closes when the entry leaves the visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using DynamicData.Binding;
using DrabeTia.Glue.TypeExtension;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls;
public class PrivotecMenuItem : UserControl
{


    readonly Path _headIcon;
    readonly Path _tailIcon;
    readonly Popup _popup;
    readonly ListBox _lstItems;

    public static readonly StyledProperty<string> HeaderProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, string>(nameof(Header), null);
    public string Header
    {
        get { return GetValue(HeaderProperty); }
        set { SetValue(HeaderProperty, value); }
    }

    public static readonly StyledProperty<bool> IsSelectedProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsSelected), false);
    public bool IsSelected
    {
        get { return GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }

    public static readonly StyledProperty<bool> IsHaveChildrenProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, bool>(nameof(IsHaveChildren), false);
    public bool IsHaveChildren
    {
        get { return GetValue(IsHaveChildrenProperty); }
        set { SetValue(IsHaveChildrenProperty, value); }
    }

    public static readonly StyledProperty<IList<Glue.MenuItemData>> ChildrenProperty =
            AvaloniaProperty.Register<PrivotecMenuItem, IList<Glue.MenuItemData>>(nameof(Children), null);
    public IList<Glue.MenuItemData> Children
    {
        get { return GetValue(ChildrenProperty); }
        set { SetValue(ChildrenProperty, value); }
    }

    public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
            AvaloniaProperty.Register<PrivotecMenu, IDataTemplate>(nameof(ItemTemplate), null);
    public IDataTemplate ItemTemplate
    {
        get { return GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    public PrivotecMenuItem()
    {
        // Loading the XAML first makes the named parts available; both icons then start hidden.
        AvaloniaXamlLoader.Load(this);

        _headIcon = this.FindControl<Path>("head_icon");
        _tailIcon = this.FindControl<Path>("tail_icon");
        _popup = this.FindControl<Popup>("popup");
        _lstItems = this.FindControl<ListBox>("lstItems");
        _headIcon.IsVisible=false;
        _tailIcon.IsVisible=false;


        // Entries with children ignore selection changes here, so the head icon stays hidden for
        // them. The Sender check skips notifications raised for other objects.
        this.GetPropertyChangedObservable(IsSelectedProperty).Subscribe(arg =>
        {
            if (arg.Sender == this && !IsHaveChildren)
            {
                _headIcon.IsVisible = (bool)arg.NewValue;
            }
        });
        // Turning IsHaveChildren on hides the head icon and clears IsSelected; that reset reaches
        // the IsSelected subscription, which now sees children and leaves the icon alone. Turning
        // it off shows the icon again if the entry is still selected.
        this.GetPropertyChangedObservable(IsHaveChildrenProperty).Subscribe(arg =>
        {
            if (arg.Sender ==this)
            {
                if ((bool)arg.NewValue)
                {
                    _headIcon.IsVisible = false;
                    this.IsSelected = false;
                }
                else
                {
                    _headIcon.IsVisible = this.IsSelected;
                }
            }
        });

    }


    /// <summary>
    /// Hovering opens the child popup only for entries marked as having children.
    /// </summary>
    protected override void OnPointerEnter(PointerEventArgs e)
    {
        if (IsHaveChildren)
        {
            _popup.IsOpen = true;
        }
    }
    /// <summary>
    /// Only entries without children toggle on release: a selected leaf becomes unselected and vice
    /// versa, and the change shows or hides the head icon through the IsSelected subscription.
    /// </summary>
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        if (!IsHaveChildren)
        {
            this.IsSelected = !this.IsSelected;
        }
        base.OnPointerReleased(e);
    }


    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _popup.IsOpen = false;
        base.OnDetachedFromVisualTree(e);
    }
}
