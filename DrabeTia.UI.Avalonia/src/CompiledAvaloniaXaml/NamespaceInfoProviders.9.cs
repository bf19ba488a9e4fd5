/*
 * Builds a ContentPresenter for a tooltip template and returns it as a plain object. It takes an
 * optional name scope from the service provider, creates the presenter, names and registers it,
 * and binds six of its properties to the host control. All of this happens between BeginInit and
 * EndInit.
 */
using System;
using System.ComponentModel;

namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        private class ToolTipContentPresenterBuilder
        {
            public static object Build(global::System.IServiceProvider prov)
            {
                // If prov is null or supplies no INameScope, nameScope stays null and registration
                // is skipped, but the presenter is still built.
                var nameScope = prov?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;

                // The following BeginInit pairs with the EndInit before the return, so the name
                // and bindings are applied while the presenter is marked as initializing.
                var presenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                ((global::System.ComponentModel.ISupportInitialize)(presenter)).BeginInit();
                // The Name and the registered key must be the same string, or a lookup by name in
                // the scope will not match this presenter.
                presenter.Name = "PART_ContentPresenter";
                nameScope?.Register("PART_ContentPresenter", presenter);
                // Each TemplateBinding reads the named property from the control whose template
                // holds this presenter. Content and ContentTemplate come from ContentControl, the
                // rest from TemplatedControl.
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue(), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding((global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                ((global::System.ComponentModel.ISupportInitialize)(presenter)).EndInit();
                // The presenter is returned only after EndInit, so callers receive it with
                // initialization finished.
                return presenter;
            }
        }
    }
}
