/*
 * Hosts components in named slot borders from its XAML and keeps them in step with a component
 * list. Assigning Components stores the list and at once calls LoadPrivotecComponents. That method
 * stops and unplugs controls whose key has gone or that have child components, then creates
 * controls for keys not yet loaded. DicPrivotecComponents maps each loaded ComponentInfo to its
 * control and carries that state from one reload to the next.
 */
namespace DrabeTia.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using DrabeTia.Glue;
    using DrabeTia.Resources;
    using Avalonia.Markup.Xaml;
    using Avalonia.Input;
    using Privotec.Core.Common;
    using Avalonia.Controls.Primitives;
    using DrabeTia.UI.Avalonia.Controls;
    using Privotec.Core.Protocols;
    using Avalonia.Layout;
    using Avalonia.Media;

    public class BaseLayout : PrivotecControl, IPrivotecLayout
    {
        /// <summary>
        /// Every set of the property, including one from a OneWay binding, triggers a full
        /// reconcile. JudgeLoadFunc should therefore be assigned first, because a null func loads
        /// nothing new.
        /// </summary>
        public static readonly DirectProperty<BaseLayout, IList<ComponentInfo>> ComponentsProperty =
            AvaloniaProperty.RegisterDirect<BaseLayout, IList<ComponentInfo>>(
                nameof(ComponentsProperty), control => control.components, (control, comps) =>
                {
                    control.components = comps;
                    control.LoadPrivotecComponents(comps, control.JudgeLoadFunc);
                }, null, BindingMode.OneWay, true);

        public IList<ComponentInfo> Components
        {
            get => GetValue(ComponentsProperty);
            set => SetValue(ComponentsProperty, value);
        }

        public Func<HideStatus, bool> JudgeLoadFunc
        {
            get;
            set;
        }
        public Dictionary<ComponentInfo, PrivotecControl> DicPrivotecComponents { get; set; } = new Dictionary<ComponentInfo, PrivotecControl>();

        private IList<ComponentInfo> components;

        public BaseLayout()
        {
            this.InitializeComponent();
        }

        void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Matches components by Key, not by reference. Example: loaded keys A and B with a new
        /// list of B and C removes A, keeps B and creates C. If B has child components, it is
        /// removed and then recreated, because the second pass no longer finds it.
        /// </summary>
        public virtual void LoadPrivotecComponents(IList<ComponentInfo> components, Func<HideStatus, bool> func)
        {
            List<ComponentInfo> lstNeedRemove = new List<ComponentInfo>();
            List<ComponentInfo> lstNewComponents = components as List<ComponentInfo>;
            //从dic中删除不需要的元件
            foreach (var component in this.DicPrivotecComponents)
            {
                var key = component.Key;
                var val = component.Value;
                if (!lstNewComponents.Exists(c => c.Key == key.Key) || key.Components.Count > 0)
                {
                    val.StopRefreshData();
                    lstNeedRemove.Add(key);
                    // Slot 3 maps to the border named "slot3"; clearing its child detaches the old
                    // control.
                    var border = this.FindControl<Border>("slot" + key.Slot);
                    if (border != null)
                        border.Child = null;
                }
            }
            // Removal waits until the loop ends because a Dictionary cannot be changed while it is
            // being enumerated.
            lstNeedRemove.ForEach(c => this.DicPrivotecComponents.Remove(c));

            //添加新的元件
            List<ComponentInfo> lstExistComponentInfo = this.DicPrivotecComponents.Keys.ToList();

            List<ComponentInfo> lstRemainComponent = new List<ComponentInfo>();
            foreach (var component in lstNewComponents)
            {
                if (!lstExistComponentInfo.Exists(c => c.Key == component.Key))
                {
                    lstRemainComponent.Add(component);
                }
            }
            foreach (var newComponent in lstRemainComponent)
            {
                try
                {
                    if (func != null && func(newComponent.HideCondition))
                    {
                        // Nested components are judged by the JudgeLoadFunc property, not by the
                        // func argument.
                        PrivotecControl control = PrivotecControlFactory.CreateComponent(newComponent, this.JudgeLoadFunc);
                        // The control is recorded before the slot lookup. A component without a
                        // matching border is still tracked and later stopped, but it is never
                        // bound or shown.
                        this.DicPrivotecComponents.Add(newComponent, control);
                        Border border = this.FindControl<Border>("slot" + newComponent.Slot);
                        if (border == null)
                            continue;
                        PrivotecControlFactory.AddBinding(control);
                        border.Child = control;

                    }
                }
                catch (Exception e)
                {
                    // Each component has its own catch, so one failure is logged and the rest
                    // still load.
                    Logger.Info("Component Load exception(" + newComponent.Key + "):" + e.Message + e.StackTrace, true);
                }
            }
        }
    }
}
