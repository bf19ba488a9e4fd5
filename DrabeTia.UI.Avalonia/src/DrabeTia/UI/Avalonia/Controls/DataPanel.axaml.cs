/*
 * Code-behind for a panel whose XAML template reads these styled properties through $parent
 * bindings: title text and visibility, grid column count, row height, item source and per-item
 * name visibility. Setting one of them updates the bound visuals through Avalonia's property
 * system. IsVisibleLine is a plain property that writes straight to the named border.
 */
using Avalonia;
using Avalonia.Controls;
using System.Collections;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class DataPanel : PrivotecControl
{
    public static readonly StyledProperty<bool> IsVisibleTitleProperty = AvaloniaProperty.Register<DataPanel, bool>(nameof(IsVisibleTitle));
    public bool IsVisibleTitle
    {
        get => GetValue(IsVisibleTitleProperty);
        set => SetValue(IsVisibleTitleProperty, value);
    }
    public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<DataPanel, string>(nameof(Title));
    public string Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Registered without a default, so it stays 0 until a caller sets it.
    /// </summary>
    public static readonly StyledProperty<int> ColumnsProperty = AvaloniaProperty.Register<DataPanel, int>(nameof(Columns));
    public int Columns
    {
        get => GetValue(ColumnsProperty);
        set => SetValue(ColumnsProperty, value);

    }

    public static readonly StyledProperty<double> ItemHeightProperty = AvaloniaProperty.Register<DataPanel, double>(nameof(ItemHeight));
    public double ItemHeight
    {
        get => GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<DataPanel, IEnumerable>(nameof(Items));
    public IEnumerable Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    /// <summary>
    /// Defaults to true, unlike IsVisibleTitle, so item names show unless turned off.
    /// </summary>
    public static readonly StyledProperty<bool> IsVisibleItemTitleProperty = AvaloniaProperty.Register<DataPanel, bool>(nameof(IsVisibleItemTitle), true);
    public bool IsVisibleItemTitle
    {
        get => GetValue(IsVisibleItemTitleProperty);
        set => SetValue(IsVisibleItemTitleProperty, value);
    }

    /// <summary>
    /// Starts true to match the template's initial top border of 0,1,0,0.
    /// </summary>
    private bool _isVisibleLine = true;
    public bool IsVisibleLine
    {
        get => _isVisibleLine;
        // Not a styled property, so bindings and styles cannot set it.
        set
        {
            _isVisibleLine = value;
            if (value)
            {
                // Draws only the top edge, the separator line above the title.
                border.BorderThickness = new Thickness(0, 1, 0, 0);
            }
            else
            {
                border.BorderThickness = new Thickness(0);
            }
        }
    }


    public DataPanel()
    {
        InitializeComponent();
    }
}
