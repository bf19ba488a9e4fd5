/*
 * Implements a compact picker. Tapping the shown name toggles a popup holding a list that is bound
 * to the same Items, SelectedItem and SelectedIndex values. Tapping anything in that list closes
 * the popup and runs the bound command. Opening the popup hooks a tunnelling pointer-press handler
 * on the top level and the window's Deactivated event, so a press there or loss of focus closes
 * it. Closing the popup removes both hooks, so each open and close pair leaves no handler behind.
 * The named parts only exist after InitializeComponent, so the constructor must call it before
 * wiring any events.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.VisualTree;

namespace DrabeTia.UI.Avalonia.Controls
{
  public partial class PrivotecSimpleComboBox : UserControl
  {
    /// <summary>   
    /// Define the <see cref="Items"/> property. 
    /// </summary>
    public static readonly StyledProperty<IEnumerable> ItemsProperty =
        AvaloniaProperty.Register<PrivotecSimpleComboBox, IEnumerable>(nameof(Items));

    public IEnumerable Items
    {
      get => GetValue(ItemsProperty);
      set => SetValue(ItemsProperty, value);
    }

    /// <summary>   
    /// Define the <see cref="SelectedItem"/> property. 
    /// </summary>  
    public static readonly StyledProperty<object> SelectedItemProperty =
          AvaloniaProperty.Register<PrivotecSimpleComboBox, object>(nameof(SelectedItem));

    public object SelectedItem
    {
      get => GetValue(SelectedItemProperty);
      set => SetValue(SelectedItemProperty, value);
    }

    /// <summary>
    /// Define the <see cref="SelectedIndex"/> property.
    /// </summary>
    public static readonly StyledProperty<int> SelectedIndexProperty =
        AvaloniaProperty.Register<PrivotecSimpleComboBox, int>(nameof(SelectedIndex));

    public int SelectedIndex
    {
      get => GetValue(SelectedIndexProperty);
      set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>
    /// Define the <see cref="ItemTemplate"/> property.
    /// </summary>
    public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
        AvaloniaProperty.Register<PrivotecSimpleComboBox, IDataTemplate>(nameof(ItemTemplate));


    /// <summary>     
    /// Define the my <see cref="ItemTemplate"/> property. 
    /// </summary>
    public IDataTemplate ItemTemplate
    {
      get => GetValue(ItemTemplateProperty);
      set => SetValue(ItemTemplateProperty, value);
    }
    /// <summary>     
    /// Define the <see cref="IsDropDownOpen"/> property. 
    /// </summary>
    public static readonly StyledProperty<bool> IsDropDownOpenProperty = AvaloniaProperty.Register<PrivotecSimpleComboBox, bool>("IsDropDownOpen");
    public bool IsDropDownOpen
    {
      get => GetValue(IsDropDownOpenProperty);
      set => SetValue(IsDropDownOpenProperty, value);
    }
    /// <summary>
    /// Backing field for the direct property, read and written only through SelectionChangedEvent
    /// so that SetAndRaise can raise change notifications.
    /// </summary>
    private ICommand _selectionChangedEvent;
    /// <summary>     
    ///  Define the <see cref="SelectionChangedEvent"/> property. 
    /// </summary>
    public static readonly DirectProperty<PrivotecSimpleComboBox, ICommand> SelectionChangedEventProperty =
        AvaloniaProperty.RegisterDirect<PrivotecSimpleComboBox, ICommand>(
            nameof(SelectionChangedEvent),
            (control) => control.SelectionChangedEvent,
            (control, command) => control.SelectionChangedEvent = command,
            enableDataValidation: true
        );
    /// <summary>
    ///Command Bind which is Trigger when selection is changed.
    /// </summary>
    public ICommand SelectionChangedEvent
    {
      get => _selectionChangedEvent;
      set => SetAndRaise(SelectionChangedEventProperty, ref _selectionChangedEvent, value);
    }

    public PrivotecSimpleComboBox()
    {
      this.InitializeComponent();
      txtSelected.Tapped += (obj, arg) =>
      {
        // Toggles rather than only opens, so a second tap on the shown name closes the list. On
        // opening, the list's index is reset from SelectedIndex so that its highlight matches the
        // current value.
        PART_Popup.IsOpen = !PART_Popup.IsOpen;
        if (PART_Popup.IsOpen)
        {
          lstItems.SelectedIndex = SelectedIndex;
        }
      };
      // Marks double taps as handled so they go no further up the tree than this text.
      txtSelected.DoubleTapped += (obj, arg) => arg.Handled = true;

      // Hooked to Tapped, not to a selection change, so the command runs on every tap in the list,
      // including a tap on the entry that is already selected.
      lstItems.Tapped += lstItems_SelectionChanged;
      PART_Popup.Opened += Popup_Opened;
      PART_Popup.Closed += Popup_Closed;

    }

    private void Root_Deactivated(object sender, EventArgs e) => PART_Popup.IsOpen = false;
    private void Popup_Closed(object sender, EventArgs e)
    {
      if (this.GetVisualRoot() is Window t)
        t.Deactivated -= Root_Deactivated;
      // Disposing removes the top-level press handler. Clearing the field keeps a later close from
      // disposing it twice.
      _subscritpionOnOpen?.Dispose();
      _subscritpionOnOpen = null;
    }

    /// <summary>
    /// Holds the press handler added by the last open. It is null while the popup is closed.
    /// </summary>
    IDisposable _subscritpionOnOpen;

    private void Popup_Opened(object sender, EventArgs e)
    {

      if (this.GetVisualRoot() is TopLevel toplevel)
      {
        // Tunnel routing lets the top level see a press before the pressed control handles it.
        // Because handledEventsToo is false, presses already marked handled are skipped.
        _subscritpionOnOpen = toplevel.AddDisposableHandler(PointerPressedEvent, (s, i) =>
        {
          if (PART_Popup.IsOpen && i.Source is Visual visual && visual.GetVisualRoot() == toplevel
              && visual != txtSelected && !txtSelected.IsVisualAncestorOf(visual))
          {
            PART_Popup.IsOpen = false;
          }
        }, RoutingStrategies.Tunnel, handledEventsToo: false);
      }
      if (this.GetVisualRoot() is Window root) root.Deactivated += Root_Deactivated;
    }

    private void lstItems_SelectionChanged(object obj, TappedEventArgs arg)
    {
      PART_Popup.IsOpen = false;
      // The command's parameter is the string form of this control's Tag, not the picked item.
      SelectionChangedEvent?.Execute(this.Tag?.ToString());
    }
  }
}
