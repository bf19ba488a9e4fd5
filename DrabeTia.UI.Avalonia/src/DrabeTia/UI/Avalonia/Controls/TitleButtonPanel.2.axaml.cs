/*
 * Provides a titled panel whose button and item areas are the Children collections of two named
 * stack panels, looked up right after the markup loads, so callers add controls straight into each
 * area; Title is a one-way styled property with a null default.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
	public class TitleButtonPanel : UserControl
	{
		public string Title
		{
			get
			{
				return base.GetValue<string>(TitleButtonPanel.TitleProperty);
			}
			set
			{
				base.SetValue<string>(TitleButtonPanel.TitleProperty, value);
			}
		}
		public global::Avalonia.Controls.Controls ButtonChildren { get; private set; }
		public global::Avalonia.Controls.Controls ItemsChildren { get; set; }
		public TitleButtonPanel()
		{
			this.InitializeComponent();
			var buttonStack = this.FindControl<StackPanel>("buttonStack");
			this.ButtonChildren = buttonStack.Children;
			var itemsStack = this.FindControl<StackPanel>("itemsStack");
			this.ItemsChildren = itemsStack.Children;
		}
		private void InitializeComponent()
		{
            AvaloniaXamlLoader.Load(this);
        }
		public static readonly StyledProperty<string> TitleProperty = global::Avalonia.AvaloniaProperty.Register<TitleButtonPanel, string>("Title", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
	}
}
