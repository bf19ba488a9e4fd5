/*
 * Defines a RadioButton subclass that adds nothing but a constructor, and a TabControl subclass
 * that uses the stock TabControl look, marks its own selection changes handled so they stop at
 * this control, and drops key presses. The handler is attached and detached with the visual tree,
 * so it is never registered twice.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Layout;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DrabeTia.Util;
using Avalonia.Media.Imaging;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System.Reactive;
using Avalonia.Input;


namespace DrabeTia.UI.Avalonia.Controls
{
    public class IndexSelectBar : RadioButton
    {
        public IndexSelectBar() : base()
        {
           
        }
    }

    public class LightTabControl : TabControl
    {
        /// <summary>
        /// Without this, styles and templates aimed at TabControl would not match the subclass, and
        /// it would render with no template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(TabControl);

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Undoes the subscription made on attach, so a reattached control still has only one
            // handler.
            this.SelectionChanged -= LightTabControl_SelectionChanged;
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            this.SelectionChanged += LightTabControl_SelectionChanged;
        }

        private void LightTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the bubbling routed event handled keeps ancestors from seeing this control's
            // tab changes as their own selection changes.
            if (ReferenceEquals(e.Source, this))
                e.Handled = true;
        }

        /// <summary>
        /// The base OnKeyDown is never called, so key presses get none of the base keyboard
        /// handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {

        }
    }


}
