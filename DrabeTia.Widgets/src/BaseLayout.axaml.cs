/*
 * Keeps a set of widget controls in step with a list of component descriptions, and shows each one
 * in a Border named "slot" plus its slot number. Assigning Components starts a reload through the
 * property setter. Each reload first stops and unplugs tracked widgets whose key is gone or that
 * have child components. It then creates, binds and places widgets for untracked keys that the
 * judge function allows. DicPrivotecComponents holds the live widgets between reloads.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System.Collections.Generic;
using System;
using System.Linq;

namespace DrabeTia.Widgets
{
    public class IntervalUpdatedArgs : EventArgs
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class BaseLayout : PrivotecControl, IPrivotecLayout
    {
        private IList<ComponentInfo> components;
        public static readonly DirectProperty<BaseLayout, IList<ComponentInfo>> ComponentsProperty =
            AvaloniaProperty.RegisterDirect<BaseLayout, IList<ComponentInfo>>("ComponentsProperty",
                (control) => control.components,
                (control, comps) =>
                {
                    // The reload runs here and reads JudgeLoadFunc at this moment, so
                    // JudgeLoadFunc must be set before Components is assigned.
                    control.components = comps;
                    control.LoadPrivotecComponents(comps, control.JudgeLoadFunc);
                }, null, BindingMode.OneWay, true);
        public IList<ComponentInfo> Components
        {
            get { return GetValue<IList<ComponentInfo>>(ComponentsProperty); }
            set { SetValue<IList<ComponentInfo>>(ComponentsProperty, value); }
        }

        public Func<HideStatus, bool> JudgeLoadFunc { get; set; }
        public Dictionary<ComponentInfo, PrivotecControl> DicPrivotecComponents { get; set; } = new Dictionary<ComponentInfo, PrivotecControl>();

        public BaseLayout()
        {
            this.InitializeComponent();
        }

        public virtual void LoadPrivotecComponents(IList<ComponentInfo> components, Func<HideStatus, bool> func)
        {
            List<ComponentInfo> uninstallPrivotecComps = new List<ComponentInfo>();
            // The list must be a non-null List<ComponentInfo>; any other IList implementation
            // makes this cast throw.
            List<ComponentInfo> compList = (List<ComponentInfo>)components;
            foreach (KeyValuePair<ComponentInfo, PrivotecControl> item in DicPrivotecComponents)
            {
                ComponentInfo comp = item.Key;
                PrivotecControl ctl = item.Value;
                // Entries that have child components are always torn down, so they are rebuilt
                // fresh on every reload.
                if (!compList.Exists(c => c.Key == comp.Key) || comp.Components.Count > 0)
                {
                    ctl.StopRefreshData();
                    uninstallPrivotecComps.Add(comp);
                    Border bd = this.FindControl<Border>("slot" + comp.Slot);
                    if (bd != null)
                    {
                        bd.Child = null;
                    }
                }
            }
            // Removal waits until the loop ends, because changing a Dictionary while enumerating
            // it throws.
            uninstallPrivotecComps.ForEach(c => DicPrivotecComponents.Remove(c));

            List<ComponentInfo> dicComps = DicPrivotecComponents.Keys.ToList();
            List<ComponentInfo> comps = new List<ComponentInfo>();
            foreach (var comp in compList)
            {
                // Matching is by Key, not by reference, so a new ComponentInfo with a tracked key
                // keeps the existing widget.
                if (!dicComps.Exists(c => c.Key == comp.Key))
                {
                    comps.Add(comp);
                }
            }
            foreach (var comp in comps)
            {
                try
                {
                    // Only an explicit false skips a component: if func is null, null != false is
                    // true, so every new component loads.
                    if (func?.Invoke(comp.HideCondition) != false)
                    {
                        PrivotecControl ctl = PrivotecControlFactory.CreateComponent(comp, JudgeLoadFunc);
                        // The widget is tracked even when no slot matches, so it is not recreated
                        // on the next reload.
                        DicPrivotecComponents.Add(comp, ctl);
                        Border border = this.FindControl<Border>("slot" + comp.Slot);
                        if (border != null)
                        {
                            PrivotecControlFactory.AddBinding(ctl);
                            border.Child = ctl;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing component is logged, and the remaining components still load.
                    Logger.Info("Component Load exception(" + comp.Key + "):" + ex.Message + ex.StackTrace, true);
                }
            }
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
