/*
 * Code-behind for a control whose whole content is loaded from its XAML markup when it is
 * constructed, with no logic of its own.
 */
using DrabeTia.Mvvm.ViewModels;
using DrabeTia.Mvvm.Controller;
using ReactiveUI;
using Privotec.Core;
using Privotec.Sdk;
using Avalonia.Controls;
using DrabeTia.UI.Avalonia.Controls;
using System.Reactive;
using Avalonia.Markup.Xaml;

namespace DrabeTia.Mvvm.Views
{
    public partial class WatchListPanel : PrivotecControl
    {
        public WatchListPanel()
        {
            this.InitializeComponent();   
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
