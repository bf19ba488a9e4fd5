using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Threading;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.Glue.Common;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.Interfaces;
using DrabeTia.UI.ViewBase;
using DrabeTia.Util;
using ReactiveUI;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : WindowImplBase, IHotKey
    {
    }
}
