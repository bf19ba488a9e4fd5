/*
 * A ScrollViewer that keeps the stock ScrollViewer styling but skips base key-down handling, so
 * key presses do not scroll it.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Controls;



public class PrivotecScrollViewer : ScrollViewer
{
    protected override Type StyleKeyOverride => typeof(ScrollViewer);

    static PrivotecScrollViewer()
    {
    }

    //Переопределяем виртуальные методы
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}
