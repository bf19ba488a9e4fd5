/*
 * Builds one content presenter for a control template; each of its five visual properties follows
 * the templated control through a template binding, and its content stretches to fill both
 * directions. All setup happens between BeginInit and EndInit.
 */
#pragma warning disable 1591

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;

namespace CompiledAvaloniaXaml
{
    internal static class DatePickerStylesBuilder
    {
        public static object Build(IServiceProvider services)
        {
            var presenter = new ContentPresenter();
            presenter.BeginInit();
            presenter.Name = "ContentPresenter";

            // A single binding variable is reused; each new TemplateBinding is created before the
            // next Bind call.
            IBinding binding = new TemplateBinding(TemplatedControl.BorderBrushProperty);
            presenter.Bind(ContentPresenter.BorderBrushProperty, binding);

            binding = new TemplateBinding(TemplatedControl.BackgroundProperty);
            presenter.Bind(ContentPresenter.BackgroundProperty, binding);

            binding = new TemplateBinding(TemplatedControl.BorderThicknessProperty);
            presenter.Bind(ContentPresenter.BorderThicknessProperty, binding);

            binding = new TemplateBinding(ContentControl.ContentProperty);
            presenter.Bind(ContentPresenter.ContentProperty, binding);

            binding = new TemplateBinding(TemplatedControl.ForegroundProperty);
            // Foreground is set through TextBlock's property, so text shown in the content takes
            // the templated control's colour.
            presenter.Bind(TextBlock.ForegroundProperty, binding);

            presenter.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            presenter.VerticalContentAlignment = VerticalAlignment.Stretch;
            presenter.EndInit();
            return presenter;
        }
    }
}
