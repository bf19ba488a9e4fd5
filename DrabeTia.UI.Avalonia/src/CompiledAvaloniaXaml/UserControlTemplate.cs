/*
 * Builds the visual tree for a user control's template. A single static method creates a
 * ContentPresenter and names it PART_ContentPresenter. It registers the presenter in the given
 * name scope and ties its background, border, padding, content, content template and content
 * alignment to the templated parent through template bindings. All setup sits between BeginInit
 * and EndInit.
 */
namespace CompiledAvaloniaXaml
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    static class UserControlTemplate
    {
        /// <summary>
        /// Passing a null nameScope is allowed: the presenter is still named but is not registered
        /// anywhere.
        /// </summary>
        public static Avalonia.Controls.Presenters.ContentPresenter Build(Avalonia.Controls.INameScope nameScope)
        {
            var instance = new Avalonia.Controls.Presenters.ContentPresenter();
            
            ((System.ComponentModel.ISupportInitialize)instance).BeginInit();
            // The name is written twice and both strings must stay identical, because the owning
            // control can look the part up by this name.
            instance.Name = "PART_ContentPresenter";
            nameScope?.Register("PART_ContentPresenter", instance);
            
            // Each TemplateBinding reads the matching property from the control that owns this
            // template, so values flow in only once the presenter sits in that control's template.
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty));
            Avalonia.AvaloniaObjectExtensions.Bind(instance, Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty));
            
            ((System.ComponentModel.ISupportInitialize)instance).EndInit();
            // The presenter is returned only after EndInit, with every binding already in place.
            return instance;
        }
    }
}
