/*
 * Coordinates two watch lists for a security list panel: one fixed to the favourites block and one
 * for whichever other block was last loaded. SelectedIndex picks the active list (0 for the block
 * list, 1 for favourites) and routes refresh and next/previous navigation to it. isShow, set by
 * the attach and detach commands, gates navigation and decides how a selection is pushed to both
 * lists. SetWatchList fills a list and, for non-favourite blocks, sets the shortened block name
 * and reveals the first tab. Detaching clears that name, so the next attach falls back to
 * favourites.
 */
using System;
using Privotec.Core;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Helpers;
using DrabeTia.Util;
using ReactiveUI;
using Avalonia.Threading;
using DynamicData.Binding;
using System.Threading.Tasks;
using Privotec.Core.Extension;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.Page.ViewModels
{
    public class SecurityListViewModel: ViewModelBase
    {
        /// <summary>
        /// True between the attach and detach handlers; navigation calls are ignored while it is
        /// false.
        /// </summary>
        bool isShow;
        WatchListBoxViewModel otherWatchListBoxViewModel;
        WatchListBoxViewModel selfWatchListBoxViewModel;
        string currentBlockName;
        bool isFirstItemVisible;
        /// <summary>
        /// Starts on 1, the favourites list; 0 selects the block list.
        /// </summary>
        int selectedIndex = 1;
        public SecurityListViewModel()
        {
            OtherWatchListBoxViewModel = new WatchListBoxViewModel();
            // The favourites list has its block fixed here, while the other list gets its block
            // only when SetWatchList initialises it.
            SelfWatchListBoxViewModel = new WatchListBoxViewModel { Block = Blocks.my_favourite };
            AttachedToVisualTreeCommand = ReactiveCommand.Create(AttachedToVisualTreeHandler);
            DetachedFromVisualTreeCommand = ReactiveCommand.Create(DetachedFromVisualTreeHandler);
        }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AttachedToVisualTreeCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DetachedFromVisualTreeCommand { get; private set; }
        public WatchListBoxViewModel OtherWatchListBoxViewModel 
        {
            get => otherWatchListBoxViewModel;
            set => this.RaiseAndSetIfChanged(ref otherWatchListBoxViewModel, value);
        }
        public WatchListBoxViewModel SelfWatchListBoxViewModel 
        {
            get => selfWatchListBoxViewModel;
            set => this.RaiseAndSetIfChanged(ref selfWatchListBoxViewModel, value);
        }
        public string CurrentBlockName 
        {
            get => currentBlockName;
            set 
            {
                // Names longer than five characters keep their first four and gain an ellipsis, so
                // the six-character "ABCDEF" becomes "ABCD..."; a five-character name is kept
                // whole.
                if (value.Length > 5)
                {
                    value = value.Substring(0, 4) + "...";
                }
                this.RaiseAndSetIfChanged(ref currentBlockName, value);
            }
        }
        public bool IsFirstItemVisble 
        {
            get => isFirstItemVisible;
            set => this.RaiseAndSetIfChanged(ref isFirstItemVisible, value);
        }
        public int SelectedIndex 
        {
            get => selectedIndex;
            set => this.RaiseAndSetIfChanged(ref selectedIndex, value);
        }
        /// <summary>
        /// Only the active list is started: the favourites list when no block name is set or index
        /// 1 is selected, otherwise the block list.
        /// </summary>
        public void StartRefreshData() 
        {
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
        /// Both lists are stopped, so whichever one StartRefreshData started is stopped without
        /// tracking which it was.
        /// </summary>
        public void StopRefreshData()
        {
            OtherWatchListBoxViewModel.StopRefreshDataCommand.Execute().Subscribe();
            SelfWatchListBoxViewModel.StopRefreshDataCommand.Execute().Subscribe();
        }
        public void SelectNextSecurity()
        {
            // Keyboard navigation is dropped while the panel is detached.
            if (!isShow)
            {
                return;
            }
            if (SelectedIndex == 0)
            {
                OtherWatchListBoxViewModel.SelectNextSecurity();
            }
            else 
            {
                SelfWatchListBoxViewModel.SelectNextSecurity();

            }
        }
        public void SelectPreviousSecurity() 
        {
            if (!isShow)
            {
                return;
            }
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
        /// Favourites go to the self list without touching the block name. Any other block names
        /// the tab first, fetching the name by LinkCode for industry blocks, and then loads the
        /// other list. Both paths await the list's initialisation.
        /// </summary>
        public async Task SetWatchList(FetchSecurityListBySecurityOrBlock args, Security selectedSecurity) 
        {
            if (args.Block.Equals(Blocks.my_favourite))
            {
                await SelfWatchListBoxViewModel.InitWatchList(args, selectedSecurity, true);
            }
            else 
            {
                if (args.Block.Equals(Blocks.industry_type))
                {
                    CurrentBlockName = await FetchHelper.RefreshSecurityName(args.LinkCode);
                }
                else
                {
                    CurrentBlockName = GetBlockName(args.Block);
                }
                IsFirstItemVisble = true;
                await OtherWatchListBoxViewModel.InitWatchList(args, selectedSecurity, true);
            }
        }
        /// <summary>
        /// Synchronous variant for an already fetched sorted reply, where a bad reply changes
        /// nothing. Favourites data is applied only while index 1 is selected, so a favourites
        /// reply is dropped when the block tab is active.
        /// </summary>
        public void SetWatchList(SortedCollectionReplyData sortedCollectionReplyData, Block block, Security selectedSecurity) 
        {
            if (sortedCollectionReplyData.IsBad() == false)
            {
                if (block.Equals(Blocks.my_favourite))
                {
                    if (selectedIndex == 1)
                    {
                        SelfWatchListBoxViewModel.InitWatchList(sortedCollectionReplyData.securities, block, selectedSecurity, true);
                    }
                }
                else 
                {
                    CurrentBlockName = GetBlockName(block);
                    IsFirstItemVisble = true;
                    OtherWatchListBoxViewModel.InitWatchList(sortedCollectionReplyData.securities, block, selectedSecurity, true);
                }
            }
        }
        /// <summary>
        /// While shown, each list receives its own IsShow as the second argument; while the panel
        /// is hidden, both receive true.
        /// </summary>
        public void SetSelectedSecurity(object sender, Security security)
        {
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
        /// Picks the starting tab from whether a block name survived: a non-blank name selects the
        /// block list and shows its tab, otherwise favourites are selected and the block tab is
        /// hidden.
        /// </summary>
        void AttachedToVisualTreeHandler() 
        {
            isShow = true;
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
        /// Clearing the name makes the next attach open on favourites unless SetWatchList supplies
        /// a block again first.
        /// </summary>
        void DetachedFromVisualTreeHandler() 
        {
            isShow = false;
            CurrentBlockName = string.Empty;
        }
        /// <summary>
        /// The combined market block gets a fixed label; every other block shows its own name.
        /// </summary>
        string GetBlockName(Block block) 
        {
            if (block.Equals(Blocks.sh_sz_bj))
            {
                return "全部A股";
            }
            else 
            {
                return block.name;
            }
        }
    }
}
