/*
 * Builds a host's visual tree: a Panel stacks a hit-test-invisible Border and then a background
 * Border, which the Panel draws on top. The background Border wraps a VisualLayerManager, and its
 * ContentPresenter shows the templated parent's content. The two named parts are registered in the
 * name scope so the host can find them. Each element is begun before it is configured and ended
 * innermost-first.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;

namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        private class EmbeddableControlRootTemplateBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // With no name scope, registration is skipped, but the names are still set on the
                // controls.
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

                var root = new Panel();
                root.BeginInit();

                var transparencyFallback = new Border();
                transparencyFallback.BeginInit();
                root.Children.Add(transparencyFallback);
                transparencyFallback.Name = "PART_TransparencyFallback";
                nameScope?.Register("PART_TransparencyFallback", transparencyFallback);
                // Hit testing is off, so pointer input goes to the layer above.
                transparencyFallback.IsHitTestVisible = false;
                transparencyFallback.EndInit();

                var background = new Border();
                background.BeginInit();
                root.Children.Add(background);
                background.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue(), null);

                var layerManager = new VisualLayerManager();
                layerManager.BeginInit();
                background.Child = layerManager;

                var contentPresenter = new ContentPresenter();
                contentPresenter.BeginInit();
                layerManager.Child = contentPresenter;
                contentPresenter.Name = "PART_ContentPresenter";
                nameScope?.Register("PART_ContentPresenter", contentPresenter);
                contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue(), null);
                contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty).ProvideValue(), null);
                // The host's Padding becomes the presenter's margin, which insets the content
                // inside the background.
                contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue(), null);
                contentPresenter.EndInit();

                // Init scopes close from the inside out, mirroring the nesting.
                layerManager.EndInit();
                background.EndInit();
                root.EndInit();
                return root;
            }
        }
    }
}
