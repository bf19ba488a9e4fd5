/*
 * Renders a radio-button tag with two text blocks: the name-and-count text, and a percentage that
 * has its own colour and alignment. It can also estimate its own pixel width, for layout code that
 * must size or place tags before they are measured. The constructor loads the template and then
 * prepares one reusable FormattedText, which GetWidth refills with the current text on every call.
 * The styled properties feed the template through template bindings.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls
{
	public class TertiaryIndustryTag : RadioButton
	{
		public TertiaryIndustryTag()
		{
			this.InitializeComponent();
			// Built once and reused by GetWidth; it keeps the default font family and normal weight,
			// and GetWidth refreshes its FontSize from the control's current value.
			this.formattedText = new FormattedText
			{
				Typeface = new Typeface(FontKeys.DefaultFamily, new FontStyle(), FontWeight.Normal),
				FontSize = this.FontSize
			};
		}

		private void InitializeComponent()
		{
            AvaloniaXamlLoader.Load(this);
        }
		/// <summary>
		/// Returns the whole tag width rounded up to a whole pixel: measured text plus horizontal
		/// padding, percent margin and border. For example, text 83.4 wide, padding 4 and 4, margin
		/// 6 and 0 and border 1 and 1 give 99.4, which is returned as 100.
		/// </summary>
		public double GetWidth()
		{
			// Both texts are measured as one run, so the space between the two columns is counted
			// only through PercentMargin; a null part adds nothing to the joined text.
			this.formattedText.FontSize = this.FontSize;
			this.formattedText.Text = this.NameAndCount + this.RisePercentage;
			return Math.Ceiling(this.formattedText.Bounds.Width + this.Padding.Left + this.Padding.Right + this.PercentMargin.Left + this.PercentMargin.Right + this.BorderThickness.Left + this.BorderThickness.Right);
		}
		public string NameAndCount
		{
			get
			{
				return base.GetValue<string>(TertiaryIndustryTag.NameAndCountProperty);
			}
			set
			{
				base.SetValue<string>(TertiaryIndustryTag.NameAndCountProperty, value);
			}
		}
		public string RisePercentage
		{
			get
			{
				return base.GetValue<string>(TertiaryIndustryTag.RisePercentageProperty);
			}
			set
			{
				base.SetValue<string>(TertiaryIndustryTag.RisePercentageProperty, value);
			}
		}
		public IBrush RisePercentageForeground
		{
			get
			{
				return base.GetValue<IBrush>(TertiaryIndustryTag.RisePercentageForegroundProperty);
			}
			set
			{
				base.SetValue<IBrush>(TertiaryIndustryTag.RisePercentageForegroundProperty, value);
			}
		}
		public HorizontalAlignment PercentHorizontalAlignment
		{
			get
			{
				return base.GetValue<HorizontalAlignment>(TertiaryIndustryTag.PercentHorizontalAlignmentProperty);
			}
			set
			{
				base.SetValue<HorizontalAlignment>(TertiaryIndustryTag.PercentHorizontalAlignmentProperty, value);
			}
		}
		public Thickness PercentMargin
		{
			get
			{
				return base.GetValue<Thickness>(TertiaryIndustryTag.PercentMarginProperty);
			}
			set
			{
				base.SetValue<Thickness>(TertiaryIndustryTag.PercentMarginProperty, value);
			}
		}
		public CornerRadius CornerRadius
		{
			get
			{
				return base.GetValue<CornerRadius>(TertiaryIndustryTag.CornerRadiusProperty);
			}
			set
			{
				base.SetValue<CornerRadius>(TertiaryIndustryTag.CornerRadiusProperty, value);
			}
		}
		/// <summary>
		/// Both text properties default to null and bind one way, so the template shows nothing
		/// until they are set.
		/// </summary>
		public static readonly StyledProperty<string> NameAndCountProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, string>("NameAndCount", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<string> RisePercentageProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, string>("RisePercentage", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<IBrush> RisePercentageForegroundProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, IBrush>("RisePercentageForeground", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<HorizontalAlignment> PercentHorizontalAlignmentProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, HorizontalAlignment>("HorizontalAlignment", HorizontalAlignment.Stretch, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<Thickness> PercentMarginProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, Thickness>("PercentMarginProperty", default(Thickness), false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<CornerRadius> CornerRadiusProperty = global::Avalonia.AvaloniaProperty.Register<TertiaryIndustryTag, CornerRadius>("CornerRadiusProperty", default(CornerRadius), false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		private readonly FormattedText formattedText;
	}
}
