/*
 * Defines a radio-button tag whose look comes from its XAML styles and whose text comes from
 * styled properties. The constructor loads that XAML, so the template binds NameAndCount,
 * RisePercentage, its brush, alignment and margin into two text blocks. GetWidth lets a layout ask
 * for the tag's width before it is shown. It measures both texts as one string and adds the
 * template's padding, percent margin and border on both sides.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Media;
using System.Globalization;
using Avalonia.Markup.Xaml.MarkupExtensions;
using System;

namespace DrabeTia.UI.Avalonia.Controls;


public partial class TertiaryIndustryTag : RadioButton
{
    public TertiaryIndustryTag()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 外界调用的计算控件宽度的接口
    /// </summary>
    public double GetWidth()
    {
        // 名称和数量占的宽度
        var name = new FormattedText(NameAndCount + RisePercentage , CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(FontKeys.DefaultFamily), FontSize, null).Width;

        // Adds every horizontal inset the template puts around the text. With the style defaults
        // (Padding 8,0,8,0, PercentMargin 8,0,0,0, BorderThickness 1), a text 80.3 wide gives 80.3
        // + 16 + 8 + 2 = 106.3.
        var totalWidth = name  + this.Padding.Left + this.Padding.Right
            + PercentMargin.Left + PercentMargin.Right + this.BorderThickness.Left + this.BorderThickness.Right;
        // Rounding up means the reported width is never less than the measured total, so 106.3
        // becomes 107.
        return Math.Ceiling(totalWidth);
    }

    #region 属性

    public static readonly StyledProperty<string> NameAndCountProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, string>(nameof(NameAndCount));

    public string NameAndCount
    {
        get => GetValue(NameAndCountProperty);
        set => SetValue(NameAndCountProperty, value);
    }

    public static readonly StyledProperty<string> RisePercentageProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, string>(nameof(RisePercentage));

    public string RisePercentage
    {
        get => GetValue(RisePercentageProperty);
        set => SetValue(RisePercentageProperty, value);
    }

    public static readonly StyledProperty<IBrush> RisePercentageForegroundProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, IBrush>(nameof(RisePercentageForeground));

    public IBrush RisePercentageForeground
    {
        get => GetValue(RisePercentageForegroundProperty);
        set => SetValue(RisePercentageForegroundProperty, value);
    }

    public static readonly StyledProperty<HorizontalAlignment> PercentHorizontalAlignmentProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, HorizontalAlignment>(nameof(PercentHorizontalAlignment));

    public HorizontalAlignment PercentHorizontalAlignment
    {
        get => GetValue(PercentHorizontalAlignmentProperty);
        set => SetValue(PercentHorizontalAlignmentProperty, value);
    }

    /// <summary>
    /// GetWidth counts PercentMargin, so changing it changes the width reported for layout.
    /// </summary>
    public static readonly StyledProperty<Thickness> PercentMarginProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, Thickness>(nameof(PercentMargin));

    public Thickness PercentMargin
    {
        get => GetValue(PercentMarginProperty);
        set => SetValue(PercentMarginProperty, value);
    }

    public static readonly StyledProperty<CornerRadius> CornerRadiusProperty =
        AvaloniaProperty.Register<TertiaryIndustryTag, CornerRadius>(nameof(CornerRadiusProperty));

    public CornerRadius CornerRadius
    {
        get => GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    #endregion

}
