using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Privotec.Core.Common;
using Privotec.Core.Istruments;
using Privotec.Core.Trading;
using Privotec.Sdk;
using Privotec.Sdk.Ctp;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Localisation;
using ReactiveUI;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class TradingHistory : PrivotecControl
    {
        public TradingHistory()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
