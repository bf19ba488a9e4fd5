/*
 * Code-behind for the window that lists stock groups, derived from WindowImplBase and implementing
 * IHotKey; the markup's list and hover-button click handlers attach to this partial class.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.MyAvaToolTip;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : WindowImplBase, DrabeTia.UI.Avalonia.Input.IHotKey
    {
        public BlockOperater()
        {
            // Construction only calls InitializeComponent2; nothing else runs here.
            InitializeComponent2();
        }
    }
}
