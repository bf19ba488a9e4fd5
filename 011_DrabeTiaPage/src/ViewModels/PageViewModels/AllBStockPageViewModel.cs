/*
 * Holds the grid of B shares and the AllBThridBlockList of block tags shown with it.
 * InitAllBStockPageViewModel starts the grid on the sh_sz_b block with the SHSZB display fields,
 * sorted by rise_percentage descending. Choosing a tag later changes only the grid's RequestBlock,
 * so the fields and sort stay as they were.
 */
using Avalonia.Collections;
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Timers;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    public class AllBStockPageViewModel : ViewModelBase
    {
        private readonly List<DataField> _displayQuoteFieldsForSHSZB;

        public PrivotecObservableCollection<DrabeTia.Widgets.BlockTagModel> AllBThridBlockList { get; set; } = new PrivotecObservableCollection<Widgets.BlockTagModel>();
        public SecurityGridViewModel StockBSecurityGridViewModel { get; private set; }
        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        public void SelectedThridBlock(Block block)
        {
            BlockChangedHandle(block);
        }

        /// <summary>
        /// A failure while setting RequestBlock is logged as a warning with its message and stack
        /// trace instead of being thrown to the caller.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            try
            {
                StockBSecurityGridViewModel.RequestBlock = block;
            }
            catch (Exception ex)
            {
                Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        private void InitAllBStockPageViewModel()
        {
            StockBSecurityGridViewModel.InitData(_displayQuoteFieldsForSHSZB,
                    Privotec.Core.Blocks.sh_sz_b, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.NO_NUMER, SortOrder.Descending);
        }
    }
}
