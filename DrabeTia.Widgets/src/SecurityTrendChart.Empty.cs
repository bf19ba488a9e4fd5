using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Privotec.Util;
using ReactiveUI;

namespace DrabeTia.Widgets
{
    public partial class SecurityTrendChart : DrabeTia.UI.Avalonia.Controls.PrivotecControl
    {

    }
}
