/*
 * Shows financial futures in a grid that switches between the two blocks in
 * ZhongJingFuturesBlocks. InitData creates the block command and starts the grid on the list's
 * first block. BlockRequestBlockChanged only assigns the chosen block to the grid's RequestBlock.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public class ZhongJingFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        public ReactiveCommand<Block, Unit>? BlockRequestBlockChangedCommand { get => _blockRequestBlockChangedCommand; set => this.RaiseAndSetIfChanged(ref _blockRequestBlockChangedCommand, value); }

        public List<Block>? ZhongJingFuturesBlocks { get; set; } = new List<Block>() { Blocks.index_futures, Blocks.country_futures };

        private ReactiveCommand<Block, Unit>? _blockRequestBlockChangedCommand = null;
        public ZhongJingFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }
        public void InitData()
        {
            // Built here, so the command is null until InitData runs.
            BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);

            // FirstOrDefault gives a null block if the list was emptied before this call, and
            // later changes to the list don't move the starting block.
            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, ZhongJingFuturesBlocks.FirstOrDefault(), QuoteFields.full_code, GRID_TYPE.FutureZhongJinSecurity);
        }

        public void BlockRequestBlockChanged(Block block)
        {
            SecurityGridWidgetViewModel.RequestBlock = block;
        }
    }
}
