/*
 * Holds two bond grids: one fixed on the kezhuan_bonds block in the EXPAND layout and one starting
 * on guo_bonds in the INDUSTRY layout, both sorted by rise_percentage descending. Selecting a
 * block tag retargets only the second grid, so the first always shows the same block.
 */
using Avalonia.Collections;
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    public class BondsPageViewModel : ViewModelBase
    {
        private readonly List<DataField> _displayQuoteFieldsForKeZhuanBonds;
        private readonly List<DataField> _displayQuoteFieldsForBonds;

        public PrivotecObservableCollection<DrabeTia.Widgets.BlockTagModel> BondsThridBlockList { get; set; } =
            new PrivotecObservableCollection<Widgets.BlockTagModel>();

        public SecurityGridViewModel KeZhuanBondsSecurityGridViewModel { get; private set; }
        public SecurityGridViewModel BondsSecurityGridViewModel { get; private set; }
        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        /// <summary>
        /// The kezhuan_bonds block is ignored here because it already has its own grid; any other
        /// block becomes the RequestBlock of BondsSecurityGridViewModel, and a failure is logged as
        /// a warning with its stack trace.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            try
            {
                if (block != Privotec.Core.Blocks.kezhuan_bonds)
                {
                    BondsSecurityGridViewModel.RequestBlock = block;
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        /// <summary>
        /// Sets up both bond grids, each with its own display field list, so the two grids can show
        /// different columns.
        /// </summary>
        private void InitAllBStockPageViewModel()
        {
            KeZhuanBondsSecurityGridViewModel.InitData(_displayQuoteFieldsForKeZhuanBonds,
                Privotec.Core.Blocks.kezhuan_bonds, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.EXPAND,
                SortOrder.Descending);

            BondsSecurityGridViewModel.InitData(_displayQuoteFieldsForBonds,
                Privotec.Core.Blocks.guo_bonds, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.INDUSTRY,
                SortOrder.Descending);
        }
    }
}
