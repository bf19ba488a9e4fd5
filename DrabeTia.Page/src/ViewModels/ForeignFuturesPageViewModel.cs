/*
 * Shows foreign futures quotes in one grid and lets the user switch between nine exchange blocks.
 * Each exchange has a bool flag with change notification, a position in ForeignFuturesBlocks and a
 * key in the static ThridPageKeys list, all in the same order. The constructor maps each key to an
 * action that raises that exchange's flag and sends its block to the grid, so SwithSubTab can open
 * a tab by key. The view can also switch through BlockRequestBlockChangedCommand. InitData must
 * run after DisplayQuoteFields is set, because it hands those columns to the grid.
 */
using System.Reactive;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels;

public class ForeignFuturesPageViewModel : ViewModelBase
{
    
    public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; }

    public List<DataField> DisplayQuoteFields  { get; set; }

    /// <summary>
    /// These are the per-exchange tab flags, and each is backed by a public field below. Only
    /// foreign_futures_check starts true.
    /// </summary>
    public bool foreign_futures_check
    {
        get => _foreign_futures_check;
        set => this.RaiseAndSetIfChanged(ref _foreign_futures_check, value);
    }

    public bool Chicago_CME_check 
    {
        get => _Chicago_CME_check;
        set => this.RaiseAndSetIfChanged(ref _Chicago_CME_check, value);
    }

    public bool NewYork_Nymex_check
    {
        get => _NewYork_Nymex_check;
        set => this.RaiseAndSetIfChanged(ref _NewYork_Nymex_check, value);
    }

    public bool NewYork_Comex_check
    {
        get => _NewYork_Comex_check;
        set => this.RaiseAndSetIfChanged(ref _NewYork_Comex_check, value);
    }

    public bool Chicago_Cbot_check
    {
        get => _Chicago_Cbot_check;
        set => this.RaiseAndSetIfChanged(ref _Chicago_Cbot_check, value);
    }

    public bool NewYork_Ice_check
    {
        get => _NewYork_Ice_check;
        set => this.RaiseAndSetIfChanged(ref _NewYork_Ice_check, value);
    }

    public bool London_Ice_check
    {
        get => _London_Ice_check;
        set => this.RaiseAndSetIfChanged(ref _London_Ice_check, value);
    }


    public bool Singapore_Sgx_check
    {
        get => _Singapore_Sgx_check;
        set => this.RaiseAndSetIfChanged(ref _Singapore_Sgx_check, value);
    }

    public bool Malaysia_Bmd_check
    {
        get => _Malaysia_Bmd_check;
        set => this.RaiseAndSetIfChanged(ref _Malaysia_Bmd_check, value);
    }

    public ReactiveCommand<Block, Unit> BlockRequestBlockChangedCommand
    {
        get { return _blockRequestBlockChangedCommand; }
        set { this.RaiseAndSetIfChanged(ref _blockRequestBlockChangedCommand, value); }
    }

    /// <summary>
    /// Index i here matches index i in ThridPageKeys. The first entry is the block the grid opens
    /// with.
    /// </summary>
    public List<Block> ForeignFuturesBlocks { get; set; } = new()
    {
        Blocks.foreign_futures, Blocks.Chicago_CME, Blocks.NewYork_Nymex, Blocks.NewYork_Comex, Blocks.Chicago_Cbot, Blocks.NewYork_Ice,
        Blocks.London_Ice, Blocks.Singapore_Sgx, Blocks.Malaysia_Bmd
    };
    
    
    
    /// <summary>
    /// Maps a key to its tab action. It stays null when ThridPageKeys holds fewer than nine keys,
    /// and SwithSubTab then does nothing.
    /// </summary>
    private Dictionary<string, Action> ThridPageCheck = null;
    

    
    public bool _foreign_futures_check          = true;
    public bool _Chicago_CME_check              = false;
    public bool _NewYork_Nymex_check            = false;
    public bool _NewYork_Comex_check            = false;
    public bool _Chicago_Cbot_check             = false;
    public bool _NewYork_Ice_check              = false;
    public bool _London_Ice_check               = false;
    public bool _Singapore_Sgx_check            = false;
    public bool _Malaysia_Bmd_check             = false;
    private ReactiveCommand<Block, Unit> _blockRequestBlockChangedCommand = null;
    
  
    public ForeignFuturesPageViewModel()
    {
        SecurityGridWidgetViewModel = new SecurityGridViewModel();


        // ThridPageKeys is static, so it is filled before this constructor runs. The count check
        // keeps indexes 0 to 8 below in range.
        if (ThridPageKeys?.Count >= 9)
        {
            ThridPageCheck = new Dictionary<string, Action>
            {
                [ThridPageKeys[0]] = () =>
                {
                    // Each action sets only its own flag to true and leaves the others as they
                    // are. It then routes its block through the same method the command uses.
                    foreign_futures_check = true;
                    BlockRequestBlockChanged(Blocks.foreign_futures);
                },
                [ThridPageKeys[1]] = () =>
                {
                    Chicago_CME_check = true;
                    BlockRequestBlockChanged(Blocks.Chicago_CME);
                },
                [ThridPageKeys[2]] = () =>
                {
                    NewYork_Nymex_check = true;
                    BlockRequestBlockChanged(Blocks.NewYork_Nymex);
                },
                [ThridPageKeys[3]] = () =>
                {
                    NewYork_Comex_check = true;
                    BlockRequestBlockChanged(Blocks.NewYork_Comex);
                },
                [ThridPageKeys[4]] = () =>
                {
                    Chicago_Cbot_check = true;
                    BlockRequestBlockChanged(Blocks.Chicago_Cbot);
                },
                [ThridPageKeys[5]] = () =>
                {
                    NewYork_Ice_check = true;
                    BlockRequestBlockChanged(Blocks.NewYork_Ice);
                },
                [ThridPageKeys[6]] = () =>
                {
                    London_Ice_check = true;
                    BlockRequestBlockChanged(Blocks.London_Ice);
                },
                [ThridPageKeys[7]] = () =>
                {
                    Singapore_Sgx_check = true;
                    BlockRequestBlockChanged(Blocks.Singapore_Sgx);
                },
                [ThridPageKeys[8]] = () =>
                {
                    Malaysia_Bmd_check = true;
                    BlockRequestBlockChanged(Blocks.Malaysia_Bmd);
                }
            };
        }
    }

    public void InitData()
    {
        BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);
        // FirstOrDefault gives Blocks.foreign_futures with the list as declared, and the default
        // value of Block if the list has been emptied.
        SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, ForeignFuturesBlocks.FirstOrDefault(), QuoteFields.full_code, GRID_TYPE.FOREIGN_GRID, SortOrder.Ascending);
    }
    
    //请求的板块发生改变.
    public void BlockRequestBlockChanged(Block block)
    {
        // This sets the grid's RequestBlock and nothing else. No flag is touched here, so a switch
        // made through the command leaves the flags unchanged.
        SecurityGridWidgetViewModel.RequestBlock = block;
    }
    
    /// <summary>
    /// This list is shared by every instance. The constructor's dictionary initializer assigns
    /// through the indexer, so a repeated key would keep only the last action instead of throwing.
    /// </summary>
    public static List<string> ThridPageKeys = new()
    {
        ThridPageNamekeys.TrdPage_foreign_futures, ThridPageNamekeys.TrdPage_Chicago_CME, ThridPageNamekeys.TrdPage_NewYork_Nymex, ThridPageNamekeys.TrdPage_NewYork_Comex,
        ThridPageNamekeys.TrdPage_Chicago_Cbot, ThridPageNamekeys.TrdPage_NewYork_Ice, ThridPageNamekeys.TrdPage_London_Ice, ThridPageNamekeys.TrdPage_Singapore_Sgx,
        ThridPageNamekeys.TrdPage_Malaysia_Bmd
    };

    public void SwithSubTab(string strKey)
    {
        // Null or empty keys, keys not in the map and a null map all fall through. The == true
        // comparison turns the null from ?. into false.
        if (!string.IsNullOrEmpty(strKey) && ThridPageCheck?.TryGetValue(strKey, out Action act) == true)
        {
            act?.Invoke();
        }
    }
}
