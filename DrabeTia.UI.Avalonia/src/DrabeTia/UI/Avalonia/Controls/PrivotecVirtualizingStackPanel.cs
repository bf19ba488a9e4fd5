/*
 * Adds no members, so it stacks and virtualizes items exactly as VirtualizingStackPanel does.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecVirtualizingStackPanel : VirtualizingStackPanel
    {
    }
}
