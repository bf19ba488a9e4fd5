/*
 * Routes clicks from the tag bar to one handler. The handler takes the Block held in the clicked
 * tag's Tag, logs the action, then passes that block to a command bound from the DataContext.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using System.Windows.Input;
using Avalonia;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class ZhongJingFuturesPage : UserControl { // 中金期货
        
        public ZhongJingFuturesPage() {
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();
            // The handler is registered on the panel, so bubbling clicks from every tag in it
            // reach the same handler.
            ThridPrivotecBar.AddHandler(Button.ClickEvent, BlockTagClickHandler);

            // This OneWay binding takes the command from the DataContext's
            // BlockRequestBlockChangedCommand. If that is absent, the property stays null and
            // clicks are only logged.
            this.Bind(BlockRequestBlockChangedProperty, new Binding("BlockRequestBlockChangedCommand", BindingMode.OneWay));
        }

        private void BlockTagClickHandler(object sender, Avalonia.Interactivity.RoutedEventArgs args) {
            var tag = args.Source as PrivotecTag;
            Block block_info;
            if (tag != null && (block_info = tag.Tag as Block) != null)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "期货_中金所." + block_info.name });
                this.BlockRequestBlockChanged?.Execute(block_info);
            }
        }

        public static readonly StyledProperty<ICommand> BlockRequestBlockChangedProperty =
            AvaloniaProperty.Register<ZhongJingFuturesPage, ICommand>(
                nameof(BlockRequestBlockChanged));

        public ICommand BlockRequestBlockChanged {
            get => GetValue(BlockRequestBlockChangedProperty);
            set => SetValue(BlockRequestBlockChangedProperty, value);
        }

    }
}
