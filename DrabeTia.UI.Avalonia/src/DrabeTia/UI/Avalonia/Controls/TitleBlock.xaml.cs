/*
 * Backs the header panel. Styled properties hold the title, subtitle, visibility flags, button
 * alignment and item border thickness, and the markup reads them through parent bindings. The
 * constructor loads the markup, then exposes the children of its two named stack panels so hosts
 * can add buttons and list items in code. When the pointer enters, the optional command runs with
 * the current title.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Controls.Primitives;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class TitleBlock : UserControl
    {
        
        /// <summary>
        /// Backing field for the direct property; it stays null until a host assigns a command.
        /// </summary>
        private ICommand _mouseEnterCommand;
        /// <summary>
        /// Defaults to Right, so buttons sit at the far edge of the star-width second column beside
        /// the title.
        /// </summary>
        public static readonly StyledProperty<HorizontalAlignment> ButtonStackHorizontalProperty = AvaloniaProperty.Register<TitleBlock, HorizontalAlignment>(nameof(ButtonStackHorizontal), HorizontalAlignment.Right);

        /// <summary>
        /// When false, the markup hides the whole header row, buttons included, and leaves only the
        /// item list.
        /// </summary>
        public static readonly StyledProperty<bool> IsVisibleTitleGridProperty = AvaloniaProperty.Register<TitleBlock, bool>(nameof(IsVisibleTitleGrid), true);

        public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<TitleBlock, string>(nameof(Title));

        public static readonly StyledProperty<string> SubTitleProperty = AvaloniaProperty.Register<TitleBlock, string>(nameof(SubTitle));

        public static readonly StyledProperty<bool> IsVisibleSubTitleProperty = AvaloniaProperty.Register<TitleBlock, bool>(nameof(IsVisibleSubTitle), true);

        public static readonly DirectProperty<TitleBlock, ICommand> MouseEnterCommandProperty = AvaloniaProperty.RegisterDirect<TitleBlock, ICommand>(nameof(MouseEnterCommandProperty), control => control.MouseEnterCommand, (control, command) => control.MouseEnterCommand = command, enableDataValidation: true);

        /// <summary>
        /// The default of zero means the border around the item list draws nothing until a host
        /// sets a thickness.
        /// </summary>
        public static readonly StyledProperty<Thickness> ItemThicknessProperty = AvaloniaProperty.Register<TitleBlock, Thickness>(
            nameof(ItemThickness),
            defaultValue: new Thickness(0.0d, 0.0d, 0.0d, 0.0d));
        /// <summary>
        /// Set once in the constructor to the children of the vertical panel inside the scroll
        /// viewer, so items added here scroll vertically.
        /// </summary>
        public global::Avalonia.Controls.Controls ItemStack { get; private set; }

        public global::Avalonia.Controls.Controls ButtonStack { get; private set; }

        public HorizontalAlignment ButtonStackHorizontal
        {
            get => GetValue(ButtonStackHorizontalProperty);
            set => SetValue(ButtonStackHorizontalProperty, value);
        }

        public bool IsVisibleTitleGrid
        {
            get => GetValue(IsVisibleTitleGridProperty);
            set => SetValue(IsVisibleTitleGridProperty, value);
        }

        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public bool IsVisibleSubTitle
        {
            get => GetValue(IsVisibleSubTitleProperty);
            set => SetValue(IsVisibleSubTitleProperty, value);
        }

        public ICommand MouseEnterCommand
        {
            get => _mouseEnterCommand;
            set => SetAndRaise(MouseEnterCommandProperty, ref _mouseEnterCommand, value);
        }

        public Thickness ItemThickness
        {
            get => GetValue(ItemThicknessProperty);
            set => SetValue(ItemThicknessProperty, value);
        }

        public TitleBlock()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because the named panels exist only once the markup
            // has loaded.
            var stackSender = this.FindControl<StackPanel>("stack");
            ItemStack = stackSender.Children;

            var buttonStackSender = this.FindControl<StackPanel>("buttonStack");
            ButtonStack = buttonStackSender.Children;

            this.PointerEntered += TitleBlock_PointerEnter;
        }

        private void TitleBlock_PointerEnter(object? sender, PointerEventArgs e)
        {
            // CanExecute is not consulted, and the parameter is null when Title was never set.
            MouseEnterCommand?.Execute(this.Title);
        }
    }
}
