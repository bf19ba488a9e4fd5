/*
 * Shows night-session contracts in a grid that switches between three night blocks. InitData
 * creates the block command and starts the grid on the first block in NightFuturesBlocks.
 * BlockRequestBlockChanged only hands the chosen block to the grid through RequestBlock.
 */
using Privotec.Core;
using DrabeTia.Glue;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Privotec.Sdk;

namespace DrabeTia.Page.ViewModels
{
    public class NightFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        public ReactiveCommand<Block, Unit>? BlockRequestBlockChangedCommand { get => _blockRequestBlockChangedCommand; set => this.RaiseAndSetIfChanged(ref _blockRequestBlockChangedCommand, value); }

        /// <summary>
        /// Settable, but read only in InitData, so later changes don't affect the starting block.
        /// An empty list gives the grid a null starting block.
        /// </summary>
        public List<Block>? NightFuturesBlocks { get; set; } = new List<Block>() { Blocks.shang_night, Blocks.da_shang_night, Blocks.zheng_shang_night };

        private ReactiveCommand<Block, Unit>? _blockRequestBlockChangedCommand = null;
        public NightFuturesPageViewModel() 
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }
        public void InitData()
        {
            BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, NightFuturesBlocks.FirstOrDefault(), QuoteFields.full_code, GRID_TYPE.FutureNightSecurity);
        }

        public void BlockRequestBlockChanged(Block block)
        {
            SecurityGridWidgetViewModel.RequestBlock = block;
        }
    }
}
