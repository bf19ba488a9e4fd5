/*
 * Base types for the layers a table panel draws. Each series keeps the panel it belongs to, reads
 * that panel's width to size what it draws, and queues a redraw after its state changes. The item
 * series exposes the plotted rows and a default row height, and the background series fills one
 * row-sized rectangle.
 */
using System;
using Avalonia.Media;
using Avalonia;
using Avalonia.Threading;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using Avalonia.Input;
using DynamicData.Binding;
using DrabeTia.UI;
using Avalonia.Styling;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace DrabeTia.Widgets;

public abstract  class BaseSeries : Visual
{
    protected readonly Visual _parent;


    protected  BaseSeries(Visual visual)
    {
        _parent = visual;
    }

    protected void BeginInvoke(Action action) {
        if (!Dispatcher.UIThread.CheckAccess()) {
            Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Loaded);
        } else { 
            action?.Invoke();    
        }
    }

    public abstract void Clear();
}

public abstract  class BaseItemSeries<T>: BaseSeries
{
    /// <summary>
    /// The panel's input handlers count rows against Items.
    /// </summary>
    public abstract IList<T>? Items { get; protected set; }

    public abstract void Plot(IList<T> data,double itemHeight);

    public abstract double GetAutoItemHeight();
    protected BaseItemSeries(Visual visual) : base(visual)
    {
            
    }
}
internal class TableItemBackgroundSeries : BaseSeries
{
    private Rect _rect;
    private readonly IBrush _brush;

    public TableItemBackgroundSeries(Visual panel, IBrush brush) : base(panel)
    {
        _brush = brush;
    }

    public override void Render(DrawingContext context)
    {
        context.FillRectangle(_brush, _rect);
    }

    public void Plot(int index , double height)
    {
        // The row index times the height gives the top edge, so row 3 at 20.5 pixels starts at
        // 61.5 and spans the panel's full width.
        _rect = new Rect(0, height*index, _parent.Bounds.Width, height);
        BeginInvoke(InvalidateVisual);
    }

    public override void Clear()
    {
        // An empty rectangle makes Render draw nothing.
        _rect = new Rect(0, 0, 0, 0);
        BeginInvoke(InvalidateVisual);
    }
}
