/*
 * Shows OriginalText in a text block and replaces its tail with "..." when the full text is wider
 * than the available width; it can also ask the nearest tooltip canvas above it to show the full
 * text on hover. Setting OriginalText measures the full width with a private TextBlock that is
 * never attached, stores it in maxWidth and runs the trim again at the current bounds. Each later
 * layout pass trims again for the width offered. The result is written to Text, so OriginalText is
 * the input and Text is the output.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using System;

namespace DrabeTia.UI.Avalonia.Controls;

/// <summary>
/// Hevo组件库专用文本块本用于截断文本并在需要时显示省略号。
/// </summary> 
public class TrimTextBlock : TextBlock
{
    public static readonly StyledProperty<string> OriginalTextProperty =
    AvaloniaProperty.Register<TrimTextBlock, string>(nameof(OriginalText), defaultValue: null);

    /// <summary>
    /// Measured with unlimited size, so its DesiredSize is the text's natural width.
    /// </summary>
    private readonly TextBlock measureTextBlock;
    /// <summary>
    /// 获取或设置是否显示鼠标悬停提示。
    /// </summary>
    public bool ShowTip { get; set; }

    /// <summary>
    /// 获取或设置原始文本。
    /// </summary>
    public string OriginalText
    {
        get => GetValue(OriginalTextProperty);
        set => SetValue(OriginalTextProperty, value);
    }
    /// <summary>
    /// 当鼠标指针退出控件区域时触发。
    /// </summary>
    protected override void OnPointerExited(PointerEventArgs e)
    {
        if (ShowTip)
        {
            IToolTipCanvas.GetCanvas(this)?.HideTip();
        }
        base.OnPointerExited(e);
    }
    /// <summary>
    /// 当鼠标指针进入控件区域时触发。
    /// </summary>
    protected override void OnPointerEntered(PointerEventArgs e)
    {
        if (ShowTip)
        {
            IToolTipCanvas.GetCanvas(this)?.ShowTip(OriginalText);
        }
        base.OnPointerEntered(e);
    }

    /// <summary>
    /// 初始化 TrimTextBlock 类的新实例。
    /// </summary>
    public TrimTextBlock()
    {
        PropertyChanged += PrivotecTextBlock_PropertyChanged;

        // The font size and family are copied from the control again before every measurement.
        measureTextBlock = new TextBlock()
        {
            FontSize = this.FontSize,
            FontFamily = this.FontFamily
        };
    }

    private void PrivotecTextBlock_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property.Name.Equals(OriginalTextProperty.Name))
        {
            // 当OriginalText属性被更改时更新*Text*属性
            maxWidth = MeasureText((string)e.NewValue);
            // Runs the trim at once against the current bounds instead of waiting for the next
            // layout pass.
            MeasureOverride(new Size(Bounds.Width, Bounds.Height));
        }
    }

    private double maxWidth = 0;

    /// <summary>
    /// 重写 MeasureOverride 方法，根据可用空间截断文本并在需要时显示省略号。
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        maxWidth = MeasureText(OriginalText);
        double ellipsisWidth = MeasureText("...");
        if (maxWidth > availableSize.Width)
        {
            // Tries prefixes from one character shorter down to the empty string and keeps the
            // longest whose width plus the ellipsis is strictly below the available width. For
            // example, "Hello" tries "Hell", then "Hel", and so on; if none fits, Text keeps its
            // previous value.
            for (int i = OriginalText.Length - 1; i >= 0; i--)
            {
                string testText = OriginalText.Substring(0, i);
                double textWidth = MeasureText(testText);
                if (textWidth + ellipsisWidth < availableSize.Width)
                {
                    Text = testText + "...";
                    break;
                }
            }
        }
        else
        {
            // Also covers a null OriginalText, because maxWidth then stays 0.
            Text = OriginalText;
        }

        return base.MeasureOverride(availableSize);
    }
    /// <summary>
    /// 计算指定文本的宽度。
    /// </summary>
    private double MeasureText(string text)
    {
        double width = 0;
        measureTextBlock.FontSize = this.FontSize;
        measureTextBlock.FontFamily = this.FontFamily;
        measureTextBlock.Text = text;
        measureTextBlock.Measure(new Size(double.MaxValue, double.MaxValue));
        width = measureTextBlock.DesiredSize.Width;
        return width;
    }
}
