/*
 * Backs the settings view. It holds a fixed table of shortcut descriptions and tracks which
 * settings page is open from the tag of the clicked radio button. It also mirrors three enum
 * options and one flag from SystemConfig. The mirrored values are read from the config once, at
 * construction. Each setter writes the config first and then raises change notification.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using ReactiveUI;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class SystemSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Display data only. The keys listed here are not bound to any handling in this class.
        /// </summary>
        public List<ShortcutKey> ShortcutKetItems { get; set; } = new List<ShortcutKey>
        {
            new ShortcutKey("上证指数","F3"),
            new ShortcutKey("深证成指","F4"),
            new ShortcutKey("分时K线切换","F5"),
            new ShortcutKey("查看自选股","F6"),
            new ShortcutKey("周期切换","F8"),
            new ShortcutKey("个股资料","F10"),
            new ShortcutKey("沪深A股排名","60"),
            new ShortcutKey("沪市A股排名","61"),
            new ShortcutKey("深市A股排名","63"),
            new ShortcutKey("沪深板块","94"),
            new ShortcutKey("返回","Esc"),
            new ShortcutKey("全屏展示","Ctrl+W"),
            new ShortcutKey("加自选","Insert"),
            new ShortcutKey("删自选","Delete"),
            new ShortcutKey("在K线页面缩小K线","↓"),
            new ShortcutKey("在K线页面放大K线","↑"),
            new ShortcutKey("向左移动列","←"),
            new ShortcutKey("向右移动列","→"),
            new ShortcutKey("向上翻页","PageUp"),
            new ShortcutKey("向下翻页","PageDown")
        };

        int selectedPage = 0;

        public ReactiveCommand<RoutedEventArgs, System.Reactive.Unit> PageTagButtonClickCommand { get; }

        int zoomKlineSelectedIndex = 0;
        int verticalScrollSelectedIndex = 0;
        int addStockSelectedIndex = 0;
        bool isCyclePageTurning = false;
        public SystemSettingViewModel()
        {
            PageTagButtonClickCommand = ReactiveCommand.Create<RoutedEventArgs>(PageTagButtonClickHanlder);

            zoomKlineSelectedIndex = Convert.ToInt32(SystemConfig.Instance.ZoomKline);
            verticalScrollSelectedIndex = Convert.ToInt32(SystemConfig.Instance.VerticalScroll);
            addStockSelectedIndex = Convert.ToInt32(SystemConfig.Instance.AddStock);
            isCyclePageTurning = SystemConfig.Instance.IsCyclePageTurning;
        }

        private void PageTagButtonClickHanlder(RoutedEventArgs args)
        {
            if (args?.Source is RadioButton rb)
            {
                try
                {
                    // The button's Tag must convert to an integer page index, for example a Tag of
                    // "2" selects page 2. A non-numeric Tag is logged and leaves the page
                    // unchanged.
                    var intStr = Convert.ToInt32(rb.Tag);
                    SelectedPage = intStr;
                }
                catch (Exception e)
                {
                    Privotec.Core.Protocols.Logger.Error(e.GetMessageAndStackTrace());
                }
            }
        }

        public int SelectedPage 
        { 
            get => selectedPage; 
            set => this.RaiseAndSetIfChanged(ref selectedPage, value); 
        }

        public int ZoomKlineSelectedIndex { get => zoomKlineSelectedIndex; 
            set {
                try
                {
                    // Enum.ToObject accepts any integer, so an index outside the defined members
                    // is stored as that raw numeric value.
                    if (value != ZoomKlineSelectedIndex)
                        SystemConfig.Instance.ZoomKline = (EnumZoomKline)Enum.ToObject(typeof(EnumZoomKline), value);
                }
                catch (Exception e)
                {
                    Privotec.Core.Protocols.Logger.Error(e.GetMessageAndStackTrace());
                }

                this.RaiseAndSetIfChanged(ref zoomKlineSelectedIndex, value);
                // SwtichSecuritySelectedIndex reads the same field, so it must be notified as well
                // or bindings to it go stale.
                this.RaisePropertyChanged(nameof(SwtichSecuritySelectedIndex));
            }
        }

        /// <summary>
        /// A second name for the zoom option. Reads and writes go through ZoomKlineSelectedIndex.
        /// </summary>
        public int SwtichSecuritySelectedIndex
        {
            get => zoomKlineSelectedIndex;
            set => ZoomKlineSelectedIndex = value;
        }

        public int VerticalScrollSelectedIndex { get => verticalScrollSelectedIndex;
            set {
                try
                {
                    // The config is written only when the index actually changes. Conversion
                    // errors are logged, and the local value is still updated.
                    if (value != verticalScrollSelectedIndex)
                        SystemConfig.Instance.VerticalScroll = (EnumVerticalScroll)Enum.ToObject(typeof(EnumVerticalScroll), value);
                }
                catch (Exception e)
                {
                    Logger.Error(e.GetMessageAndStackTrace());
                }


                this.RaiseAndSetIfChanged(ref verticalScrollSelectedIndex, value); 
            }
        }

        public int AddStockSelectedIndex { get => addStockSelectedIndex;
            set {
                try
                {
                    if (value != addStockSelectedIndex)
                        SystemConfig.Instance.AddStock = (EnumAddStock)Enum.ToObject(typeof(EnumAddStock), value);
                }
                catch (Exception e)
                {
                    Logger.Error(e.GetMessageAndStackTrace());
                }

                this.RaiseAndSetIfChanged(ref addStockSelectedIndex, value); 
            }
        }

        public bool IsCyclePageTurning
        {
            get => isCyclePageTurning;
            set
            {
                // Unlike the index setters, this writes the config on every assignment, even when
                // the value has not changed.
                SystemConfig.Instance.IsCyclePageTurning = value;
                this.RaiseAndSetIfChanged(ref isCyclePageTurning, value);
            }
        }
    }
}
