/*
 * Coordinates two watch-list child view models, one fixed to the user's favourites and one for
 * whichever sector was last loaded, and sends refresh, selection and keyboard navigation to the
 * one in use. SelectedIndex picks the list: 0 means the sector list and 1 means favourites. The
 * attach and detach commands toggle a private visibility flag and reset that index, and the
 * navigation methods do nothing until the view is attached. SetWatchList and SetFetchSecurityList
 * route data to a list by comparing the block with Blocks.my_favourite, and also set the shortened
 * sector name used for the sector list.
 */
using Avalonia;
using DrabeTia.Page.Interfaces;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.Page.Helpers;
using ReactiveUI;
using System.Reactive;
namespace DrabeTia.Page.ViewModels;

public class SecurityListViewModel: ViewModelBase
{
    public SecurityListViewModel()
    {
        OtherWatchListBoxViewModel = new WatchListBoxViewModel();
        // Only the favourites list is given a block here; the sector list starts without one.
        SelfWatchListBoxViewModel = new WatchListBoxViewModel
        {
            Block = Blocks.my_favourite
        };
        AttachedToVisualTreeCommand = ReactiveCommand.Create(AttachedToVisualTreeHandler);
        DetachedFromVisualTreeCommand = ReactiveCommand.Create(DetachedFromVisualTreeHandler);
    }
    
    /// <summary>
    /// 附加到可视化树上
    /// </summary>
    public ReactiveCommand<Unit, Unit> AttachedToVisualTreeCommand { get; private set; }
    
    /// <summary>
    /// 从可视化树上分离
    /// </summary>
    public ReactiveCommand<Unit, Unit> DetachedFromVisualTreeCommand { get; private set; }
    
    private WatchListBoxViewModel otherWatchListBoxViewModel;
    /// <summary>
    /// 行情列表
    /// </summary>
    public WatchListBoxViewModel OtherWatchListBoxViewModel
    {
        get => otherWatchListBoxViewModel;
        set => this.RaiseAndSetIfChanged(ref otherWatchListBoxViewModel, value);
    }

    private WatchListBoxViewModel selfWatchListBoxViewModel;
    /// <summary>
    /// 自选
    /// </summary>
    public WatchListBoxViewModel SelfWatchListBoxViewModel
    {
        get => selfWatchListBoxViewModel;
        set => this.RaiseAndSetIfChanged(ref selfWatchListBoxViewModel, value);
    }
    private string currentBlockName;
    /// <summary>
    /// 当前板块名称
    /// </summary>
    public string CurrentBlockName
    {
        get
        {
            return currentBlockName;
        }
        set
        {
            // Names longer than five characters keep their first four and gain "...", so a
            // six-character name becomes four characters plus the ellipsis, while a five-character
            // name is kept whole.
            if (value.Length > 5)
                value = value.Substring(0, 4) + "...";

            this.RaiseAndSetIfChanged(ref currentBlockName, value);
        }
    }

    /// <summary>
    /// True only between the attach and detach commands; it gates keyboard navigation and changes
    /// how SetSelectedSecurity flags each list.
    /// </summary>
    private bool isShow = false;
    
    private bool isFirstItemVisible = false;
    /// <summary>
    /// 第一行是否显示
    /// </summary>
    public bool IsFirstItemVisble
    {
        get { return isFirstItemVisible; }
        set { this.RaiseAndSetIfChanged(ref isFirstItemVisible, value); }
    }
    
