/*
 * Handles the night-session page's block tags: a click on a tag whose Tag holds a Block executes
 * the bound command with that Block and logs the block's name for analytics. The class derives
 * from UserControl rather than PrivotecControl and has no refresh override. Its constructor adds no
 * tags and publishes no init delegate.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System.Windows.Input;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class NightFuturesPage : UserControl
    {
        public NightFuturesPage()
        {
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();

            this.ThridPrivotecBar.AddHandler(Button.ClickEvent, BlockTagClickHandler);
            // Only the command is bound; clicks on tags whose Tag is not a Block are ignored by
            // the handler.
            this.Bind(BlockRequestBlockChangedProperty, new Binding("BlockRequestBlockChangedCommand", BindingMode.OneWay));
        }

        private void BlockTagClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PrivotecTag kindTag && kindTag.Tag is Block block)
            {
                BlockRequestBlockChanged?.Execute(block);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "期货_期货夜盘." + block.name });
            }
        }

        #region 依赖属性

        public ICommand BlockRequestBlockChanged
        {
            get => GetValue(BlockRequestBlockChangedProperty);
            set => SetValue(BlockRequestBlockChangedProperty, value);
        }

        public static readonly StyledProperty<ICommand> BlockRequestBlockChangedProperty =
           AvaloniaProperty.Register<NightFuturesPage, ICommand>(nameof(BlockRequestBlockChanged));
        #endregion
    }

}
