/*
 * Builds a carousel's visual tree in one call: Build creates a border styled by the templated
 * control and places a presenter inside it, and the presenter gets its items, panel, spacing, page
 * choice and transition from that same control through template bindings.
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
        private static class CarouselTemplateBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var border = new Border();
                // One binding variable is reused because each Bind call attaches the binding at
                // once, so reassigning the variable afterwards leaves earlier bindings in place.
                IBinding binding = new TemplateBinding(TemplatedControl.BackgroundProperty);
                border.Bind(Border.BackgroundProperty, binding);
                binding = new TemplateBinding(TemplatedControl.BorderBrushProperty);
                border.Bind(Border.BorderBrushProperty, binding);
                binding = new TemplateBinding(TemplatedControl.BorderThicknessProperty);
                border.Bind(Border.BorderThicknessProperty, binding);

                var presenter = new CarouselPresenter();
                border.Child = presenter;
                binding = new TemplateBinding(Carousel.IsVirtualizedProperty);
                presenter.Bind(CarouselPresenter.IsVirtualizedProperty, binding);
                binding = new TemplateBinding(ItemsControl.ItemsProperty);
                presenter.Bind(ItemsPresenterBase.ItemsProperty, binding);
                binding = new TemplateBinding(ItemsControl.ItemsPanelProperty);
                presenter.Bind(ItemsPresenterBase.ItemsPanelProperty, binding);
                binding = new TemplateBinding(TemplatedControl.PaddingProperty);
                // The control's Padding becomes the presenter's Margin, so a padding of 10 leaves
                // 10 units between the border and the pages on each side.
                presenter.Bind(Layoutable.MarginProperty, binding);
                binding = new TemplateBinding(SelectingItemsControl.SelectedIndexProperty);
                // The presenter shows the page at the control's SelectedIndex.
                presenter.Bind(CarouselPresenter.SelectedIndexProperty, binding);
                binding = new TemplateBinding(Carousel.PageTransitionProperty);
                presenter.Bind(CarouselPresenter.PageTransitionProperty, binding);

                // The caller receives the border as the root of the tree.
                return border;
            }
        }
    }
}