    /// <summary>
    /// 0 selects the sector list and 1 the favourites list; favourites is the starting choice.
    /// </summary>
    private int selectedIndex = 1;
    /// <summary>
    /// 选中下标
    /// </summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set { this.RaiseAndSetIfChanged(ref selectedIndex, value); }
    }
    /// <summary>
    /// 开始刷新数据
    /// </summary>
    public void StartRefreshData()
    {
        // Favourites are refreshed when no sector name is set or favourites is the chosen list,
        // otherwise the sector list is. ReactiveCommand.Execute returns a cold observable, so
        // Subscribe is what actually runs the command.
        if (string.IsNullOrEmpty(CurrentBlockName) || selectedIndex == 1)
        {
            SelfWatchListBoxViewModel.StartRefreshDataCommand.Execute().Subscribe();
        }
        else
        {
            OtherWatchListBoxViewModel.StartRefreshDataCommand.Execute().Subscribe();
        }
    }

    /// <summary>
    /// 停止刷新数据
    /// </summary>
    public void StopRefreshData()
    {
        // Both lists are stopped, since StartRefreshData may have started either one.
        OtherWatchListBoxViewModel.StopRefreshDataCommand.Execute().Subscribe();
        SelfWatchListBoxViewModel.StopRefreshDataCommand.Execute().Subscribe();
    }
    
    /// <summary>
    /// 选择下一个证券
    /// </summary>
    public void SelectNextSecurity()
    {
        // Ignored while detached, so key presses do nothing when the list is not on screen.
        if (!isShow)
            return;
        
        if (SelectedIndex == 0)
        {
            OtherWatchListBoxViewModel.SelectNextSecurity();
        }
        else
        {
            SelfWatchListBoxViewModel.SelectNextSecurity();
        }
    }

    /// <summary>
    /// 选择上一个证券
    /// </summary>
    public void SelectPreviousSecurity()
    {
        if (!isShow)
            return;
        
        // Mirrors SelectNextSecurity: index 0 moves within the sector list, any other index within
        // favourites.
        if (SelectedIndex == 0)
        {
            OtherWatchListBoxViewModel.SelectPreviousSecurity();
        }
        else
        {
            SelfWatchListBoxViewModel.SelectPreviousSecurity();
        }
    }

    /// <summary>
    /// 设置行情列表
    /// </summary>
    /// <param name="args"></param>
    /// <param name="selectedSecurity"></param>
    /// <param name="strBlockName"></param>
    public async Task SetWatchList(BlocksFetchSecurityList.FetchSecurityListBySecurityOrBlock args, Security selectedSecurity, string strBlockName = "")
    {
        // Favourites go to their own list without touching the sector name.
        if (args.Block.Equals(Blocks.my_favourite))
        {
            await SelfWatchListBoxViewModel.InitWatchList(args, selectedSecurity, true);
        }
        else
        {
            if (args.Block.Equals(Blocks.industry_type))
            {
                // Industry blocks take their display name from a lookup on LinkCode, awaited
                // before the list is filled.
                CurrentBlockName = await FetchHelper.RefreshSecurityName(args.LinkCode);
            }
            else if (args.Block.Equals(Blocks.local_securities) && !string.IsNullOrEmpty(strBlockName))
            {
                CurrentBlockName = strBlockName;
            }
            else
            {
                // All other blocks, including local securities with no given name, use
                // GetBlockName.
                CurrentBlockName = GetBlockName(args.Block);
            }

            // Makes the first row visible whenever a sector is loaded.
            IsFirstItemVisble = true;
            await OtherWatchListBoxViewModel.InitWatchList(args, selectedSecurity, true);
        }
    }
    
    /// <summary>
    /// 设置行情列表
    /// </summary>
    /// <param name="sortedCollectionReplyData"></param>
    /// <param name="block"></param>
    /// <param name="selectedSecurity"></param>
    /// <param name="strBlockName"></param>
    public void SetWatchList(SortedCollectionReplyData sortedCollectionReplyData, Block block, Security selectedSecurity, string strBlockName = "")
    {
        // A bad reply leaves both lists and the name untouched.
        if (sortedCollectionReplyData.IsBad())
            return;
        
        if (block.Equals(Blocks.my_favourite))
        {
            // Favourites data is applied only while favourites is the chosen list; otherwise the
            // reply is dropped. Unlike the async overload, there is no industry-name lookup here.
            if (selectedIndex == 1)
            {
                SelfWatchListBoxViewModel.InitWatchList(sortedCollectionReplyData.securities, block, selectedSecurity, true);
            }
        }
        else
        {
            if (block.Equals(Blocks.local_securities) && !string.IsNullOrEmpty(strBlockName))
            {
                CurrentBlockName = strBlockName;
            }
            else
            {
                CurrentBlockName = GetBlockName(block);
            }

            IsFirstItemVisble = true;
            OtherWatchListBoxViewModel.InitWatchList(sortedCollectionReplyData.securities, block, selectedSecurity, true);
        }
    }

    /// <summary>
    /// 设置请求行情
    /// </summary>
    /// <param name="block"></param>
    /// <param name="fetchSecurityList"></param>
    public void SetFetchSecurityList(Block block, IFetchSecurityList fetchSecurityList)
    {
        // A null block assigns nothing.
        if (null != block)
        {
            if (block.Equals(Blocks.my_favourite))
            {
                SelfWatchListBoxViewModel.FetchSecurityList = fetchSecurityList;
            }
            else
            {
                OtherWatchListBoxViewModel.FetchSecurityList = fetchSecurityList;
            }
        }
    }

    /// <summary>
    /// 设置选中证券
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="security"></param>
    public void SetSelectedSecurity(object sender, Security security)
    {
        // While attached, each list receives its own IsShow as the flag; while detached, both
        // receive true.
        if (isShow)
        {
            if (OtherWatchListBoxViewModel.IsShow)
            {
                OtherWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, true, sender);
            }
            else
            {
                OtherWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, false, sender);
            }

            if (SelfWatchListBoxViewModel.IsShow)
            {
                SelfWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, true, sender);
            }
            else
            {
                SelfWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, false, sender);
            }
        }
        else
        {
            OtherWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, true, sender);
            SelfWatchListBoxViewModel.SetSelectedSecurityAndSelectedIndex(security, true, sender);
        }
    }

    /// <summary>
    /// 附加到可视化树处理方法
    /// </summary>
    private void AttachedToVisualTreeHandler()
    {
        // A non-blank sector name switches to the sector list and shows the first row; otherwise
        // favourites is chosen and the row is hidden.
        this.isShow = true;
        if (!string.IsNullOrWhiteSpace(CurrentBlockName))
        {
            SelectedIndex = 0;
            IsFirstItemVisble = true;
        }
        else
        {
            SelectedIndex = 1;
            IsFirstItemVisble = false;
        }
    }

    /// <summary>
    /// 从可视化树上分离处理方法
    /// </summary>
    private void DetachedFromVisualTreeHandler()
    {
        this.isShow = false;
        // Clearing the name means the next attach falls back to favourites unless a sector is
        // loaded again.
        CurrentBlockName = string.Empty;
    }

    private string GetBlockName(Block block)
    {
        // Blocks.sh_sz_bj is shown as 全部A股 (all A-shares); every other block uses its own name,
        // which CurrentBlockName may then shorten.
        return block.Equals(Blocks.sh_sz_bj) ? "全部A股" : block.name;
    }
}
