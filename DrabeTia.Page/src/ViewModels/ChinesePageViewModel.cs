/*
 * Holds the Shanghai/Shenzhen market tab's selected page index and creates each of its four page
 * view models the first time it is read. Every write of the index sends a page-shown event through
 * PrivotecCbas.Current.SendShow.
 */
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Reactive;
using System.Threading.Tasks;
using DataField = DrabeTia.Glue.DataField;
using Enum = System.Enum;
using Task = System.Threading.Tasks.Task;

namespace DrabeTia.Page.ViewModels
{
    public class ChinesePageViewModel : ViewModelBase
    {
        public int ChineseMarketPageSelectedIndex
        {
            get
            {
                return _chineseMarketPageSelectedIndex;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _chineseMarketPageSelectedIndex, value);
                // Called on every set, even when the value is unchanged, so reselecting a page
                // still sends a page-shown event.
                SwitchChinesePage(value);
            }
        }

        /// <summary>
        /// Set through the field, so no page-shown event is sent for the initial page.
        /// </summary>
        private int _chineseMarketPageSelectedIndex = 0;

        public AllAStockPageViewModel AllAStockPageViewModel
        {
            get
            {
                // Each page view model is created on first read and then reused. A page that is
                // never opened is never constructed.
                if (_allAStockPageViewModel == null)
                {
                    _allAStockPageViewModel = new AllAStockPageViewModel();
                }
                return _allAStockPageViewModel;
            }
        }

        private AllAStockPageViewModel _allAStockPageViewModel = null;

        public HsPanoramaPageViewModel HsPanoramaPageViewModel
        {
            get
            {
                if (_hsPanoramaPageViewModel == null)
                {
                    _hsPanoramaPageViewModel = new HsPanoramaPageViewModel();
                }
                return _hsPanoramaPageViewModel;
            }
        }
        private HsPanoramaPageViewModel _hsPanoramaPageViewModel = null;

        public ShszPlatePageViewModel ShszPlatePageViewModel
        {
            get
            {
                if (_shszPlatePageViewModel == null)
                {
                    _shszPlatePageViewModel = new ShszPlatePageViewModel();
                }
                return _shszPlatePageViewModel;
            }
        }
        private ShszPlatePageViewModel _shszPlatePageViewModel = null;

        public ViewModels.PageViewModels.AllBStockPageViewModel AllBStockPageViewModel
        {
            get
            {
                if (allBStockPageViewModel == null)
                {
                    allBStockPageViewModel = new ViewModels.PageViewModels.AllBStockPageViewModel();
                }
                return allBStockPageViewModel;
            }
        }
        private ViewModels.PageViewModels.AllBStockPageViewModel allBStockPageViewModel = null;

        public ChinesePageViewModel()
        {

        }

        private void SwitchChinesePage(int value)
        {
            // The default label is the same as for index 1. Any index outside 0–3 is therefore
            // reported as the A-share page.
            string page = "沪深A股";
            switch (value)
            {
                // Index 0 maps to the panorama page, 1 to A-shares, 2 to boards and 3 to B-shares.
                // These match the four page view model properties above.
                case 0:
                    page = "沪深全景";
                    break;
                case 1:
                    page = "沪深A股";
                    break;
                case 2:
                    page = "沪深板块";
                    break;
                case 3:
                    page = "沪深B股";
                    break;
            }
            // The first argument is always the same market label; only the page name varies with
            // the index.
            PrivotecCbas.Current.SendShow("沪深京", page);
        }
    }
}
