/*
 * The suspension driver App hands to ReactiveUI's suspension host: the terminal keeps no
 * application state between runs through it, so loading yields nothing and saving stores nothing.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace DrabeTia.B2CApp
{
    internal class DummySuspensionDriver : ISuspensionDriver
    {
        public IObservable<object> LoadState() => Observable.Return<object>(null);

        public IObservable<Unit> SaveState(object state) => Observable.Return(Unit.Default);

        public IObservable<Unit> InvalidateState() => Observable.Return(Unit.Default);
    }
}
