/*
 * Spreads a list of watched securities over up to three collections, chosen by the current page's
 * name. Writing SecurityDataList through the Avalonia property splits the incoming list. The
 * leading items go to SecurityDataList, and trailing items go to SecondSecurityDataList or
 * FundsFlowsList. For three page names the whole list is also kept as SourceItems, which is then
 * watched so that each later change at an index is copied into the split collection holding that
 * position. The visibility flags and lists notify through ReactiveUI. For two page names, the Hong
 * Kong hint area is also refreshed.
 */
using DrabeTia.Glue;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class WatchBoard : PrivotecControl
    {
        /// <summary>
        /// The setter does the splitting instead of a plain store. It acts only when both the list
        /// and PageInfo are non-null, and it first clears SourceItems to unhook the previous list.
        /// Assignments inside go through the CLR properties, which use RaiseAndSetIfChanged and do
        /// not re-enter this setter. Take and TakeLast both read the same list, so a list shorter
        /// than the two slices combined puts some items into both collections.
        /// </summary>
        public static readonly DirectProperty<WatchBoard, ObservableCollection<SecurityWatchData>> SecurityDataListProperty =
           AvaloniaProperty.RegisterDirect<WatchBoard, ObservableCollection<SecurityWatchData>>(nameof(SecurityDataListProperty), component => component.SecurityDataList,
                (component, data) =>
                {
                    if (data != null)
                    {
                        if (component.PageInfo != null)
                        {
                            if (component.sourceItems != null)
                            {
                                component.SourceItems = null;
                            }

                            switch (component.PageInfo.Name)
                            {
                                // A 23-item list puts items 0–15 into the main list and 16–22 into
                                // the second list, which matches the offset of 16 used in
                                // SourceItems_CollectionChanged. Only these two page names refresh
                                // the hint area.
                                case "HK_PAGE":
                                case "HSGT_PAGE":
                                    if (true)
                                    {
                                        component.SecurityDataList = new ObservableCollection<SecurityWatchData>(data.Take(16));
                                        component.IsVisibleSecondData = true;
                                        component.SecondSecurityDataList = new ObservableCollection<SecurityWatchData>(data.TakeLast(7));
                                        component.IsVisibleFundsFlows = false;
                                        component.SourceItems = data;
                                        component.SecurityDataListChanged();
                                    }
                                    break;
                                // An 11-item list puts items 0–7 into the main list and 8–10 into
                                // the funds-flow list, which matches the offset of 8 used for
                                // change mirroring.
                                case "JALSAVAN_INDEX_PAGE":
                                    if (true)
                                    {
                                        component.SecurityDataList = new ObservableCollection<SecurityWatchData>(data.Take(8));
                                        component.IsVisibleFundsFlows = true;
                                        component.FundsFlowsList = new ObservableCollection<SecurityWatchData>(data.TakeLast(3));
                                        component.IsVisibleSecondData = false;
                                        component.SourceItems = data;
                                    }
                                    break;
                                // A 22-item list puts items 0–19 into the main list and 20–21 into
                                // the second list, which matches the offset of 20 used for change
                                // mirroring.
                                case "HS_INDEX_PAGE":
                                    if (true)
                                    {
                                        component.SecurityDataList = new ObservableCollection<SecurityWatchData>(data.Take(20));
                                        component.IsVisibleSecondData = true;
                                        component.SecondSecurityDataList = new ObservableCollection<SecurityWatchData>(data.TakeLast(2));
                                        component.IsVisibleFundsFlows = false;
                                        component.SourceItems = data;
                                    }
                                    break;
                                // Other pages show the list as it is. SourceItems stays cleared,
                                // so later changes to this list are not mirrored.
                                default:
                                    component.SecurityDataList = data;
                                    component.IsVisibleSecondData = false;
                                    component.IsVisibleFundsFlows = false;
                                    break;
                            }
                        }                     
                    }
                });
        /// <summary>
        /// The full, unsplit list whose later changes are mirrored. It is replaced only through
        /// SourceItems, so the event subscription follows it.
        /// </summary>
        private ObservableCollection<SecurityWatchData> sourceItems;
       
        private bool isVisibleSecondData;

        private ObservableCollection<SecurityWatchData> _secondSecurityDataList;

        private bool isVisibleFundsFlows;

        private ObservableCollection<SecurityWatchData> _fundsFlowsList;

        private ObservableCollection<SecurityWatchData> _securityDataList;
        public static readonly StyledProperty<bool> ShowB2BHintProperty = 
           AvaloniaProperty.Register<WatchBoard, bool>(nameof(ShowB2BHint));

        public WatchBoard()
        {
            AvaloniaXamlLoader.Load(this);
        }
        /// <summary>
        /// The handler is removed from the old list before the new one is stored, so only the
        /// current list can push updates into the split collections. Setting null just detaches.
        /// </summary>
        public ObservableCollection<SecurityWatchData> SourceItems
        {
            get => sourceItems;
            set
            {
                if(sourceItems != null)
                {
                    sourceItems.CollectionChanged -= SourceItems_CollectionChanged;
                }
                sourceItems = value;
                if (value != null)
                {
                    sourceItems.CollectionChanged += SourceItems_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Only NewStartingIndex is used. Events that report -1 there, such as removals and resets,
        /// are ignored. The item now at that index overwrites the same position in the split lists,
        /// which raises their own change events. Example: on HS_INDEX_PAGE with a 22-item list, a
        /// replace at index 21 writes SecondSecurityDataList[1]. The offsets line up only when the
        /// list has exactly 16+7, 8+3 or 20+2 items. Any other page name does nothing.
        /// </summary>
        private void SourceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int newStartingIndex = e.NewStartingIndex;
            if (newStartingIndex < 0)
            {
                return;
            }
            var collection = (ObservableCollection<SecurityWatchData>)sender;
            var item = collection[newStartingIndex];
            var pageName = PageInfo.Name;
            switch (pageName)
            {
                case "HK_PAGE":
                case "HSGT_PAGE":
                    if (true)
                    {
                        if (newStartingIndex < 16)
                        {
                            SecurityDataList[newStartingIndex] = item;
                        }
                        else
                        {
                            SecondSecurityDataList[newStartingIndex - 16] = item;
                        }
                    }
                    break;
                case "JALSAVAN_INDEX_PAGE":
                    if (true)
                    {
                        if (newStartingIndex < 8)
                        {
                            SecurityDataList[newStartingIndex] = item;
                        }
                        else
                        {
                            FundsFlowsList[newStartingIndex - 8] = item;
                        }
                    }
                    break;
                case "HS_INDEX_PAGE":
                    if (true)
                    {
                        if (newStartingIndex < 20)
                        {
                            SecurityDataList[newStartingIndex] = item;
                        }
                        else
                        {
                            SecondSecurityDataList[newStartingIndex - 20] = item;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The flags and the split lists notify through RaiseAndSetIfChanged, which raises only
        /// when the new value differs from the stored one.
        /// </summary>
        public bool IsVisibleSecondData
        {
            get => isVisibleSecondData;
            set => this.RaiseAndSetIfChanged(ref isVisibleSecondData, value);
        }

        public ObservableCollection<SecurityWatchData> SecondSecurityDataList
        {
            get => _secondSecurityDataList;
            set => this.RaiseAndSetIfChanged(ref _secondSecurityDataList, value);
        }
        public bool IsVisibleFundsFlows
        {
            get => isVisibleFundsFlows;
            set => this.RaiseAndSetIfChanged(ref isVisibleFundsFlows, value);
        }

        public ObservableCollection<SecurityWatchData> FundsFlowsList
        {
            get => _fundsFlowsList;
            set => this.RaiseAndSetIfChanged(ref _fundsFlowsList, value);
        }

        public ObservableCollection<SecurityWatchData> SecurityDataList
        {
            get => _securityDataList;
            set => this.RaiseAndSetIfChanged(ref _securityDataList, value);
        }

        public bool ShowB2BHint
        {
            get => GetValue(ShowB2BHintProperty);
            set => SetValue(ShowB2BHintProperty, value);
        }

        /// <summary>
        /// Without a security, nothing changes, and the border keeps its previous visibility.
        /// HintBorder is shown only when ShowB2BHint is on and the market is in the Hong Kong
        /// group. Inside it, the disclaimer is always shown. The delay notice is hidden for the
        /// five listed markets and shown for the rest.
        /// </summary>
        private void SecurityDataListChanged()
        {
            if (this.Security == null)
            {
                return;
            }
            var market = this.Security.Market;
            var border = this.FindControl<Border>("HintBorder");
            if (this.ShowB2BHint && market.IsOneOfHongkong())
            {
                border.IsVisible = true;
                var delayTextBlock = this.FindControl<TextBlock>("DelayTextBlock");
                var disclaimerTextBlock = this.FindControl<TextBlock>("DisclaimerTextBlock");
                if (market.IsOneOf(Markets.USKM, Markets.USKI, Markets.USKG, Markets.UZKI, Markets.UZKM))
                {
                    delayTextBlock.IsVisible = false;
                    disclaimerTextBlock.IsVisible = true;
                }
                else
                {
                    delayTextBlock.IsVisible = true;
                    disclaimerTextBlock.IsVisible = true;
                }
            }
            else
            {
                border.IsVisible = false;
            }
        }
    }
}
