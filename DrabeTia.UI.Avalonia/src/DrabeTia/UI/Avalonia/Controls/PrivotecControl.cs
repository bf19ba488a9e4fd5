/*
 * Base of the quote widgets (older name HevoControl). It carries the security it shows and the
 * view-model commands bound to it: a change of Security runs OnSecurityChanged, which hands the
 * change to SecurityChange; a change of SecurityList runs SecurityListChange the same way. The
 * attach and detach hooks forward the visual-tree events to the overridable Privotec* methods,
 * which mark the control shown or hidden (ControlIsVisible) and start or stop its data refresh.
 * As an IWindowStateChanged it is hidden and stopped while the main window is minimised. As an
 * IReactiveObject it tells bindings about its plain CLR properties (RaiseAndSetIfChanged,
 * RaisePropertyChanged). Bound AttachedToVisualTree/DetachedFromVisualTree commands run on those events (the attach
 * one once the bindings are in place: a DataContext bound through $parent arrives after the attach event).
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Privotec.Core;
using ReactiveUI;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecControl : UserControl, IWindowStateChanged, IReactiveObject
    {
        public static readonly StyledProperty<Security> SecurityProperty =
            AvaloniaProperty.Register<PrivotecControl, Security>(nameof(Security));
        public static readonly StyledProperty<ICommand> SecurityChangeProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(SecurityChange));
        public static readonly StyledProperty<List<Security>> SecurityListProperty =
            AvaloniaProperty.Register<PrivotecControl, List<Security>>(nameof(SecurityList));
        public static readonly StyledProperty<ICommand> SecurityListChangeProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(SecurityListChange));
        public static readonly StyledProperty<ICommand> MarketChangedCommandProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(MarketChangedCommand));
        public static readonly StyledProperty<ICommand> StartRefreshDataCommandProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(StartRefreshDataCommand));
        public static readonly StyledProperty<ICommand> StopRefreshDataCommandProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(StopRefreshDataCommand));
        public static readonly StyledProperty<ICommand> AttachedToVisualTreeCommandProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(AttachedToVisualTreeCommand));
        public static readonly StyledProperty<ICommand> DetachedFromVisualTreeCommandProperty =
            AvaloniaProperty.Register<PrivotecControl, ICommand>(nameof(DetachedFromVisualTreeCommand));
        public static readonly StyledProperty<DrabeTia.Glue.SecurityPageInfo> PageInfoProperty =
            AvaloniaProperty.Register<PrivotecControl, DrabeTia.Glue.SecurityPageInfo>(nameof(PageInfo), inherits: true);

        public Security Security { get => GetValue(SecurityProperty); set => SetValue(SecurityProperty, value); }
        public ICommand SecurityChange { get => GetValue(SecurityChangeProperty); set => SetValue(SecurityChangeProperty, value); }
        public List<Security> SecurityList { get => GetValue(SecurityListProperty); set => SetValue(SecurityListProperty, value); }
        public ICommand SecurityListChange { get => GetValue(SecurityListChangeProperty); set => SetValue(SecurityListChangeProperty, value); }
        public ICommand MarketChangedCommand { get => GetValue(MarketChangedCommandProperty); set => SetValue(MarketChangedCommandProperty, value); }
        public ICommand StartRefreshDataCommand { get => GetValue(StartRefreshDataCommandProperty); set => SetValue(StartRefreshDataCommandProperty, value); }
        public ICommand StopRefreshDataCommand { get => GetValue(StopRefreshDataCommandProperty); set => SetValue(StopRefreshDataCommandProperty, value); }
        /// <summary>Run (with no parameter) when the widget enters and leaves the visual tree.</summary>
        public ICommand AttachedToVisualTreeCommand { get => GetValue(AttachedToVisualTreeCommandProperty); set => SetValue(AttachedToVisualTreeCommandProperty, value); }
        public ICommand DetachedFromVisualTreeCommand { get => GetValue(DetachedFromVisualTreeCommandProperty); set => SetValue(DetachedFromVisualTreeCommandProperty, value); }
        /// <summary>The quote page the widget sits on; set on the page layout, inherited by the widgets in it, and subclasses react in OnPageInfoChanged.</summary>
        public DrabeTia.Glue.SecurityPageInfo PageInfo { get => GetValue(PageInfoProperty); set => SetValue(PageInfoProperty, value); }
        public ICommand SizeChangedCommand { get; set; }
        public ICommand KeyDownCommand { get; set; }
        public ICommand KeyUpCommand { get; set; }
        public bool ControlIsVisible { get; set; } = true;
        /// <summary>The view model a chart or mask builds for itself and sets as its DataContext.</summary>
        public DataContextBase Context { get; set; }

        public PrivotecControl()
        {
            AttachedToVisualTree += (s, e) => { PrivotecControlAttachedToVisualTree(s, e); global::Avalonia.Threading.Dispatcher.UIThread.Post(() => { if (VisualRoot != null) AttachedToVisualTreeCommand?.Execute(null); }); };
            DetachedFromVisualTree += (s, e) => { PrivotecControlDetachedFromVisualTree(s, e); DetachedFromVisualTreeCommand?.Execute(null); };
            // ReactiveUI hands RaiseAndSetIfChanged's change on to RaisePropertyChanged only once subscribed.
            this.SubscribePropertyChangedEvents();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == SecurityProperty)
                OnSecurityChanged(change);
            else if (change.Property == SecurityListProperty)
                SecurityListChange?.Execute(change);
            else if (change.Property == PageInfoProperty)
                OnPageInfoChanged(change);
        }

        protected virtual void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args) => SecurityChange?.Execute(args);
        protected virtual void OnPageInfoChanged(AvaloniaPropertyChangedEventArgs args) { }
        /// <summary>Shown (entering the visual tree, e.g. its page selected): visible, and the refresh starts once its bindings are in place.</summary>
        protected virtual void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            ControlIsVisible = true;
            global::Avalonia.Threading.Dispatcher.UIThread.Post(() => { if (ControlIsVisible) StartRefreshData(); });
        }
        /// <summary>Hidden (leaving the visual tree): no longer visible, and the refresh stops.</summary>
        protected virtual void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            ControlIsVisible = false;
            StopRefreshData();
        }
        public virtual void StartRefreshData() => StartRefreshDataCommand?.Execute(null);
        public virtual void StopRefreshData() => StopRefreshDataCommand?.Execute(null);
        public virtual void MarketChanged(string market) => MarketChangedCommand?.Execute(market);
        public virtual void SwithSubTab(object param) { }

        private PropertyChangedEventHandler _propertyChanged;
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged { add => _propertyChanged += value; remove => _propertyChanged -= value; }
        public event PropertyChangingEventHandler PropertyChanging;
        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => _propertyChanged?.Invoke(this, args);
        protected void RaisePropertyChanged(string propertyName) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        protected T RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref field, value, propertyName);
    }

    /// <summary>A widget told about market switches and asked to start or stop its data refresh.</summary>
    public interface IActivatable
    {
        void MarketChanged(string market);
        void StartRefreshData();
        void StopRefreshData();
    }

    public interface IControlIsVisilbe
    {
        bool ControlIsVisible { get; set; }
    }

    /// <summary>ItemsControl drawn with the ItemsControl theme.</summary>
    public class PrivotecItemsControl : ItemsControl
    {
        protected override System.Type StyleKeyOverride => typeof(ItemsControl);
    }

    /// <summary>Data context of a widget's chart parts: change notification and the owning widget.</summary>
    public class DataContextBase : ViewModelBase
    {
        public PrivotecControl Control { get; set; }
    }
}
