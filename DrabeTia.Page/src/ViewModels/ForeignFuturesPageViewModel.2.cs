/*
 * Drives a foreign futures page whose grid shows one of nine exchange blocks at a time.
 * ThridPageKeys, ForeignFuturesBlocks, the nine *_check flags and the ThridPageCheck map all keep
 * the same order, so key i selects block i. SwithSubTab looks a key up in the map, sets that tab's
 * check flag and hands its block to the grid. The bound command hands a block to the grid without
 * touching the flags. DisplayQuoteFields must be assigned before InitData, because InitData sets
 * the grid up with those columns and the first block.
 */
using Avalonia.Controls.Primitives;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.DataModel;
using Privotec.Core.Interfaces;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public class ForeignFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; } 
        /// <summary>
        /// Column list for the grid; it is read only by InitData, so it has to be set before that
        /// call.
        /// </summary>
        public List<DataField> DisplayQuoteFields { get; set; } 

        /// <summary>
        /// 按顺序
        /// foreign_futures
        //Chicago_CME
        //NewYork_Nymex
        //NewYork_Comex
        //Chicago_Cbot
        //NewYork_Ice
        //London_Ice
        //Singapore_Sgx
        //Malaysia_Bmd
        /// </summary>
        public List<Block> ForeignFuturesBlocks { get; set; } = new List<Block>()
        {
            Blocks.foreign_futures,
            Blocks.Chicago_CME,
            Blocks.NewYork_Nymex,
            Blocks.NewYork_Comex,
            Blocks.Chicago_Cbot,
            Blocks.NewYork_Ice,
            Blocks.London_Ice,
            Blocks.Singapore_Sgx,
            Blocks.Malaysia_Bmd,
        };
        /// <summary>
        /// Maps each sub-tab key to an action that raises its flag and switches the grid. It stays
        /// null when ThridPageKeys has fewer than nine entries, and SwithSubTab then ignores every
        /// key.
        /// </summary>
        private Dictionary<string, Action> ThridPageCheck =null;
        /// <summary>
        /// The nine flags follow the ForeignFuturesBlocks order. Only foreign_futures starts true,
        /// which matches the block InitData gives the grid first.
        /// </summary>
        public bool _foreign_futures_check = true;
        public bool foreign_futures_check
        {
            get => _foreign_futures_check;
            set => this.RaiseAndSetIfChanged(ref _foreign_futures_check, value); 
        }
        public bool _Chicago_CME_check = false;
        public bool Chicago_CME_check
        {
            get => _Chicago_CME_check;
            set => this.RaiseAndSetIfChanged(ref _Chicago_CME_check, value); 
        }
        public bool _NewYork_Nymex_check = false;
        public bool NewYork_Nymex_check
        {
            get => _NewYork_Nymex_check;
            set => this.RaiseAndSetIfChanged(ref _NewYork_Nymex_check, value); 
        }
        public bool _NewYork_Comex_check = false;
        public bool NewYork_Comex_check
        {
            get => _NewYork_Comex_check;
            set => this.RaiseAndSetIfChanged(ref _NewYork_Comex_check, value); 
        }
        public bool _Chicago_Cbot_check = false;
        public bool Chicago_Cbot_check
        {
            get => _Chicago_Cbot_check;
            set => this.RaiseAndSetIfChanged(ref _Chicago_Cbot_check, value); 
        }
        public bool _NewYork_Ice_check = false;
        public bool NewYork_Ice_check
        {
            get => _NewYork_Ice_check;
            set => this.RaiseAndSetIfChanged(ref _NewYork_Ice_check, value); 
        }
        public bool _London_Ice_check = false;
        public bool London_Ice_check
        {
            get => _London_Ice_check;
            set => this.RaiseAndSetIfChanged(ref _London_Ice_check, value); 
        }
        public bool _Singapore_Sgx_check = false;
        public bool Singapore_Sgx_check
        {
            get => _Singapore_Sgx_check;
            set => this.RaiseAndSetIfChanged(ref _Singapore_Sgx_check, value); 
        }
        public bool _Malaysia_Bmd_check = false;
        public bool Malaysia_Bmd_check
        {
            get => _Malaysia_Bmd_check;
            set => this.RaiseAndSetIfChanged(ref _Malaysia_Bmd_check, value); 
        }

        /// <summary>
        /// Stays null until InitData creates it, so a view bound before that call has no command to
        /// run.
        /// </summary>
        private ReactiveCommand<Block , Unit> _blockRequestBlockChangedCommand = null;

        public ReactiveCommand<Block, Unit> BlockRequestBlockChangedCommand
        {
            get { return _blockRequestBlockChangedCommand; }
            set { this.RaiseAndSetIfChanged(ref _blockRequestBlockChangedCommand, value); }
        }
        public ForeignFuturesPageViewModel()
        {

            SecurityGridWidgetViewModel = new SecurityGridViewModel();
            // The static ThridPageKeys list is initialised before any instance constructor runs,
            // so this check sees its nine entries; the guard keeps the indexes 0 to 8 below in
            // range.
            if (ThridPageKeys?.Count >= 9)
            {
                // Keys must be distinct, because the collection initializer calls Dictionary.Add,
                // which throws on a duplicate key.
                ThridPageCheck = new Dictionary<string, Action>()
                {
                    {ThridPageKeys[0],()=> { foreign_futures_check = true;BlockRequestBlockChanged(Blocks.foreign_futures); } },
                    {ThridPageKeys[1],()=> { Chicago_CME_check = true;BlockRequestBlockChanged(Blocks.Chicago_CME); } },
                    {ThridPageKeys[2],()=> { NewYork_Nymex_check = true;BlockRequestBlockChanged(Blocks.NewYork_Nymex); } },
                    {ThridPageKeys[3],()=> { NewYork_Comex_check = true;BlockRequestBlockChanged(Blocks.NewYork_Comex); } },
                    {ThridPageKeys[4],()=> { Chicago_Cbot_check = true;BlockRequestBlockChanged(Blocks.Chicago_Cbot); } },
                    {ThridPageKeys[5],()=> { NewYork_Ice_check = true;BlockRequestBlockChanged(Blocks.NewYork_Ice); } },
                    {ThridPageKeys[6],()=> { London_Ice_check = true;BlockRequestBlockChanged(Blocks.London_Ice); } },
                    {ThridPageKeys[7],()=> { Singapore_Sgx_check = true;BlockRequestBlockChanged(Blocks.Singapore_Sgx); } },
                    {ThridPageKeys[8],()=> { Malaysia_Bmd_check = true;BlockRequestBlockChanged(Blocks.Malaysia_Bmd); } },
                };
            }
        }
        public void InitData()
        {
            BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);
         
           
           
            // Starts the grid on the first block, foreign_futures, sorted by full_code.
            // FirstOrDefault yields null if the block list has been emptied.
            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, ForeignFuturesBlocks.FirstOrDefault(), QuoteFields.full_code , Privotec.Sdk.GRID_TYPE.Board_ForeignFutures);
                                                                                       
        }
        public void BlockRequestBlockChanged(Block block)
        {
            // This path changes only the grid's block and leaves every *_check flag as it is; only
            // the actions run through SwithSubTab set a flag.
            SecurityGridWidgetViewModel.RequestBlock = block;
        }
        public void SwithSubTab(string strKey)
        {
            // An empty or unknown key, or a map that was never built, does nothing. Example:
            // passing ThridPageKeys[3] sets NewYork_Comex_check and requests Blocks.NewYork_Comex.
            if (!string.IsNullOrEmpty(strKey)
                &&null != ThridPageCheck
                &&ThridPageCheck.TryGetValue(strKey, out var action))
            {
                action?.Invoke();
            }
        }
        /// <summary>
        /// Static and shared by every instance. Its order must stay aligned with
        /// ForeignFuturesBlocks and with the map built in the constructor.
        /// </summary>
        public static List<string> ThridPageKeys = new List<string>()
        {              
             ThridPageNamekeys.TrdPage_foreign_futures,
             ThridPageNamekeys.TrdPage_Chicago_CME,
             ThridPageNamekeys.TrdPage_NewYork_Nymex,
             ThridPageNamekeys.TrdPage_NewYork_Comex,
             ThridPageNamekeys.TrdPage_Chicago_Cbot,
             ThridPageNamekeys.TrdPage_NewYork_Ice ,
             ThridPageNamekeys.TrdPage_London_Ice,
             ThridPageNamekeys.TrdPage_Singapore_Sgx,
             ThridPageNamekeys.TrdPage_Malaysia_Bmd,
        };
    }
}
