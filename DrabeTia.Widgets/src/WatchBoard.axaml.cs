/*
 * Splits one incoming quote collection into up to three display lists, chosen by the current page
 * name, and keeps those lists in step as items in the source are replaced. Setting the
 * SecurityDataList direct property does the split, keeps the incoming collection as SourceItems
 * and subscribes to its change events. SourceItems_CollectionChanged then copies each changed item
 * into whichever list holds that position. For each page, the slice sizes used when splitting must
 * agree with the index boundaries used when routing. On the HK and HSGT pages the split also
 * decides whether the delay notice and disclaimer border is shown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Inherit;
using System.Collections.Specialized;
using System.Linq;

namespace DrabeTia.Widgets
{
    public partial class WatchBoard : PrivotecControl
    {
        #region Property
        public static readonly DirectProperty<WatchBoard, PrivotecObservableCollection<SecurityWatchData>> SecurityDataListProperty =
            AvaloniaProperty.RegisterDirect<WatchBoard, PrivotecObservableCollection<SecurityWatchData>>(nameof(SecurityDataListProperty), component => component.SecurityDataList, (component, data) =>
            {
                // A null collection, or no PageInfo yet, leaves every list as it was.
                if (data != null && component.PageInfo != null)
                {
                    // Detaching the previous source first stops its later updates from being
                    // written into the lists built below.
                    if (component.sourceItems != null)
                    {
                        component.SourceItems = null;
                    }

                    switch (component.PageInfo.Name)
                    {
                        case "HK_PAGE":
                        case "HSGT_PAGE":
                            // With 23 items, Take(16) puts positions 0–15 in the main list and
                            // TakeLast(7) puts positions 16–22 in the second list. Both are new
                            // collections, so writing into them by index never alters the source.
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data.Take(16));
                            component.IsVisibleSecondData = true;
                            component.SecondSecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data.TakeLast<SecurityWatchData>(7));
                            component.IsVisibleFundsFlows = false;
                            component.SourceItems = data;

                            // Only these two pages re-evaluate the hint border. On other pages its
                            // visibility stays as last set.
                            component.SecurityDataListChanged();
                            break;

                        case "JALSAVAN_INDEX_PAGE":
                            // With 11 items, positions 0–7 fill the main list and positions 8–10
                            // fill the funds-flow list.
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data.Take(8));
                            component.IsVisibleFundsFlows = true;
                            component.FundsFlowsList = new PrivotecObservableCollection<SecurityWatchData>(data.TakeLast<SecurityWatchData>(3));
                            component.IsVisibleSecondData = false;
                            component.SourceItems = data;
                            break;

                        case "HS_INDEX_PAGE":
                            // With 22 items, positions 0–19 go to the main list and positions
                            // 20–21 go to the second list.
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data.Take(20));
                            component.IsVisibleSecondData = true;
                            component.SecondSecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data.TakeLast<SecurityWatchData>(2));

                            component.IsVisibleFundsFlows = false;
                            component.SourceItems = data;
                            break;

                        case "FUTURE_PAGE":
                            // No split here, so a source position maps straight to the same
                            // position in the copy.
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data);
                            component.IsVisibleSecondData = false;
                            component.IsVisibleFundsFlows = false;
                            component.SourceItems = data;
                            break;

                        case "FOREIGNEXCHANGE_PAGE":
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data);
                            component.IsVisibleSecondData = false;
                            component.IsVisibleFundsFlows = false;
                            component.SourceItems = data;
                            break;

                        case "SHANGHAIGOLD_PAGE":
                            component.SecurityDataList = new PrivotecObservableCollection<SecurityWatchData>(data);
                            component.IsVisibleSecondData = false;
                            component.IsVisibleFundsFlows = false;
                            component.SourceItems = data;
                            break;

                        default:
                            // The caller's own collection is shown as is, and SourceItems stays
                            // null after being cleared above, so no live routing happens for
                            // unlisted pages.
                            component.SecurityDataList = data;
                            component.IsVisibleSecondData = false;
                            component.IsVisibleFundsFlows = false;
                            break;
                    }
                }
            }, null, BindingMode.OneWay, true);

        /// <summary>
        /// The setter moves the single CollectionChanged subscription from the old collection to
        /// the new one. Assigning null only unsubscribes.
        /// </summary>
        public PrivotecObservableCollection<SecurityWatchData> SourceItems
        {
            get { return sourceItems; }
            set
            {
                if (sourceItems != null)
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
        private PrivotecObservableCollection<SecurityWatchData> sourceItems;

        /// <summary>
        /// Drives the IsVisible of the second panel, which has one column and no title.
        /// </summary>
        public bool IsVisibleSecondData
        {
            get { return isVisibleSecondData; }
            set { RaiseAndSetIfChanged(ref isVisibleSecondData, value); }
        }
        private bool isVisibleSecondData;

        public PrivotecObservableCollection<SecurityWatchData> SecondSecurityDataList
        {
            get { return _secondSecurityDataList; }
            set { RaiseAndSetIfChanged(ref _secondSecurityDataList, value); }
        }
        private PrivotecObservableCollection<SecurityWatchData> _secondSecurityDataList;

        /// <summary>
        /// Drives the IsVisible of the titled funds-flow panel.
        /// </summary>
        public bool IsVisibleFundsFlows
        {
            get { return isVisibleFundsFlows; }
            set { RaiseAndSetIfChanged(ref isVisibleFundsFlows, value); }
        }
        private bool isVisibleFundsFlows;

        public PrivotecObservableCollection<SecurityWatchData> FundsFlowsList
        {
            get { return _fundsFlowsList; }
            set { RaiseAndSetIfChanged(ref _fundsFlowsList, value); }
        }
        private PrivotecObservableCollection<SecurityWatchData> _fundsFlowsList;

        public PrivotecObservableCollection<SecurityWatchData> SecurityDataList
        {
            get { return _securityDataList; }
            set { RaiseAndSetIfChanged(ref _securityDataList, value); }
        }
        private PrivotecObservableCollection<SecurityWatchData> _securityDataList;

        /// <summary>
        /// In this class it is read only by SecurityDataListChanged. A later change takes effect at
        /// the next data assignment on an HK or HSGT page.
        /// </summary>
        public static readonly StyledProperty<bool> ShowB2BHintProperty = AvaloniaProperty.Register<WatchBoard, bool>(nameof(ShowB2BHint));

        public bool ShowB2BHint
        {
            get { return GetValue(ShowB2BHintProperty); }
            set { SetValue(ShowB2BHintProperty, value); }
        }
        #endregion

        #region Constructor
        public WatchBoard()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Method
        /// <summary>
        /// Mirrors a replaced source item into the display list that holds its position, keyed by
        /// the same page names used when splitting. An added item splits the source again.
        /// </summary>
        private void SourceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets report -1 here, so they change nothing in the display lists.
            var index = e.NewStartingIndex;
            if (index < 0)
                return;

            // An added or inserted item shifts later positions, so the lists are split again.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                SetValue(SecurityDataListProperty, sourceItems);
                return;
            }

            // The item is read back from the sender rather than from the event arguments, so the
            // current value at that position is used.
            var item = (sender as PrivotecObservableCollection<SecurityWatchData>)[index];

            switch (PageInfo.Name)
            {
                case "HK_PAGE":
                case "HSGT_PAGE":
                    // On these pages, source index 18 lands in SecondSecurityDataList[2]. Writing
                    // through the indexer updates that one row in place.
                    if (index < 16)
                    {
                        SecurityDataList[index] = item;
                    }
                    else
                    {
                        SecondSecurityDataList[index - 16] = item;
                    }

                    break;

                case "JALSAVAN_INDEX_PAGE":
                    // Index 9 goes to FundsFlowsList[1].
                    if (index < 8)
                    {
                        SecurityDataList[index] = item;
                    }
                    else
                    {
                        FundsFlowsList[index - 8] = item;
                    }

                    break;

                case "HS_INDEX_PAGE":
                    // Index 21 goes to SecondSecurityDataList[1].
                    if (index < 20)
                    {
                        SecurityDataList[index] = item;
                    }
                    else
                    {
                        SecondSecurityDataList[index - 20] = item;
                    }

                    break;

                case "FUTURE_PAGE":
                    // These pages copied the whole source, so positions match one to one.
                    SecurityDataList[index] = item;
                    break;

                case "FOREIGNEXCHANGE_PAGE":
                    SecurityDataList[index] = item;
                    break;

                case "SHANGHAIGOLD_PAGE":
                    SecurityDataList[index] = item;
                    break;
            }
        }

        /// <summary>
        /// Shows the hint border only when ShowB2BHint is set and the security's market is a Hong
        /// Kong one. It does nothing while Security is null.
        /// </summary>
        private void SecurityDataListChanged()
        {
            if (Security == null)
                return;

            var market = Security.Market;
            var hintBorder = this.FindControl<Border>("HintBorder");

            if (ShowB2BHint && market.IsOneOfHongkong())
            {
                hintBorder.IsVisible = true;
                var delayTextBlock = this.FindControl<TextBlock>("DelayTextBlock");
                var disclaimerTextBlock = this.FindControl<TextBlock>("DisclaimerTextBlock");

                // For these five markets only the disclaimer is shown and the delay notice is
                // hidden. Every other Hong Kong market shows both.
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
                // The border is hidden as a whole, so the visibility of the two text blocks inside
                // it doesn't matter.
                hintBorder.IsVisible = false;
            }
        }
        #endregion
    }
}
