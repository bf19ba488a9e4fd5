/*
 * Crosshair overlay for a chart. Its direct properties take the pointer position, slider texts,
 * visibility flags and a list of field readouts. Their setters turn these into line end points,
 * label positions and the rows of a floating window. Geometry and texts go into a private
 * CrossLineMaskDataContext, which the constructor sets as the DataContext for the XAML bindings,
 * so every setter depends on the constructor having created it. The floating window's rows are
 * built as controls directly and are kept in place when the list of fields is unchanged.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using Privotec.Core;
using System.Text;
using Point = Avalonia.Point;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class CrossLineMask : PrivotecControl
    {
        /// <summary>
        /// The horizontal line spans from x 58 to 58 short of the parent's width at the given y,
        /// and the bottom slider sits 10 above it. With parent width 800 and y 120, the line runs
        /// from (58,120) to (742,120) and the slider top is 110. Without a parent, the width counts
        /// as 0.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, double> HorizontalLineYProperty =
          AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(HorizontalLineY),
              chart => chart.horizontalLineY, (chart, HorizontalLineY) =>
              {
                  chart.horizontalLineY = HorizontalLineY;
                  (chart.Context as CrossLineMaskDataContext).HorizontalLineStartPoint = new Point(58, HorizontalLineY);
                  var width = chart.Parent == null ? 0 : chart.Parent.Bounds.Width;
                  (chart.Context as CrossLineMaskDataContext).HorizontalLineEndPoint = new Point(width - 58, HorizontalLineY);
                  (chart.Context as CrossLineMaskDataContext).BottomSliderTop = HorizontalLineY - 10;
              }, 0.0, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        /// <summary>
        /// Moves the floating window away from the pointer: right is the bounds width minus 216 and
        /// left is 66. With width 1000, right is 784; x 100 (below 216) puts the window at 784, x
        /// 900 puts it at 66, and x 500 leaves it where it was. The vertical line runs from the top
        /// to the parent's height, and the bottom slider starts 60 left of it.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, double> VerticalLineXProperty =
          AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(VerticalLineX),
              chart => chart.VerticalLineX, (chart, VerticalLineX) =>
              {
                  var right = chart.Bounds.Width - 50 - 16 - 150;
                  var left = 66;
                  if (VerticalLineX < left + 150)
                  {
                      (chart.Context as CrossLineMaskDataContext).FloatWindowLeft = right;
                  }
                  else if (VerticalLineX > right)
                  {
                      (chart.Context as CrossLineMaskDataContext).FloatWindowLeft = left;
                  }
                  (chart.Context as CrossLineMaskDataContext).VerticalLineStartPoint = new Point(VerticalLineX, 0);
                  var height = chart.Parent == null ? 0 : chart.Parent.Bounds.Height;
                  (chart.Context as CrossLineMaskDataContext).VerticalLineEndPoint = new Point(VerticalLineX, height);
                  (chart.Context as CrossLineMaskDataContext).BottomSliderLeft = VerticalLineX - 60;
              }, 0.0, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        /// <summary>
        /// The text is padded with two spaces on each side for PointerTime; a null value leaves the
        /// previous PointerTime shown.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, string> BottomSliderTextProperty =
          AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(BottomSliderText),
              chart => chart.bottomSliderText, (chart, BottomSliderText) =>
              {
                  chart.bottomSliderText = BottomSliderText;
                  if (BottomSliderText != null) { (chart.Context as CrossLineMaskDataContext).PointerTime = "  " + BottomSliderText + "  "; }
              }, enableDataValidation: true);
        /// <summary>
        /// A null value keeps the previous left label text; the right label below follows the same
        /// rule.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, string> LeftSliderTextProperty =
       AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(LeftSliderText),
           chart => chart.LeftSliderText, (chart, LeftSliderText) =>
           {
               if (LeftSliderText != null) { (chart.Context as CrossLineMaskDataContext).LeftText = LeftSliderText; }
           }, enableDataValidation: true);
        public static readonly DirectProperty<CrossLineMask, string> RightSliderTextProperty =
       AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(RightSliderText),
           chart => chart.RightSliderText, (chart, RightSliderText) =>
           {
               if (RightSliderText != null) { (chart.Context as CrossLineMaskDataContext).RightText = RightSliderText; }
           }, enableDataValidation: true);
        /// <summary>
        /// Visibility flags pass straight through to the data context.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, bool> FloatWindowVisibleProperty =
       AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(FloatWindowVisible),
           chart => chart.FloatWindowVisible, (chart, FloatWindowVisible) =>
           {
               (chart.Context as CrossLineMaskDataContext).FloatWindowVisible = FloatWindowVisible;
           }, false, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        public static readonly DirectProperty<CrossLineMask, bool> CrossLineVisibleProperty =
          AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(CrossLineVisible),
              chart => chart.CrossLineVisible, (chart, CrossLineVisible) =>
              {
                  (chart.Context as CrossLineMaskDataContext).CrossLineVisible = CrossLineVisible;
              }, false, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        /// <summary>
        /// Each tuple is a field id, its display text and its brush. A null list changes nothing.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, List<Tuple<uint, string, Brush>>> FloatWindowProperty =
          AvaloniaProperty.RegisterDirect<CrossLineMask, List<Tuple<uint, string, Brush>>>(nameof(FloatWindow),
              chart => chart.FloatWindow, (chart, FloatWindow) =>
              {
                  if (FloatWindow != null)
                  {
                      var parent = chart.FindControl<StackPanel>("FloatWindow");
                      // Ids are compared as comma-joined strings against the Tag of each existing
                      // row. Existing ids 1,5 with new ids 1,5 update in place, while new ids 1,6
                      // or 5,1 rebuild every row.
                      var fieldIds = string.Join(",", FloatWindow.Select(it => it.Item1).ToArray());
                      var existIds = new StringBuilder();
                      for (var i = 0; i < parent.Children.Count; i++)
                      {
                          existIds.Append(i == 0 ? "" : ",").Append(((parent.Children[i]) as DockPanel).Tag);
                      }
                      // Same ids in the same order: only the value TextBlock, the second child of
                      // each row, gets the new text and brush, so rows are not recreated on every
                      // update. An empty list with no existing rows also ends here.
                      if (fieldIds == existIds.ToString())
                      {
                          for (var i = 0; i < parent.Children.Count; i++)
                          {
                              var item = (parent.Children[i]) as DockPanel;
                              (item.Children[1] as TextBlock).Text = FloatWindow[i].Item2;
                              (item.Children[1] as TextBlock).Foreground = FloatWindow[i].Item3;
                          }
                          return;
                      }
                      // A different id list clears the panel; an empty list with existing rows
                      // leaves the panel empty.
                      parent.Children.Clear();
                      foreach (var it in FloatWindow)
                      {
                          DockPanel dock = new DockPanel();
                          // Tag holds the id that later comparisons read back.
                          dock.Tag = it.Item1;
                          
                          // The label comes from QuoteField's DisplayName for the id. The value
                          // TextBlock has to be added second, because the in-place update reads
                          // Children[1].
                          var fieldDisplayName = new TextBlock { Text = new QuoteField(it.Item1, "").DisplayName, TextAlignment = TextAlignment.Left };
                          DockPanel.SetDock(fieldDisplayName, Dock.Left);
                          dock.Children.Add(fieldDisplayName);

                          var fieldValue = new TextBlock { Text = it.Item2, Foreground = it.Item3, TextAlignment = TextAlignment.Right };
                          DockPanel.SetDock(fieldDisplayName, Dock.Left);
                          dock.Children.Add(fieldValue);

                          parent.Children.Add(dock);
                      }
                  }
              }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        /// <summary>
        /// Backing fields for BottomSliderText and HorizontalLineY.
        /// </summary>
        private string bottomSliderText;
        private double horizontalLineY;
        public CrossLineMask()
        {
            this.InitializeComponent();
            // Context has to exist before any property setter runs, since every setter casts it to
            // CrossLineMaskDataContext.
            Context = new CrossLineMaskDataContext(this);
            this.DataContext = Context;
        }
        /// <summary>
        /// The mask has no market data to load or refresh, so these overrides do nothing.
        /// </summary>
        public override void MarketChanged(string market)
        {
            
        }
        public override void StartRefreshData()
        {
            
        }

        public override void StopRefreshData()
        {
        }

        /// <summary>
        /// The wrappers go through GetValue and SetValue, so the accessors registered above do the
        /// work.
        /// </summary>
        public double HorizontalLineY
        {
            get => GetValue(HorizontalLineYProperty);
            set => SetValue(HorizontalLineYProperty, value);
        }
        public double VerticalLineX
        {
            get => GetValue(VerticalLineXProperty);
            set => SetValue(VerticalLineXProperty, value);
        }
        public string BottomSliderText
        {
            get => GetValue(BottomSliderTextProperty);
            set => SetValue(BottomSliderTextProperty, value);
        }
        public string LeftSliderText
        {
            get => GetValue(LeftSliderTextProperty);
            set => SetValue(LeftSliderTextProperty, value);
        }
        public string RightSliderText
        {
            get => GetValue(RightSliderTextProperty);
            set => SetValue(RightSliderTextProperty, value);
        }
        public bool FloatWindowVisible
        {
            get => GetValue(FloatWindowVisibleProperty);
            set => SetValue(FloatWindowVisibleProperty, value);
        }
        public bool CrossLineVisible
        {
            get => GetValue(CrossLineVisibleProperty);
            set => SetValue(CrossLineVisibleProperty, value);
        }
        public List<Tuple<uint, string, Brush>> FloatWindow
        {
            get => GetValue(FloatWindowProperty);
            set => SetValue(FloatWindowProperty, value);
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        /// <summary>
        /// Bindable state for the XAML; each setter raises a change notification through
        /// RaiseAndSetIfChanged.
        /// </summary>
        class CrossLineMaskDataContext : DataContextBase
        {
            Point _HorizontalLineStartPoint;
            Point _HorizontalLineEndPoint;
            Point _VerticalLineStartPoint;
            Point _VerticalLineEndPoint;
            string _PointerTime;
            string _LeftText;
            string _RightText;
            double _BottomSliderLeft;
            double _BottomSliderTop;
            bool _CrossLineVisible;
            bool _FloatWindowVisible;
            /// <summary>
            /// Starts at 58 and is changed only by the VerticalLineX setter when the line crosses
            /// one of its thresholds.
            /// </summary>
            double _FloatWindowLeft = 58;
            public CrossLineMaskDataContext(PrivotecControl control)
            {
                this.Control = control;
            }
            public Point HorizontalLineStartPoint
            {
                get => _HorizontalLineStartPoint;
                set => this.RaiseAndSetIfChanged(ref _HorizontalLineStartPoint, value);
            }
            public Point HorizontalLineEndPoint
            {
                get => _HorizontalLineEndPoint;
                set => this.RaiseAndSetIfChanged(ref _HorizontalLineEndPoint, value);
            }
            public Point VerticalLineStartPoint
            {
                get => _VerticalLineStartPoint;
                set => this.RaiseAndSetIfChanged(ref _VerticalLineStartPoint, value);
            }
            public Point VerticalLineEndPoint
            {
                get => _VerticalLineEndPoint;
                set => this.RaiseAndSetIfChanged(ref _VerticalLineEndPoint, value);
            }
            public string PointerTime
            {
                get => _PointerTime;
                set => this.RaiseAndSetIfChanged(ref _PointerTime, value);
            }
            public string LeftText
            {
                get => _LeftText;
                set => this.RaiseAndSetIfChanged(ref _LeftText, value);
            }
            public string RightText
            {
                get => _RightText;
                set => this.RaiseAndSetIfChanged(ref _RightText, value);
            }
            public double BottomSliderLeft
            {
                get => _BottomSliderLeft;
                set => this.RaiseAndSetIfChanged(ref _BottomSliderLeft, value);
            }
            public double BottomSliderTop
            {
                get => _BottomSliderTop;
                set => this.RaiseAndSetIfChanged(ref _BottomSliderTop, value);
            }
            public bool CrossLineVisible
            {
                get => _CrossLineVisible;
                set => this.RaiseAndSetIfChanged(ref _CrossLineVisible, value);
            }
            public bool FloatWindowVisible
            {
                get => _FloatWindowVisible;
                set => this.RaiseAndSetIfChanged(ref _FloatWindowVisible, value);
            }
            public double FloatWindowLeft
            {
                get => _FloatWindowLeft;
                set => this.RaiseAndSetIfChanged(ref _FloatWindowLeft, value);
            }
        }
    }
}
