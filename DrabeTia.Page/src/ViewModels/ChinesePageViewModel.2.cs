/*
 * Holds the selected tab index of a market page and one child view model per tab, all created once
 * in the constructor. Setting the index raises a change notification, then maps the index to a
 * label and passes that label to PrivotecCbas.Current.SendShow.
 */
using Avalonia;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;

using DrabeTia.Page.ViewModels.PageViewModels;
using DrabeTia.Resources;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
    public class ChinesePageViewModel : ViewModelBase
    {
        #region property: ChineseMarketPageSelectedIndex

        /// <summary>
        /// Backing field that starts at 0; nothing is reported until the index is first assigned,
        /// because SwitchChinesePage runs only from the setter.
        /// </summary>
        int _chineseMarketPageSelectedIndex;
        public int ChineseMarketPageSelectedIndex
        {
            get => _chineseMarketPageSelectedIndex;
            set
            {
                // RaiseAndSetIfChanged notifies only when the value differs, but the next call
                // runs on every assignment, so setting the same index again reports the tab again.
                this.RaiseAndSetIfChanged(ref _chineseMarketPageSelectedIndex, value);
                this.SwitchChinesePage(value);
            }
        }

        #endregion

        /// <summary>
        /// All seven child view models are built here, and their setters are private, so each
        /// property keeps the same instance for the life of this object.
        /// </summary>
        public ChinesePageViewModel()
        {
            this.HsPanoramaPageViewModel = new HsPanoramaPageViewModel();
            this.ShszPlatePageViewModel = new ShszPlatePageViewModel();
            this.AllAStockPageViewModel = new AllAStockPageViewModel();
            this.AllBStockPageViewModel = new AllBStockPageViewModel();
            this.ETFFundPageViewModel = new JalsavanFundPageViewModel();
            this.BondsPageViewModel = new BondsPageViewModel();
            this.ReitsPageViewModel = new ReitsPageViewModel();
        }

        #region property: AllAStockPageViewModel

        public AllAStockPageViewModel AllAStockPageViewModel { get; private set; }

        #endregion

        #region property : HsPanoramaPageViewModel

        public HsPanoramaPageViewModel HsPanoramaPageViewModel { get; private set; }

        #endregion

        #region property: ShszPlatePageViewModel

        public ShszPlatePageViewModel ShszPlatePageViewModel { get; private set; }

        #endregion

        #region property: AllBStockPageViewModel

        public AllBStockPageViewModel AllBStockPageViewModel { get; private set; }

        #endregion

        #region property: ETFFundPageViewModel

        public JalsavanFundPageViewModel ETFFundPageViewModel { get; private set; }

        #endregion

        #region property: BondsPageViewModel

        public BondsPageViewModel BondsPageViewModel { get; private set; }

        #endregion
        #region property: ReitsPageViewModel

        public ReitsPageViewModel ReitsPageViewModel { get; private set; }

        #endregion

        /// <summary>
        /// Maps indexes 0 to 6 to labels. Any other index, such as -1, keeps the initial label,
        /// which is the same one index 1 gives.
        /// </summary>
        private void SwitchChinesePage(int value)
        {
            string page_name = "沪深A股";
            switch (value)
            {
                case 0:
                    page_name = "沪深全景";
                    break;
                case 1:
                    page_name = "沪深A股";
                    break;
                case 2:
                    page_name = "沪深板块";
                    break;
                case 3:
                    page_name = "沪深B股";
                    break;
                case 4:
                    page_name = "场内基金";
                    break;
                case 5:
                    page_name = "债券";
                    break;
                case 6:
                    page_name = "REITs";
                    break;
            }

            // The first argument is the same for every tab; only the second varies with the index.
            PrivotecCbas.Current.SendShow("沪深京", page_name);
        }
    }
}
