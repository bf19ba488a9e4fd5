/*
 * Loads the XAML layout, then wires two handlers onto the "scroll" viewer and onto this panel.
 * Assigning a new Items collection while the viewer is visible scrolls it back to the top. Every
 * change in vertical offset is sent to PrivotecCbas as a wheel-up or wheel-down action.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;
using OxyPlot.Avalonia;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 盘口财务数据当中的核心解读面板
    /// </summary>
    public class CoreInterPretationPanel : UserControl
    {
        public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<CoreInterPretationPanel, IEnumerable>(nameof(Items));
        public IEnumerable Items
        {
            get { return GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        private readonly PrivotecScrollViewer scrollViewer;
        public CoreInterPretationPanel()
        {
            this.InitializeComponent();
            // The name must match Name="scroll" in the XAML, and the lookup only works after
            // InitializeComponent has loaded it.
            scrollViewer = this.FindControl<PrivotecScrollViewer>("scroll");
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            this.PropertyChanged += CoreInterPretationPanel_PropertyChanged;
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }

        private void CoreInterPretationPanel_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Only changes to Items reset the offset, so a new list opens at its first row instead
            // of at the old list's position.
            if (e.Property.Name.Equals(ItemsProperty.Name) && scrollViewer.IsVisible)
            {
                scrollViewer.Offset = new Vector(0, 0);
            }
        }

        private void ScrollViewer_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            CbasUserInput? mouse = null;
            // The sign of the delta picks the direction, for example offset 40 to 60 gives +20,
            // which is reported as wheel down. A purely horizontal change returns without sending.
            if (e.OffsetDelta.Y > 0)
            {
                mouse = CbasUserInput.SWHEELDOWN;
            }
            else if (e.OffsetDelta.Y < 0)
            {
                mouse = CbasUserInput.SWHEELUP;
            }
            else
            {
                return;
            }
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = mouse.Value}, new string[] { "盘口","财务","核心解读滚动"});
            return;
        }
    }
}
