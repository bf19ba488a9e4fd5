/*
 * Code-behind for a page that loads its layout from the matching XAML and looks up the named
 * SecurityGridWidget once, in the constructor. It puts keyboard focus into that grid whenever the
 * base control asks it to start refreshing data.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.Markup.Xaml;
using CefNet;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System.Reactive;
using CefNet.Avalonia.PrivotecCef;
using DrabeTia.Page.Strategy;

namespace DrabeTia.Page.Pages
{
    public class HkPage : PrivotecControl
    {
        public SecurityGridWidget SecurityDataGrid { get; private set; }

        public HkPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the named control exists only once the
            // XAML has been loaded.
            SecurityDataGrid = this.Find<SecurityGridWidget>("SecurityDataGrid");
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void StartRefreshData()
        {
            // The null check covers a layout with no control named SecurityDataGrid, where Find
            // leaves the property null.
            SecurityDataGrid?.SetTableFocus();
        }
    }
}
