/*
 * Backs a REITs page with a single security grid whose block follows the REITs tag the user picks.
 * The constructor wires the block-change command, creates the grid and initialises it on
 * Blocks.reits_hs, with a fixed column layout and a descending sort on rise percentage. Picking a
 * tag runs BlockChangedHandle, which replaces the grid's block, so all three blocks share the same
 * columns. Errors while switching are logged as warnings rather than thrown out of the command.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using ReactiveUI;
using System.Collections.ObjectModel;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Core.Common.Protocol;
using Privotec.Core.ParameterModels.Request;
using DrabeTia.Widgets;
using DrabeTia.UI.Avalonia;
using System.Collections.Generic;
using DrabeTia.Util;
using DrabeTia.Glue;
using DrabeTia.Resources.Constants;
using DrabeTia.Resources.Utilities;
using DrabeTia.Resources.Extensions;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Avalonia.Input;
using Avalonia.Rendering;
using System.Runtime.Versioning;
using System.Reactive;
using Privotec.Core.Blocks;
using AvaloniaControls = Avalonia.Controls;
using Avalonia.Layout;
using System.ComponentModel;
using Privotec.Core.Common.Protocols;
using Avalonia.Interactivity;
using Privotec.Api.Quotes;
using Privotec.Core.Common;
using DrabeTia.Page.ViewModels.SecurityGridViewModels;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    public class ReitsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The one grid on this page. It is created in the constructor and retargeted on each tag
        /// change.
        /// </summary>
        public SecurityGridViewModel? ReitsSecurityGridViewModel { get; private set; }

        public ReactiveCommand<Block, Unit>? BlockChangedCommand { get; private set; }

        /// <summary>
        /// Tags for the combined, Shanghai and Shenzhen REITs blocks. Each is passed unchanged to
        /// the grid when picked.
        /// </summary>
        public ObservableCollection<BlockTagModel> ReitsThridBlockList { get; set; } = new ObservableCollection<BlockTagModel>() {

                new ("沪深REITs",Blocks.reits_hs,true),
                new ("上证REITs",Blocks.reits_h),
                new ("深证REITs",Blocks.reits_s),

         };

        /// <summary>
        /// Column layout shared by all REITs blocks, in display order. Entries with DisplayName set
        /// give their own header text, and the first column uses QuoteFields.zero with a width of
        /// 60.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForReits = new() {
           new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
           new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
           new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150  },
           new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100  },
           new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100 ,DisplayName="现价"},
           new DataField() { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 100,},
           new DataField() { Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100},
           new DataField() { Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100,DisplayName="涨速%"},
           new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100,DisplayName="振幅%"},
           new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 100,},
           new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.open, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100,  },
           new DataField() { Field = QuoteFields.new_in_volume, TextAlignment = "Right", Width = 100  },

        };      

        public ReitsPageViewModel()
        {
            // The command passes the Block bound by the view straight to BlockChangedHandle.
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);

            // The grid must exist before InitReitsPageViewModel runs, since that method calls
            // InitData on it directly.
            ReitsSecurityGridViewModel = new SecurityGridViewModel();

            InitReitsPageViewModel();

        }

        public void BlockChangedHandle(Block block)
        {
            try
            {
                // Every picked block is forwarded. For example, picking "深证REITs" sets
                // RequestBlock to Blocks.reits_s.
                ReitsSecurityGridViewModel.RequestBlock = block;
            }
            catch (Exception ex)
            {
                // Any exception from setting RequestBlock is caught and logged with its stack
                // trace, so a failed switch does not escape the command.
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }

        }

        private void InitReitsPageViewModel()
        {
            // The grid starts on Blocks.reits_hs, which matches the first tag, and is sorted by
            // rise percentage in descending order.
            ReitsSecurityGridViewModel.InitData(_displayQuoteFieldsForReits, Blocks.reits_hs, QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.REIT_BASIC, SortOrder.DESC);
        }

    }
}
