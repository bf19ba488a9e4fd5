/*
 * Wires the main window for multi-market trading. A market-change callback on act passes any
 * non-blank market to the selected ribbon page and the quotation window, if they implement
 * IActivatable. Context goes to babPageContext. Every NumberIBox in the StackPanels of
 * stpIconicControls gets its text and tooltip bound to Context. Each box also gets a Loaded
 * handler that swaps a blank string tooltip for a square-cornered ToolTip.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using DrabeTia.Glue.Helper;
using DrabeTia.Page.Libs;
using DrabeTia.UI.Avalonia.CommonControls;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reactive.Disposables;
namespace DrabeTia.Page.Views;
public partial class MainWindow : IconicStateWindow, IHotKey
{
    void initMulMarket()
    {
            // Runs before the loop at the end walks these children, so the removed child gets no
            // bindings.
            this.stpIconicControls.Children.RemoveAt(2);

        act.RegisterValueChanged(e =>
        {
            // Rebuilt on each change, so it holds whichever ribbon page is selected and the
            // quotation window as they are at that moment.
            var activatables = new List<IActivatable>();
            if (ribNavigation.SelectedItem is IActivatable a)
            {
                activatables.Add(a);
            }
            if (winQuotation != null && winQuotation is IActivatable b)
            {
                activatables.Add(b);
            }
            var market = e.Value;
            // A null, empty or whitespace market is ignored.
            if (!string.IsNullOrWhiteSpace(market))
                activatables.ForEach(a => a?.MarketChanged(market));
        });

        babPageContext.MltTrader = Context;

        stpIconicControls.Children.OfType<StackPanel>().ForEach(stp =>
        {
            stp.Children.OfType<NumberIBox>()
            .ForEach(it =>
            {

                it.Bind(NumberIBox.TextProperty, new Avalonia.Data.Binding()
                {
                    Converter = AvaloniaUtil.StringConvert,
                    Path = "ObjectTopMostProperty.Value",
                    Source = Context,
                });

                it.Bind(NumberIBox.ToolTipProperty, new Avalonia.Data.Binding()
                {
                    Converter = AvaloniaUtil.StringConvert,
                    Path = "ObjTopMostProperty.Caption",
                    Source = Context,
                });
                // One per box; it holds the Background subscription made in SetToolTip for the
                // life of the box.
                CompositeDisposable cds = new CompositeDisposable();
                it.Loaded -= SetToolTip;
               it.Loaded += SetToolTip;
                            void SetToolTip(object? sender, RoutedEventArgs args)
                            {
                
                            try
                            {
                                // A tooltip with text, or one that is not a string, is left alone.
                                if (it.ToolTip is string t && string.IsNullOrWhiteSpace(t))
                                {
                                    var tt = new ToolTip();
                                    ToolTip.SetTip(it, tt);
                                    tt.TemplateApplied += (ts, te) =>
                                    {
                                    var border = tt.FindDescendantOfType<Border>();
                                    border!.CornerRadius = new Avalonia.CornerRadius(0);
                                    // GetObservable emits the current value on subscribe, so the
                                    // background turns transparent at once.
                                    var cbs = border!.GetObservable(Border.BackgroundProperty)
                                    .Subscribe(_ => border.Background = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Colors.Transparent));
                                    cbs.DisposeWith(cds);
                                    };
                                }
                            }
                            catch (Exception)
                            {

                            }
                            finally
                            {
                                
                            }
                            return;
                        }
                    
                    });

            });
    }
}
