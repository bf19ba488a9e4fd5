/*
 * Provides an ObservableCollection whose change events reach handlers on the Avalonia UI thread,
 * so background threads can modify it while bound views still get their events on that thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Avalonia.Threading;
using Privotec.Core.Protocols;

namespace DrabeTia.Util.Inherit;

public class PrivotecObservableCollection<T> : ObservableCollection<T>
{
    public PrivotecObservableCollection()
    {
    }

    public PrivotecObservableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public PrivotecObservableCollection(List<T> list) : base(list)
    {
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        try
        {
            // Off the UI thread, the event is raised on the UI thread at Send priority and this method
            // waits until it has been handled. An exception inside that call reaches this try.
            if (Dispatcher.UIThread.CheckAccess())
                base.OnCollectionChanged(e);
            else
                Dispatcher.UIThread.InvokeAsync(() => { base.OnCollectionChanged(e); },DispatcherPriority.Send).Wait();
        }
        catch (Exception Msg)
        {
            var strace = new StackTrace(true);
            string Seat = strace.ToString();
            Logger.Error($"{Msg.Message} {Msg.StackTrace} {Seat}", true);
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Count and indexer notifications are raised on the calling thread and are not marshalled.
        base.OnPropertyChanged(e);
    }
}
