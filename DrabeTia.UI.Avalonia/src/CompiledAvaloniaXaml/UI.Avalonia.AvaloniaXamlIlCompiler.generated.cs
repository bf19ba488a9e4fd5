/*
 * Warning 1591 (missing XML comments on visible members) is silenced for the whole file. Each
 * builder returns a new Border as the root of a control template. That Border's properties follow
 * the styled control through template bindings. Each Build creates the Border, attaches its
 * bindings between BeginInit and EndInit, and returns it. The prov argument is not read, and the
 * builders share no state.
 */
#pragma warning disable 1591

namespace CompiledAvaloniaXaml
{
    using System;
    using System.ComponentModel;

    internal partial class NamespaceInfoProviders
    {
        private class SeparatorBorderTemplateBuilder
        {
            public static object Build(IServiceProvider prov)
            {
                var border = new global::Avalonia.Controls.Border();
                ((ISupportInitialize)border).BeginInit();
                // A TemplateBinding reads from the control the template is applied to.
                // ProvideValue turns it into the IBinding that Bind accepts.
                global::Avalonia.Data.IBinding binding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BorderBrushProperty, binding, null);
                // Reusing the variable is harmless because the previous Bind call has already
                // attached its binding.
                binding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BorderThicknessProperty, binding, null);
                binding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BackgroundProperty, binding, null);
                ((ISupportInitialize)border).EndInit();
                return border;
            }
        }

        private class SliderBorderTemplateBuilder
        {
            public static object Build(IServiceProvider prov)
            {
                var border = new global::Avalonia.Controls.Border();
                ((ISupportInitialize)border).BeginInit();
                // Only Background is bound here, so BorderBrush and BorderThickness keep the
                // Border defaults.
                global::Avalonia.Data.IBinding binding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BackgroundProperty, binding, null);
                ((ISupportInitialize)border).EndInit();
                return border;
            }
        }
    }
}

#pragma warning restore 1591
