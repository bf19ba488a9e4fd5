/*
 * Adds an IsMark flag to ShieldButton; the loaded XAML template binds a small red Path in the
 * top-right corner to it and changes the background on hover while unchecked.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
	public partial class PopupShieldButton : ShieldButton
	{
		public bool IsMark
		{
			get => GetValue(IsMarkProperty);
			set => SetValue(IsMarkProperty, value);
		}
		public static readonly StyledProperty<bool> IsMarkProperty =
			AvaloniaProperty.Register<ShieldButton, bool>(nameof(IsMark), defaultValue: false, inherits: false, defaultBindingMode: BindingMode.OneWay);

		public PopupShieldButton()
		{
			InitializeComponent();
		}
	}
}
