/*
 * Builds the visual tree for a tab strip entry: one content presenter whose look and content
 * follow the tab it is applied to. Build creates the presenter and gives it a name in the supplied
 * name scope. It then binds eight of the presenter's properties to the matching properties of the
 * tab and returns the presenter as the template's root. Each call makes a new presenter, so no two
 * tabs share one.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class NamespaceInfoProviders
    {
        private class TabStripItemContentTemplate
        {
            /// <summary>
            /// The caller passes in the name scope, and the presenter's name is registered there.
            /// </summary>
            public static global::Avalonia.Controls.IControl Build(global::Avalonia.Controls.Primitives.ITemplatedControl parent, global::Avalonia.Controls.INameScope nameScope)
            {
                var presenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                ((global::System.ComponentModel.ISupportInitialize)(presenter)).BeginInit();
                presenter.Name = "PART_ContentPresenter";
                // Registering the name lets code that holds this scope find the presenter as
                // PART_ContentPresenter.
                nameScope.Register("PART_ContentPresenter", presenter);
                // A template binding links a presenter property to the matching property of the
                // tab, so later changes to the tab also show on the presenter.
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty), null);
                // The content template and content are taken from the tab as a content control.
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty), null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(presenter, global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty), null);
                ((global::System.ComponentModel.ISupportInitialize)(presenter)).EndInit();
                return presenter;
            }
        }
    }
}
