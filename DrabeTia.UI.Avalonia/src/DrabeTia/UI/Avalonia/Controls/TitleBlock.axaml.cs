/*
 * Shows a title block whose item and button areas are filled from code, and turns pointer entry
 * into a command call. The constructor loads the markup, then looks up the two named stack panels
 * and exposes their Children collections. Callers therefore add controls straight into the layout
 * rather than through properties. When the pointer enters, the current Title is handed to
 * MouseEnterCommand.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
	public class TitleBlock : UserControl
	{
		/// <summary>
		/// Children of the panel named stack; assigned once in the constructor and not replaced
		/// afterwards.
		/// </summary>
		public global::Avalonia.Controls.Controls ItemStack { get; private set; }
		public global::Avalonia.Controls.Controls ButtonStack { get; private set; }
		public HorizontalAlignment ButtonStackHorizontal
		{
			get
			{
				return base.GetValue<HorizontalAlignment>(TitleBlock.ButtonStackHorizontalProperty);
			}
			set
			{
				base.SetValue<HorizontalAlignment>(TitleBlock.ButtonStackHorizontalProperty, value);
			}
		}
		public string Title
		{
			get
			{
				return base.GetValue<string>(TitleBlock.TitleProperty);
			}
			set
			{
				base.SetValue<string>(TitleBlock.TitleProperty, value);
			}
		}
		public string SubTitle
		{
			get
			{
				return base.GetValue<string>(TitleBlock.SubTitleProperty);
			}
			set
			{
				base.SetValue<string>(TitleBlock.SubTitleProperty, value);
			}
		}
		public bool IsVisibleSubTitle
		{
			get
			{
				return base.GetValue<bool>(TitleBlock.IsVisibleSubTitleProperty);
			}
			set
			{
				base.SetValue<bool>(TitleBlock.IsVisibleSubTitleProperty, value);
			}
		}
		public ICommand MouseEnterCommand
		{
			get
			{
				return this._mouseEnterCommand;
			}
			set
			{
				// Backed by a plain field rather than the styled value store; SetAndRaise stores
				// the value and raises the change notification only when it differs from the
				// current one.
				base.SetAndRaise<ICommand>(TitleBlock.MouseEnterCommandProperty, ref this._mouseEnterCommand, value);
			}
		}
		public Thickness ItemThickness
		{
			get
			{
				return base.GetValue<Thickness>(TitleBlock.ItemThicknessProperty);
			}
			set
			{
				base.SetValue<Thickness>(TitleBlock.ItemThicknessProperty, value);
			}
		}
		public TitleBlock()
		{
			this.InitializeComponent();
			// Must run after InitializeComponent, since the named panels exist only once the
			// markup is loaded; if one is missing, FindControl yields null and reading Children
			// throws.
			var stack = this.FindControl<StackPanel>("stack");
			this.ItemStack = stack.Children;
			var buttonStack = this.FindControl<StackPanel>("buttonStack");
			this.ButtonStack = buttonStack.Children;
			PointerEnter += TitleBlock_PointerEnter;
		}
		private void TitleBlock_PointerEnter(object sender, PointerEventArgs e)
		{
			// Does nothing while no command is set; Execute is called directly with the Title,
			// even when that is null, without asking CanExecute first.
			MouseEnterCommand?.Execute(Title);
		}
		private void InitializeComponent()
		{
            AvaloniaXamlLoader.Load(this);
        }
		public static readonly StyledProperty<HorizontalAlignment> ButtonStackHorizontalProperty = global::Avalonia.AvaloniaProperty.Register<TitleBlock, HorizontalAlignment>("ButtonStackHorizontal", HorizontalAlignment.Right, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<string> TitleProperty = global::Avalonia.AvaloniaProperty.Register<TitleBlock, string>("Title", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<string> SubTitleProperty = global::Avalonia.AvaloniaProperty.Register<TitleBlock, string>("SubTitle", null, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		public static readonly StyledProperty<bool> IsVisibleSubTitleProperty = global::Avalonia.AvaloniaProperty.Register<TitleBlock, bool>("IsVisibleSubTitle", true, false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
		/// <summary>
		/// Registered as a direct property with a getter and setter so the command can be bound one
		/// way; its default is null.
		/// </summary>
		public static readonly DirectProperty<TitleBlock, ICommand> MouseEnterCommandProperty = global::Avalonia.AvaloniaProperty.RegisterDirect<TitleBlock, ICommand>(nameof(MouseEnterCommand), (TitleBlock control) => control.MouseEnterCommand, delegate (TitleBlock control, ICommand command)
		{
			control.MouseEnterCommand = command;
		}, default(ICommand), global::Avalonia.Data.BindingMode.OneWay, true);
		public static readonly StyledProperty<Thickness> ItemThicknessProperty = global::Avalonia.AvaloniaProperty.Register<TitleBlock, Thickness>("ItemThickness", new Thickness(0.0, 0.0, 0.0, 0.0), false, global::Avalonia.Data.BindingMode.OneWay, null, null, null);
        private ICommand _mouseEnterCommand;
	}
}
