/*
 * Displays one theme brush as a row: its key, a swatch painted with the brush, and the brush's
 * string form. The key constructor looks up the brush in PrivotecTheme.Brushes, derives the colour
 * text from it and uses itself as the data context, so the reflection bindings in the XAML read
 * Key, OriginalBrush and OriginalColor.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Metadata;
using Avalonia.Styling;
using ReactiveUI;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.CommonControls;

public partial class UIItem : PrivotecControl
{
    private string originalColor;
    private IBrush originalBrush;
    private string key;

    public UIItem() {
        InitializeComponent();
    }

    public UIItem(string key):this()
    {
        this.Key = key;
        // The brush must be set before OriginalColor, because that text comes from the brush's
        // ToString.
        this.OriginalBrush = PrivotecTheme.Brushes[key];
        this.OriginalColor = OriginalBrush.ToString();
        this.DataContext = this;
    }

    /// <summary>
    /// 获取或设置 OriginalColor 的值。
    /// </summary>
    public string OriginalColor
    {
        get => originalColor;
        // Raises a change notification only when the value differs, which keeps the bound text
        // boxes in step.
        set => this.RaiseAndSetIfChanged(ref originalColor, value);
    }

    /// <summary>
    /// 获取或设置 OriginalBrush 的值。
    /// </summary>
    public IBrush OriginalBrush
    {
        get => originalBrush;
        set => this.RaiseAndSetIfChanged(ref originalBrush, value);
    }

    /// <summary>
    /// 获取或设置 Key 的值。
    /// </summary>
    public string Key
    {
        get => key;
        set => this.RaiseAndSetIfChanged(ref key, value);
    }

}
